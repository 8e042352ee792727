/*
 * Lays out a rich text string as glyph sprite instances inside a pixel area. It handles word
 * wrapping, tab stops, inline colour codes, inline child elements, an ellipsis on the last visible
 * line, right, centred or justified alignment, and optional vertical alignment or auto-height.
 * Build walks the characters once, tracking a pen whose Y grows more negative with each line, and
 * adds one sprite per glyph from the font's metric arrays. Each finished line is then shifted as a
 * block, starting from the sprite index where it began, together with the inserted children
 * recorded for it. Afterwards Build stores the content height and, when enabled, rebuilds the
 * shadow as a recoloured, offset copy of the glyph sprites.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace prirotra.Common.Draw2D
{
    class NewText2 : Element
    {
        /// <summary>
        /// Supplies per-glyph arrays (kerning, glyphWidth, glyphSize, croppingDataV4, glyphDataV4),
        /// all indexed by the character index from TryGetCharacterIndex, plus lineSpacingF and the
        /// texture.
        /// </summary>
        private ElementFont font;
        private TextHorizontalAlignment textAlign;
        private VerticalAlignment textVAlign;
        private Vector4 colour;
        /// <summary>
        /// Sprite indices where the current line may stretch (spaces and tabs) when justified; the
        /// list is created on the first justified build and cleared for each line.
        /// </summary>
        private List<int> spaces;
        private TextValue text;
        private bool cropText, sizeToVertical;
        /// <summary>
        /// Elements anchored at given character indices; Build places them at the pen and moves
        /// them along with their line.
        /// </summary>
        private TextChildren children;
        private SpriteElement
            sprite;

        /// <summary>
        /// Holds a copy of the glyph sprites in ShadowColor, shifted by ShadowOffset, and is
        /// rebuilt only when DrawShadow is set.
        /// </summary>
        private SpriteElement shadow;

        public Vector2 ShadowOffset = new Vector2(1f, -1f);
        public Vector4 ShadowColor = new Vector4(0, 0, 0, 1);


        /// <summary>
        /// When set, '&amp;RRGGBB' and '#RGB' change the glyph colour for the text that follows,
        /// and '#&amp;' restores the base colour; the codes themselves draw nothing.
        /// </summary>
        public bool ReadHexColors { get; set; }

        /// <summary>
        /// Height from the top of the first laid-out line to the bottom of the last: three lines at
        /// spacing 20 leave pos.Y at -40, giving 60.
        /// </summary>
        public float ContentHeight { get; private set; }

        public bool DrawShadow { get; set; }

        /// <summary>
        /// Rebuilds sprite from the current text for an area pixelArea wide and tall; without a
        /// font it returns before clearing, so the previous sprites remain.
        /// </summary>
        private void Build(Vector2 pixelArea)
        {
            if (font == null) return;
            sprite.SetTextureAndClear(font.textureValue);

            // Working colour changed by colour codes; its alpha is never changed, so it stays at
            // the base colour's alpha.
            Vector4 colourV = colour;
            Vector2 pos = new Vector2();
            bool firstletter = true;
            int charIndex;
            int dotIndex;
            // lastSpace, widthsection, widthPos and widthSectionStart record the last break point
            // (its sprite, character index, sprite count and pen X), so a wrap can move the
            // following word to the next line.
            int lastSpace = 0;
            // lastSpaceIndex and lastSpaceCharsIndex mark where the current line starts among the
            // sprites and the inserted children, so alignment moves only that line.
            int lastSpaceIndex = 0;
            int widthsection = 0;
            int widthPos = 0;
            int spriteCount = 0;
            int lastSprite = -1;
            float widthSectionStart = 0f;
            // Index of the '.' glyph used for the ellipsis, or -1 when the font has none, which
            // turns the ellipsis off.
            if (!font.TryGetCharacterIndex('.', out dotIndex)) dotIndex = -1;
            if (textAlign == TextHorizontalAlignment.Justified && spaces == null)
                spaces = new List<int>();

            StringBuilder chars = text.value;
            uint nextChildIndex = children.ResetInsertIndex();
            uint lastSpaceCharsIndex = 0;

            // Empty text or an area at most one pixel wide lays out nothing, but last-line
            // alignment, height, vertical alignment and shadow below still run.
            if (chars.Length > 0 && pixelArea.X > 1)
            {
                for (int c = 0; c < chars.Length; c++)
                {
                    // A child anchored at this character is placed at the pen, and the pen moves
                    // past it before the character itself is handled.
                    if (c == nextChildIndex)
                    {
                        float advanceX;
                        children.SetInsertedElementLayout(ref pos, out advanceX);
                        pos.X += advanceX;
                        nextChildIndex = children.GetNextInsertedIndex();
                    }

                    // With cropText, layout stops once another line would not fit the height; this
                    // returns from Build, so the last-line alignment, ContentHeight, vertical
                    // alignment and shadow steps below are skipped.
                    if (cropText && -pos.Y + font.lineSpacingF > pixelArea.Y)
                        return;

                    char character = chars[c];

                    if (ReadHexColors)
                    {
                        // Needs six characters after '&'; for example '&FF8000' gives about (1,
                        // 0.5, 0), and the loop increment then steps past the code.
                        if (character == '&' && c + 6 < chars.Length)
                        {
                            string hexTest = chars.ToString(c + 1, 6);
                            if (Regex.IsMatch(hexTest, @"\A\b[0-9a-fA-F]+\b\Z"))
                            {
                                byte
                                    r16 = (byte)int.Parse(hexTest.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
                                    g16 = (byte)int.Parse(hexTest.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
                                    b16 = (byte)int.Parse(hexTest.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                                c += 6;
                                colourV.X = (float)r16 / 255f;
                                colourV.Y = (float)g16 / 255f;
                                colourV.Z = (float)b16 / 255f;
                                continue;
                            }
                        }
                        else if (character == '#' && c + 3 < chars.Length)
                        {
                            // The reset shares the length test above, so '#&' is recognised only
                            // when at least three characters follow the '#'.
                            if (chars[c + 1] == '&')
                            {
                                colourV = colour;
                                c++;
                                continue;
                            }

                            // Each digit is scaled by 16, so 'F' gives 240 rather than 255, and
                            // '#F80' yields about (0.94, 0.5, 0).
                            string hexTest = chars.ToString(c + 1, 3);
                            if (Regex.IsMatch(hexTest, @"\A\b[0-9a-fA-F]+\b\Z"))
                            {
                                byte
                                    r16 = (byte)(int.Parse(hexTest[0].ToString(), System.Globalization.NumberStyles.HexNumber) * 16),
                                    g16 = (byte)(int.Parse(hexTest[1].ToString(), System.Globalization.NumberStyles.HexNumber) * 16),
                                    b16 = (byte)(int.Parse(hexTest[2].ToString(), System.Globalization.NumberStyles.HexNumber) * 16);
                                c += 3;
                                colourV.X = (float)r16 / 255f;
                                colourV.Y = (float)g16 / 255f;
                                colourV.Z = (float)b16 / 255f;
                                continue;
                            }
                        }
                    }

                    switch (character)
                    {
                        case '\r': continue;
                        // A line break shifts the finished line right by its free width (half of
                        // it, floored, when centred) and starts a new line at X 0, one
                        // lineSpacingF lower; a justified line ending here keeps its natural
                        // spacing.
                        case '\n':
                            if (textAlign == TextHorizontalAlignment.Right || textAlign == TextHorizontalAlignment.Centre)
                            {
                                Vector2 offset = new Vector2(pixelArea.X - pos.X, 0);
                                if (textAlign == TextHorizontalAlignment.Centre)
                                    offset.X *= 0.5f;
                                offset.X = (float)Math.Floor((double)offset.X);

                                for (int u = lastSpaceIndex; u < sprite.InstanceCount; u++)
                                {
                                    sprite.MoveSprite(u, ref offset);
                                }
                                children.MoveRange(ref offset, lastSpaceCharsIndex);
                            }
                            if (textAlign == TextHorizontalAlignment.Justified)
                                spaces.Clear();
                            firstletter = true;
                            pos.X = 0;
                            pos.Y -= font.lineSpacingF;
                            lastSpace = -1;
                            widthSectionStart = 0;
                            lastSpaceIndex = sprite.InstanceCount;
                            lastSpaceCharsIndex = children.GetInsertedCount();
                            continue;
                        // A tab moves to the next stop, with stops four space advances apart, even
                        // when already on a stop: with an advance of 5, pos.X 27 becomes 40 and 40
                        // becomes 60. If the font has no space glyph, the tab is ignored.
                        case '\t':
                            lastSpace = -1;

                            if (!font.TryGetCharacterIndex(' ', out charIndex)) continue;

                            Vector3 sizing = font.kerning[charIndex];

                            pos.X = (float)(Math.Floor((double)(pos.X / ((sizing.Y + sizing.Z) * 4))) + 1) * ((sizing.Y + sizing.Z) * 4);
                            
                            if (textAlign == TextHorizontalAlignment.Justified)
                                spaces.Add(sprite.InstanceCount);
                            continue;
                    }

                    // Spaces are recorded as stretch points by the index the next sprite will
                    // take.
                    if (character == ' ' && textAlign == TextHorizontalAlignment.Justified)
                        spaces.Add(sprite.InstanceCount);

                    // The first character after a line break or tab, and every character that is
                    // not a letter, digit or underscore, becomes the new break point that a wrap
                    // can rewind to.
                    if (lastSpace == -1 || (!char.IsLetterOrDigit(character) && character != '_'))
                    {
                        lastSpace = lastSprite;
                        widthsection = c;
                        widthPos = spriteCount;
                        widthSectionStart = pos.X;
                    }

                    // Characters the font lacks are skipped only after the break and stretch-point
                    // bookkeeping above.
                    if (!font.TryGetCharacterIndex(character, out charIndex)) continue;

                    Vector3 kerning = font.kerning[charIndex];

                    // The first glyph of a line may not start left of the line start.
                    if (firstletter)
                    {
                        kerning.X = Math.Max(kerning.X, 0f);
                    }

                    pos.X += kerning.X;

                    Vector4 crop = font.croppingDataV4[charIndex];

                    Vector2 temp;
                    // Only a visible glyph crossing the right edge triggers a wrap; whitespace may
                    // run past it.
                    if (!char.IsWhiteSpace(character) && pos.X + font.glyphWidth[charIndex] > pixelArea.X)
                    {
                        bool fits = false;
                        if (lastSpace != -1)
                        {
                            // Measures the rest of the word from here; the flag named fits becomes
                            // true when the break section plus the word is wider than the whole
                            // area, and in that case the word is split here instead of moved.
                            float length = 0;
                            for (int word = c; word < chars.Length; word++)
                            {
                                if (!char.IsLetterOrDigit(chars[word]) && chars[word] != '_') break;

                                int index = 0;
                                if (!font.TryGetCharacterIndex(chars[word], out index)) continue;
                                length += font.glyphWidth[index];

                                if (pos.X - widthSectionStart + length > pixelArea.X)
                                {
                                    fits = true;
                                    break;
                                }
                            }
                            // To move the word, its sprites since the break point are removed and
                            // the pen and character index rewind to that point; the last stretch
                            // point is dropped too.
                            if (!fits)
                            {
                                sprite.RemoveLastSprite(spriteCount - widthPos);

                                c = widthsection;
                                spriteCount = widthPos;
                                pos.X = widthSectionStart;
                                if (textAlign == TextHorizontalAlignment.Justified && spaces.Count > 0)
                                    spaces.RemoveAt(spaces.Count - 1);
                            }
                        }
                        // The completed line is shifted for right or centred alignment, as at a
                        // line break.
                        if (textAlign == TextHorizontalAlignment.Right || textAlign == TextHorizontalAlignment.Centre)
                        {
                            Vector2 offset = new Vector2(pixelArea.X - pos.X, 0);
                            if (textAlign == TextHorizontalAlignment.Centre)
                                offset.X *= 0.5f;
                            offset.X = (float)Math.Floor((double)offset.X);
                            offset.Y = (float)Math.Floor((double)offset.Y);

                            for (int u = lastSpaceIndex; u < sprite.InstanceCount; u++)
                            {
                                sprite.MoveSprite(u, ref offset);
                            }
                            children.MoveRange(ref offset, lastSpaceCharsIndex);
                        }
                        // Justifies the completed line by dividing its free width over the stretch
                        // points. Each sprite moves by the floored running total of the points at
                        // or before it, so 10 pixels over 4 points gives steps of 2, 5, 7 and 10.
                        // A share above 40 space advances becomes 0, so sparse lines keep normal
                        // spacing.
                        if (textAlign == TextHorizontalAlignment.Justified && spaces.Count > 0)
                        {
                            float diff = (pixelArea.X - pos.X) / ((float)spaces.Count);
                            float current = 0;
                            Vector2 offset = new Vector2(0, 0);

                            int caspaceindex;
                            if (font.TryGetCharacterIndex(' ', out caspaceindex))
                            {
                                Vector3 data = font.kerning[caspaceindex];
                                if (diff > (data.Y + data.Z) * 40)
                                    diff = 0;
                            }

                            int spaceIndex = 0;
                            for (int i = lastSpaceIndex; i < sprite.InstanceCount; i++)
                            {
                                if (spaceIndex != spaces.Count && i == spaces[spaceIndex])
                                {
                                    spaceIndex++;
                                    current += diff;
                                    offset.X = (float)Math.Floor((double)current);
                                }

                                sprite.MoveSprite(i, ref offset);
                                children.MoveRangeUptoIndex(ref offset, ref lastSpaceCharsIndex, i);

                            }
                            // Moves the line's remaining children up to the current character.
                            children.MoveRangeUptoIndex(ref offset, ref lastSpaceCharsIndex, c + 1);

                            spaces.Clear();
                        }
                        // The next line starts here, with the pen keeping only the non-negative
                        // lead of the current glyph.
                        lastSpaceIndex = sprite.InstanceCount;
                        pos.X = Math.Max(kerning.X, 0f);
                        pos.Y -= font.lineSpacingF;
                        widthSectionStart = 0;

                        // Stepping back lets the loop lay this character again on the new line,
                        // while whitespace at the break is left behind; a break recorded at '-'
                        // moves '-known' down as a whole.
                        if (!char.IsWhiteSpace(chars[c]))
                            c--;

                        lastSpaceCharsIndex = children.GetInsertedCount();
                    }
                    else
                    {
                        temp = pos;
                        // Ellipsis, not used with sizeToVertical: on the last line that fits (with
                        // spacing 20 and height 100, once -pos.Y exceeds 60), a glyph reaching the
                        // room for three dots at the right edge is replaced by three dots and
                        // layout ends.
                        if (!sizeToVertical && dotIndex != -1 && -pos.Y > pixelArea.Y - (font.lineSpacingF * 2f)
                            && pos.X + font.glyphWidth[charIndex] > pixelArea.X - (3 * font.glyphWidth[dotIndex]) && pixelArea.X > (3 * font.glyphWidth[dotIndex]))
                        {
                            crop = font.croppingDataV4[dotIndex];
                            kerning = font.kerning[dotIndex];

                            temp.Y -= (crop.Y + font.glyphSize[dotIndex].Y);
                            temp.X += crop.X;

                            for (int u = 0; u < 3; u++)
                            {
                                sprite.AddSprite(ref temp, ref font.glyphSize[dotIndex], ref colourV, ref font.glyphDataV4[dotIndex]);
                                spriteCount++;
                                temp.X += kerning.X + kerning.Y + kerning.Z;
                            }
                            // Jumping c to the end ends the loop while still running the alignment
                            // steps below.
                            c = chars.Length;
                            continue;
                        }
                        // The glyph is placed by its cropping offsets, with Y measured downward
                        // from the pen by the offset plus the glyph height.
                        temp.X += crop.X;
                        temp.Y -= crop.Y + font.glyphSize[charIndex].Y;

                        // The returned index becomes lastSprite, which the next break point
                        // records.
                        lastSprite = sprite.AddSprite(ref temp, ref font.glyphSize[charIndex], ref colourV, ref font.glyphDataV4[charIndex]);
                        spriteCount++;
                        firstletter = false;

                        pos.X += kerning.Y + kerning.Z;
                    }
                }
            }

            // The last line gets the same right or centre shift; a justified last line stays as
            // laid out.
            if (textAlign == TextHorizontalAlignment.Right || textAlign == TextHorizontalAlignment.Centre)
            {
                Vector2 offset = new Vector2(pixelArea.X - pos.X, 0);
                if (textAlign == TextHorizontalAlignment.Centre)
                    offset.X = (float)Math.Floor((double)(offset.X * .5f));
                offset.X = (float)Math.Floor((double)offset.X);

                for (int u = lastSpaceIndex; u < sprite.InstanceCount; u++)
                {
                    sprite.MoveSprite(u, ref offset);
                }
                children.MoveRange(ref offset, lastSpaceCharsIndex);
            }

            ContentHeight = font.lineSpacingF - pos.Y;

            // sizeToVertical sets the element height to the content height and takes the place of
            // vertical alignment.
            if(sizeToVertical)
            {
                Size = new Vector2(Size.X, font.lineSpacingF - pos.Y);
            }
            else
            if (textVAlign == VerticalAlignment.Centre || textVAlign == VerticalAlignment.Bottom)
            {
                // Bottom shifts everything by the whole free height in -Y, Centre by half, floored;
                // no shift when the text fills or exceeds the area.
                float pixelsAvailable = pixelArea.Y - (font.lineSpacingF - pos.Y);
                if (pixelsAvailable > 0)
                {
                    if (textVAlign == VerticalAlignment.Centre)
                        pixelsAvailable *= 0.5f;
                    pixelsAvailable = (float)Math.Floor((double)pixelsAvailable);
                    Vector2 offset = new Vector2(0, -pixelsAvailable);
                    offset.Y = (float)Math.Floor((double)offset.Y);
                    for (int u = 0; u < sprite.InstanceCount; u++)
                    {
                        sprite.MoveSprite(u, ref offset);
                    }
                    children.MoveRange(ref offset, 0);
                }
            }

            // The shadow copies the final glyph positions, so it is built only after every shift.
            if (DrawShadow)
            {
                shadow.SetTextureAndClear(font.textureValue);
                sprite.CopyInstancesTo(shadow);
                for (int i = 0; i < shadow.InstanceCount; i++)
                {
                    shadow.SetSpriteColour(i, ref ShadowColor);
                }
                shadow.OffsetAllElements(ShadowOffset);
            }
        }
    }
}
