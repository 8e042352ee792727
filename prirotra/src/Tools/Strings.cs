using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Tools
{
    public static class Strings
    {
        private static readonly string[] consonants = { "b", "d", "f", "g", "k", "l", "m", "n", "p", "r", "s", "t", "v", "z", "ch", "sh", "th" };
        private static readonly string[] vowels = { "a", "e", "i", "o", "u", "ai", "ou" };

        /// <summary>
        /// A pronounceable name of two or three syllables with a capital first letter, e.g. "Tomira".
        /// </summary>
        public static string RandomName()
        {
            var sb = new StringBuilder();
            int syllables = Rnd.Int(2, 4);
            for (int i = 0; i < syllables; i++)
            {
                sb.Append(Rnd.FromList(consonants));
                sb.Append(Rnd.FromList(vowels));
            }
            sb[0] = char.ToUpperInvariant(sb[0]);
            return sb.ToString();
        }

        /// <summary>
        /// Keeps only the last rows lines of the text.
        /// </summary>
        public static string CutRows(string text, int rows)
        {
            var lines = text.Split('\n');
            if (lines.Length <= rows)
                return text;
            return string.Join("\n", lines, lines.Length - rows, rows);
        }

        public static string ScreenResolution(int width, int height)
        {
            return width + "x" + height;
        }

        /// <summary>
        /// Writes the text into sb with a line break before each word that would pass the width of
        /// bounds; the text's own line breaks stay. A single word wider than bounds keeps its own
        /// line.
        /// </summary>
        public static void WrapWord(string text, StringBuilder sb, SpriteFont font, Rectangle bounds, float scale)
        {
            float spaceWidth = font.MeasureString(" ").X * scale;
            var lines = text.Split('\n');
            for (int l = 0; l < lines.Length; l++)
            {
                if (l > 0)
                    sb.Append('\n');
                float width = 0;
                var words = lines[l].Split(' ');
                for (int w = 0; w < words.Length; w++)
                {
                    float wordWidth = font.MeasureString(words[w]).X * scale;
                    if (w > 0)
                    {
                        if (width + spaceWidth + wordWidth > bounds.Width)
                        {
                            sb.Append('\n');
                            width = 0;
                        }
                        else
                        {
                            sb.Append(' ');
                            width += spaceWidth;
                        }
                    }
                    sb.Append(words[w]);
                    width += wordWidth;
                }
            }
        }

        /// <summary>
        /// Turns a position relative to the text's top left into an index into text. The row comes
        /// from lineHeight; the column is first estimated from avgCharWidth, then corrected by
        /// measuring the line with the font. With nearestGap the index is the gap between
        /// characters nearest the position (a caret), otherwise the character under it. Positions
        /// outside the text snap to the nearest row and to the line ends. row and column (0-based)
        /// and the row's text are given out as well.
        /// </summary>
        public static int CursorIndex(string text, SpriteFont font, Vector2 position, float lineHeight, float avgCharWidth, bool nearestGap, out int row, out int column, out string line)
        {
            var lines = text.Split('\n');
            row = MathHelper.Clamp((int)Math.Floor(position.Y / lineHeight), 0, lines.Length - 1);
            line = lines[row];

            int col = MathHelper.Clamp((int)(position.X / avgCharWidth), 0, line.Length);
            while (col > 0 && font.MeasureString(line.Substring(0, col)).X > position.X)
                col--;
            while (col < line.Length && font.MeasureString(line.Substring(0, col + 1)).X <= position.X)
                col++;
            // Now the position lies between the ends of the first col and col + 1 characters.
            if (nearestGap && col < line.Length)
            {
                float left = font.MeasureString(line.Substring(0, col)).X;
                float right = font.MeasureString(line.Substring(0, col + 1)).X;
                if (position.X - left > right - position.X)
                    col++;
            }
            column = col;

            int index = col;
            for (int i = 0; i < row; i++)
                index += lines[i].Length + 1;
            return index;
        }
    }
}
