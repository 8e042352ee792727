using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using prirotra;
using prirotra.Game3D;
using prirotra.Interface;
using prirotra.Tools;
using SDL2;
using Xunit;
using static SDL2.SDL.SDL_Keycode;

namespace Shenzhen.Tests
{
	/// <summary>
	/// Drives the shared game's menu under Xvfb: keys and text as SDL events (TestGame.Key/Type),
	/// the pointer by warping it and pressing real X buttons (XTest), so the pointer and the
	/// navigator read them through MonoGame and the engine's Input.
	/// </summary>
	static class Ui
	{
		[DllImport("libX11.so.6")]
		static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")]
		static extern int XSync(IntPtr display, bool discard);
		[DllImport("libXtst.so.6")]
		static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, IntPtr delay);

		static readonly IntPtr display = XOpenDisplay(IntPtr.Zero);

		/// <summary>
		/// A page of the game's menu (its submenu "ui", shown) for a test's controls; disposing it
		/// removes it and goes back to the menu's first page, with the game's 2D camera (which the
		/// mouse wheel zooms) where it was.
		/// </summary>
		public sealed class Page : Control, IDisposable
		{
			readonly bool visible;
			static prirotra.Game2D.Camera2D Camera => TestGame.Instance.Frames.Default.Camera2D;
			readonly Vector2 position = Camera.Position;
			readonly float zoom = Camera.Zoom;

			public Page()
			{
				var menu = TestGame.Instance.DefaultMenu;
				visible = menu.Visible;
				menu.Visible = true;
				Size = menu.Size;
				DrawBGBox = false;
				menu.Add("ui", this, Point2.Zero);
				menu.MoveToMenu("ui");
			}

			public void Dispose()
			{
				var menu = TestGame.Instance.DefaultMenu;
				menu.Remove(this);
				menu.MoveToMenu();
				menu.Visible = visible;
				Camera.Position = position;
				Camera.Zoom = zoom;
			}
		}

		public static void Step(int frames = 1) { TestGame.Instance.Step(frames); }

		public static void Point(Point2 at)
		{
			var p = TestGame.Instance.Frames.Main.TransformViewportToScreen(at);
			Mouse.SetPosition((int)p.X, (int)p.Y);
			Step();
		}

		/// <summary>
		/// X buttons: 1 left, 3 right, 4 and 5 the wheel up and down.
		/// </summary>
		public static void Button(int button, bool down)
		{
			XTestFakeButtonEvent(display, (uint)button, down, IntPtr.Zero);
			XSync(display, false);
			Step();
		}

		public static void Click(Control c, int button = 1)
		{
			// A control just added may take input only from the next frame.
			Step();
			Point(c.AbsBounds.Center);
			Button(button, true);
			Button(button, false);
		}

		public static void Key(params SDL.SDL_Keycode[] keys)
		{
			foreach (var k in keys)
				TestGame.Instance.Key(k, true);
			Step();
			foreach (var k in keys)
				TestGame.Instance.Key(k, false);
			Step();
		}

		/// <summary>Text is drawn white and smoothed at its edges: its bright pixels.</summary>
		public static bool Bright(Color c) => c.R > 128 && c.G > 128 && c.B > 128;

		public static TextControl Find(Control parent, string text)
		{
			return parent.OfType<TextControl>().First(t => t.Text == text);
		}
	}

	public class UiTests
	{
		[Fact]
		public void ButtonsRunTheirActionOnClickAndOnTheUseKey()
		{
			using var menu = new Ui.Page();
			string used = "";
			var a = Control.CreateButton("A", (p, s) => used += "a");
			var b = Control.CreateButton("B", (p, s) => used += "b");
			menu.Add(a, LayoutPositioning.TopLeft);
			menu.Add(b, LayoutPositioning.RightOfLast);
			Ui.Click(a);
			Assert.Equal("a", used);
			Ui.Key(SDLK_RIGHT);
			Ui.Key(SDLK_RETURN);
			Assert.Equal("ab", used);
			// A press in the same frame as the move lands where the mouse now is.
			var at = TestGame.Instance.Frames.Main.TransformViewportToScreen((Point2)b.AbsBounds.Center);
			Mouse.SetPosition((int)at.X, (int)at.Y);
			Ui.Button(1, true);
			Ui.Button(1, false);
			Assert.Equal("abb", used);
		}

		[Fact]
		public void PopupsRunTheChosenAnswer()
		{
			using var page = new Ui.Page();
			// A popup opens on the page being shown: here the test's page of the game's menu.
			var menu = page.Root;
			string said = "";
			menu.PopupYesNo("Do you want to go on?", () => said += "y", () => said += "n");
			var box = menu[0];
			var label = Ui.Find(box, "Do you want to go on?");
			Assert.True(Ui.Find(box, "Yes").Top >= label.Top + label.Measures.Y);
			Ui.Click(Ui.Find(box, "No"));
			Assert.Equal("n", said);

			menu.PopupYesNoCancel("Save first?", "Quit", () => said += "y", () => said += "n", () => said += "c");
			Ui.Key(SDLK_RIGHT);
			Ui.Key(SDLK_RIGHT);
			Ui.Key(SDLK_RETURN);
			Assert.Equal("nc", said);

			menu.MessageBox("Saved");
			box = menu[0];
			Ui.Click(Ui.Find(box, "Ok"));
			Assert.DoesNotContain(box, menu);
		}

		[Fact]
		public void TextBoxTypesEditsAndUsesTheClipboard()
		{
			using var menu = new Ui.Page();
			var box = Control.CreateTextBox("x");
			menu.Add(box, LayoutPositioning.TopLeft);
			Ui.Click(box);
			TestGame.Instance.Type("ab");
			Ui.Step();
			Ui.Key(SDLK_BACKSPACE);
			Assert.Equal("xa", box.Text);
			Ui.Key(SDLK_LCTRL, SDLK_c);
			Assert.Equal("xa", SDL.SDL_GetClipboardText());
			// Characters the font lacks are dropped on paste.
			SDL.SDL_SetClipboardText("Q\u0001Z");
			Ui.Key(SDLK_LCTRL, SDLK_v);
			Assert.Equal("xaQZ", box.Text);
			Ui.Key(SDLK_DELETE);
			Assert.Equal("", box.Text);
		}

		[Fact]
		public void CheckAndValueBoxesChangeTheirValues()
		{
			using var menu = new Ui.Page();
			var check = Control.CreateCheckBox();
			var cycle = (ValueBox)Control.CreateValueBox(new object[] { 1, 2, 3 }, false, 3);
			var mode = (ValueBox)Control.CreateEnumBox(typeof(WindowMode));
			var dirs = (ValueBox)Control.CreateFlagEnumBox(typeof(Direction), (int)Direction.North);
			menu.Add(check, LayoutPositioning.TopLeft);
			menu.Add(cycle, LayoutPositioning.RightOfLast);
			menu.Add(mode, LayoutPositioning.RightOfLast);
			menu.Add(dirs, LayoutPositioning.RightOfLast);

			Ui.Click(check);
			Assert.True(check.Checked);
			Ui.Click(cycle);
			Assert.Equal(1, cycle.Value);
			Ui.Click(mode);
			Ui.Click(Ui.Find(mode[0], "Fullscreen"));
			Assert.Equal("Fullscreen", mode.Value);
			// Given new values, the box still opens its rebuilt list.
			mode.Values = new object[] { "Low", "High" };
			Ui.Click(mode);
			Assert.True(mode.Open);
			Ui.Click(Ui.Find(mode[0], "Low"));
			Assert.Equal("Low", mode.Value);
			Ui.Click(dirs);
			Ui.Click(Ui.Find(dirs[0], "East"));
			Assert.Equal((int)(Direction.North | Direction.East), dirs.Value);
			Assert.Equal("North, East", dirs.Text);
		}

		[Fact]
		public void MenusRunTheirItemsAndTooltipsShow()
		{
			using var menu = new Ui.Page();
			string done = "";
			var file = new DropDownMenuControl("File");
			var open = file.AddMenu("Open", (p, s) => done += "open");
			var target = Control.CreateButton("Target");
			var rename = target.AddToAltMenu("Rename", (p, s) => done += "rename");
			var tip = Control.CreateButton("Tip", (p, s) => { });
			tip.ToolTip = "Does things";
			menu.Add(file, LayoutPositioning.TopLeft);
			menu.Add(target, LayoutPositioning.RightOfLast);
			menu.Add(tip, LayoutPositioning.RightOfLast);

			Assert.False(open.VisibleByParent);
			Ui.Click(file);
			Assert.True(open.VisibleByParent);
			Ui.Click(open);
			Assert.Equal("open", done);
			Assert.False(file.Open);

			Assert.False(rename.VisibleByParent);
			// The frames' default 3D cameras look around while the right button is held (centring
			// the mouse); pad cameras leave the right button to the menu.
			var frames = new[] { TestGame.Instance.Frames.Main, TestGame.Instance.Frames.Default };
			var looks = frames.Select(f => f.Camera3D.Controller).ToArray();
			foreach (var f in frames)
				f.Camera3D.Controller = new CamPlanefly(PlayerIndexExt.One);
			Ui.Click(target, 3);
			for (int i = 0; i < frames.Length; i++)
				frames[i].Camera3D.Controller = looks[i];
			Assert.True(rename.VisibleByParent);
			// The item lies below the button it belongs to.
			Assert.False(target.AbsBounds.Contains(rename.AbsBounds.Center));
			Ui.Click(rename);
			Assert.Equal("openrename", done);

			Ui.Point(tip.AbsBounds.Center);
			Thread.Sleep(400);
			Ui.Step();
			var tipText = (TextControl)tip[0][0];
			Assert.Equal("Does things", tipText.Text);
			Assert.True(tip[0].VisibleByParent);
			// Padding on both sides of the text.
			Assert.Equal((int)tipText.Measures.X + 2 * tipText.Style.Padding, tipText.Width);
		}

		[Fact]
		public void ScrollbarsScrollTheText()
		{
			using var menu = new Ui.Page();
			var box = Control.CreateTextBoxMultiLine(string.Join("\n", Enumerable.Range(1, 30)), 150, 120);
			menu.Add(box, LayoutPositioning.TopLeft);
			Ui.Click(box);
			var top = pixels(box);
			// Scrolling up by key at the top stays there.
			Ui.Key(SDLK_PAGEUP);
			Assert.Equal(top, pixels(box));
			Ui.Button(5, true);
			Ui.Button(5, false);
			Assert.NotEqual(top, pixels(box));
			// A press on the top of the bar's track goes back to the start.
			var r = box.AbsBoundsInternal;
			Ui.Point(new Point2(r.Right + 4, r.Top));
			Ui.Button(1, true);
			Ui.Step();
			Ui.Button(1, false);
			Assert.Equal(top, pixels(box));
		}

		[Fact]
		public void ControlsAreDraggedResizedAndDropped()
		{
			using var menu = new Ui.Page();
			var panel = Control.CreatePanel(200, 100, true, true, Direction.East);
			var bin = Control.CreatePanel(100, 100);
			Control dropped = null;
			bin.OnDrop = (p, c) => dropped = c;
			menu.Add(panel, LayoutPositioning.TopLeft);
			menu.Add(bin, LayoutPositioning.RightOfLast, 100);
			drag(new Point2(100, 50), new Point2(150, 80));
			Assert.Equal(new Point2(54, 34), panel.Position);
			Assert.Null(dropped);
			// The right edge band resizes.
			drag(new Point2(panel.Right - 3, 84), new Point2(panel.Right + 37, 84));
			Assert.Equal(new Point2(240, 100), panel.Size);
			drag(new Point2(100, 80), bin.AbsBounds.Center);
			Assert.Same(panel, dropped);
		}

		static void drag(Point2 from, Point2 to)
		{
			Ui.Point(from);
			Ui.Button(1, true);
			Ui.Point(to);
			Ui.Button(1, false);
		}

		[Fact]
		public void EnterUsesAndBackspaceOpensTheAltMenu()
		{
			using var menu = new Ui.Page();
			string done = "";
			var target = Control.CreateButton("Target", (p, s) => done += "use");
			var rename = target.AddToAltMenu("Rename", (p, s) => done += "rename");
			menu.Add(target, LayoutPositioning.TopLeft);
			// After a click Enter uses the button again; its hidden alt menu stays shut.
			Ui.Click(target);
			Ui.Key(SDLK_RETURN);
			Assert.Equal("useuse", done);
			Assert.False(rename.VisibleByParent);
			Ui.Key(SDLK_BACKSPACE);
			Assert.True(rename.VisibleByParent);
			Ui.Key(SDLK_RETURN);
			Assert.Equal("useuserename", done);
		}

		[Fact]
		public void TextIsClippedToItsBox()
		{
			using var menu = new Ui.Page();
			var panel = Control.CreatePanel(200, 200);
			var box = Control.CreateTextBoxMultiLine(string.Join("\n", Enumerable.Range(1, 30)), 150, 60);
			menu.Add(panel, LayoutPositioning.TopLeft);
			panel.Add(box, LayoutPositioning.TopLeft);
			Ui.Step();
			// Below the box the panel shows its background only.
			var b = box.AbsBounds;
			Assert.Single(pixels(new Rectangle(b.Left, b.Bottom + 2, b.Width, 100)).Distinct());
		}

		static Color[] pixels(Control c) { return pixels(c.AbsBounds); }

		static Color[] pixels(Rectangle r)
		{
			var data = new Color[r.Width * r.Height];
			TestGame.Instance.Frames.Main.RenderTarget.GetData(0, r, data, 0, data.Length);
			return data;
		}
	}
}
