    /*
     * Runs full-screen post-processing passes (bloom, refraction, color correction, scanlines and
     * ripples) over each Frame's render target, using effects loaded once at startup. The nested
     * Component loads the effects and a SpriteBatch, and on each update gives every frame a
     * TargetSet of scratch render targets that matches its viewport size, disposing sets that no
     * frame holds any more. Each Apply method first copies frame.RenderTarget into one of those
     * scratch targets, then draws it back into frame.RenderTarget through an effect, because a
     * target cannot be read while it is bound for drawing. All of this runs on static state (Game,
     * sb, the effects, the target list and a vertex buffer), so the Component must be constructed,
     * loaded and updated before any Apply call. Settings structs, presets and their Lerp methods
     * give named, blendable parameter sets.
     */
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    namespace prirotra
    {
        using prirotra.Tools;

        /// <summary>
        /// Holds all post-processing state statically, so one game instance drives every effect and
        /// helper here.
        /// </summary>
        public static class Shaders
        {
            /// <summary>
            /// Ties this static class to the game lifecycle; its constructor supplies the device
            /// owner, LoadContent the effects, and Update the per-frame scratch targets.
            /// </summary>
            public class Component : GComponent
            {
                public Component(GameBase game)
                    : base(game)
                {
                    // Stored statically for TargetSet and the draw helpers; creating a second
                    // Component replaces it for every caller.
                    Shaders.Game = game;
                }

                public override void LoadContent()
                {
                    // The shared SpriteBatch used by every DrawFullscreenQuad overload; Apply
                    // calls made before LoadContent would find it unset.
                    sb = new SpriteBatch(Game.gd);
                    var Content = Game.Content;
                    // Effects are loaded by asset name; the parameter names set further down must
                    // match parameters declared in these effects.
                    BloomExtractEffect = Content.Load<Effect>("Shaders/BloomExtract");
                    BloomCombineEffect = Content.Load<Effect>("Shaders/BloomCombine");
                    GaussianBlurEffect = Content.Load<Effect>("Shaders/GaussianBlur");
                    RefractionEffect = Content.Load<Effect>("Shaders/Refraction");
                    ColorCorrectionEffect = Content.Load<Effect>("Shaders/ColorCorrection");
                    ScanlinesEffect = Content.Load<Effect>("Shaders/Scanlines");
                    RippleEffect = Content.Load<Effect>("Shaders/Ripple");

                    base.LoadContent();
                }

                public override void Update(GTime gt)
                {
                    // Scratch targets are only managed while some post-processing is set on the
                    // game; otherwise existing sets are left as they are.
                    if (Game.PostProcessing != null || Game.PostProcessingFinal != null)
                    {
                        // Mark-and-sweep: clear every mark, mark the set held by each live frame,
                        // then dispose whatever stayed unmarked.
                        foreach (var t in targets)
                            t.Used = false;
                        foreach (var f in Game.Frames)
                        {
                            var vp = f.Viewport;

                            // A new set is built when the frame has none or its viewport changed
                            // size; e.g. a viewport going from 1280x720 to 1920x1080 fails 1280 !=
                            // 1920, gets a fresh set, and its old set, now held by no frame, is
                            // disposed by the sweep below.
                            if (f.PostProcessingTargets == null ||
                                f.PostProcessingTargets.Width != vp.Width ||
                                f.PostProcessingTargets.Height != vp.Height)
                            {
                                var targetset = new TargetSet(vp.Width, vp.Height);
                                f.PostProcessingTargets = targetset;
                                targets.Add(targetset);
                            }

                            f.PostProcessingTargets.Used = true;
                        }
                        // Walks backwards so RemoveAt does not shift entries that have not been
                        // visited yet.
                        for (int i = targets.Count - 1; i >= 0; i--)
                        {
                            if (!targets[i].Used)
                            {
                                targets[i].Dispose();
                                targets.RemoveAt(i);
                            }
                        }
                    }
                    base.Update(gt);
                }
            }

            /// <summary>
            /// Parameter bundle for ApplyBloom; a null Sampler means LinearClamp is used for
            /// texture slot 1 during the combine pass.
            /// </summary>
            public struct BloomSettings
            {
                public float Threshold;
                public float Blur;
                public float BloomIntensity;
                public float BaseIntensity;
                public float BloomSaturation;
                public float BaseSaturation;
                public float Contrast;
                public SamplerState Sampler;

                /// <summary>
                /// Defaults equal the Default preset; note that new BloomSettings() with no
                /// arguments on this struct zero-initialises every field instead of using these
                /// defaults.
                /// </summary>
                public BloomSettings(float threshold = 0.25f, float blur = 4, float bloomIntensity = 1.25f,
                    float baseIntensity = 1, float bloomSaturation = 1, float baseSaturation = 1, float contrast = 1, SamplerState sampler = null)
                {
                    this.Threshold = threshold;
                    this.Blur = blur;
                    this.BloomIntensity = bloomIntensity;
                    this.BaseIntensity = baseIntensity;
                    this.BloomSaturation = bloomSaturation;
                    this.BaseSaturation = baseSaturation;
                    this.Contrast = contrast;
                    this.Sampler = sampler;
                }

                /// <summary>
                /// Interpolates each field with MathHelper.Lerp, which does not clamp, so phase 0
                /// gives a, 1 gives b, and values outside 0..1 extrapolate; e.g. Threshold 0.25 and
                /// 0.5 at phase 0.5 gives 0.375. Sampler is not carried over, so the result always
                /// has a null Sampler.
                /// </summary>
                public static BloomSettings Lerp(BloomSettings a, BloomSettings b, float phase)
                {
                    return new BloomSettings(
                        MathHelper.Lerp(a.Threshold, b.Threshold, phase),
                        MathHelper.Lerp(a.Blur, b.Blur, phase),
                        MathHelper.Lerp(a.BloomIntensity, b.BloomIntensity, phase),
                        MathHelper.Lerp(a.BaseIntensity, b.BaseIntensity, phase),
                        MathHelper.Lerp(a.BloomSaturation, b.BloomSaturation, phase),
                        MathHelper.Lerp(a.BaseSaturation, b.BaseSaturation, phase),
                        MathHelper.Lerp(a.Contrast, b.Contrast, phase)
                    );
                }

                /// <summary>
                /// Instance shorthand for the static Lerp with this value as the start point.
                /// </summary>
                public BloomSettings Lerp(BloomSettings with, float phase)
                {
                    return Lerp(this, with, phase);
                }
            }

            /// <summary>
            /// Parameter bundle for ApplyColorCorrection; the default values match the Dramatic
            /// preset except brightness, 0.25 here against 0.28 there.
            /// </summary>
            public struct ColorCorrectionSettings
            {
                public float Brightness;
                public float Contrast;
                public float Saturation;
                public float Hue;

                public ColorCorrectionSettings(float brightness = 0.25f, float contrast = 1.42f,
                    float saturation = 0.00f, float hue = 0.05f)
                {
                    this.Brightness = brightness;
                    this.Contrast = contrast;
                    this.Saturation = saturation;
                    this.Hue = hue;
                }

                /// <summary>
                /// Field-by-field interpolation like BloomSettings.Lerp; e.g. Hue from 0 to 180 at
                /// phase 0.25 gives 45.
                /// </summary>
                public static ColorCorrectionSettings Lerp(ColorCorrectionSettings a, ColorCorrectionSettings b, float phase)
                {
                    return new ColorCorrectionSettings(
                        MathHelper.Lerp(a.Brightness, b.Brightness, phase),
                        MathHelper.Lerp(a.Contrast, b.Contrast, phase),
                        MathHelper.Lerp(a.Saturation, b.Saturation, phase),
                        MathHelper.Lerp(a.Hue, b.Hue, phase)
                    );
                }

                public ColorCorrectionSettings Lerp(ColorCorrectionSettings with, float phase)
                {
                    return Lerp(this, with, phase);
                }
            }

            /// <summary>
            /// Keys for BloomPresets; each member has an entry there, but the dictionary is public
            /// and writable, and a removed key makes ApplyBloom(frame, preset) throw
            /// KeyNotFoundException.
            /// </summary>
            public enum BloomPreset
            {
                Default,
                Soft,
                Desatured,
                Saturated,
                Blurry,
                Subtle,
                StrongBW,
                StrongSat,
                Subtle2,
            };

            /// <summary>
            /// Arguments run threshold, blur, bloomIntensity, baseIntensity, bloomSaturation,
            /// baseSaturation, contrast; no preset sets a sampler, so all combine with LinearClamp.
            /// </summary>
            public static Dictionary<BloomPreset, BloomSettings> BloomPresets = new Dictionary<BloomPreset, BloomSettings> {
            { BloomPreset.Default,    new BloomSettings(0.25f, 4, 1.25f, 1, 1, 1, 1) },
            { BloomPreset.Soft,       new BloomSettings(0, 3, 1, 1, 1, 1, 1) },
            { BloomPreset.Desatured,  new BloomSettings(0, 0, 0, .3f , 0, 0, 1.8f) },
            { BloomPreset.Saturated,  new BloomSettings(0.25f, 4, 2, 1, 2, 0, 1) },
            { BloomPreset.Blurry,     new BloomSettings(0, 2, 1, 0.1f, 1, 1, 1) },
            { BloomPreset.Subtle,     new BloomSettings(0.5f, 2, 1, 1, 1, 1, 1) },
            { BloomPreset.StrongBW,   new BloomSettings(0,0,0,.3f,0,0,5.5f) },
            { BloomPreset.StrongSat,  new BloomSettings(.95f, 10, .94f, 1f, 1f, .82f, 1.45f) },
            { BloomPreset.Subtle2,    new BloomSettings(.43f, 1.84f, .26f, .42f, -.16f, .92f, 1.99f) },
            };

            /// <summary>
            /// Keys for ColorCorrectionPresets; every member has an entry there.
            /// </summary>
            public enum ColorCorrectionPreset
            {
                Dramatic,
                BlackWhite,
                Saturated,
                Inverted,
                InvertedBW,
                ShiftedColors,
                Off,
            }

            /// <summary>
            /// Arguments run brightness, contrast, saturation, hue.
            /// </summary>
            public static Dictionary<ColorCorrectionPreset, ColorCorrectionSettings> ColorCorrectionPresets = new Dictionary<ColorCorrectionPreset, ColorCorrectionSettings> {
            { ColorCorrectionPreset.Dramatic,     new ColorCorrectionSettings(.28f, 1.42f, 0.00f, 0.05f) },
            { ColorCorrectionPreset.BlackWhite,   new ColorCorrectionSettings(0, 0, 0, 0) },
            { ColorCorrectionPreset.Saturated,    new ColorCorrectionSettings(0, 1, 1.6f, 0) },
            { ColorCorrectionPreset.Inverted,     new ColorCorrectionSettings(0, 1, -1, 0) },
            { ColorCorrectionPreset.InvertedBW,   new ColorCorrectionSettings(0, -2, 0, 0) },
            { ColorCorrectionPreset.ShiftedColors,new ColorCorrectionSettings(0, 0, 1, 180) },
            { ColorCorrectionPreset.Off,          new ColorCorrectionSettings(0, 0, 1, 0) },
            };

            /// <summary>
            /// One ripple for ApplyRipple; its fields go straight into the effect parameters, and
            /// Position also centres the quad drawn for it.
            /// </summary>
            public class Ripple
            {
                public Vector2 Position;
                public float Phase;
                public float Width;
                public float Strength;
            }

            /// <summary>
            /// Set by the Component constructor; sb is set in LoadContent.
            /// </summary>
            private static GameBase Game;
            private static SpriteBatch sb;

            /// <summary>
            /// Public so callers can read or adjust effect parameters; each Apply method overwrites
            /// the parameters it uses before drawing.
            /// </summary>
            public static Effect BloomExtractEffect;
            public static Effect BloomCombineEffect;
            public static Effect GaussianBlurEffect;
            public static Effect RefractionEffect;
            public static Effect ColorCorrectionEffect;
            public static Effect ScanlinesEffect;
            public static Effect RippleEffect;

            /// <summary>
            /// Unpacks the struct, including its Sampler, into the full ApplyBloom overload.
            /// </summary>
            public static void ApplyBloom(Frame frame, BloomSettings settings)
            {
                ApplyBloom(frame, settings.Threshold, settings.Blur, settings.BloomIntensity, settings.BaseIntensity,
                    settings.BloomSaturation, settings.BaseSaturation, settings.Contrast, settings.Sampler);
            }

            public static void ApplyBloom(Frame frame, BloomPreset preset)
            {
                var settings = BloomPresets[preset];
                ApplyBloom(frame, settings);
            }

            /// <summary>
            /// Extracts bright pixels into half-size Half1, blurs them horizontally into Half2 and
            /// vertically back into Half1, copies the original into Full, then draws Half1 into the
            /// frame's own target through the combine effect, which reads the original from texture
            /// slot 1.
            /// </summary>
            public static void ApplyBloom(Frame frame, float threshold, float blur, float bloomIntensity,
                float baseIntensity, float bloomSaturation, float baseSaturation, float contrast, SamplerState sampler = null)
            {
                // The frame's target is both the source of the first and fourth passes and the
                // final destination, so the original must be copied to Full before the combine
                // pass overwrites it.
                var baseTexture = frame.RenderTarget;
                // Slot 1's sampler is swapped only for the combine pass and restored at the end,
                // so later drawing keeps its previous sampler.
                var oldSampler = Game.GraphicsDevice.SamplerStates[1];
                Game.GraphicsDevice.SamplerStates[1] = sampler ?? SamplerState.LinearClamp;

                // extract all pixels exceeding the threshold to a render target
                BloomExtractEffect.Parameters["BloomThreshold"].SetValue(threshold);
                // Half1 is half size, and the texture is stretched to the destination's size, so
                // this pass also downsamples, e.g. 1280x720 into 640x360.
                DrawFullscreenQuad(
                    baseTexture,
                    frame.PostProcessingTargets.Half1, BloomExtractEffect
                );

                // apply a two-pass Gaussian blur
                SetBlurEffectParameters((1.0f / frame.PostProcessingTargets.Half1.Width), 0, blur);
                // The step of 1/width is one texel in texture coordinates, e.g. 1/640 = 0.0015625
                // for a 640-wide target.
                DrawFullscreenQuad(
                    frame.PostProcessingTargets.Half1,
                    frame.PostProcessingTargets.Half2, GaussianBlurEffect
                );

                // Vertical pass back into Half1; Half1 and Half2 have the same size, so Half1's
                // height gives the right step for Half2.
                SetBlurEffectParameters(0, 1.0f / frame.PostProcessingTargets.Half1.Height, blur);
                DrawFullscreenQuad(
                    frame.PostProcessingTargets.Half2,
                    frame.PostProcessingTargets.Half1, GaussianBlurEffect
                );

                // Plain copy with no effect, so the original can be sampled while the frame's
                // target is bound for the combine pass.
                DrawFullscreenQuad(
                    baseTexture,
                    frame.PostProcessingTargets.Full, null
                );

                // Unbinds Full so it can be assigned as an input texture on the next lines.
                Game.GraphicsDevice.SetRenderTarget(null);

                var bp = BloomCombineEffect.Parameters;

                // set parameters
                bp["BloomIntensity"].SetValue(bloomIntensity);
                bp["BaseIntensity"].SetValue(baseIntensity);
                bp["BloomSaturation"].SetValue(bloomSaturation);
                bp["BaseSaturation"].SetValue(baseSaturation);
                bp["Contrast"].SetValue(contrast);

                // Slot 1 holds the original for the combine effect; the SpriteBatch draw supplies
                // Half1 as slot 0, and the combine call first clears the frame's target to black,
                // then stretches Half1 back up to full size.
                Game.GraphicsDevice.Textures[1] = frame.PostProcessingTargets.Full;

                // combine the original image with the bloom image, by drawing a quad to the back buffer using the combine effect
                DrawFullscreenQuad(frame.PostProcessingTargets.Half1, baseTexture, BloomCombineEffect, true);

                // Restores the sampler saved at the start.
                Game.GraphicsDevice.SamplerStates[1] = oldSampler;

            }

            /// <summary>
            /// Fills the blur effect's weight and offset arrays, sized by the effect's
            /// SampleWeights element count: index 0 is the centre tap, and each pair (2i+1, 2i+2)
            /// holds matching positive and negative taps; with 15 elements, the centre plus 7 pairs
            /// fill every slot.
            /// </summary>
            private static void SetBlurEffectParameters(float dx, float dy, float blur)
            {
                // Look up the sample weight and offset effect parameters.
                EffectParameter weightsParameter, offsetsParameter;

                weightsParameter = GaussianBlurEffect.Parameters["SampleWeights"];
                offsetsParameter = GaussianBlurEffect.Parameters["SampleOffsets"];

                // The offsets array uses the same length, so SampleOffsets is assumed to have as
                // many elements as SampleWeights.
                var size = weightsParameter.Elements.Count;
                var weights = new float[size];
                var offsets = new Vector2[size];

                // The first sample always has a zero offset.
                weights[0] = ComputeGaussian(0, blur);
                offsets[0] = new Vector2(0);

                // Maintain a sum of all the weighting values.
                float totalWeights = weights[0];

                // Add pairs of additional sample taps, positioned
                // along a line in both directions from the center.
                for (int i = 0; i < size / 2; i++)
                {
                    // Store weights for the positive and negative taps
                    var weight = ComputeGaussian(i + 1, blur);
                    weights[i * 2 + 1] = weight;
                    weights[i * 2 + 2] = weight;
                    totalWeights += weight * 2;

                    // Gives 1.5, 3.5, 5.5 and so on texels from the centre; each tap sits midway
                    // between two texels, so a linear sampler blends both in one read.
                    var offset = i * 2 + 1.5f;
                    var delta = new Vector2(dx, dy) * offset;

                    offsets[i * 2 + 1] = delta;
                    offsets[i * 2 + 2] = -delta;
                }

                // Normalize the list of sample weightings, so they will always sum to one.
                for (int i = 0; i < weights.Length; i++)
                {
                    // After this the weights sum to one, so blurring neither brightens nor darkens
                    // the image, and the constant factor in ComputeGaussian cancels out; only the
                    // exponential term shapes the kernel.
                    weights[i] /= totalWeights;
                }

                // Tell the effect about our new filter settings.
                weightsParameter.SetValue(weights);
                offsetsParameter.SetValue(offsets);
            }

            /// <summary>
            /// Gaussian weight at distance n with blur acting as the deviation; e.g. blur 4 gives
            /// relative weights exp(0)=1, exp(-1/32)≈0.969 and exp(-4/32)≈0.882 for n = 0, 1, 2, so
            /// a larger blur flattens the curve and spreads the image further.
            /// </summary>
            private static float ComputeGaussian(float n, float blur)
            {
                return (float)((1.0 / Math.Sqrt(2 * Math.PI * blur)) *
                                Math.Exp(-(n * n) / (2 * blur * blur)));
            }

            /// <summary>
            /// Copies the frame into Full, then draws it back through the refraction effect with
            /// refractionImage in slot 1; crop grows the destination by crop pixels on every side,
            /// e.g. crop 10 on 1280x720 draws at (-10,-10) with size 1300x740, which pushes the
            /// image edges outside the frame.
            /// </summary>
            public static void ApplyRefraction(Frame frame, Texture2D refractionImage, float multiplier = 1, float panningX = 0, float panningY = 0, int crop = 0)
            {
                var baseImage = frame.RenderTarget;
                DrawFullscreenQuad(baseImage, frame.PostProcessingTargets.Full, null);
                // Unbinds Full before it is read as a texture; the following draw binds baseImage
                // again anyway.
                Game.GraphicsDevice.SetRenderTarget(baseImage);
                RefractionEffect.Parameters["Scroll"].SetValue(new Vector2(panningX, panningY));
                RefractionEffect.Parameters["Amount"].SetValue(multiplier);
                // Slot 1 carries the refraction image; Scroll and Amount set above control its
                // panning and strength.
                Game.GraphicsDevice.Textures[1] = refractionImage;
                DrawFullscreenQuad(
                    frame.PostProcessingTargets.Full,
                    baseImage, -crop, -crop, baseImage.Width + crop * 2, baseImage.Height + crop * 2,
                    RefractionEffect
                );
            }

            public static void ApplyColorCorrection(Frame frame, ColorCorrectionSettings settings)
            {
                ApplyColorCorrection(frame, settings.Brightness, settings.Contrast, settings.Saturation, settings.Hue);
            }

            /// <summary>
            /// Same copy-then-draw-back pattern as refraction: Full holds the original, and the
            /// frame's target receives the corrected image.
            /// </summary>
            public static void ApplyColorCorrection(Frame frame, float brightness, float contrast, float saturation, float hue)
            {
                var baseImage = frame.RenderTarget;
                DrawFullscreenQuad(baseImage, frame.PostProcessingTargets.Full, null);
                // Unbinds Full so it can be read by the next draw.
                Game.GraphicsDevice.SetRenderTarget(null);
                ColorCorrectionEffect.Parameters["Brightness"].SetValue(brightness);
                ColorCorrectionEffect.Parameters["Contrast"].SetValue(contrast);
                ColorCorrectionEffect.Parameters["Saturation"].SetValue(saturation);
                ColorCorrectionEffect.Parameters["Hue"].SetValue(hue);
                DrawFullscreenQuad(frame.PostProcessingTargets.Full, baseImage, ColorCorrectionEffect);
            }

            /// <summary>
            /// Copies the frame into the third-size target, e.g. 1280x720 into 426x240 after
            /// integer division, and the final draw stretches that back up, so the result is
            /// softened as well as scanlined.
            /// </summary>
            public static void ApplyScanlines(Frame frame, float strength = 0.25f, float scanlineStrength = 0.8f, float brightness = .2f, float contrast = 1, float pinch = 0)
            {
                var baseImage = frame.RenderTarget;
                DrawFullscreenQuad(baseImage, frame.PostProcessingTargets.Third, null);
                Game.GraphicsDevice.SetRenderTarget(null);
                // ScreenSize receives the full frame size, not the reduced size of Third.
                ScanlinesEffect.Parameters["ScreenSize"].SetValue(new Vector2(baseImage.Width, baseImage.Height));
                ScanlinesEffect.Parameters["Strength"].SetValue(strength);
                ScanlinesEffect.Parameters["Brightness"].SetValue(brightness);
                ScanlinesEffect.Parameters["Contrast"].SetValue(contrast);
                ScanlinesEffect.Parameters["ScanlineStrength"].SetValue(scanlineStrength);
                ScanlinesEffect.Parameters["Pinch"].SetValue(pinch);
                DrawFullscreenQuad(frame.PostProcessingTargets.Third, baseImage, ScanlinesEffect);
            }

            /// <summary>
            /// Copies the frame to Full, redraws it unchanged with pass 0, then draws each ripple
            /// with pass 1 as a fixed 200 by 200 quad around its Position, transformed by the
            /// supplied WorldViewProjection.
            /// </summary>
            public static void ApplyRipple(Frame frame, List<Ripple> ripples, Matrix World, Matrix View, Matrix Projection, Matrix WorldViewProjection, float width = 100, float strength = 1)
            {
                var baseImage = frame.RenderTarget;
                DrawFullscreenQuad(baseImage, frame.PostProcessingTargets.Full, null);
                Game.GraphicsDevice.SetRenderTarget(baseImage);

                // Set directly because DrawQuad draws raw vertices without a SpriteBatch, which
                // would otherwise bind the texture itself.
                Game.GraphicsDevice.Textures[0] = frame.PostProcessingTargets.Full;

                // Pass 0 copies the whole scene back: with an identity WVP the quad spans clip
                // space, so it covers the frame whatever the caller's matrices are.
                RippleEffect.Parameters["WVP"].SetValue(Matrix.Identity);
                RippleEffect.Techniques[0].Passes[0].Apply();
                DrawQuad(-1, -1, 1, 1);


                // Pass 1 receives the caller's matrices, so ripple positions are given in whatever
                // space those matrices transform from.
                RippleEffect.Parameters["WVP"].SetValue(WorldViewProjection);
                RippleEffect.Parameters["World"].SetValue(World);
                RippleEffect.Parameters["View"].SetValue(View);
                RippleEffect.Parameters["Projection"].SetValue(Projection);


                RippleEffect.Techniques[0].Passes[1].Apply();

                foreach (var ripple in ripples)
                {

                    RippleEffect.Parameters["Position"].SetValue(ripple.Position);
                    RippleEffect.Parameters["Width"].SetValue(ripple.Width);
                    RippleEffect.Parameters["Strength"].SetValue(ripple.Strength);
                    RippleEffect.Parameters["Phase"].SetValue(ripple.Phase);
                    // Applied again after the per-ripple values are set, so each ripple's
                    // parameters reach the device before its quad is drawn.
                    RippleEffect.Techniques[0].Passes[1].Apply();
                    // The quad spans 100 units each way from the centre whatever ripple.Width is,
                    // so a ripple that reaches further is cut off at the quad's edges.
                    DrawQuad(ripple.Position.X - 100, ripple.Position.Y - 100, ripple.Position.X + 100, ripple.Position.Y + 100);
                }


                // Leaves no target bound once the ripples are drawn.
                Game.GraphicsDevice.SetRenderTarget(null);
            }


            /// <summary>
            /// Scratch targets for one frame: Full at frame size, two half-size targets that bloom
            /// uses in turn, and a third-size target for scanlines. Width and Height read Full, so
            /// they are only usable until Dispose.
            /// </summary>
            public class TargetSet
            {
                public int Width { get { return Full.Width; } }
                public int Height { get { return Full.Height; } }

                public RenderTarget2D Full { get; private set; }
                public RenderTarget2D Half1 { get; private set; }
                public RenderTarget2D Half2 { get; private set; }
                public RenderTarget2D Third { get; private set; }

                public TargetSet(int w, int h)
                {
                    // Full copies the back buffer's format, depth and multisample settings; the
                    // smaller targets have no depth, and their sizes are truncated by integer
                    // division, e.g. 1281/2 = 640.
                    var pp = Shaders.Game.GraphicsDevice.PresentationParameters;
                    Full = new RenderTarget2D(Shaders.Game.GraphicsDevice, w, h, false, pp.BackBufferFormat, pp.DepthStencilFormat, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);
                    Half1 = new RenderTarget2D(Shaders.Game.GraphicsDevice, w / 2, h / 2, false, pp.BackBufferFormat, DepthFormat.None);
                    Half2 = new RenderTarget2D(Shaders.Game.GraphicsDevice, w / 2, h / 2, false, pp.BackBufferFormat, DepthFormat.None);
                    Third = new RenderTarget2D(Shaders.Game.GraphicsDevice, w / 3, h / 3, false, pp.BackBufferFormat, DepthFormat.None);
                }

                /// <summary>
                /// Guarded by Full, so a second call does nothing; all four targets are created and
                /// disposed together.
                /// </summary>
                public void Dispose()
                {
                    if (Full != null)
                    {
                        Full.Dispose();
                        Half1.Dispose();
                        Half2.Dispose();
                        Third.Dispose();
                        Third = Half2 = Full = Half1 = null;
                    }
                }

                /// <summary>
                /// Mark used by Component.Update: true for sets still held by a frame in the
                /// current pass.
                /// </summary>
                internal bool Used;
            }

            /// <summary>
            /// Every set Update has created and not yet disposed; Update's sweep is the only place
            /// sets are disposed.
            /// </summary>
            static List<TargetSet> targets = new List<TargetSet>();



            /// <summary>
            /// Binds the target, optionally clears it to black, and stretches the texture over the
            /// whole target, which is how the Apply methods scale between sizes.
            /// </summary>
            private static void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect, bool clear = false)
            {
                Game.GraphicsDevice.SetRenderTarget(renderTarget);

                if (clear)
                {
                    Game.GraphicsDevice.Clear(Color.Black);
                }

                // Draw the quad.
                DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height, effect);
            }

            /// <summary>
            /// Same as above but with an explicit destination rectangle, which may lie partly
            /// outside the target, as refraction's crop does.
            /// </summary>
            private static void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, int x, int y, int width, int height, Effect effect, bool clear = false)
            {
                Game.GraphicsDevice.SetRenderTarget(renderTarget);

                if (clear)
                {
                    Game.GraphicsDevice.Clear(Color.Black);
                }

                // Draw the quad.
                DrawFullscreenQuad(texture, x, y, width, height, effect);
            }
            /// <summary>
            /// Opaque blending replaces destination pixels outright; a null effect makes
            /// SpriteBatch use its default shading, which gives a plain copy.
            /// </summary>
            private static void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect)
            {
                sb.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
                sb.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
                sb.End();
            }
            private static void DrawFullscreenQuad(Texture2D texture, int x, int y, int width, int height, Effect effect)
            {
                sb.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
                sb.Draw(texture, new Rectangle(x, y, width, height), Color.White);
                sb.End();
            }

            /// <summary>
            /// One shared vertex buffer, overwritten by every DrawQuad call.
            /// </summary>
            static VertexPosition2[] vquad = new VertexPosition2[4];

            /// <summary>
            /// Fills the corners in strip order (min,max), (max,max), (min,min), (max,min), which
            /// makes two triangles covering the rectangle; the coordinates pass through whichever
            /// effect pass was applied last.
            /// </summary>
            private static void DrawQuad(float minX, float minY, float maxX, float maxY)
            {
                vquad[2] = new VertexPosition2(new Vector2(minX, minY));
                vquad[3] = new VertexPosition2(new Vector2(maxX, minY));
                vquad[1] = new VertexPosition2(new Vector2(maxX, maxY));
                vquad[0] = new VertexPosition2(new Vector2(minX, maxY));

                Game.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, vquad, 0, 2);
            }
        }
    }
