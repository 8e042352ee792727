/*
 * Tests the old widget family: how nested elements lay out, bar and slider values, toggle buttons
 * and their keyboard shortcuts, widgets driven by the mouse, text entry, and what elements draw.
 * Mouse and keyboard tests build their widgets under the root that Widgets.Screen returns, and a
 * game component updates that root on every game update. Drawing tests skip the game loop. The
 * render helper paints into its own target and returns the pixels, and the tests count matching
 * pixels inside rectangles. The widget root and the pointer are static, so they outlast the test
 * that set them.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.InterfaceOld;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class LegacyWidgetTests
	{
		/// <summary>
		/// A plain coloured element of the given size, for tests where only its dimensions matter
		/// to the layout.
		/// </summary>
		static JElement box(int w, int h) { return new ColoredElement { Width = w, Height = h }; }

		/// <summary>Draws on a w x h target cleared to black and reads it back.</summary>
		static Color[] render(int w, int h, Action<SpriteBatch> draw)
		{
			var device = TestGame.Instance.GraphicsDevice;
			var pixels = new Color[w * h];
			// The target and the batch are made for each call and disposed once the pixels are
			// read, so each render starts on a fresh w x h target.
			using (var target = new RenderTarget2D(device, w, h))
			using (var sb = new SpriteBatch(device))
			{
				device.SetRenderTarget(target);
				// Black is the background the drawing tests count against. Pixels come back row by
				// row, so (x, y) sits at index y * w + x.
				device.Clear(Color.Black);
				sb.Begin();
				draw(sb);
				sb.End();
				// The target is unbound before it is read back, which leaves the device drawing to
				// the back buffer afterwards.
				device.SetRenderTarget(null);
				target.GetData(pixels);
			}
			return pixels;
		}

		[Fact]
		public void ArrangedBoxStacksItsChildren()
		{
			// Children stack downward inside a 5-pixel border with 2 pixels between them. The
			// second child's top is 50 + 5 + 10 + 2 = 67 and its left is 100 + 5 = 105. The box is
			// 5 + 40 + 5 = 50 wide (the widest child) and 5 + 10 + 2 + 20 + 5 = 42 high.
			var b = new ArrangedBox { Arrangement = JElement.ArrangementType.SimpleVertical, Padding = 2, BorderPadding = 5, TopLeftRel = new Point2(100, 50) };
			b.Add(box(30, 10));
			b.Add(box(40, 20));
			Assert.Equal(new Point2(105, 67), b.Children[1].TopLeftAbs);
			Assert.Equal(new Point2(50, 42), new Point2(b.Width, b.Height));
			// Placing the box itself, which has no parent, moves it and its children.
			b.TopLeftAbs = new Point2(200, 50);
			// The child keeps its offset of (5, 17) from the box's new corner.
			Assert.Equal(new Point2(205, 67), b.Children[1].TopLeftAbs);
		}

		[Fact]
		public void AmountBarFillsAndLabelsItsAmount()
		{
			var bar = new AmountBar { Width = 200, Height = 20, Labeling = AmountBar.LabelType.Fraction, TextMid = "HP" };
			bar.Full = 120;
			bar.Amount = 30;
			// The fill is the first child, and its width is Amount / Full of the bar's width: 30 /
			// 120 of 200 is 50.
			Assert.Equal(50, bar.Children[0].Width);
			Assert.Equal("HP 30 / 120", ((TextElement)bar.Children[1]).Text);
			// An amount above Full fills the bar to its whole width and no further.
			bar.Amount = 150;
			Assert.Equal(200, bar.Children[0].Width);
		}

		[Fact]
		public void ButtonToggleFlipsItsWatch()
		{
			// The game's registry folder is the test run's, not the user's.
			Button.Initialize(Path.Combine(TestGame.Instance.RegKey.Name, "Buttons"));
			var watch = Ward.Watch("Options.Sound", true);
			var toggle = new ButtonToggle(watch);
			// The toggle's last label shows the watched value. OnUse and Toggle each flip the
			// value and relabel.
			Assert.Equal("Sound: true", toggle.Children.OfType<Label>().Last().Text);
			toggle.OnUse();
			Assert.False(watch.Value);
			Assert.Equal("Sound: false", toggle.Children.OfType<Label>().Last().Text);
			toggle.Toggle();
			Assert.True(watch.Value);
			Button.AssignKeyToggle(Microsoft.Xna.Framework.Input.Keys.F9, toggle);
			// Assigning Keys.None removes the toggle's shortcut.
			Button.AssignKeyToggle(Microsoft.Xna.Framework.Input.Keys.None, toggle);
			Assert.Equal(Microsoft.Xna.Framework.Input.Keys.None, toggle.KeyboardShortcut);
			// Moving a shortcut frees its old key, and pressing one on a button without OnUse does nothing.
			var plain = new Button { RegistryName = "Plain" };
			Button.AssignKeyToggle(Microsoft.Xna.Framework.Input.Keys.F9, plain);
			Button.AssignKeyToggle(Microsoft.Xna.Framework.Input.Keys.F10, plain);
			// F9 was freed when plain moved to F10, so the toggle can take F9 while plain keeps
			// F10.
			Button.AssignKeyToggle(Microsoft.Xna.Framework.Input.Keys.F9, toggle);
			Assert.Equal(Microsoft.Xna.Framework.Input.Keys.F10, plain.KeyboardShortcut);
			// F10 belongs to a button whose OnUse is unset, so the test only needs shortcut
			// handling to pass without throwing.
			TestGame.Instance.Key(SDL2.SDL.SDL_Keycode.SDLK_F10, true);
			Ui.Step();
			Button.HandleKeyboardShortcuts();
			TestGame.Instance.Key(SDL2.SDL.SDL_Keycode.SDLK_F10, false);
			Ui.Step();
			// Both shortcuts end cleared, which leaves F9 and F10 unassigned.
			Button.AssignKeyToggle(Microsoft.Xna.Framework.Input.Keys.None, plain);
			Button.AssignKeyToggle(Microsoft.Xna.Framework.Input.Keys.None, toggle);
		}

		[Fact]
		public void SliderRGBSetsItsSixSliders()
		{
			// The picker's type is found by name and built by reflection with nonPublic set to
			// true, because the test never names the type directly.
			var type = typeof(JElement).Assembly.GetType("prirotra.InterfaceOld.SliderRGB");
			var picker = (JElement)Activator.CreateInstance(type, true);
			type.GetProperty("Value").SetValue(picker, new Color(255, 0, 0));
			var values = picker.Children.OfType<Slider>().Select(s => Math.Round(s.Value, 3)).ToArray();
			// Pure red sets the six sliders, rounded to three places, to 1, 0, 0, 0, 1 and 0.5.
			Assert.Equal(new[] { 1d, 0, 0, 0, 1, 0.5 }, values);
		}

		/// <summary>
		/// Updates the widget tree under test in every game update, after the game's input, as a
		/// game using the old family would.
		/// </summary>
		class Widgets : GComponent
		{
			/// <summary>
			/// Static, so each test's new root replaces the last one and only the newest root is
			/// updated.
			/// </summary>
			public static JElement Root;
			/// <summary>
			/// One pointer serves every root, so its state carries over from test to test.
			/// </summary>
			static readonly JPointer pointer = new JPointer();
			static Widgets added;

			Widgets(GameBase game) : base(game) { }

			public override void Update(GTime gt)
			{
				// The pointer state is refreshed before the tree reads it, so the widgets see this
				// update's input.
				pointer.UpdateState();
				// Until some test asks for a screen, Root is null and the update does nothing.
				Root?.Update(pointer);
			}

			/// <summary>A screen-sized root for a test's widgets.</summary>
			public static JElement Screen()
			{
				// The component is added to the game once, however many tests ask for a screen.
				if (added == null)
					TestGame.Instance.GComponents.Add(added = new Widgets(TestGame.Instance));
				// Each call makes a fresh 1280 x 720 root and drops the previous test's widgets.
				return Root = new JElement { Width = 1280, Height = 720, IsRootObject = true };
			}
		}

		/// <summary>
		/// Button 1 is the default. The slider test passes 3 for its right-button case.
		/// </summary>
		static void click(Point2 at, int button = 1)
		{
			Ui.Point(at);
			Ui.Button(button, true);
			Ui.Button(button, false);
		}

		[Fact]
		public void ButtonsSlidersAndScrollbarsTakeTheMouse()
		{
			using var page = new Ui.Page();
			var screen = Widgets.Screen();
			int used = 0, changed = 0;
			var button = new Button { TopLeftRel = new Point2(10, 10), OnUse = () => used++ };
			var slider = new Slider { TopLeftRel = new Point2(10, 100), Width = 200, Height = 20, Min = 20, RightClickRound = 25, OnValueChanged = s => changed++ };
			var bar = new Scrollbar { TopLeftRel = new Point2(400, 10) };
			var number = new NumericUpDown { TopLeftRel = new Point2(10, 200) };
			float scrolled = -1;
			bar.OnValueChanged = e => scrolled = bar.Value;
			screen.Add(button);
			screen.Add(slider);
			screen.Add(bar);
			screen.Add(number);
			number.LoadContent(TestGame.Instance.Content);
			Ui.Step(2);

			click(button.CenterRel);
			Assert.Equal(1, used);

			Ui.Point(new Point2(60, 110));
			Ui.Button(1, true);
			Ui.Point(new Point2(110, 110));
			Ui.Button(1, false);
			Assert.Equal(60f, slider.Value, 0);
			Assert.Equal(102, slider.Children[0].LeftRel);
			Assert.True(changed > 0);

			// A click 270 pixels below the scrollbar's top sets its value to 0.9, checked to two
			// places.
			click(new Point2(415, 10 + 270));
			Assert.Equal(0.9f, scrolled, 2);

			click(new Point2(number.RightRel - 5, 202));
			Assert.Equal(1f, number.Value);

			// A right drag snaps to the nearest 25: 48.8 gives 50.
			click(new Point2(82, 110), 3);
			Assert.Equal(50f, slider.Value);
			// The right-button change also gives the slider a text child.
			Assert.Contains(slider.Children, c => c is TextElement);
		}

		/// <summary>
		/// Pairs a weekday, which serves as the tree's item key, with the grid cell the tree reads
		/// for it.
		/// </summary>
		public class Skill { public DayOfWeek Name; public Point2 Cell; }

		[Fact]
		public void PanelsDragTreeIconsClickAndTheCursorFollows()
		{
			using var page = new Ui.Page();
			var screen = Widgets.Screen();
			var panel = new Panel(true) { TopLeftRel = new Point2(100, 100), Width = 200, Height = 150 };
			var cursor = new JCursor();
			Skill clicked = null;
			// Only Sunday and Monday produce skills, at cells (0, 0) and (1, 0) taken from their
			// enum values. The click callback records the skill that was hit.
			var tree = new ItemTree<DayOfWeek, Skill>(4, new Point2(32, 32), new Point2(8, 8), 1, Color.White, ItemTree<DayOfWeek, Skill>.Type.DownwardHierarchy, false,
				d => d <= DayOfWeek.Monday ? new Skill { Name = d, Cell = new Point2((int)d, 0) } : null, s => true, s => s.Cell, s => "Textures/char1",
				null, null, (s, r) => clicked = s, null, s => s.Name == DayOfWeek.Monday ? new System.Collections.Generic.List<DayOfWeek> { DayOfWeek.Sunday } : null) { TopLeftRel = new Point2(500, 100), Width = 200, Height = 240 };
			screen.Add(panel);
			screen.Add(tree);
			screen.Add(cursor);
			tree.LoadContent(TestGame.Instance.Content);
			Ui.Step(2);

			Ui.Point(new Point2(150, 120));
			// The cursor element follows the pointer before any button is pressed.
			Assert.Equal(new Point2(150, 120), cursor.TopLeftRel);
			Ui.Button(1, true);
			Ui.Point(new Point2(180, 140));
			Ui.Point(new Point2(190, 160));
			Ui.Button(1, false);
			// The pointer moves (40, 40) in total between press and release, and the panel moves
			// by the same amount from (100, 100).
			Assert.Equal(new Point2(140, 140), panel.TopLeftRel);

			// Taking the tree's 32-pixel cells and 8-pixel gaps, x = 500 + 40 + 16 is the middle
			// of the second column and y = 116 the middle of the first row. That is Monday's cell,
			// (1, 0).
			click(new Point2(500 + 40 + 16, 100 + 16));
			Assert.Equal(DayOfWeek.Monday, clicked.Name);
		}

		/// <summary>
		/// Its member names pick the cursor textures loaded from the Textures path.
		/// </summary>
		public enum Pointer { Char1, Char2 }

		[Fact]
		public void ArtLoadsCursorsShowAndTreesPlaceTheirIcons()
		{
			var g = TestGame.Instance;
			var button = new Button();
			var panel = new Panel(true, "default", true) { Width = 300, Height = 200 };
			panel.Add(button);
			panel.Add(new Scrollbar());
			panel.LoadContent(g.Content);
			// The button's size, 186 x 31, is only known after the panel's content is loaded.
			Assert.Equal(new Point2(186, 31), new Point2(button.Width, button.Height));

			// Cursor textures by enum name: Textures/char1 is index 0.
			JCursor.Initialize<Pointer>(subpath: "Textures");
			var cursor = new JCursor();
			cursor.LoadContent(g.Content);
			var pixels = render(100, 100, cursor.Draw);
			Assert.Equal(new Color(200, 60, 60), pixels[50 * 100 + 50]);

			// Sunday's cell lies past the grid's 4 columns: it moves to the first free cell of
			// row 5, and a second tree places it the same.
			var placed = new System.Collections.Generic.Dictionary<DayOfWeek, Point2>();
			// Two trees built from the same data must place Sunday alike. The placement callback
			// overwrites the dictionary entry each time.
			for (int i = 0; i < 2; i++)
				new ItemTree<DayOfWeek, Skill>(4, new Point2(32, 32), new Point2(8, 8), 1, Color.White, ItemTree<DayOfWeek, Skill>.Type.DownwardHierarchy, false,
					d => d <= DayOfWeek.Monday ? new Skill { Name = d, Cell = new Point2(d == DayOfWeek.Sunday ? 4 : 1, 0) } : null, s => true, s => s.Cell, s => "Textures/char1",
					(s, p) => placed[s.Name] = p, null, null, null, s => null);
			Assert.Equal(new Point2(0, 5), placed[DayOfWeek.Sunday]);
			// Monday's cell fits inside the grid, so it stays where its data puts it.
			Assert.Equal(new Point2(1, 0), placed[DayOfWeek.Monday]);
		}

		[Fact]
		public void TextInputBoxTakesTypedText()
		{
			using var page = new Ui.Page();
			var screen = Widgets.Screen();
			var box = new TextInputBox { TopLeftRel = new Point2(10, 10), Width = 200 };
			string entered = null;
			box.OnEnter = b => entered = b.Text;
			screen.Add(box);
			box.LoadContent(TestGame.Instance.Content);
			// The click lands inside the box, 10 pixels right of and 5 below its corner, and
			// focuses it.
			click(new Point2(20, 15));
			Assert.True(box.Focused);
			TestGame.Instance.Type("Hi there");
			Ui.Step(2);
			// A typed carriage return ends the entry and passes the text to OnEnter.
			TestGame.Instance.Type("\r");
			Ui.Step(2);
			Assert.Equal("Hi there", entered);
			// Backspace at the start of a clicked second line joins the lines.
			box.Multiline = true;
			box.Text = "ab\ncd";
			// A point 1.5 line spacings down is the middle of the second line, and x = 0 puts the
			// caret at its start.
			click(box.TopLeftAbs + new Point2(0, (int)(box.Font.LineSpacing * 1.5f)));
			Ui.Step(2);
			TestGame.Instance.Type("\b");
			Ui.Step(2);
			Assert.Equal("abcd", box.Text);
		}

		[Fact]
		public void ElementsDrawTheirTexturesSpritesAndText()
		{
			var g = TestGame.Instance;
			var font = g.Content.Load<SpriteFont>(JElement.DefaultFontPath);
			// With right alignment, no white falls in the left 30 pixels of the label's row, and
			// bright pixels lie between x = 50 and x = 100.
			var label = new Label { TopLeftRel = new Point2(0, 30), Font = font, AlignH = HAlignment.Right };
			label.TextSet("WWW");
			var button = new ButtonLabeled { TopLeftRel = new Point2(0, 60), Width = 100, Height = 30, LabelText = "OK" };
			button.LoadContent(g.Content);
			var sprites = new TexSpriteElement { TopLeftRel = new Point2(120, 0) };
			sprites.SetTextureAndClear(Globals.Pixel);
			// The first sprite is tinted lime. The second has no colour given and draws white.
			sprites.AddSprite(new Vector2(5, 5), new Vector2(10, 10), Color.Lime.ToVector4());
			sprites.AddSprite(new Vector2(20, 5), new Vector2(10, 10));
			var tiles = new TexUVElement { TopLeftRel = new Point2(150, 0) };
			tiles.SetTextureAndClear(Globals.Pixel);
			tiles.BuildUVs(new[] { new UVTarget { PositionPixels = new Vector2(0, 30), Size = new Vector2(20, 20), UVSize = Vector2.One } });
			var path = new Pathway { TopLeftRel = new Point2(200, 0), Color = Color.Yellow };
			path.LoadContent(g.Content);
			path.AddPoints(new[] { new Vector2(10, 10), new Vector2(50, 10) });
			var text = new Textbox { TopLeftRel = new Point2(100, 55), Width = 50, Text = "one two three four" };
			text.LoadContent(g.Content);
			// The collection initialiser adds every element as a child, so drawing the parent
			// draws them all within one batch.
			var all = new JElement { text, new ColoredElement { Width = 20, Height = 20, Color = Color.Blue },
				new TexElement { TopLeftRel = new Point2(30, 0), Width = 20, Height = 20, Texture = Globals.Pixel, Color = Color.Red },
				label, button, sprites, tiles, path };

			var pixels = render(300, 100, all.Draw);
			// Counts pixels of an exact colour inside a rectangle, mapping index i to (i % 300, i
			// / 300).
			Func<Rectangle, Color, int> count = (r, c) => Enumerable.Range(0, pixels.Length).Count(i => r.Contains(i % 300, i / 300) && pixels[i] == c);
			// A 20 x 20 block is 400 pixels, so each solid element must cover its whole area in
			// its exact colour.
			Assert.Equal(400, count(new Rectangle(0, 0, 20, 20), Color.Blue));
			Assert.Equal(400, count(new Rectangle(30, 0, 20, 20), Color.Red));
			Assert.Equal(0, count(new Rectangle(0, 30, 30, 18), Color.White));
			Func<Rectangle, int> bright = r => Enumerable.Range(0, pixels.Length).Count(i => r.Contains(i % 300, i / 300) && Ui.Bright(pixels[i]));
			Assert.True(bright(new Rectangle(50, 30, 50, 18)) > 20);
			Assert.True(bright(new Rectangle(35, 60, 30, 30)) > 10);
			// Each 10 x 10 sprite is 100 pixels, shifted by the element's 120 from the sprite
			// positions (5, 5) and (20, 5).
			Assert.Equal(100, count(new Rectangle(125, 5, 10, 10), Color.Lime));
			Assert.Equal(100, count(new Rectangle(140, 5, 10, 10), Color.White));
			Assert.Equal(400, count(new Rectangle(150, 10, 20, 20), Color.White));
			// The yellow path runs from (210, 10) to (250, 10) and must light at least 30 pixels.
			Assert.True(count(new Rectangle(200, 0, 100, 100), Color.Yellow) >= 30);
			// The wrapped text's third line and its background.
			Assert.True(bright(new Rectangle(100, 79, 50, 12)) > 10);
			// More than 900 of the 50 x 36 = 1800 pixels below the textbox's corner must be its
			// grey background.
			Assert.True(count(new Rectangle(100, 55, 50, 36), new Color(50, 50, 50)) > 900);
		}

		[Fact]
		public void BordersTextboxesAndScrollingTextLayOut()
		{
			var font = TestGame.Instance.Content.Load<SpriteFont>(JElement.DefaultFontPath);
			var parent = new JElement { Width = 100, Height = 80 };
			TexElement top = new TexElement { Width = 10, Height = 10 }, left = new TexElement { Width = 10, Height = 10 },
				right = new TexElement { Width = 10, Height = 10 }, bottom = new TexElement { Width = 10, Height = 10 };
			// Each decoration is centred on its side of the 100 x 80 parent: top at ((100 − 10) /
			// 2, 0) = (45, 0), left at (0, (80 − 10) / 2) = (0, 35), right at (90, 35), bottom at
			// (45, 70).
			parent.Add(new BorderDecorations(top, left, right, bottom));
			// Draw runs with no batch, and the positions are read after it.
			parent.Draw(null);
			Assert.Equal(new[] { new Point2(45, 0), new Point2(0, 35), new Point2(90, 35), new Point2(45, 70) }, new[] { top.TopLeftRel, left.TopLeftRel, right.TopLeftRel, bottom.TopLeftRel });

			var box = new Textbox { Width = 80, Font = font, Text = "one two three four five six" };
			Assert.True(box.Height >= 24);
			var scrolling = new ScrollingTextbox { Font = font, Height = 100 };
			scrolling.AppendLine("one");
			scrolling.AppendLine("two");
			var lines = scrolling.Children.OfType<TextElement>().Single();
			// Each appended line keeps its trailing newline.
			Assert.Equal("one\ntwo\n", lines.Text);
			// The lines sit at the bottom: their top plus their measured height lands on the box's
			// height of 100, within one pixel.
			Assert.InRange(lines.TopRel + font.MeasureString(lines.Text).Y, 99, 101);
		}
	}
}
