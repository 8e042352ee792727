/*
 * Measures update and draw rates as moving averages over a fixed number of calls, and can draw
 * both in the top-right corner. Update is meant to be called once per logic tick and Draw once per
 * rendered frame, each recording its time in its own ring buffer. Showing the numbers needs the
 * constructor's SpriteBatch, a Font from LoadContent, and Show.
 */
#region using

using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using prirotra.Tools;

#endregion

namespace prirotra
{
    public class FrameCounter
    {
        #region properties, events, delegates
        public float UpdatesPerSecond
        {
            get;
            private set;
        }
        public float FramesPerSecond
        {
            get;
            private set;
        }
        public SpriteFont Font
        {
            get;
            set;
        }
        public string FontPath
        {
            get;
            set;
        } = "Fonts/default";
        public RegBool Show
        {
            get;
            set;
        } = new RegBool("ShowFPS", false);
        #endregion
        #region fields
        /// <summary>
        /// One timestamp slot per call in the averaging window; slots start at DateTime's default
        /// value, so the first rates after start-up are near zero.
        /// </summary>
        DateTime[] fpsUpdate;
        DateTime[] fpsDraw;

        int fpsUpdateI;
        int fpsDrawI;

        private SpriteBatch sb;
        #endregion
        #region ctor
        /// <summary>
        /// avarageLength must be at least 1, or the first Update or Draw indexes an empty array.
        /// </summary>
        public FrameCounter(int avarageLength = 30, SpriteBatch sb = null)
        {
            fpsUpdate = new DateTime[avarageLength];
            fpsDraw = new DateTime[avarageLength];
            this.sb = sb;
        }
        #endregion
        #region methods
        public void LoadContent(ContentManager content)
        {
            // Loading only when the compiled .xnb exists under the content root means a missing
            // font leaves Font null, and the display off, instead of throwing.
            if (File.Exists(Path.Combine(content.RootDirectory, FontPath + ".xnb")))
            {
                Font = content.Load<SpriteFont>(FontPath);
            }
        }
        public void Update()
        {
            fpsUpdateI++;
            if (fpsUpdateI >= fpsUpdate.Length)
            {
                fpsUpdateI = 0;
            }
            // The slot just reached still holds the time from avarageLength calls ago, so with 30
            // calls spread over 0.5 s the rate is 30 / 0.5 = 60; the slot is read before being
            // overwritten.
            UpdatesPerSecond = (float)(fpsUpdate.Length / (DateTime.Now - fpsUpdate[fpsUpdateI]).TotalSeconds);
            fpsUpdate[fpsUpdateI] = DateTime.Now;
        }
        public void Draw()
        {
            fpsDrawI++;
            if (fpsDrawI >= fpsDraw.Length)
            {
                fpsDrawI = 0;
            }
            FramesPerSecond = (float)(fpsDraw.Length / (DateTime.Now - fpsDraw[fpsDrawI]).TotalSeconds);
            fpsDraw[fpsDrawI] = DateTime.Now;

            if (Show && sb != null && Font != null)
            {
                sb.Begin();
                string fpsDraw = string.Format("{0}\n{1}", UpdatesPerSecond.ToString("0.0"), FramesPerSecond.ToString("0.0"));
                // The black copy is offset by one pixel to act as a shadow. Text is placed 46
                // pixels from the right edge of the bound render target, or else of the window.
                var targets = sb.GraphicsDevice.GetRenderTargets();
                int width = targets.Length > 0 ? ((Texture2D)targets[0].RenderTarget).Width : Screen.Width;
                sb.DrawString(Font, fpsDraw, new Vector2(width - 46, 6), Color.Black);
                sb.DrawString(Font, fpsDraw, new Vector2(width - 45, 5), Color.White);
                sb.End();
            }
        }
        #endregion
    }
}
