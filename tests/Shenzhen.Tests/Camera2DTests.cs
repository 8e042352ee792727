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

			// a wait after a move holds the moved-to place
			camera.QueAnimationLinear(new Vector2(115, 100), 150);
			camera.QueAnimationWait(30);
			var gt = PhysicsTests.Frame();
			var clock = Stopwatch.StartNew();
			bool between = false;
			void run()
			{
				while (camera.AnimationQue.Count > 0 && clock.ElapsedMilliseconds < 3000)
				{
					camera.Update(gt);
					between |= camera.Position.Y > 10 && camera.Position.Y < 90;
					Thread.Sleep(10);
				}
			}
			run();
			Assert.True(between);
			Assert.Equal(new Vector2(115, 100), camera.Position);

			// with arrow keys on and none held, a queued move away from the origin still runs
			camera.ControlByArrows = true;
			camera.QueAnimationLinear(Vector2.Zero, 100, 1);
			run();
			Assert.Empty(camera.AnimationQue);
			Assert.Equal(Vector2.Zero, camera.Position);
			Assert.Equal(1, camera.Zoom);

			// a world smaller than the view is centred where it lies
			camera.ClampPosition(new Vector2(1000, 500), new Vector2(1010, 510));
			Assert.Equal(new Vector2(1005, 505), camera.Position);

			// moves by speed, with a zoom, land on their targets: one whose step is longer than
			// the way, then one that starts where it ends
			camera.QueAnimationLinear(new Vector2(1008, 509), 8f, 2);
			camera.QueAnimationLinear(new Vector2(1008, 509), 8f, 1);
			run();
			Assert.Empty(camera.AnimationQue);
			Assert.Equal(new Vector2(1008, 509), camera.Position);
			Assert.Equal(1, camera.Zoom);
		}
	}
}
