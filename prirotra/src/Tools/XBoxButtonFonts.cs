/*
 * Constants run through consecutive characters from space upward, one per button, so a font whose
 * glyphs follow that order draws each button from its string.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Tools
{
    /// <summary>
    /// A list of strings for XBox SpriteFonts that represent their buttons
    /// </summary>
    public class XBoxButtonFonts
    {
        public const string LeftThumb = " ";
        public const string DPad = "!";
        /// <summary>
        /// The quote character is escaped so the literal holds a single double-quote.
        /// </summary>
        public const string RightThumb = "\"";
        public const string Back = "#";
        public const string Guide = "$";
        public const string Start = "%";
        public const string X = "&";
        public const string A = "'";
        public const string Y = "(";
        public const string B = ")";
        public const string RightShoulder = "*";
        public const string RightTrigger = "+";
        public const string LeftTrigger = ",";
        public const string LeftShoulder = "-";
    }
}
