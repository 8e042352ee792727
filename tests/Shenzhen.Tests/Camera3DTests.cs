using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Game3D;
using prirotra.Tools;
using SDL2;
using Xunit;

namespace Shenzhen.Tests
{
	public class Camera3DTests
	{
		static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"{expected} != {actual}"); }

		[Fact]
		public void ViewProjectionAndFrustumFollowPositionAndLookAt()
		{
			var c = new Camera3D { Aspect = 16 / 9f };
			c.Position = new Vector3(10, 0, 0);
			c.LookAt(Vector3.Zero);
			// The origin lies 10 ahead (-Z in view space) and world Z is the view's up.
			Near(new Vector3(0, 0, -10), Vector3.Transform(Vector3.Zero, c.GetView()));
			Near(Vector3.UnitY, Vector3.TransformNormal(Vector3.UnitZ, c.GetView()));
			Near(-Vector3.UnitX, c.Rotation.Forward);
			Assert.Equal(Matrix.CreatePerspectiveFieldOfView(1.37f, 16 / 9f, .01f, 10000f), c.GetProjection());
			Assert.NotEqual(ContainmentType.Disjoint, c.GetBoundingFrustum().Contains(Vector3.Zero));
			Assert.Equal(ContainmentType.Disjoint, c.GetBoundingFrustum().Contains(new Vector3(20, 0, 0)));
			c.Position = new Vector3(-20, 0, 0);
			Assert.Equal(ContainmentType.Disjoint, c.GetBoundingFrustum().Contains(Vector3.Zero));
			// A view that only moves the camera back to where it looked from before.
			c.LookAt(Vector3.Zero, new Vector3(10, 0, 0));
			Assert.NotEqual(ContainmentType.Disjoint, c.GetBoundingFrustum().Contains(Vector3.Zero));
		}

		[Fact]
		public void RendererDrawsFrustumAndProjectedScene()
		{
			Primitive3DTests.Init();
			var c = new Camera3D { Aspect = 1 };
			c.LookAt(Vector3.UnitX);
			var red = new Texture2D(TestGame.Instance.GraphicsDevice, 1, 1);
			red.SetData(new[] { Color.Red });
			Matrix v, p;
			var frustum = Primitive3DTests.Render(() => { v = Primitive3DTests.View; p = Primitive3DTests.Proj; c.DrawHelper(ref v, ref p, false, false, null, null, 3); }, new Vector3(1.5f, -6, 2));
			Assert.Contains(frustum, px => px == Color.White);
			Assert.DoesNotContain(frustum, px => px == Color.Red);
			var scene = Primitive3DTests.Render(() => { v = Primitive3DTests.View; p = Primitive3DTests.Proj; c.DrawHelper(ref v, ref p, false, false, red, null, 3); }, new Vector3(1.5f, -6, 2));
			Assert.Contains(scene, px => px == Color.Red);
		}

		[Fact]
		public void ProjectUnprojectAndRaysGoThroughTheFrame()
		{
			var game = TestGame.Instance;
			var frame = game.Frames.Default;
			var c = new Camera3D();
			c.Frame = frame;
			c.LookAt(Vector3.Zero, new Vector3(-10, 0, 0));
			var centre = new Vector3(frame.Viewport.Width / 2, frame.Viewport.Height / 2, 0);
			var p = c.Project(Vector3.Zero);
			Near(centre, new Vector3(p.X, p.Y, 0));
			// Depth 0 is the near plane, .01 in front of the camera.
			Near(new Vector3(-9.99f, 0, 0), c.UnProject(centre));
			Near(Vector3.UnitX, c.GetCenterRay().Direction);
			Ui.Point(new Point2((int)centre.X + 100, (int)centre.Y));
			var ray = c.GetMouseRay();
			Assert.True(ray.Direction.X > .9f && ray.Direction.Y < -.05f, ray.ToString());
		}

		[Fact]
		public void FlyControllerMovesAndTurnsTheCameraFromInput()
		{
			var game = TestGame.Instance;
			var c = new Camera3D();
			c.LookAt(Vector3.UnitX);
			var fly = new CamPlanefly(PlayerIndexExt.Keyboard) { LookMode = CameraLookMode.AlwaysOn };
			c.Controller = fly;
			game.Key(SDL.SDL_Keycode.SDLK_w, true);
			game.Step();
			c.Update(GTime.StaticFrame);
			game.Key(SDL.SDL_Keycode.SDLK_w, false);
			game.Step();
			// W moves along the view at Speed units per second.
			Near(new Vector3(fly.Speed / 60, 0, 0), c.Position);
			// Looking turns the view by the mouse's movement, frame by frame.
			Assert.True(fly.CheckCenterMouse());
			Ui.Point(new Point2(500, 300));
			Microsoft.Xna.Framework.Input.Mouse.SetPosition(600, 300);
			for (int i = 0; i < 3; i++)
			{
				game.Step();
				c.Update(GTime.StaticFrame);
			}
			// 100 pixels to the right turn the view .4 radians to the right (toward -Y).
			Near(new Vector3((float)Math.Cos(.4), -(float)Math.Sin(.4), 0), c.Rotation.Forward);
		}
	}
}
