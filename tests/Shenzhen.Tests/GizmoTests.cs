using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Game3D;
using prirotra.Tools;
using SDL2;
using Xunit;

namespace Shenzhen.Tests
{
	public class GizmoTests
	{
		[Fact]
		public void DraggingAHandleMovesTheObjectAndCtrlZUndoesIt()
		{
			var game = TestGame.Instance;
			var gd = game.GraphicsDevice;
			var cam = new Camera3D { Aspect = gd.Viewport.AspectRatio };
			var eye = new Vector3(0, -4, 3);
			cam.LookAt(Vector3.Zero, eye);
			Matrix view = cam.GetView(), proj = cam.GetProjection();
			Vector3 objPos = Vector3.Zero;
			Matrix objRot = Matrix.Identity;
			int reported = 0;
			// A fresh gizmo is disabled: the first click both selects and enables it.
			var gizmo = new TransformGizmo(gd)
			{
				CheckSelection = () => "box",
				ObjGetPos = o => objPos,
				ObjSetPos = (o, p) => objPos = p,
				ObjGetRot = o => objRot,
				ObjSetRot = (o, r) => objRot = r,
			};
			gizmo.OnTransformation += (o, from, to, start, end) => reported++;
			gizmo.LoadContent(game.Content);
			Action frame = () => { game.Step(); gizmo.UpdateAndDraw(ref view, ref proj, cam); };

			// A click away from the handles selects the object.
			Ui.Point(new Point2(100, 100));
			frame();
			Ui.Button(1, true);
			frame();
			Ui.Button(1, false);
			frame();
			Assert.Equal("box", gizmo.SelectedObject);

			// Hovers the handle point at, checks the mode it picks and drags it 50 pixels right.
			Action<Vector3, TransformMode> drag = (at, mode) =>
			{
				var onScreen = gd.Viewport.Project(at, proj, view * Matrix.CreateTranslation(0, 0, -.05f), Matrix.Identity);
				var start = new Point2((int)onScreen.X, (int)onScreen.Y);
				Ui.Point(start);
				frame();
				Assert.Equal(mode, gizmo.Mode);
				Ui.Button(1, true);
				frame();
				Ui.Point(start + new Point2(50, 0));
				frame();
				Ui.Button(1, false);
				frame();
			};

			// The gizmo is drawn .6 in front of the camera toward the object: the X arrow runs right.
			drag(eye * .88f + new Vector3(.1f, 0, 0), TransformMode.MoveX);
			// 100 pixels of drag are one unit.
			Assert.Equal(new Vector3(.5f, 0, 0), objPos);
			Assert.Equal(1, reported);

			// Ctrl+Z and Ctrl+X go through the game's undo hotkeys.
			foreach (var (key, expected) in new[] { (SDL.SDL_Keycode.SDLK_z, Vector3.Zero), (SDL.SDL_Keycode.SDLK_x, new Vector3(.5f, 0, 0)) })
			{
				game.Key(SDL.SDL_Keycode.SDLK_LCTRL, true);
				game.Key(key, true);
				game.Step();
				game.Key(key, false);
				game.Key(SDL.SDL_Keycode.SDLK_LCTRL, false);
				game.Step();
				Assert.Equal(expected, objPos);
			}

			// Drawn into a frame's target with the camera moved, the gizmo redraws its pick map and
			// gives back the target and viewport, keeping what was drawn there before it.
			var rt = game.Frames.Main.RenderTarget;
			gd.SetRenderTarget(rt);
			gd.Viewport = new Viewport(0, 0, 32, 32);
			gd.Clear(Color.Red);
			view *= Matrix.CreateTranslation(0, 0, -.1f);
			gizmo.UpdateAndDraw(ref view, ref proj, cam);
			Assert.Same(rt, gd.GetRenderTargets()[0].RenderTarget);
			Assert.Equal(new Viewport(0, 0, 32, 32).Bounds, gd.Viewport.Bounds);
			gd.SetRenderTarget(null);
			var pixels = new Color[rt.Width * rt.Height];
			rt.GetData(pixels);
			Assert.Equal(Color.Red, pixels[pixels.Length - 1]);

			// Seen from the side, the Z arrow follows the X arrow's rule: a drag right moves along +Z.
			eye = objPos + new Vector3(3, -3, 1);
			cam.LookAt(objPos, eye);
			view = cam.GetView();
			drag(Vector3.Lerp(eye, objPos, .6f / (eye - objPos).Length()) + new Vector3(0, 0, .1f), TransformMode.MoveZ);
			Assert.Equal(new Vector3(.5f, 0, .5f), objPos);
		}
	}
}
