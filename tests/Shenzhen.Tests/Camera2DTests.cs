using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework;
using prirotra;
using prirotra.Game2D;
using Xunit;

namespace Shenzhen.Tests
{
	public class Camera2DTests
	{
		[Fact]
		public void CameraFollowsZoomsAndRunsQueuedAnimations()
		{
			var camera = new Camera2D { Frame = TestGame.Instance.Frames.Default };
			camera.GotoPositionInertia(new Vector2(100, 0));
			Assert.Equal(15, camera.Position.X, 3);

			float width = camera.Width;
			camera.Zoom = 2;
			Assert.Equal(width / 2, camera.Width, 3);
			Assert.True(Vector2.Distance(camera.Position, camera.GetBoundingFrame().Center) < 0.01f);
			var world = new Vector2(40, -20);
			Assert.True(Vector2.Distance(world, camera.FromScreenspace(camera.FromWorldspace(world))) < 0.01f);

			camera.QueAnimationLinear(new Vector2(115, 100), 150);
			camera.QueAnimationInstant(Vector2.Zero, 1);
			var gt = PhysicsTests.Frame();
			var clock = Stopwatch.StartNew();
			bool between = false;
			while (camera.AnimationQue.Count > 0 && clock.ElapsedMilliseconds < 3000)
			{
				camera.Update(gt);
				between |= camera.Position.Y > 10 && camera.Position.Y < 90;
				Thread.Sleep(10);
			}
			Assert.True(between);
			Assert.Empty(camera.AnimationQue);
			Assert.Equal(Vector2.Zero, camera.Position);
			Assert.Equal(1, camera.Zoom);
		}
	}
}
