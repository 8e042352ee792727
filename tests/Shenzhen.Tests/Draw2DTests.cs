using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Game2D;
using Xunit;

namespace Shenzhen.Tests
{
	public class Draw2DTests
	{
		static Color[] Render(Action<SpriteBatch> draw, SamplerState sampler = null, SpriteSortMode sort = SpriteSortMode.Deferred)
		{
			var gd = TestGame.Instance.GraphicsDevice;
			using (var sb = new SpriteBatch(gd))
			using (var rt = new RenderTarget2D(gd, 64, 64))
			{
				gd.SetRenderTarget(rt);
				gd.Clear(Color.Black);
				sb.Begin(sort, BlendState.AlphaBlend, sampler);
				draw(sb);
				sb.End();
				gd.SetRenderTarget(null);
				var px = new Color[64 * 64];
				rt.GetData(px);
				return px;
			}
		}

		static Color At(Color[] px, int x, int y)
		{
			return px[y * 64 + x];
		}

		[Fact]
		public void LinesRectanglesCirclesAndBorderedStringsDraw()
		{
			var font = TestGame.Instance.DefaultFont;
			var px = Render(sb =>
			{
				Draw2D.DrawLine(sb, new Vector2(4, 10), new Vector2(40, 10), Color.Red, 2);
				Draw2D.DrawRectangle(sb, new Rectangle(30, 30, 20, 20), Color.Lime, 2);
				Draw2D.DrawCircle(sb, new Vector2(14, 44), 8, Color.Blue, 2);
				Draw2D.DrawStringWithBorder(sb, font, "H", new Vector2(44, 0), Color.White, Color.Red, Vector2.Zero, 1);
			});
			Assert.Equal(Color.Red, At(px, 20, 10));
			Assert.Equal(Color.Black, At(px, 20, 14));
			Assert.Equal(Color.Lime, At(px, 40, 30));
			Assert.Equal(Color.Lime, At(px, 49, 40));
			Assert.Equal(Color.Black, At(px, 40, 40));
			Assert.Equal(Color.Blue, At(px, 14, 52));
			Assert.Equal(Color.Black, At(px, 14, 44));
			bool white = false, border = false;
			for (int x = 44; x < 64; x++)
				for (int y = 0; y < 24; y++)
				{
					white |= At(px, x, y) == Color.White;
					border |= At(px, x, y) == Color.Red;
				}
			Assert.True(white && border);

			// the plain overload borders the text on the left too
			px = Render(sb => Draw2D.DrawStringWithBorder(sb, font, "H", new Vector2(20, 20), Color.White, Color.Red));
			int left = 64;
			for (int i = 0; i < px.Length; i++)
				if (px[i].G > 200) left = Math.Min(left, i % 64);
			bool leftBorder = false;
			for (int i = 0; i < px.Length; i++)
				leftBorder |= i % 64 < left && px[i].R > 100;
			Assert.True(leftBorder);
		}

		[Fact]
		public void GridDrawerDrawsTilesBeforeTheirPadding()
		{
			Texture2D fill(Color c)
			{
				var t = new Texture2D(TestGame.Instance.GraphicsDevice, 64, 64);
				var data = new Color[64 * 64];
				Array.Fill(data, c);
				t.SetData(data);
				return t;
			}
			var grid = new physGrid(8, 8, 4, 4) { Position = new Vector2(16, 16) };
			grid.Set(0, 0, true);
			grid.Set(2, 2, true);
			var drawer = new GridDrawer(grid) { TexTile = fill(Color.Red), TexPadding = fill(Color.Blue) };
			drawer.UpdateCache(true);
			grid.Set(3, 3, true);
			drawer.Preframe(PhysicsTests.Frame());
			var px = Render(sb => drawer.Draw(sb), null, SpriteSortMode.BackToFront);
			Assert.Equal(Color.Red, At(px, 36, 34));
			Assert.Equal(Color.Blue, At(px, 36, 29));
			// the rebuild after the grid changed still pads the grid's outer edge
			Assert.Equal(Color.Blue, At(px, 20, 13));
			// without its padding texture a grid draws nothing, and fails nowhere
			var bare = new GridDrawer(grid) { TexTile = fill(Color.Red) };
			bare.Preframe(PhysicsTests.Frame());
			Assert.All(Render(sb => bare.Draw(sb)), c => Assert.Equal(Color.Black, c));
		}

		[Fact]
		public void ParallaxBackgroundTilesAndScrollsWithTheCamera()
		{
			var tex = new Texture2D(TestGame.Instance.GraphicsDevice, 2, 1);
			tex.SetData(new[] { Color.Red, Color.Blue });
			var background = new ScrollingTexture(null, new Vector4(0, 0, 64, 8), 0.5f, 8) { Texture = tex };
			var camera = new Camera2D();
			var px = Render(sb => background.Draw(sb, camera), SamplerState.PointWrap);
			Assert.Equal(Color.Red, At(px, 4, 4));
			Assert.Equal(Color.Blue, At(px, 12, 4));
			Assert.Equal(Color.Red, At(px, 52, 4));
			Assert.Equal(Color.Black, At(px, 4, 12));

			// half a texel of scroll moves the pattern 4 pixels
			camera.Position = new Vector2(8, 0);
			px = Render(sb => background.Draw(sb, camera), SamplerState.PointWrap);
			Assert.Equal(Color.Red, At(px, 2, 4));
			Assert.Equal(Color.Blue, At(px, 6, 4));
			Assert.Equal(Color.Red, At(px, 14, 4));
		}
	}
}
