/*
 * Runs the engine's game loop on top of the framework Game class. The constructor reads the entry
 * assembly's name and version info, opens a per-user registry key, and prepares the graphics
 * manager and component collections. Initialize then registers the engine components, and
 * GComponents follow the framework's Initialize, Update and Draw calls through matching hook
 * methods. Draw renders each enabled frame into its own render target, composites those onto the
 * main frame's target, then presents it on the back buffer. Exceptions caught in Run, the
 * constructor, Update and Draw all go to crash, which reports only the first one.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using SDL2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Win32;
using prirotra.Game2D;
using prirotra.Game3D;
using prirotra.Interface;
using prirotra.Network;
using prirotra.Tools;

namespace prirotra {
	public class GameBase : Game {
		public const bool SAFEMODE = false;
		public string Name { get; private set; }
		public string Company { get; private set; } = "prirotra";
		public string DeveloperContactInfo { get; private set; } = "Developer: dev@contact.example";
		public RegistryKey RegKey { get; private set; }
		public string CopyrightInfo { get; private set; }
		public GraphicsDeviceManager gdm { get; protected set; }
		public GraphicsDevice gd { get; protected set; }
		public SpriteBatch sb { get; protected set; }
		public SamplerState Sampler;
		public FrameCollection Frames {
			get { return frames; }
		}
		public SpriteSortMode SpriteSortMode { get; set; } = SpriteSortMode.BackToFront;
		/// <summary>
		/// ClearRTColor clears each frame target and the main target during compositing, while
		/// ClearBGColor clears only the back buffer before the main frame is presented.
		/// </summary>
		public Color ClearBGColor { get; set; }
		public Color ClearRTColor { get; set; }
		public RasterizerState CullMode { get; set; } = RasterizerState.CullCounterClockwise;
		public delegate void PostProcessFrame(Frame frame);
		/// <summary>
		/// PostProcessing runs once per enabled frame, after its 3D and 2D passes but before its
		/// interface; PostProcessingFinal runs once, on the main frame after compositing and the
		/// menu.
		/// </summary>
		public PostProcessFrame PostProcessing { get; set; }
		public PostProcessFrame PostProcessingFinal { get; set; }
		public GTime GTime { get; private set; } = new GTime();
		public GComponentCollection GComponents { get; private set; }
		public RootControl DefaultMenu {
			get { return Frames.Main.Interface; }
		}
		public SpriteFont DefaultFont { get; set; }
		public string DefaultFontPath { get; set; } = @"Fonts/default";
		/// <summary>
		/// Null unless the caller passes arguments; the value is handed unchanged to the Screen
		/// component in Initialize.
		/// </summary>
		public string[] StartupArguments { get; private set; }

		/// <summary>
		/// A null game has nowhere to report a crash, so that exception propagates to the caller
		/// instead of going to crash.
		/// </summary>
		public static void Run(GameBase game) {
			try {
				if (game == null) {
					throw new Exception("Game cannot be null");
				}
				game.Run();
			} catch (Exception e) {
				if (game != null) {
					game.crash(e);
				} else {
					throw e;
				}
			}
		}

		public GameBase(string[] startupArgs = null, int resolutionX = 1280, int resolutionY = 720, int initialFrames = 1, bool mouseVisible = true, string ContentFolderName = "Data") {
			try {
				Microsoft.Xna.Framework.FNALoggerEXT.LogInfo = (string msg) => Logger.Event(msg, typeof(Microsoft.Xna.Framework.FNALoggerEXT));
				Microsoft.Xna.Framework.FNALoggerEXT.LogWarn = (string msg) => Logger.Warning(msg, typeof(Microsoft.Xna.Framework.FNALoggerEXT));
				Microsoft.Xna.Framework.FNALoggerEXT.LogError = (string msg) => Logger.Error(msg, null, typeof(Microsoft.Xna.Framework.FNALoggerEXT));
				Assembly Ass = Assembly.GetEntryAssembly();
				FileVersionInfo Inf = FileVersionInfo.GetVersionInfo(Ass.Location);
				Name = Ass.GetName().Name;
				if (String.IsNullOrEmpty(Inf.CompanyName)) {
					Logger.Warning("No company name given in assembly, default 'prirotra' is used.", this);
				} else {
					Company = Inf.CompanyName;
				}
				if (String.IsNullOrEmpty(Inf.Comments)) {
					Logger.Warning("No developer contact information set. Set developer contact in assembly.description attribute for a contact method on crash reports. Default: Developer @ dev@contact.example", this);
				} else {
					DeveloperContactInfo = Inf.Comments;
				}
				// CreateSubKey opens the key or creates it, so Company and Name must already be
				// settled; without a CompanyName in the assembly the path uses the default
				// Company.
				RegKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\" + Company + "\\" + Name);
				CopyrightInfo = Inf.LegalCopyright;
				gdm = new GraphicsDeviceManager(this);
				GComponents = new GComponentCollection(this);

				Content.RootDirectory = ContentFolderName;
				StartupArguments = startupArgs;
				this.initialFrames = initialFrames;
				startupResolution = new Point2(resolutionX, resolutionY);
				// No multisampled window: MonoGame asks the window's GL visual for it (FNA sampled
				// its own back-buffer target), and without such a visual the device is not made.
				// The frames' render targets are multisampled (Initialize).
				gdm.PreferMultiSampling = false;
				// Sampler is the state passed to each frame's sprite batch in Draw, while device
				// slot 0 is set to the stock AnisotropicWrap state.
				Sampler = SamplerState.AnisotropicWrap.Copy(16);
				IsMouseVisible = mouseVisible;
				Components.Add(new RegVarMaster.Component(this));
				IsFixedTimeStep = true;
			} catch (Exception e) {
				crash(e);
			}
		}

		protected override void Initialize() {
			// The device exists only once the graphics manager has created it, so gd and sb are
			// assigned here and not in the constructor.
			gd = gdm.GraphicsDevice;
			sb = new SpriteBatch(gd);
			// Multisampling is turned on only after the device has been created, so it never
			// applies to the window.
			gdm.PreferMultiSampling = true;
			gd.PresentationParameters.MultiSampleCount = 8;
			GComponents.Add(new Screen.Component(this, gdm, StartupArguments, startupResolution.X, startupResolution.Y, true, false, sb)); //must happen before render components like Shaders.Component.
			GComponents.Add(new Shaders.Component(this));
			Components.Add(new Input(this));
			Components.Add(new KeyCom.KeycheckComponent());
			GComponents.Add(new Audio.Component(this));
			GComponents.Add(new Metrics.Component(this, Name, "http://master.metrics.example/metrics.php"));
			// The collection is sized from Screen.DefaultRes, so it must come after the Screen
			// component, and it is kept in frames for Draw and the Globals component.
			GComponents.Add(frames = new FrameCollection(this, Screen.DefaultRes, initialFrames));
			GComponents.Add(notifier = new Notifier(this));
			GComponents.Add(new Profile.Component(this));
			GComponents.Add(new Logger.Component(this));
			// Reads frames.Default.Camera2D, so it must follow the FrameCollection above.
			Components.Add(new Globals.Component(this, frames.Default.Camera2D, @"Fonts/default"));
			// The subclass hook sees every engine component already added. base.Initialize then
			// also triggers LoadContent, so GComponents.LoadContent runs before
			// GComponents.Initialize.
			initialize();
			base.Initialize();
			GComponents.Initialize();
		}
		protected virtual void initialize() {}
		protected override void LoadContent() {
			// A null or empty path skips loading and leaves DefaultFont unset.
			if (!String.IsNullOrEmpty(DefaultFontPath)) {
				DefaultFont = Content.Load<SpriteFont>(DefaultFontPath);
			}
			GComponents.LoadContent();
		}

		protected override void UnloadContent() {
			GComponents.UnloadContent();
		}
		
		protected override void Update(GameTime gt) {
			try {
				GTime.Update(gt);
				// base.Update will update our Input which will allow the use of Input to filter into pressTick in Actor and PhysicsWorld Update
				base.Update(gt);
				// GComponents receive the engine's GTime, already advanced from this tick's
				// GameTime, rather than the framework value.
				GComponents.Update(GTime);
				update(GTime);
			} catch (Exception e) {
				crash(e);
			}
		}

		protected virtual void update(GTime gt) { }

		protected override void Draw(GameTime gameTime) {
			try {
				preDraw();
				// Device states are set again for every enabled frame so that whatever one frame's
				// hooks changed does not carry into the next; disabled frames are skipped here and
				// in compositing.
				for (int i = 0; i < Frames.Count; i++) {
					Frame frame = Frames[i];
					if (frame.Enabled) {
						preDrawView(frame);
						GraphicsDevice.RasterizerState = CullMode;
						GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;
						GraphicsDevice.BlendState = BlendState.AlphaBlend;
						GraphicsDevice.DepthStencilState = DepthStencilState.Default;
						GraphicsDevice.Viewport = frame.Viewport;
						GraphicsDevice.SetRenderTarget(frame.RenderTarget);
						GraphicsDevice.Clear(ClearRTColor);
						draw3D(frame);
						// The 2D pass uses the frame's Camera2D view as its transform, with the
						// configurable sort mode, sampler and cull mode.
						sb.Begin(SpriteSortMode, BlendState.AlphaBlend, Sampler, DepthStencilState.Default, CullMode, null, frame.Camera2D.GetView());
						draw2D(frame, sb);
						sb.End();
						if (PostProcessing != null) PostProcessing(frame);
						drawInterface(frame);
						GraphicsDevice.SetRenderTarget(null);
					}
				}
				// Each enabled frame's target is drawn at its viewport's X and Y, so a frame whose
				// viewport starts at (640, 0) lands in the right half of a 1280-wide main target.
				GraphicsDevice.SetRenderTarget(Frames.Main.RenderTarget);
				GraphicsDevice.Clear(ClearRTColor);
				sb.Begin();
				foreach (Frame frame in Frames) {
					if (frame.Enabled) {
						sb.Draw(frame.RenderTarget, new Vector2(frame.Viewport.X, frame.Viewport.Y), Color.White);
					}
				}
				sb.End();
				// The menu and PostProcessingFinal draw onto the main target after compositing, so
				// they cover every frame.
				drawMenu();
				if (PostProcessingFinal != null) PostProcessingFinal(Frames.Main);
				GraphicsDevice.SetRenderTarget(null);
				// The back buffer is cleared before DrawGameFrame presents the main frame;
				// base.Draw then draws the framework Components, and drawFinal runs last.
				GraphicsDevice.Clear(ClearBGColor);

				// by the end of the 2d stuff, frame.RenderTarget should be ready to draw on the main frame
				Frames.DrawGameFrame();
				base.Draw(gameTime);
				drawFinal();
			} catch (Exception e) {
				crash(e);
			}
		}

		protected virtual void preDraw() {
			GComponents.PreDraw();
		}
		protected virtual void preDrawView(Frame frame) {
			GComponents.PreDrawView(frame);
		}
		protected virtual void draw3D(Frame frame) {
			GComponents.Draw3D(frame);
		}
		protected virtual void draw2D(Frame frame, SpriteBatch sb) {
			GComponents.Draw2D(frame, sb);
		}
		protected virtual void drawInterface(Frame frame) {
			GComponents.DrawInterface(frame);
			// Component interfaces draw first, so frame.Draw paints over them.
			frame.Draw();
		}
		protected virtual void drawMenu() {
			GComponents.DrawMenu();
			// As with frames, component menu drawing comes before the default menu's own Draw.
			DefaultMenu.Draw();
		}
		protected virtual void drawFinal () {
			
			GComponents.DrawFinal();
		}

		private Point2 startupResolution;

		// Game engine attributes
		private FrameCollection frames;
		private Notifier notifier;
		private int initialFrames;
		/// <summary>
		/// Set by the first crash and never cleared, so later exceptions, including those after
		/// Retry, return without a dialog or log entry.
		/// </summary>
		private bool crashed;

		private void crash(Exception e) {
			if (crashed) return; //to make sure we crash correctly. in extra cases we call .Exit() but can't EXIT, shit hits the fan. in THOSE cases there's always a previous exception that is the "cause"
			crashed = true;
			string crashMsg = "Crash Log ({0}):\r\n{1}\r\n{2}\r\n";
			// The same text, with local time, system info and the full exception, goes to the
			// clipboard, the dialog body and crash.log.
			string msg = string.Format(crashMsg, DateTime.Now.ToString(), Tools.Systems.MainSystemInfo(), e.ToString());
			string title = "Crash :(";
			string errorMsg = "Critical error!\r\nError has been copied to clipboard. Please Ctrl-V and send to {dev}\r\n\r\n"+msg+"\r\nYou can retry/ignore, but serious issues may still be present, especially if this happens at load.";
			SDL.SDL_SetClipboardText(msg);
			SDL.SDL_MessageBoxData mbData = new SDL.SDL_MessageBoxData() {
				title = title,
				message = errorMsg,
				window = Window.Handle,
				flags = SDL.SDL_MessageBoxFlags.SDL_MESSAGEBOX_ERROR,
				numbuttons = 2,
				buttons = new SDL.SDL_MessageBoxButtonData[]{
					new SDL.SDL_MessageBoxButtonData(){ flags=SDL.SDL_MessageBoxButtonFlags.SDL_MESSAGEBOX_BUTTON_ESCAPEKEY_DEFAULT, buttonid=0, text="Retry" },
					new SDL.SDL_MessageBoxButtonData(){ flags=SDL.SDL_MessageBoxButtonFlags.SDL_MESSAGEBOX_BUTTON_RETURNKEY_DEFAULT, buttonid=1, text="Abort" }
				}
			};
			int buttonID;
			SDL.SDL_ShowMessageBox(ref mbData, out buttonID);
			// A button id outside 0 to 1, as when the dialog is closed without pressing a button,
			// is logged as Closed. Retry and Closed both return, so the caller carries on after
			// the failed step.
			System.IO.File.AppendAllText("crash.log", msg+(buttonID >= 0 && buttonID < mbData.buttons.Length ? mbData.buttons[buttonID].text : "Closed")+"\r\n\r\n");
			// Abort rethrows the inner exception if there is one, otherwise e. From Update or
			// Draw, this leaves the loop and reaches Run's handler; crash returns at once there
			// because crashed is set, so Run itself returns.
			if (buttonID == 1) throw e.InnerException ?? e;
		}

		/// <summary>
		/// Builds a new camera on every call; subclasses override this to change the default.
		/// </summary>
		public virtual Camera2D GetDefaultCamera2D() {
			return new Camera2D() {
				ControlByMouse = true,
				ControlByGamepad = true
			};
		}

		public virtual Camera3D GetDefaultCamera3D() {
			return new Camera3D(1.37f, 0.01f, 10000.0f) {
				Controller = new CamPlanefly(PlayerIndexExt.All) {
					LookMode = CameraLookMode.Hold
				}
			};
		}
		/// <summary>
		/// notifier is assigned in Initialize, so this must not be called before Initialize has
		/// run.
		/// </summary>
		public void Notify(string msg, bool jumpFirst=false) {
			notifier.Notify(msg, jumpFirst);
		}
	}
}
