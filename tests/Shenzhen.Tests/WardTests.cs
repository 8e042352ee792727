using Microsoft.Xna.Framework;
using prirotra;
using Xunit;

namespace Shenzhen.Tests
{
	public class WardTests
	{
		public class Watched { public float Speed = 4; public int Count { get; set; } = 10; public Vector2 Pos = new Vector2(1, 2); public Point Cell; }

		[Fact]
		public void SecondWatchOfANameGivesBackTheFirst()
		{
			var w = Ward.Watch("Reuse.speed", 2f, 0, 10);
			Assert.Same(w, Ward.Watch("Reuse.speed", 3f, 0, 10));
			Assert.Equal(3f, (float)w);
			Assert.Equal("speed", w.FriendlyName);
			w.EditAdd();
			Assert.Equal(3.03f, (float)w, 4);
			// The name with another type gives a new watch of that type.
			var i = Ward.Watch("Reuse.speed", 5, 0, 1000);
			Assert.NotSame(w, i);
			i.EditAdd();
			Assert.Equal(8, (int)i);
		}

		[Fact]
		public void DynamicAndReflectedWatchesReadAndEditTheirVariable()
		{
			float x = 0.5f;
			var d = Ward.WatchDynamic("Dyn.x", () => x, v => x = v, 0, 1);
			x = 0.25f;
			Assert.Equal(0.25f, d.Value);
			d.EditSubtract();
			Assert.Equal(0.2475f, x, 5);

			var o = new Watched();
			Ward.WatchObject("O", o);
			Ward.WatchObject("O", o);
			var speed = (Ward.xWatchFloat)Ward.WatchVariable("O", o, "Speed");
			Assert.Equal(4f, speed.max);
			speed.EditAdd();
			Assert.Equal(4.04f, o.Speed, 4);
			var count = (Ward.xWatchInt)Ward.WatchVariable("O", o, "Count");
			count.EditAdd();
			Assert.Equal(11, o.Count);
			var pos = (Ward.xWatchVector2)Ward.WatchVariable("O", o, "Pos");
			pos.EditAdd();
			Assert.Equal(new Vector2(1.003f, 2.003f), o.Pos);
			// Types without their own watch show as text.
			o.Cell = new Point(3, 4);
			Assert.Equal(o.Cell, ((Ward.xWatchPoint)Ward.WatchVariable("O", o, "Cell")).Value);
		}
	}
}
