/*
 * A text label that draws a title with body text below it, hiding after a countdown that any
 * collision restarts.
 */
using System;
using Microsoft.Xna.Framework;
using prirotra.Game2D;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;
using Microsoft.Xna.Framework.Content;

namespace Ixnotor
{
    class InfoText : Entity
    {
        public string Title { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Counts the Draw calls left: 100 at start and after each collision, one less per shown
        /// Draw.
        /// </summary>
        public int DrawTime { get; set; }

        public InfoText(string title, string text)
            : base(false, 0, 0, false, true)
        {
            Title = title;
            // Turns a backslash followed by n into a real line break; Draw repeats this for text
            // set later.
            Text = text.Replace("\\n", "\n");
            DrawTime = 100;
        }

        public override void Load(ContentManager content)
        {
            // Draw uses this font, so Load must come first.
            font1 = content.Load<SpriteFont>("Fonts/font1");
            base.Load(content);
        }

        public override void OnCollision(physObj obj)
        {
            DrawTime = 100;

            base.OnCollision(obj);
        }

        SpriteFont font1;

        public override void Draw(SpriteBatch sb)
        {
            Text = Text.Replace("\\n", "\n");
            Title = Title.Replace("\\n", "\n");
            
            if (DrawTime > 0)
            {
                sb.DrawString(font1, Title, Position, Color.Gray);
                sb.DrawString(font1, Text, Position + new Vector2(0, 14), Color.Gray, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.8f);
                DrawTime--;
            }

            base.Draw(sb);
        }
    }
}
