using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using prirotra;
using prirotra.Tools;
using Xunit;
using static SDL2.SDL.SDL_Keycode;

namespace Shenzhen.Tests
{
	public class WardTests
	{
		public class Watched { public float Speed = 4; public int Count { get; set; } = 10; public Vector2 Pos = new Vector2(1, 2); public Point Cell; public string Label; }

		[Fact]
		public void SecondWatchOfANameGivesBackTheFirst()
		{
			var w = Ward.Watch("Reuse.speed", 2f, 0, 10);
			Assert.Same(w, Ward.Watch("Reuse.speed", 3f, 0, 10));
			Assert.Equal(3f, (float)w);
			Assert.Equal("speed", w.FriendlyName);
			// The slider shows where the value sits in its range.
			Assert.Equal(0.5f, Ward.Watch("Reuse.level", 15f, 10, 20).SliderValue);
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
			o.Cell = new Point(3, 4);
			Assert.Equal(o.Cell, ((Ward.xWatchPoint)Ward.WatchVariable("O", o, "Cell")).Value);
			// A member holding null reads as empty text.
			Assert.Equal("", ((Ward.xWatchString)Ward.WatchVariable("O", o, "Label")).Value);
		}

		static Ward.Component ward;

		/// <summary>The shared game with the Ward overlay added once.</summary>
		static TestGame Game()
		{
			var g = TestGame.Instance;
			if (ward == null)
				g.GComponents.Add(ward = new Ward.Component(g));
			return g;
		}

		/// <summary>Pixels of the back buffer inside r that match the colour.</summary>
		static int Count(TestGame g, Rectangle r, Func<Color, bool> match)
		{
			var data = new Color[g.GraphicsDevice.PresentationParameters.BackBufferWidth * g.GraphicsDevice.PresentationParameters.BackBufferHeight];
			g.GraphicsDevice.GetBackBufferData(data);
			int n = 0;
			for (int y = r.Top; y < r.Bottom; y++)
				for (int x = r.Left; x < r.Right; x++)
					if (match(data[y * g.GraphicsDevice.PresentationParameters.BackBufferWidth + x]))
						n++;
			return n;
		}

		[Fact]
		public void OverlayOpensAndEditsWatchesWithItsKeys()
		{
			var g = Game();
			var speed = Ward.Watch("Keys.speed", 2f, 0, 10, null, true);
			g.Step();
			if (!Ward.Visible)
				Ui.Key(SDLK_F1);
			Assert.True(Ward.Visible);
			TestGame.Instance.Type("fast");
			g.Step();
			Assert.Equal("fast", Ward.InputText);
			Ui.Key(SDLK_DELETE);
			Assert.Equal("", Ward.InputText);

			g.Key(SDLK_F12, true);
			for (int i = 0; i < 50 && Ward.xWatch.editIndex != speed.SortedIndex; i++)
				Ui.Key(SDLK_DOWN);
			g.Key(SDLK_RIGHT, true);
			g.Step(3);
			g.Key(SDLK_RIGHT, false);
			Ui.Key(SDLK_F3);
			g.Key(SDLK_F12, false);
			g.Step();
			Assert.Equal(2 * 1.01f * 1.01f * 1.01f, (float)speed, 4);

			// The section toggle and the edited value are in the registry stand-in: a new watch of
			// the name loads the value.
			dynamic user = g.RegKey.GetType().Assembly.GetType("Microsoft.Win32.Registry").GetField("CurrentUser").GetValue(null);
			Assert.False(Convert.ToBoolean(user.CreateSubKey(Path.Combine(g.RegKey.Name, "Ward\\")).GetValue("Counters")));
			Ui.Key(SDLK_F12, SDLK_F3);
			Ward.RemoveWatch("Keys.speed");
			Assert.Equal((float)speed, (float)Ward.Watch("Keys.speed", 2f, 0, 10, null, true), 4);
			var matrix = Ward.Watch("Keys.matrix", Matrix.Identity, true);
			matrix.Value = Matrix.CreateTranslation(1, 2, 3);
			Ward.RemoveWatch("Keys.matrix");
			Assert.Equal(Matrix.CreateTranslation(1, 2, 3), (Matrix)Ward.Watch("Keys.matrix", Matrix.Identity, true));

			// A selection past the shown rows, with a hidden watch and none editable, edits nothing.
			var watches = (System.Collections.IDictionary)typeof(Ward).GetField("Watches", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Ward.Watch("Keys.hidden", 1f, 0, 10).Visible = false;
			foreach (Ward.xWatch w in watches.Values)
				w.Editable = false;
			Ward.xWatch.editIndex = watches.Count - 1;
			g.Key(SDLK_F12, true);
			g.Step();
			g.Key(SDLK_F12, false);
			Ui.Key(SDLK_LSHIFT, SDLK_F1);
			Ward.Visible = false;
		}

		[Fact]
		public void OverlayDrawsCountersGraphsObjectsAndTheLog()
		{
			var g = Game();
			if (!Ward.Visible)
				Ui.Key(SDLK_F1);
			// Shift+F1 clears the watches, which would push the later sections off the screen.
			Ui.Key(SDLK_LSHIFT, SDLK_F1);
			Ward.SetGraph("Test graph", 10, 40, 30, false, Color.Black);
			Ward.CreateTimer("Test graph", "red", Color.Red).LatestTime = 5;
			// A total of 8 ms beside the graph's 5 ms leaves 3 ms missing.
			Ward.SetGraphTotal("Test graph", new Ward.Timer(null, "total", Color.Gray, 8));
			// A box 20 pixels wide round a point of the screen away from the game's menu.
			var cam = g.Frames[0].Camera2D;
			var centre = new Vector2(1000, 600);
			Ward.Object("Test box", cam.FromScreenspace(centre) - new Vector2(10 / cam.Zoom), 20 / cam.Zoom, 20 / cam.Zoom, Color.Lime, 0);
			// A 3D line 10 units ahead of the camera, right of and below the screen's centre (its
			// label's backing covers its left part).
			var eye = Matrix.Invert(g.Frames[0].Camera3D.GetView());
			var start = g.GraphicsDevice.Viewport.Project(Vector3.Transform(new Vector3(5, -4, -10), eye), g.Frames[0].Camera3D.GetProjection(), g.Frames[0].Camera3D.GetView(), Matrix.Identity);
			Ward.Object("Test line", Vector3.Transform(new Vector3(5, -4, -10), eye), Vector3.Transform(new Vector3(10, -4, -10), eye), Color.Magenta);
			var overlay = new Rectangle(0, 0, 600, 720);
			g.Step();
			int before = Count(g, overlay, Ui.Bright);
			Ward.Count("WWWWWWWWWWWWWWWWWWWW");
			g.Step();
			Assert.True(Count(g, overlay, Ui.Bright) > before + 200);
			var log = new Rectangle(880, 0, 400, 60);
			Logger.DrawCount = 0;
			g.Step();
			int header = Count(g, log, Ui.Bright);
			Logger.DrawCount = 1;
			Logger.Event("A logged line");
			g.Step(2);
			Assert.True(Count(g, log, Ui.Bright) > header);
			// The graph column is drawn left of its text.
			Assert.True(Count(g, new Rectangle(5, 0, 40, 720), c => c == Color.Red) > 0);
			var graph = ((System.Collections.IDictionary)typeof(Ward).GetField("Timers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))["Test graph"];
			var missing = (Ward.TextColorValue)graph.GetType().GetField("ActualSlow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(graph);
			Assert.Equal(3f, missing.Value, 3);
			Assert.Equal(256, Count(g, new Rectangle((int)centre.X - 8, (int)centre.Y - 8, 16, 16), c => c == Color.Lime));
			Assert.True(Count(g, new Rectangle((int)start.X + 100, (int)start.Y - 8, 100, 16), c => c.R > 0 && c.R == c.B && c.G == 0) > 20);
			Logger.DrawCount = 30;
			Ward.RemoveObject("Test box");
			Ward.RemoveObject("Test line");
			Ward.Visible = false;
		}

		[Fact]
		public void GraphTex2DDrawsItsColumnsIntoATexture()
		{
			var graph = new GraphTex2D(3, 10, TestGame.Instance.GraphicsDevice, Color.Black);
			graph.Write(0.5f, Color.Red);
			graph.Update();
			var data = new Color[30];
			graph.Texture.GetData(data);
			Assert.Equal(Color.Black, data[4 * 3]);
			Assert.Equal(Color.Red, data[9 * 3]);
			Assert.Equal(Color.Black, data[9 * 3 + 1]);
		}
	}
}
