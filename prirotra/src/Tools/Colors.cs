/*
 * Color helpers built on the Microsoft.Xna.Framework Color type. ColorX keeps straight
 * (unmultiplied) RGB bytes next to a premultiplied Color whose channels are scaled by alpha, and
 * every constructor and setter rebuilds one form from the other. Colors is a static toolbox:
 * blending, clamping, lightening and greyscale, HSL readout and construction, packed ARGB
 * integers, hex strings, System.Drawing conversion and a fixed numbered palette. SetHue,
 * SetSaturation and SetBrightness read two HSL components from a color, replace the third and
 * rebuild it through FromHSL.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Tools
{
    /// <summary>
    /// Holds the same color twice: r, g and b hold the straight channels, and color holds them
    /// premultiplied by alpha, with alpha itself stored only in color.A.
    /// </summary>
    public struct ColorX
    {
        /// <summary>
        /// Opaque presets; with alpha 255 the premultiplied color equals the straight channels.
        /// </summary>
        public static ColorX Black = new ColorX(0, 0, 0, 255);
        public static ColorX White = new ColorX(255, 255, 255, 255);
        public static ColorX Blue = new ColorX(0, 0, 255, 255);
        public static ColorX Red = new ColorX(255, 0, 0, 255);
        public static ColorX Green = new ColorX(0, 255, 0, 255);

        private Color color;

        /// <summary>
        /// Writing these fields directly does not refresh the premultiplied color; the R, G and B
        /// properties go through SetX3 so both forms stay in step.
        /// </summary>
        public byte r, g, b;
        public byte R { get { return r; } set { SetX3(value, g, b); } }
        public byte G { get { return g; } set { SetX3(r, value, b); } }
        public byte B { get { return b; } set { SetX3(r, g, value); } }

        /// <summary>
        /// Returns the straight channels with the stored alpha, while ColorX4 returns the
        /// premultiplied form.
        /// </summary>
        public Color ColorX3 { get { return new Color(r, g, b, color.A); } }
        public Color ColorX4 { get { return color; } }

        /// <summary>
        /// Rebuilds the premultiplied color from the straight channels scaled by the new alpha, so
        /// r, g and b themselves are unchanged.
        /// </summary>
        public byte Alpha { get { return color.A; } set { color.A = value; float f = value / 255f; color = new Color((byte)(r * f), (byte)(g * f), (byte)(b * f), value); } }

        public ColorX(byte R, byte G, byte B)
        {
            r = R; g = G; b = B;
            color = new Color(r, g, b, (byte)255);
        }

        /// <summary>
        /// Premultiplies by A/255 with truncation. Example: (200, 100, 50, 128) gives f ≈ 0.502 and
        /// a stored color of (100, 50, 25, 128).
        /// </summary>
        public ColorX(byte R, byte G, byte B, byte A)
        {
            r = R; g = G; b = B;
            float alpha = A / 255f;
            color = new Color((byte)(r * alpha), (byte)(g * alpha), (byte)(b * alpha), A);
        }

        public ColorX(Color Color)
        {
            r = Color.R; g = Color.G; b = Color.B; float alpha = Color.A / 255f;
            color = new Color((byte)(r * alpha), (byte)(g * alpha), (byte)(b * alpha), Color.A);
        }

        /// <summary>
        /// The vector overloads go through the Color conversion, so components are read on the 0..1
        /// scale and then premultiplied like any other Color.
        /// </summary>
        public ColorX(Vector3 color)
            : this(new Color(color))
        {
        }
        public ColorX(Vector4 color)
            : this(new Color(color))
        {
        }

        /// <summary>
        /// Keeps the current alpha and premultiplies the new straight channels by it.
        /// </summary>
        public void SetX3(byte R, byte G, byte B)
        {
            r = R; g = G; b = B; float alpha = color.A / 255f;
            color = new Color((byte)(r * alpha), (byte)(g * alpha), (byte)(b * alpha), color.A);
        }

        public void SetX3(byte R, byte G, byte B, byte A)
        {
            r = R; g = G; b = B; float alpha = A / 255f;
            color = new Color((byte)(r * alpha), (byte)(g * alpha), (byte)(b * alpha), A);
        }

        /// <summary>
        /// Treats the argument as straight color and premultiplies it by its own alpha.
        /// </summary>
        public void SetX3(Color colorX3)
        {
            r = colorX3.R; g = colorX3.G; b = colorX3.B; float alpha = colorX3.A / 255f;
            color = new Color((byte)(r * alpha), (byte)(g * alpha), (byte)(b * alpha), colorX3.A);
        }

        /// <summary>
        /// Takes values that are already premultiplied and stores them as they are, recovering the
        /// straight channels by scaling up by 255/alpha, capped at 255. Example: (100, 50, 25) at
        /// alpha 128 gives ratio ≈ 1.992 and straight (199, 99, 49), because both directions
        /// truncate.
        /// </summary>
        public void SetX4(byte R, byte G, byte B)
        {
            float ratio = 255f / color.A;
            r = (byte)Math.Min(R * ratio, 255);
            g = (byte)Math.Min(G * ratio, 255); b = (byte)Math.Min(B * ratio, 255);
            color = new Color(R, G, B, color.A);
        }

        public void SetX4(byte R, byte G, byte B, byte A)
        {
            float ratio = 255f / A;
            r = (byte)Math.Min(R * ratio, 255);
            g = (byte)Math.Min(G * ratio, 255); b = (byte)Math.Min(B * ratio, 255);
            color = new Color(R, G, B, A);
        }

        /// <summary>
        /// Compares only the premultiplied color, so b has to be given in premultiplied form to
        /// match.
        /// </summary>
        public static bool operator ==(ColorX a, Color b)
        {
            return a.color == b;
        }

        public static bool operator !=(ColorX a, Color b)
        {
            return a.color != b;
        }

        /// <summary>
        /// Scales all four premultiplied channels, alpha included, then lets SetX4 derive the
        /// straight channels from the result. Because a is a struct copy, the caller's value is
        /// untouched.
        /// </summary>
        public static ColorX operator *(ColorX a, float b)
        {
            Color c = a.color * b;
            a.SetX4(c.R, c.G, c.B, c.A);
            return a;
        }

        /// <summary>
        /// Hands out the premultiplied form.
        /// </summary>
        public static implicit operator Color(ColorX c)
        {
            return c.color;
        }

        /// <summary>
        /// Reads the incoming Color as straight and premultiplies it.
        /// </summary>
        public static implicit operator ColorX(Color c)
        {
            return new ColorX(c);
        }

    }

    public static class Colors
    {
        /// <summary>
        /// Interpolates each channel, alpha included, and truncates it to a byte; phase 0 gives
        /// source and phase 1 gives target.
        /// </summary>
        public static Color Lerp(Color source, Color target, float phase)
        {
            return new Color((byte)MathHelper.Lerp(source.R, target.R, phase),
                (byte)MathHelper.Lerp(source.G, target.G, phase),
                (byte)MathHelper.Lerp(source.B, target.B, phase),
                (byte)MathHelper.Lerp(source.A, target.A, phase)
                );
        }

        /// <summary>
        /// Expands a gradient: each adjacent pair contributes subLevels entries at phases 0,
        /// 1/subLevels and so on, so the length is (n - 1) * subLevels + 1. Example: 3 colors with
        /// subLevels 4 give 9 entries, with indexes 0..3 from the first pair, 4..7 from the second
        /// and index 8 holding the last color.
        /// </summary>
        public static Color[] LerpArray(Color[] source, int subLevels)
        {
            Color[] target = new Color[(source.Length * subLevels) - subLevels + 1];
            for (int i = 0; i < source.Length - 1; i++)
            {
                for (int k = 0; k < subLevels; k++)
                    target[(i * subLevels) + k] = Lerp(source[i], source[i + 1], (float)k / subLevels);
            }
            // The inner loop never reaches phase 1, so the final source color is copied in here.
            target[target.Length - 1] = source[source.Length - 1];
            return target;
        }

        /// <summary>
        /// Averages each channel with integer division, which rounds down: 255 and 0 give 127.
        /// </summary>
        public static Color Mix(Color source, Color target)
        {
            return new Color((byte)((source.R + target.R) / 2),
                (byte)((source.G + target.G) / 2),
                (byte)((source.B + target.B) / 2),
                (byte)((source.A + target.A) / 2)
                );
        }

        /// <summary>
        /// Weighted blend, with phase 0 giving source and phase 1 giving target. Each channel is
        /// truncated to a byte.
        /// </summary>
        public static Color Mix(Color source, Color target, float phase)
        {
            return new Color((byte)((target.R * phase) + (source.R * (1.0f - phase))),
                (byte)((target.G * phase) + (source.G * (1.0f - phase))),
                (byte)((target.B * phase) + (source.B * (1.0f - phase))),
                (byte)((target.A * phase) + (source.A * (1.0f - phase)))
                );
        }

        public static Color Clamp(Color Color, byte minValue, byte maxValue)
        {
            // Alpha is passed through unclamped. Convert.ToByte rounds, and throws
            // OverflowException if a bound outside 0..255 pushes a channel out of
            // range.
            return new Color(
                Convert.ToByte(MathHelper.Clamp(Convert.ToSingle(Color.R), minValue, maxValue)),
                Convert.ToByte(MathHelper.Clamp(Convert.ToSingle(Color.G), minValue, maxValue)),
                Convert.ToByte(MathHelper.Clamp(Convert.ToSingle(Color.B), minValue, maxValue)), Color.A);
        }

        /// <summary>
        /// Same per-channel clamp as the byte overload, differing only in the type of the bounds.
        /// </summary>
        public static Color Clamp(Color Color, int minValue, int maxValue)
        {
            return new Color(
                Convert.ToByte(MathHelper.Clamp(Convert.ToSingle(Color.R), minValue, maxValue)),
                Convert.ToByte(MathHelper.Clamp(Convert.ToSingle(Color.G), minValue, maxValue)),
                Convert.ToByte(MathHelper.Clamp(Convert.ToSingle(Color.B), minValue, maxValue)), Color.A);
        }

        public static Color Clamp(Color Color, float minValue, float maxValue)
        {
            return new Color(
                Convert.ToByte(MathHelper.Clamp(Convert.ToSingle(Color.R), minValue, maxValue)),
                Convert.ToByte(MathHelper.Clamp(Convert.ToSingle(Color.G), minValue, maxValue)),
                Convert.ToByte(MathHelper.Clamp(Convert.ToSingle(Color.B), minValue, maxValue)), Color.A);
        }

        /// <summary>
        /// Treats the source as premultiplied: dividing each channel by its alpha recovers the
        /// straight value as a 0..1 fraction, which is then multiplied by the new alpha fraction
        /// and passed to the float constructor. Example: (100, 50, 0, 200) with AlphaValue 255
        /// gives r = 0.5, so red ends near half of 255.
        /// </summary>
        public static Color AlphaChange(Color SourceColor, byte AlphaValue)
        {
            float r = (float)SourceColor.R / (float)SourceColor.A; float g = (float)SourceColor.G / (float)SourceColor.A;
            float b = (float)SourceColor.B / (float)SourceColor.A; float a = (float)SourceColor.A / (float)SourceColor.A;
            float vAlpha = (float)AlphaValue / 255;

            return new Color(r * vAlpha, g * vAlpha, b * vAlpha, vAlpha);
        }

        /// <summary>
        /// Adds the same amount to every channel so that the largest reaches 255 while the gaps
        /// between channels stay the same. Example: (100, 200, 50) gives max 200, adds 55 and
        /// returns (155, 255, 105); no channel can exceed 255.
        /// </summary>
        public static Color Enlighten(Color source)
        {
            int max = source.R;
            if (source.G > max)
                max = source.G;
            if (source.B > max)
                max = source.B;
            
            max = 255 - max;
            return new Color((byte)(source.R + max), (byte)(source.G + max), (byte)(source.B + max), source.A);
        }

        public static Color Desaturate(Color color)
        {
            byte gray = DesaturateGray(color);
            return new Color(gray, gray, gray, color.A);
        }

        /// <summary>
        /// Luma with the 0.299/0.587/0.114 weights, truncated. Pure red (255, 0, 0) gives 76.
        /// </summary>
        public static byte DesaturateGray(Color color)
        {
            return (byte)((color.R * 0.299f) + (color.G * 0.587f) + (color.B * 0.114f));
        }

        /// <summary>
        /// Creates a new Color from cylindrical coordinates.
        /// </summary>
        /// <param name="h">Hue double between 0..1</param>
        /// <param name="s">Saturation double between 0..1</param>
        /// <param name="l">Lightness double between 0..1</param>
        public static Color FromHSL(float h, float s, float l)
        {
            double[] temp = new double[3];

            double hd = (double)h;
            double sd = (double)s;
            double ld = (double)l;

            // Zero saturation is grey: every channel equals the lightness.
            if (sd.Equals(0.0))
                temp[0] = temp[1] = temp[2] = ld;
            else
            {
                // t2 and t1 are the upper and lower channel bounds for this lightness and
                // saturation; the channels are read at hue offsets of +1/3, 0 and -1/3.
                var t2 = (ld < 0.5) ? ld * (1.0 + sd) : (ld + sd) - (ld * sd);
                var t1 = 2.0 * ld - t2;

                temp[0] = hd + (1.0 / 3.0);
                temp[1] = hd;
                temp[2] = hd - (1.0 / 3.0);

                for (byte i = 0; i < 3; i++)
                {
                    // Wraps each offset hue back into 0..1, then picks one of four pieces: a
                    // rising ramp, the flat top t2, a falling ramp or the floor t1. Example: h 0,
                    // s 1, l 0.5 gives t2 1 and t1 0; red at 1/3 takes t2, green at 0 takes the
                    // ramp start 0, and blue at 2/3 takes t1, which yields pure red.
                    temp[i] = (temp[i] < 0.0) ? temp[i] + 1.0 : ((temp[i] > 1.0) ? temp[i] - 1.0 : temp[i]);

                    if ((temp[i] * 6.0) < 1.0)
                        temp[i] = t1 + (t2 - t1) * 6.0 * temp[i];
                    else if ((temp[i] * 2.0) < 1.0)
                        temp[i] = t2;
                    else if ((temp[i] * 3.0) < 2.0)
                        temp[i] = (t1 + (t2 - t1) * ((2.0 / 3.0) - temp[i]) * 6.0);
                    else
                        temp[i] = t1;
                }
            } return new Color((byte)(temp[0] * 255.0), (byte)(temp[1] * 255.0), (byte)(temp[2] * 255.0));
        }

        /// <summary>
        /// Creates a new color from ARGB int value.
        /// </summary>
        public static Color FromARGB(long arbg)
        {
            // Unpacks alpha from bits 24..31 and red, green and blue from the bytes below it, in
            // that order. Example: 0x80FF0000 gives a 0x80 and r 0xFF.
            byte r = ((byte)((arbg >> 16) & 0xFF));
            byte g = ((byte)((arbg >> 8) & 0xFF));
            byte b = ((byte)(arbg & 0xFF));
            byte a = ((byte)((arbg >> 24) & 0xFF));

            return new Color(r, g, b, a);
        }

        /// <summary>
        /// Convert a hex string to color, requires either: #FFF, #FFFFFF, FFF, FFFFFF
        /// </summary>
        public static Color FromHex(string color)
        {
            // The leading '#' is stripped only at lengths 7 and 4, so that the code below sees 6
            // or 3 digits. Any non-hex character makes int.Parse throw FormatException.
            if (color.Length == 7 || color.Length == 4)
            {
                if (color[0] == '#') color = color.Substring(1);
            }

            if (color.Length == 6) //#FFFFFF
            {
                int R = int.Parse(color.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                int G = int.Parse(color.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                int B = int.Parse(color.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

                return new Color(R, G, B);
            }
            else if (color.Length == 3) //#FFF
            {
                // Each short digit is multiplied by 17, so "F80" gives (255, 136, 0).
                int R = int.Parse(color[0].ToString(), System.Globalization.NumberStyles.HexNumber) * 17;
                int G = int.Parse(color[1].ToString(), System.Globalization.NumberStyles.HexNumber) * 17;
                int B = int.Parse(color[2].ToString(), System.Globalization.NumberStyles.HexNumber) * 17;
                return new Color(R, G, B);
            }
            throw new Exception("color hex was not in the correct value, should be either: #FFF, #FFFFFF, FFF, FFFFFF");
        }

        public static Color Cool(int id)
        {
            // Non-negative ids cycle through the 21 entries. In C# a negative id keeps a negative
            // remainder, which falls through to default.
            id %= 21;
            switch (id)
            {
                case 0: return new Color(0x64, 0xb3, 0xf7);
                case 1: return new Color(0x6b, 0xe9, 0x49);
                case 2: return new Color(0xf1, 0xd9, 0x68);
                case 3: return new Color(0xf8, 0x70, 0x3a);
                case 4: return new Color(0xf8, 0x3a, 0x8f);
                case 5: return new Color(0xc1, 0x6c, 0xf7);
                case 6: return new Color(0x45, 0x74, 0xfb);
                case 7: return new Color(0x7e, 0xd7, 0xc7);
                case 8: return new Color(0x4a, 0xb2, 0x59);
                case 9: return new Color(0x9d, 0xc0, 0x25);
                case 10: return new Color(0xa9, 0x19, 0x0f);
                case 11: return new Color(0x9c, 0x0f, 0xa9);
                case 12: return new Color(0x44, 0x40, 0x96);
                case 13: return new Color(0x48, 0x8a, 0x51);
                case 14: return new Color(0xa0, 0x59, 0x0e);
                case 15: return new Color(0xa5, 0xcf, 0xe4);
                case 16: return new Color(0xeb, 0xa5, 0xdf);
                case 17: return new Color(0xa5, 0xdf, 0xeb);
                case 18: return new Color(0xc4, 0xeb, 0xa5);
                case 19: return new Color(0xeb, 0xcd, 0xa5);
                case 20: return new Color(0xda, 0xa5, 0xeb);
                default: return new Color(0xbe, 0xe4, 0xa5);
            }
        }

        /// <summary>
        /// Convert color to hex array.
        /// </summary>
        /// <param name="color">The color to convert from.</param>
        /// <returns>The hex string from a color. Length is 7.</returns>
        public static string ToHex32(this Color color)
        {
            // Writes each channel as two uppercase hex digits after an '&' prefix: (255, 136, 0)
            // becomes "&FF8800". Alpha is left out.
            return string.Format("&{0}{1}{2}", color.R.ToString("X2"), color.G.ToString("X2"), color.B.ToString("X2"));
        }

        /// <summary>
        /// Convert color to hex array.
        /// </summary>
        /// <param name="color">The color to convert from.</param>
        /// <returns>The hex string from a color. Length is 4.</returns>
        public static string ToHex16(this Color color)
        {
            // Integer division by 16 keeps only each channel's high nibble: (255, 136, 0) becomes
            // "#F80". FromHex multiplies each short digit back by 17, which gives (255, 136, 0)
            // again here but not for channels whose low nibble differs from the high one.
            return string.Format("#{0}{1}{2}", (color.R / 16).ToString("X"), (color.G / 16).ToString("X"), (color.B / 16).ToString("X"));
        }

        /// <summary>
        /// Retrieves the brightness of the color
        /// </summary>
        /// <returns>Value between 0..1</returns>
        public static float GetBrightness(this Color c)
        {
            // HSL lightness: the mean of the largest and smallest channel fractions, so (255, 0,
            // 0) gives 0.5.
            float r = (float)c.R / 255f; float g = (float)c.G / 255f; float b = (float)c.B / 255f;
            float max = r;
            float min = r;
            if (g > max)
                max = g;
            if (b > max)
                max = b;
            if (g < min)
                min = g;
            if (b < min)
                min = b;

            return (max + min) / 2;
        }

        /// <summary>
        /// Retrieves the hue of the color
        /// </summary>
        /// <returns>Value between 0..360</returns>
        public static float GetHue(this Color c)
        {
            // Returning early for grey also guarantees that delta below is non-zero.
            if (c.R == c.G && c.G == c.B)
                return 0; // 0 makes as good an UNDEFINED value as any

            float r = (float)c.R / 255.0f;
            float g = (float)c.G / 255.0f;
            float b = (float)c.B / 255.0f;

            float hue = 0.0f;
            float max = r;
            float min = r;

            if (g > max)
                max = g;
            if (b > max)
                max = b;

            if (g < min)
                min = g;
            if (b < min)
                min = b;

            float delta = max - min;

            // Picks the 60-degree sector by the largest channel. Example: (255, 128, 0) has red
            // largest with delta 1, so hue ≈ 0.502 * 60 ≈ 30.1.
            if (r == max)
                hue = (g - b) / delta;
            else if (g == max)
                hue = (2f + (b - r) / delta);
            else if (b == max)
                hue = (4f + (r - g) / delta);

            hue *= 60;

            // A red-dominant color with blue above green comes out negative: (255, 0, 128) gives
            // about -30.1, which becomes 329.9.
            if (hue < 0.0f)
                hue += 360.0f;
            return hue;
        }

        /// <summary>
        /// Retrieves the saturation of the color
        /// </summary>
        /// <returns>Value between 0..1</returns>
        public static float GetSaturation(this Color c)
        {
            float r = (float)c.R / 255.0f;
            float g = (float)c.G / 255.0f;
            float b = (float)c.B / 255.0f;

            float s = 0;
            float max = r;
            float min = r;

            if (g > max)
                max = g;
            if (b > max)
                max = b;

            if (g < min)
                min = g;
            if (b < min)
                min = b;

            // HSL saturation, whose denominator depends on lightness: up to 0.5 it is max + min,
            // above 0.5 it is 2 - max - min. Pure red gives (1 - 0) / (1 + 0) = 1.
            if (max == min)
                return s;
            else if ((max + min) / 2 <= 0.5)
                return (max - min) / (max + min);
            else
                return (max - min) / (2f - max - min);
        }

        /// <summary>
        /// GetHue returns degrees, so it is divided by 360 to match the 0..1 hue FromHSL expects.
        /// FromHSL returns an opaque color, so the previous alpha is replaced in all three setters.
        /// </summary>
        public static void SetBrightness(this ref Color c, float brightness)
        {
            c = FromHSL(c.GetHue() / 360f, c.GetSaturation(), brightness);
        }

        /// <param name="hue">Value between 0..360, as GetHue returns it</param>
        public static void SetHue(this ref Color c, float hue)
        {
            c = FromHSL(hue / 360f, c.GetSaturation(), c.GetBrightness());
        }

        public static void SetSaturation(this ref Color c, float saturation)
        {
            c = FromHSL(c.GetHue() / 360f, saturation, c.GetBrightness());
        }

        /// <summary>
        /// Retrieves the color in ARGB mode
        /// </summary>
        public static long GetArgb(this Color c)
        {
            // A << 24 is computed as an int and turns negative when alpha is 128 or more; the mask
            // drops the sign extension after widening to long, so the result stays in
            // 0..0xFFFFFFFF.
            return ((((c.R << 16) | (c.G << 8)) | c.B) | (c.A << 24)) & 0xffffffffL;
        }

        /// <summary>
        /// System.Drawing takes alpha first, then red, green and blue.
        /// </summary>
        public static System.Drawing.Color ToSystemColor(this Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// sets the color by converting ARGB to RGB values
        /// </summary>
        public static void SetARGB(this ref Color c, long arbg)
        {
            // Same bit layout as FromARGB and GetArgb, written into the color in place through the
            // ref receiver.
            c.R = ((byte)((arbg >> 16) & 0xFF));
            c.G = ((byte)((arbg >> 8) & 0xFF));
            c.B = ((byte)(arbg & 0xFF));
            c.A = ((byte)((arbg >> 24) & 0xFF));
        }
    }
}
