/*
 * Builds a texture two pixels wide and Height rows tall, with the line color on every
 * LineOffset-th row and the background color on the rest. It then draws the texture stretched over
 * the whole viewport with additive blending, laying horizontal lines over what was drawn before.
 * The constructor only stores the settings: LoadContent builds the texture from them through
 * RebuildMap, which also rebuilds it later when the settings change. Draw throws if it runs before
 * any texture exists.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Tools
{
	public class ScanlineMap : DrawableGameComponent
	{
		//internal properties
		Color[] buffer;
		SpriteBatch spritebatch;
		//external properties
		public Texture2D Texture { get; private set; }
		public int Height { get; private set; }
		public int LineOffset { get; private set; }
		public Color ColorBG { get; private set; }
		public Color ColorLine { get; private set; }

		public ScanlineMap(
			Game game,
			int height,
			Color bg,
			Color line,
			int lineOffset): base(game)
		{
			if (game == null)
				throw new ArgumentNullException("GAME is NULL at ScanlineMap constructor");

			Height = height;
			LineOffset = lineOffset;
			ColorBG = bg;
			ColorLine = line;
		}

		public void RebuildMap(
			int height,
			Color bg,
			Color line,
			int lineOffset)
		{
			// Settings are checked only here, so the constructor accepts any height and offset
			// until LoadContent passes them to this method.
			if (height < 2 || lineOffset < 2)
				throw new Exception("Cannot rebuild ScanlineMap to negative height or oddball LineOffset ( < 2)");

			// Skips the rebuild when nothing has changed and a texture already exists.
			if (height == Height && bg == ColorBG && line == ColorLine && lineOffset == LineOffset && Texture != null)
				return;

			Height = height;
			LineOffset = lineOffset;
			ColorBG = bg;
			ColorLine = line;

			// The texture and pixel buffer are kept when their size still fits, and only their
			// colors are rewritten.
			if (Texture == null || Texture.Height != Height)
				Texture = new Texture2D(Game.GraphicsDevice, 2, Height);
			if (buffer == null || buffer.Length != 2 * Height)
				buffer = new Color[2 * Height];
			if (spritebatch == null)
				spritebatch = new SpriteBatch(Game.GraphicsDevice);

			for (int y = 0; y < Height; y++)
			{
				// Row 0 is always a line; with LineOffset 3 and Height 6, rows 0 and 3 get the
				// line color and the others the background.
				if (y % LineOffset == 0)
				{
					for (int x = 0; x < 2; x++)
						buffer[y * 2 + x] = line;
				}
				else
				{
					for (int x = 0; x < 2; x++)
						buffer[y * 2 + x] = bg;
				}
			}

			Texture.SetData<Color>(buffer);
		}

		protected override void LoadContent()
		{
			RebuildMap(Height, ColorBG, ColorLine, LineOffset);
			base.LoadContent();
		}

		public override void Draw(GameTime gameTime)
		{
			if (Texture == null) throw new Exception(".Draw: Texture is NULL!");
			// Additive blending adds the texture's colors to the frame, so a black background
			// leaves the scene unchanged and only the lines brighten it.
			spritebatch.Begin(
				SpriteSortMode.Immediate, 
				BlendState.Additive);

			// Each texture row covers the viewport height divided by Height screen rows.
			spritebatch.Draw(Texture, 
				Game.GraphicsDevice.Viewport.Bounds, 
				Color.White);

			spritebatch.End();

			base.Draw(gameTime);
		}
	}
}
