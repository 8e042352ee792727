using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace prirotra.Interface
{
    /// <summary>
    /// Shared look and fonts for controls; fonts are null until LoadContent runs, and Loaded
    /// reports that.
    /// </summary>
    public class ControlStyle
    {
        public Color BackColor { get; set; } = new Color(27, 27, 27);       // background color used for certain things
        public Color HoverColor { get; set; } = Color.DarkOliveGreen;       // when you hover over a control and it can be used
        public Color UseColor { get; set; } = new Color(10, 10, 10);        // when you select a control it turns to this color
        public Color DisabledColor { get; set; } = new Color(110, 50, 50);  // when a control is disabled
        public Color ForeColor { get; set; } = Color.White;                 // colour of text and pretty much everything else
        public Color HighlightColor { get; set; } = Color.Yellow;
        public string FontDefaultPath { get; set; } = "Fonts/default";      // font path of default font
        public string FontSmallPath { get; set; } = "Fonts/defaultsmall";   // font path of small font
        public string FontBigPath { get; set; } = "Fonts/defaultbig";       // font path of big font
        public SpriteFont FontDefault { get; set; }                         // the game's default font (mostly used for debug text)
        public SpriteFont FontSmall { get; set; }                           // game's small font (for smaller controls)
        public SpriteFont FontBig { get; set; }                             // game's large font (for larger controls)
        public int Padding { get; set; } = 4;                               // whitespace surrounding controls (internal)
        public int ScrollbarWidth { get; set; } = 8;
        public TimeSpan TooltipHoverLength { get; set; } = TimeSpan.FromMilliseconds(300);

        public bool Loaded { get; private set; }

        public virtual void DrawFilledBox(SpriteBatch sb, Rectangle rect, Color color)
        {
            sb.Draw(Globals.Pixel, rect, color);
        }
        /// <summary>
        /// Draws a 1 px outline inside the rectangle using four thin rectangles.
        /// </summary>
        public virtual void DrawBox(SpriteBatch sb, Rectangle r)
        {
            Color c = ForeColor;
            sb.Draw(Globals.Pixel, new Rectangle(r.X, r.Y, r.Width, 1), c);
            sb.Draw(Globals.Pixel, new Rectangle(r.X, r.Y, 1, r.Height), c);
            sb.Draw(Globals.Pixel, new Rectangle(r.X + r.Width - 1, r.Y, 1, r.Height), c);
            sb.Draw(Globals.Pixel, new Rectangle(r.X, r.Y + r.Height - 1, r.Width, 1), c);
        }
        /// <summary>
        /// Insets every side by Padding plus offset; e.g. a 100x50 rect with padding 4 gives 92x42.
        /// Large offsets can make the size negative.
        /// </summary>
        public Rectangle ApplyPadding(Rectangle rect, int offset = 0)
        {
            return new Rectangle(rect.X + Padding + offset, rect.Y + Padding + offset, rect.Width - (Padding + offset) * 2, rect.Height - (Padding + offset) * 2);
        }

        public void LoadContent(ContentManager content)
        {
            FontDefault = content.Load<SpriteFont>(FontDefaultPath);
            FontSmall = content.Load<SpriteFont>(FontSmallPath);
            FontBig = content.Load<SpriteFont>(FontBigPath);
            // Set last so Loaded only reports true once all three fonts are loaded.
            Loaded = true;
        }
    }
}
