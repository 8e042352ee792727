/*
 * Keeps shared debug resources in static members: a 1x1 white texture, a debug font, a camera and
 * nine debug toggles. The nested Component must be added to a game, because it creates Pixel and
 * loads the font in LoadContent; until then Pixel is null. On each update, holding Left Control
 * while pressing a digit key flips the matching toggle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using prirotra.Tools;
using prirotra.Game2D;

namespace prirotra
{
    public static class Globals
    {
        public static Texture2D Pixel { get; private set; }
        public static SpriteFont DebugFont;
        public static Camera2D DebugCamera;
        public static float DebugLineThickness = 1f;

        public static RegBool Ds1 = new RegBool("Debug1", false, null, null);
        public static RegBool Ds2 = new RegBool("Debug2", false, null, null);
        public static RegBool Ds3 = new RegBool("Debug3", false, null, null);
        public static RegBool Ds4 = new RegBool("Debug4", false, null, null);
        public static RegBool Ds5 = new RegBool("Debug5", false, null, null);
        public static RegBool Ds6 = new RegBool("Debug6", false, null, null);
        public static RegBool Ds7 = new RegBool("Debug7", false, null, null);
        public static RegBool Ds8 = new RegBool("Debug8", false, null, null);
        public static RegBool Ds9 = new RegBool("Debug9", false, null, null);

        public static RegBool[] Debugs = new RegBool[] { Ds1, Ds2, Ds3, Ds4, Ds5, Ds6, Ds7, Ds8, Ds9 };

        public class Component : DrawableGameComponent
        {
            public string DebugFontPath { get; private set; }

            /// <summary>
            /// Sets the static DebugCamera, so the last Component created decides it; a null or
            /// empty font path skips loading the font.
            /// </summary>
            public Component(Game game, Camera2D debugCamera = null, string debugfont = @"Fonts/default") : base(game) 
            {
                DebugCamera = debugCamera;
                DebugFontPath = debugfont;
            }

            protected override void LoadContent()
            {
                Pixel = new Texture2D(Game.GraphicsDevice, 1, 1);
                // White, so a tint passed to SpriteBatch.Draw yields a solid square of that color.
                Pixel.SetData<Color>(new Color[] { Color.White });

                if (!string.IsNullOrEmpty(DebugFontPath))
                {
                    DebugFont = Game.Content.Load<SpriteFont>(DebugFontPath);
                }

                base.LoadContent();
            }

            public override void Update(GameTime gameTime)
            {
                if (Input.KeyDown(Keys.LeftControl))
                {
                    for (int ds = 0; ds < Debugs.Length; ds++)
                        if (Input.KeyPressed(Keys.D1 + ds))
                            Debugs[ds].Value = !(bool)Debugs[ds];
                }

                base.Update(gameTime);
            }

        }
    }
}
