using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Interface;
using prirotra.Tools;
using SDL2;
using Xunit;

namespace Shenzhen.Tests
{
	public class HostTests
	{
		class Probe : GComponent
		{
			public readonly List<string> Calls = new List<string>();
			public Probe(GameBase game) : base(game) { }
			public override void Initialize() { Calls.Add("Initialize"); }
			public override void LoadContent() { Calls.Add("LoadContent"); }
			public override void Update(GTime gt) { Calls.Add("Update"); }
			public override void PreDraw() { Calls.Add("PreDraw"); }
			public override void PreDrawView(Frame frame) { Calls.Add("PreDrawView"); }
			public override void Draw3D(Frame frame) { Calls.Add("Draw3D"); }
			public override void Draw2D(Frame frame, SpriteBatch sb) { Calls.Add("Draw2D"); }
			public override void DrawInterface(Frame frame) { Calls.Add("DrawInterface"); }
			public override void DrawMenu() { Calls.Add("DrawMenu"); }
			public override void DrawFinal() { Calls.Add("DrawFinal"); }
		}

		/// <summary>
		/// A white square of the given size in pixels in the middle of the frame's 2D view.
		/// </summary>
		class Square : GComponent
		{
			readonly int size;
			public Square(GameBase game, int size) : base(game) { this.size = size; }
			public override void Draw2D(Frame frame, SpriteBatch sb)
			{
				float world = size / frame.Camera2D.Zoom;
				sb.Draw(Globals.Pixel, frame.Camera2D.Position - new Vector2(world / 2), null, Color.White, 0, Vector2.Zero, world, SpriteEffects.None, 0);
			}
		}

		/// <summary>
		/// Hides the game's menu while keys go in, so that they do not also work its buttons.
		/// </summary>
		internal sealed class MenuHidden : IDisposable
		{
			readonly bool visible;
			public MenuHidden()
			{
				visible = TestGame.Instance.DefaultMenu.Visible;
				TestGame.Instance.DefaultMenu.Visible = false;
			}
			public void Dispose() { TestGame.Instance.DefaultMenu.Visible = visible; }
		}

		static Color[] pixels(RenderTarget2D target)
		{
			var data = new Color[target.Width * target.Height];
			target.GetData(data);
			return data;
		}

		[Fact]
		public void GameInitialisesLoadsContentAndRunsFrames()
		{
			var game = TestGame.Instance;
			Assert.NotNull(game.DefaultFont);
			Assert.NotNull(Globals.DebugFont);
			Assert.Equal(1, game.Frames.Count);
			Assert.Same(game.Frames[0], game.Frames.Default);
			Assert.Same(game.Frames.Main.Interface, game.DefaultMenu);
			Assert.Equal(new Point2(1280, 720), game.Frames.Size);
			game.Step(2);
			Assert.True(game.GTime.ElapsedSec > 0);
			// The main frame (the frames composed, the menu over them) reaches the window, over
			// the background colour where it is clear.
			var back = new Color[1280 * 720];
			game.GraphicsDevice.GetBackBufferData(back);
			var main = pixels(game.Frames.Main.RenderTarget);
			int opaque = Array.FindIndex(main, c => c.A == 255 && c != Color.Black);
			int clear = Array.FindIndex(main, c => c.A == 0);
			Assert.True(opaque >= 0 && clear >= 0);
			Assert.Equal(main[opaque], back[opaque]);
			Assert.Equal(game.ClearBGColor, back[clear]);
		}

		[Fact]
		public void SplitScreenFramesShareTheGameFrame()
		{
			var game = TestGame.Instance;
			var frames = new FrameCollection(game, new Point2(1280, 720), 3);
			Assert.Equal(3, frames.Count);
			Assert.Equal(new[] { new Rectangle(0, 0, 640, 360), new Rectangle(640, 0, 640, 360), new Rectangle(0, 360, 640, 360) },
				frames.Select(f => f.Viewport.Bounds));
			Assert.Equal(new Rectangle(0, 0, 1280, 720), frames.Main.Viewport.Bounds);
			Assert.DoesNotContain(frames.Main, frames);
			Point2? changed = null;
			frames.OnSizeChanged += size => changed = size;
			frames.Size = new Point2(640, 360);
			Assert.Equal(new Point2(640, 360), changed);
			Assert.Equal(new[] { new Rectangle(0, 0, 320, 180), new Rectangle(320, 0, 320, 180), new Rectangle(0, 180, 320, 180) },
				frames.Select(f => f.Viewport.Bounds));
			// A point counts as seen while a frame's 2D view holds it.
			frames[0].Camera2D.Position = new Vector2(5000, 0);
			Assert.True(frames.CullCheck(new Vector2(5000, 0), 0));
			Assert.False(frames.CullCheck(new Vector2(-5000, 0), 10));
			frames[0].Enabled = false;
			Assert.False(frames.CullCheck(new Vector2(5000, 0), 0));
			// A frame moved by its viewport alone is placed on the screen where it now is.
			frames[1].Viewport = new Viewport(320, 180, 320, 180);
			Assert.Equal(frames[1].TransformViewportToScreen(Vector2.Zero), frames[1].ScreenBounds.Min);
			// A frame whose 3D camera has no controller runs its frames.
			var controller = game.Frames.Default.Camera3D.Controller;
			game.Frames.Default.Camera3D.Controller = null;
			try
			{
				game.Step(1);
			}
			finally
			{
				game.Frames.Default.Camera3D.Controller = controller;
			}
		}

		[Fact]
		public void ComponentsGetTheirCallsInOrder()
		{
			var game = TestGame.Instance;
			var probe = new Probe(game);
			// Added to a running game, it catches up in the game's order.
			game.GComponents.Add(probe);
			Assert.Equal(new[] { "LoadContent", "Initialize" }, probe.Calls);
			probe.Calls.Clear();
			game.Step(1);
			Assert.Equal(new[] { "Update", "PreDraw", "PreDrawView", "Draw3D", "Draw2D", "DrawInterface", "DrawMenu", "DrawFinal" }, probe.Calls);
			probe.Calls.Clear();
			probe.Enabled = false;
			game.Step(1);
			Assert.DoesNotContain("Update", probe.Calls);
			Assert.Contains("Draw2D", probe.Calls);
			probe.Calls.Clear();
			probe.Visible = false;
			game.Step(1);
			Assert.Empty(probe.Calls);
		}

		[Fact]
		public void RegistrySettingSurvivesRestart()
		{
			var game = TestGame.Instance;
			using var menu = new MenuHidden();
			bool debug1 = Globals.Ds1;
			// Ctrl+1 flips the first debug flag.
			game.Key(SDL.SDL_Keycode.SDLK_LCTRL, true);
			game.Key(SDL.SDL_Keycode.SDLK_1, true);
			game.Step(1);
			game.Key(SDL.SDL_Keycode.SDLK_1, false);
			game.Key(SDL.SDL_Keycode.SDLK_LCTRL, false);
			var volume = new RegFloat("HostTestVolume", 1f);
			volume.Value = 0.3f;
			// Changes are written on the next update.
			game.Step(1);
			Assert.Equal(!debug1, (bool)Globals.Ds1);
			Assert.Equal((!debug1).ToString(), game.RegKey.GetValue("Debug1"));
			// A new start makes its settings afresh; they read the stored values.
			Assert.Equal(!debug1, (bool)new RegBool("Debug1", false));
			Assert.Equal(0.3f, (float)new RegFloat("HostTestVolume", 1f));
		}

		[Fact]
		public void PlayerNamesSetAndReadBack()
		{
			var game = TestGame.Instance;
			using var menu = new MenuHidden();
			Profile.MaxPlayerCount = 2;
			try
			{
				Assert.True(Profile.SetName("Bob!!", 1));
				Assert.Equal("Bob", Profile.GetName(1));
				Assert.Equal("Bob", game.RegKey.GetValue("PlayerName2"));
				// The F2 editor: with two players it first asks for the player number.
				game.Key(SDL.SDL_Keycode.SDLK_F2, true);
				game.Step(1);
				game.Key(SDL.SDL_Keycode.SDLK_F2, false);
				Assert.True(Profile.EditingName);
				foreach (var text in new[] { "1", "Ann #1" })
				{
					game.Type(text);
					game.Step(1);
					game.Key(SDL.SDL_Keycode.SDLK_RETURN, true);
					game.Step(1);
					game.Key(SDL.SDL_Keycode.SDLK_RETURN, false);
					game.Step(1);
				}
				Assert.False(Profile.EditingName);
				Assert.Equal("Ann 1", Profile.GetName(0));
				// Names come back from the registry when the slots are made again.
				Profile.MaxPlayerCount = 1;
				Profile.MaxPlayerCount = 2;
				Assert.Equal("Ann 1", Profile.GetName(0));
				Assert.Equal("Bob", Profile.GetName(1));
			}
			finally
			{
				Profile.MaxPlayerCount = 1;
			}
		}

		[Fact]
		public void SoundPlaysByName()
		{
			var game = TestGame.Instance;
			using var menu = new MenuHidden();
			Assert.False(Audio.MissingHardwareDisabled);
			var sound = Audio.Play("PickUp");
			Assert.NotNull(sound);
			Assert.Equal(SoundState.Playing, sound.State);
			Assert.Null(Audio.Play("nosuchsound"));
			Assert.NotNull(Audio.Play("drop", 60000));
			Assert.Null(Audio.Play("drop"));
			// Names are found as Play finds them, in any case.
			Audio.Block("UseDone", 5000);
			Assert.Null(Audio.Play("usedone"));
			Assert.True(Audio.IsPlaying("PickUp"));
			Assert.True(Audio.Stop("PickUp"));
			// The music volume is the media player's.
			float musicVolume = Audio.MusicVolume;
			Audio.MusicVolume = 0.5f;
			Assert.Equal(0.5f, Microsoft.Xna.Framework.Media.MediaPlayer.Volume);
			Audio.MusicVolume = musicVolume;
			// Ctrl+M mutes the music and says so.
			bool music = Audio.MusicEnabled;
			game.Key(SDL.SDL_Keycode.SDLK_LCTRL, true);
			game.Key(SDL.SDL_Keycode.SDLK_m, true);
			game.Step(1);
			game.Key(SDL.SDL_Keycode.SDLK_m, false);
			game.Key(SDL.SDL_Keycode.SDLK_LCTRL, false);
			game.Step(1);
			Assert.Equal(!music, Audio.MusicEnabled);
			Audio.MusicEnabled = music;
			// Variants straight in the effects folder join one asset whatever their case.
			string root = game.Content.RootDirectory, sfxDirectory = Audio.SFXDirectory;
			var instance = Audio.Instance;
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "AudioCase"));
			foreach (var variant in new[] { "Clack_1", "Clack_2" })
				System.IO.File.Copy(System.IO.Path.Combine(root, "Audio", "drop.xnb"), System.IO.Path.Combine(root, "AudioCase", variant + ".xnb"), true);
			try
			{
				Audio.SFXDirectory = "AudioCase";
				new Audio.Component(game).LoadContent();
				Assert.NotNull(Audio.Play("Clack"));
			}
			finally
			{
				Audio.SFXDirectory = sfxDirectory;
				Audio.Instance = instance;
			}
		}

		[Fact]
		public void ScreenModeChangeTakesEffect()
		{
			var game = TestGame.Instance;
			using var menu = new MenuHidden();
			var sizes = new List<Point2>();
			Point2Event changed = size => sizes.Add(size);
			Screen.OnResolutionChanged += changed;
			try
			{
				Screen.SetResolution(800, 600);
				game.Step(1);
				Assert.Equal(new Point2(800, 600), Screen.Size);
				Assert.Equal(new Point2(800, 600), Screen.WindowSize);
				Assert.Equal(new[] { new Point2(800, 600) }, sizes);
				// Scale mode fits the 1280x720 game frame into the window, centred.
				Assert.Equal(new Point2(1280, 720), game.Frames.Size);
				Assert.Equal(0.625f, game.Frames.Scale);
				Assert.Equal(new Vector2(0, 75), game.Frames.Location);

				// F8 shows the frame counter, at the right edge of the game frame whatever the
				// window's width.
				bool fps = Screen.FPS.Show;
				Screen.FPS.Show.Value = false;
				game.Step(1);
				var hidden = pixels(game.Frames.Main.RenderTarget);
				game.Key(SDL.SDL_Keycode.SDLK_F8, true);
				game.Step(1);
				game.Key(SDL.SDL_Keycode.SDLK_F8, false);
				Assert.True(Screen.FPS.Show);
				var shown = pixels(game.Frames.Main.RenderTarget);
				Assert.Contains(Enumerable.Range(0, 1280 * 40), i => i % 1280 > 1235 && shown[i].R > hidden[i].R + 100);
				Screen.FPS.Show.Value = fps;

				// Resized from outside (a resizable window), the game follows.
				Screen.Resizable = true;
				Screen.WindowSize = new Point2(1024, 576);
				game.Step(2);
				Assert.Equal(new Point2(1024, 576), Screen.Size);
				Assert.Equal(new Point2(1024, 576), sizes.Last());

				Screen.ScalingMode = ScalingMode.Resize;
				Assert.Equal(new Point2(1024, 576), game.Frames.Size);
				Assert.Equal(1024, game.Frames.Default.Viewport.Width);

				Screen.WindowMode = WindowMode.BorderlessWindow;
				Assert.True(game.Window.IsBorderless);
				Screen.WindowMode = WindowMode.Window;
				Assert.False(game.Window.IsBorderless);
				// Borderless fullscreen covers the desktop, also from a window in its corner (as at
				// the start), and leaving it gives back the default size.
				Screen.Position = Point2.Zero;
				Screen.WindowMode = WindowMode.BorderlessFullscreen;
				Assert.Equal(Screen.DesktopRes, Screen.Size);
				Assert.True(game.Window.IsBorderless);
				Screen.WindowMode = WindowMode.Window;
				Assert.Equal(Screen.DefaultRes, Screen.Size);
				Assert.False(game.Window.IsBorderless);
			}
			finally
			{
				Screen.OnResolutionChanged -= changed;
				Screen.ScalingMode = ScalingMode.Scale;
				Screen.SetResolution(1280, 720);
				game.Frames.Size = new Point2(1280, 720);
				game.Step(1);
			}
		}

		[Fact]
		public void StartArgumentsChooseSizeAndWindowMode()
		{
			var game = TestGame.Instance;
			try
			{
				var screen = new Screen.Component(game, game.gdm, new[] { "res", "800", "600", "bl" }, fpsSpritebatch: game.sb);
				screen.Initialize();
				Assert.Equal(new Point2(800, 600), Screen.Size);
				Assert.Equal(WindowMode.BorderlessWindow, Screen.WindowMode);
			}
			finally
			{
				// Without arguments, the game's size and the default window mode.
				var screen = new Screen.Component(game, game.gdm, null, fpsSpritebatch: game.sb);
				screen.Initialize();
				screen.LoadContent();
				game.Step(1);
			}
			Assert.Equal(new Point2(1280, 720), Screen.Size);
			Assert.Equal(Screen.DefaultWindowMode, Screen.WindowMode);
		}

		[Fact]
		public void FrameCounterRatesCountTheirLastFrames()
		{
			var counter = new FrameCounter(3);
			for (int i = 0; i < 6; i++)
			{
				counter.Update();
				counter.Draw();
				System.Threading.Thread.Sleep(50);
			}
			// Updates and draws made together count the same, over the last three.
			Assert.True(counter.UpdatesPerSecond > 1);
			Assert.InRange(counter.FramesPerSecond / counter.UpdatesPerSecond, 0.8f, 1.2f);
		}

		[Fact]
		public void PostProcessingRunsOnAFrame()
		{
			var game = TestGame.Instance;
			var square = new Square(game, 80);
			game.GComponents.Add(square);
			var gamePostProcessing = game.PostProcessing;
			Func<GameBase.PostProcessFrame, Color[]> run = effect =>
			{
				game.PostProcessing = effect;
				game.Step(2);
				return pixels(game.Frames.Default.RenderTarget);
			};
			Func<Color[], int, int, Color> at = (data, x, y) => data[y * 1280 + x];
			try
			{
				var plain = run(null);
				Assert.Equal(Color.White, at(plain, 640, 360));
				Assert.Equal(0, at(plain, 690, 360).R);

				// Bloom spreads light past the square's edge.
				var bloom = run(f => Shaders.ApplyBloom(f, Shaders.BloomPreset.Default));
				Assert.True(at(bloom, 684, 360).R > 20, at(bloom, 684, 360).ToString());

				var inverted = run(f => Shaders.ApplyColorCorrection(f, Shaders.ColorCorrectionPresets[Shaders.ColorCorrectionPreset.InvertedBW]));
				Assert.True(at(inverted, 640, 360).R < 10 && at(inverted, 690, 360).R > 245);

				// Two of every three rows are darker.
				var lines = run(f => Shaders.ApplyScanlines(f));
				var rows = Enumerable.Range(358, 3).Select(y => (int)at(lines, 640, y).G).ToArray();
				Assert.True(rows.Max() - rows.Min() > 40, string.Join(",", rows));

				// A displacement of (0.5, 0) shifts the picture left by 5% of its width (64 pixels).
				var shift = new Texture2D(game.GraphicsDevice, 1, 1);
				shift.SetData(new[] { new Color(255, 128, 0) });
				var refracted = run(f => Shaders.ApplyRefraction(f, shift));
				Assert.True(at(refracted, 600, 360).R > 245 && at(refracted, 660, 360).R < 10);

				// A ring around the square pushes its edge outwards (world in frame pixels, y up).
				var projection = Matrix.CreateOrthographicOffCenter(0, 1280, 0, 720, -1, 1);
				var ripples = new List<Shaders.Ripple> { new Shaders.Ripple { Position = new Vector2(640, 360), Phase = 45, Width = 40, Strength = 4 } };
				// With no ripple the scene comes back whole.
				Assert.Equal(Color.White, at(run(f => Shaders.ApplyRipple(f, new List<Shaders.Ripple>(), Matrix.Identity, Matrix.Identity, projection, projection)), 640, 360));
				var rippled = run(f => Shaders.ApplyRipple(f, ripples, Matrix.Identity, Matrix.Identity, projection, projection));
				Assert.True(at(rippled, 690, 360).R > 200 && at(rippled, 730, 360).R < 10 && at(rippled, 640, 360).R > 245, string.Join(" ", new[] { 600, 640, 670, 680, 685, 690, 700, 730 }.Select(x => x + ":" + at(rippled, x, 360))));
			}
			finally
			{
				square.Visible = false;
				game.PostProcessing = gamePostProcessing;
			}
		}

		[Fact]
		public void ToastShowsAndExpires()
		{
			var game = TestGame.Instance;
			var notifier = game.GComponents.OfType<Notifier>().Single();
			var time = notifier.MessageTime;
			notifier.MessageTime = TimeSpan.FromMilliseconds(800);
			try
			{
				// Messages of earlier tests run out first.
				while (notifier.DisplayingMessage)
					game.Step(1);
				var before = pixels(game.Frames.Main.RenderTarget);
				var clock = Stopwatch.StartNew();
				game.Notify("First");
				game.Notify("Second");
				// Past the fade-in (280 ms), the toast is drawn bottom-right on the main frame.
				while (clock.ElapsedMilliseconds < 400)
					game.Step(1);
				Assert.True(notifier.DisplayingMessage);
				var main = pixels(game.Frames.Main.RenderTarget);
				var lit = Enumerable.Range(0, 1280 * 720).Where(i => main[i].R > before[i].R + 100).ToList();
				Assert.NotEmpty(lit);
				Assert.True(lit.Min() % 1280 > 1180 && lit.Min() / 1280 > 680, (lit.Min() % 1280) + "," + (lit.Min() / 1280));
				while (notifier.DisplayingMessage && clock.ElapsedMilliseconds < 10000)
					game.Step(1);
				Assert.False(notifier.DisplayingMessage);
				// Both messages were shown, one after the other.
				Assert.True(clock.ElapsedMilliseconds >= 1600, clock.ElapsedMilliseconds.ToString());
			}
			finally
			{
				notifier.MessageTime = time;
			}
		}

		[Fact]
		public void PreloaderKeepsEveryAsset()
		{
			var game = TestGame.Instance;
			game.Components.Add(new Data.XnaInstance(game));
			Assert.IsType<Texture2D>(Data.Get<Texture2D>("Textures/Logo"));
			Assert.Same(Data.Get<SpriteFont>("fonts/default"), Data.Get<SpriteFont>("FONTS/DEFAULT"));
			Assert.Throws<Exception>(() => Data.Get<SpriteFont>("Textures/logo"));
			Assert.Equal(1, Data.Pixel.Width);
		}
	}
}
