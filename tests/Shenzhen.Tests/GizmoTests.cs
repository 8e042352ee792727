using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Game3D;
using SDL2;
using Xunit;

namespace Shenzhen.Tests
{
	/// <summary>
	/// Real pointer events for the test window, through the X server's XTest extension: the game
	/// reads the mouse from the server, so events pushed into SDL's queue would not reach it.
	/// </summary>
	internal static class XTest
	{
		[DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")] static extern int XSync(IntPtr display, bool discard);
		[DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, ulong delay);
		[DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);
		static IntPtr display;
		static IntPtr D { get { if (display == IntPtr.Zero) display = XOpenDisplay(IntPtr.Zero); return display; } }
		// Waits until the server has the event and the game's connection has had time to read it.
		static void sync() { XSync(D, false); System.Threading.Thread.Sleep(30); }

		/// <summary> Moves the pointer to a point of the game window's client area. </summary>
		public static void Move(Point p)
		{
			var b = TestGame.Instance.Window.ClientBounds;
			XTestFakeMotionEvent(D, -1, b.X + p.X, b.Y + p.Y, 0);
			sync();
		}
		public static void Button(bool down) { XTestFakeButtonEvent(D, 1, down, 0); sync(); }
	}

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
			var gizmo = new TransformGizmo(gd)
			{
				Enabled = true,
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
			XTest.Move(new Point(100, 100));
			frame();
			XTest.Button(true);
			frame();
			XTest.Button(false);
			frame();
			Assert.Equal("box", gizmo.SelectedObject);

			// The gizmo is drawn .6 in front of the camera toward the object: the X arrow runs right.
			var onX = gd.Viewport.Project(eye * .88f + new Vector3(.1f, 0, 0), proj, view * Matrix.CreateTranslation(0, 0, -.05f), Matrix.Identity);
			var start = new Point((int)onX.X, (int)onX.Y);
			XTest.Move(start);
			frame();
			Assert.Equal(TransformMode.MoveX, gizmo.Mode);
			XTest.Button(true);
			frame();
			XTest.Move(start + new Point(50, 0));
			frame();
			XTest.Button(false);
			frame();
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
		}
	}
}
