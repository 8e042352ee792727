/*
 * Draws a ScanlineMap over an 8-row target cleared to gray 10 and reads the pixels back. Row 2
 * becomes 50, which is 10 plus the map's gray 40, while row 3 stays 10. Rebuilding with 0 as the
 * last argument throws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class ScanlineMapTests
	{
		[Fact]
		public void ScanlinesBrightenEveryOtherRow()
		{
			var g = TestGame.Instance;
			var map = new ScanlineMap(g, 4, Color.Black, new Color(40, 40, 40), 2);
			map.RebuildMap(8, Color.Black, new Color(40, 40, 40), 2);
			var pixels = new Color[4 * 8];
			using (var target = new RenderTarget2D(g.GraphicsDevice, 4, 8))
			{
				g.GraphicsDevice.SetRenderTarget(target);
				g.GraphicsDevice.Clear(new Color(10, 10, 10));
				map.Draw(new GameTime());
				g.GraphicsDevice.SetRenderTarget(null);
				target.GetData(pixels);
			}
			// Pixels are indexed row × 4 + column in the 4-wide target.
			Assert.Equal(new Color(50, 50, 50), pixels[2 * 4 + 1]);
			Assert.Equal(new Color(10, 10, 10), pixels[3 * 4 + 1]);
			Assert.Throws<System.Exception>(() => map.RebuildMap(8, Color.Black, new Color(40, 40, 40), 0));
		}
	}
}
