/*
 * Keeps the game's window and back buffer in line with a chosen window mode, scaling mode and
 * resolution, using the graphics device manager together with direct SDL window calls for
 * position, size and desktop size. Everything is static and is set up by the nested Component. Its
 * constructor stores the game, device manager and window, applies the default resolution, then
 * reads the startup arguments for size and position. Initialize applies the window mode. Every
 * change in back-buffer size funnels through ResolutionChanged, which resizes the game frames for
 * the Resize modes and then raises OnResolutionChanged. Each frame, Update checks the fullscreen,
 * borderless-fullscreen and FPS hotkeys.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

using prirotra.Tools;
using SDL2;

namespace prirotra
{
    public static class Screen
    {

        /// <summary>
        /// Raised with the new back-buffer size, after the game frames have been rescaled.
        /// </summary>
        public static Point2Event OnResolutionChanged;
        /// <summary>
        /// Only read in Component.Update; when false, none of the three hotkeys is polled.
        /// </summary>
        public static bool EnableHotkeys;

        /// <summary>
        /// Size reported by the last ResolutionChanged, so repeated notifications for the same size
        /// are dropped.
        /// </summary>
        private static Point2 lastSize;

        public static HotKey HotkeyFullscreen = new HotKey(Keys.LeftControl, Keys.LeftAlt, Keys.Enter);

        /// <summary>
        /// Alt+Enter is also part of the Ctrl+Alt+Enter combo, and Update tests the fullscreen
        /// hotkey first for that reason.
        /// </summary>
        public static HotKey HotkeyFullscreenBorderless = new HotKey(Keys.LeftAlt, Keys.Enter);
        public static HotKey HotKeyShowFPS = new HotKey(Keys.F8);

        public static Point2 Size
        {
            get
            {
                return new Point2(Width, Height);
            }
        }

        public static Point2 DefaultRes { get; set; }

        /// <summary>
        /// Used by Initialize when no window-mode argument was given.
        /// </summary>
        public static WindowMode DefaultWindowMode { get; set; } = WindowMode.BorderlessFullscreen;
        /// <summary>
        /// Width divided by height of the default resolution, set once by the Component constructor
        /// and used to fit the frames in ResizeKeepAspect.
        /// </summary>
        public static float DefaultAspect { get; private set; }

        public static Point2 DesktopRes
        {
            get
            {
                SDL.SDL_DisplayMode mode;
                // Always queries display index 0, whichever display the window is on.
                SDL.SDL_GetCurrentDisplayMode(0, out mode);
                return new Point2(mode.w, mode.h);
            }
        }


        // Size of gameframe. All positions/sizes used in the game should be relative to it.
        public static int GameWidth { get { return Instance.Game.Frames.Width; } }
        public static int GameHeight { get { return Instance.Game.Frames.Height; } }
        public static Point2 GameSize { get { return Instance.Game.Frames.Size; } }
        public static FrameCollection GameFrames { get { return Instance.Game.Frames; } }






        // GDM, Window, Viewport, Top, Bottom, Right, Left, Width, Height, WindowMode, ScalingMode, AspectRatio, 

        public static GraphicsDeviceManager GDM { get; private set; }
        public static GameWindow Window { get; private set; }


        /// <summary>
        /// Before a device manager exists this falls back to a viewport covering the default
        /// resolution, through Right and Bottom.
        /// </summary>
        public static Viewport Viewport
        {
            get
            {
                if (GDM != null)
                    return GDM.GraphicsDevice.Viewport;
                else
                    return new Viewport(0, 0, Right, Bottom);
            }
        }




        public static int Top { get { return 0; } }
        public static int Left { get { return 0; } }
        public static int Bottom { get { return Height; } }
        public static int Right { get { return Width; } }



        /// <summary>
        /// The back-buffer width once the device manager is set, otherwise the default resolution's
        /// width; Height follows the same rule.
        /// </summary>
        public static int Width
        {
            get
            {
                if (GDM != null)
                    return GDM.GraphicsDevice.PresentationParameters.BackBufferWidth;
                else
                    return DefaultRes.X;
            }
        }


        public static int Height
        {
            get
            {
                if (GDM != null)
                    return GDM.GraphicsDevice.PresentationParameters.BackBufferHeight;
                else
                    return DefaultRes.Y;
            }
        }

        /// <summary>
        /// Per-axis ratio of default resolution to game frame size, e.g. 1280x720 over 640x360
        /// gives (2, 2).
        /// </summary>
        public static Vector2 DefaultResScale
        {
            get
            {
                return (Vector2)DefaultRes / (Vector2)GameSize;
            }
        }

        public static Point2 Center
        {
            get
            {
                // Integer halves, so a 1281-pixel width gives a center x of 640.
                return (Point2)new Point(Width / 2, Height / 2);
            }
        }

        public static Point2 GameCenter
        {
            get
            {
                return (Point2)new Point(GameWidth / 2, GameHeight / 2);
            }
        }

        public static float AspectRatio
        {
            get
            {
                return (float)Width / (float)Height;
            }
        }












        /// <summary>
        /// Backing field of WindowMode, starting as Window until Initialize assigns the real mode.
        /// </summary>
        private static WindowMode wmode = WindowMode.Window;
        /// <summary>
        /// Mode picked from the startup arguments, or null when none was given.
        /// </summary>
        private static WindowMode? argWindowMode;
        /// <summary>
        /// Backing field of ScalingMode. Scale is not handled in updateScaling, so the frames keep
        /// their size on resize.
        /// </summary>
        private static ScalingMode smode = ScalingMode.Scale;
        /// <summary>
        /// Held so a value set before the Component exists is applied to the window in its
        /// constructor.
        /// </summary>
        private static bool resizable = true;




		/// <summary>
		/// Window mode. Possible values: Window, WindowBorderless, FullscreenBorderless, Fullscreen.
		/// </summary>
		public static WindowMode WindowMode
        {
            get { return wmode; }
            // Setting the current value does nothing. Any other value runs updateWindow, which
            // throws if the device manager is not yet set.
            set
            {
                if (wmode == value)
                    return;
                wmode = value;
                updateWindow();
            }
        }

		/// <summary>
		/// Scaling mode. Possible values: Scale, ScaleKeepAspect, Resize, ResizeKeepAspect.
		/// </summary>
		public static ScalingMode ScalingMode
        {
            get { return smode; }
            set
            {
                if (smode == value)
                    return;
                smode = value;
                updateScaling();
            }
        }




        public static Game Game { get; internal set; }
        public static FrameCounter FPS { get; private set; }



        public static Point2 Position
        {
            get
            {
                int x, y;
                // Reads the window's position through SDL using the native handle, so Game must
                // already be set.
                SDL.SDL_GetWindowPosition(Game.Window.Handle, out x, out y);
                return (Point2)new Point(x, y);
            }
            set
            {
                SDL.SDL_SetWindowPosition(Game.Window.Handle, value.X, value.Y);
            }
        }


        public static Point2 WindowSize
        {
            get
            {
                int x, y;
                SDL.SDL_GetWindowSize(Game.Window.Handle, out x, out y);
                return new Point2(x, y);
            }
            set
            {
                SDL.SDL_SetWindowSize(Game.Window.Handle, value.X, value.Y);
            }
        }


        public static bool Resizable
        {
            get { return Window.AllowUserResizing; }
            set
            {
                // Stored first, so the value survives even when no window exists yet.
                resizable = value;
                if (Window == null)
                    return;
                if (Window.AllowUserResizing == value)
                    return;
                Window.AllowUserResizing = value;
                updateWindow();
            }
        }

        /// <summary>
        /// Resize gives the frames the back buffer's size. ResizeKeepAspect fits the default aspect
        /// inside it. Other modes leave the frames alone. With 1280x720 default and a 1000x1000
        /// buffer, xScale 0.78125 is below yScale 1.39, so the frames become 1000 wide and
        /// (int)(1000 / 1.7777778) = 562 high.
        /// </summary>
        private static void updateScaling()
        {
            if (Instance != null && Instance.Game.Frames != null)
            {
                if (ScalingMode == prirotra.ScalingMode.Resize)
                {
                    Instance.Game.Frames.Size = Size;
                }
                else if (ScalingMode == prirotra.ScalingMode.ResizeKeepAspect)
                {
                    var xScale = (float)Width / (float)DefaultRes.X;
                    var yScale = (float)Height / (float)DefaultRes.Y;

                    if (xScale < yScale)
                    {
                        Instance.Game.Frames.Size = new Point2(Width, (int)(Width / DefaultAspect));
                    }
                    else
                    {
                        Instance.Game.Frames.Size = new Point2((int)(Height * DefaultAspect), Height);
                    }
                }   
            }
        }
        /// <summary>
        /// Where the window goes when it leaves fullscreen or borderless fullscreen. It is (50, 50)
        /// until a position other than the origin has been saved.
        /// </summary>
        private static Point2 lastWindowPos = new Point2(50, 50);

        private static void updateWindow()
        {
            // Fails fast when a mode change is made before the Component constructor has stored
            // the device manager.
            if (GDM == null)
                throw new Exception(String.Format("Most {0} methods must be called after instance is created (in Initialize() for {1}", nameof(Screen), nameof(GameBase)));

            // Exclusive fullscreen is handled by the device manager's toggle. The border is then
            // cleared, and the next step adds it back for the borderless modes.
            if (GDM.IsFullScreen != (WindowMode == WindowMode.Fullscreen))
            {
                toggleFullscreen();
                Game.Window.IsBorderlessEXT = false;
            }


            if (WindowMode == WindowMode.BorderlessWindow || WindowMode == WindowMode.BorderlessFullscreen)
                Game.Window.IsBorderlessEXT = true;



            // Borderless fullscreen has no stored flag of its own. It is inferred from the live
            // window: borderless, placed at (0,0), and sized to the back buffer and the desktop.
            // The branch below runs only when that inferred state disagrees with WindowMode.
            var isBorderlessFullscreen = (Game.Window.IsBorderlessEXT && Position == Point2.Zero && WindowSize == Size && WindowSize == DesktopRes && WindowMode != WindowMode.Fullscreen);
            if (isBorderlessFullscreen != (WindowMode == WindowMode.BorderlessFullscreen))
            {
                // The window still looks borderless-fullscreen but the mode has moved on, so the
                // default resolution and saved position are restored.
                if (isBorderlessFullscreen)
                {
                    SetResolution(DefaultRes);
                    Position = lastWindowPos;
                }
                else
                {
                    if (WindowMode == WindowMode.Fullscreen)
                        WindowMode = prirotra.WindowMode.Window;
                    // A position at the origin is not saved, so the earlier windowed position is
                    // kept.
                    if (Position != Point2.Zero)
                        lastWindowPos = Position;
                    Position = Point2.Zero;
                    SetResolution(DesktopRes);
                }
            }
            
            // Done last so plain window mode ends with a border even after the
            // borderless-fullscreen branch ran.
            if (WindowMode == WindowMode.Window)
                Game.Window.IsBorderlessEXT = false;

        }


        private static void toggleFullscreen()
        {
            // Saves the windowed position before entering fullscreen, and restores it right after
            // leaving.
            if (!GDM.IsFullScreen && Position != Point2.Zero)
                lastWindowPos = Position;

            GDM.ToggleFullScreen();

            if (!GDM.IsFullScreen)
                Position = lastWindowPos;
        }

        public static void SetResolution(Point2 size)
        {
            SetResolution(size.X, size.Y);
        }


        public static void SetResolution(int width, int height)
        {
            // Silently ignored before the device manager exists, and when the back buffer already
            // has the requested size.
            if (GDM == null)
                return;
            if (Height == height && Width == width)
                return;
            GDM.PreferredBackBufferWidth = width;
            GDM.PreferredBackBufferHeight = height;
            // ResolutionChanged runs after ApplyChanges so that Size already reports the new back
            // buffer.
            GDM.ApplyChanges();
            ResolutionChanged();
        }


        /// <summary>
        /// Also called from the window's ClientSizeChanged handler, so user resizes and
        /// SetResolution take the same path.
        /// </summary>
        public static void ResolutionChanged()
        {
            if (lastSize == Size)
                return;

            // Frames are rescaled before the event fires so subscribers see the new frame size.
            updateScaling();

            if (OnResolutionChanged != null)
                OnResolutionChanged(Size);
            lastSize = Size;
        }











        /// <summary>
        /// Recognized words are matched in lower case. Later ones override earlier ones, and
        /// unknown words are ignored. The number after a keyword is not skipped, but it matches no
        /// keyword. Size and position are applied here; the window mode is only stored for
        /// Initialize.
        /// </summary>
        private static void readArguments(string[] startupArgs)
        {
            
            

            WindowMode? winMode = null;
            int display = 0;
            int resX = -1;
            int resY = -1;
            Point2 displayOffset;

            // The whole loop is the body of this if, so null arguments leave all defaults as they
            // are.
            if (startupArgs != null)

            for (int i = 0; i < startupArgs.Length; i++)
            {
                var arg = startupArgs[i].ToLower();
                    
                // window mode


                if (arg == "window" || arg == "win")
                {
                    winMode = WindowMode.Window;
                    continue;
                }
                if (arg == "fullscreen" || arg == "fs")
                {
                    winMode = WindowMode.Fullscreen;
                    continue;
                }
                if (arg == "borderless" || arg == "bl" || arg == "borderlesswindow")
                {
                    winMode = WindowMode.BorderlessWindow;
                    continue;
                }
                    
					
                if (arg == "borderlessfullscreen" || arg == "blfs")
                {
                    winMode = WindowMode.BorderlessFullscreen;
                    continue;
                }


                // res
                    
                int r;
                // When the next token is missing or not a number, the keyword falls through to the
                // later checks, which it cannot match.
                if (arg == "w" || arg == "width")
                    if (i + 1 < startupArgs.Length && Int32.TryParse(startupArgs[i + 1], out r))
                    {
                        resX = r;
                        continue;
                    }

                if (arg == "h" || arg == "height")
                    if (i + 1 < startupArgs.Length && Int32.TryParse(startupArgs[i + 1], out r))
                    {
                        resY = r;
                        continue;
                    }
                    
                // Both numbers must parse; otherwise neither axis changes.
                if (arg == "res" || arg == "resolution")
                    if (i + 2 < startupArgs.Length && Int32.TryParse(startupArgs[i + 1], out r))
                    {
                        int res2;
                        if (Int32.TryParse(startupArgs[i + 2], out res2))
                        {
                            resX = r;
                            resY = res2;
                            continue;
                        }
                    }

                // topleft corner position

                if (arg == "pos" || arg == "windowposition")
                    if (i + 1 < startupArgs.Length && Int32.TryParse(startupArgs[i + 1], out r))
                    {
                        display = r;
                    }
                                    
            }

            // 2560x1200 monitors
            displayOffset = new Point2(0, 0);
            if (display > 0)
            {
                if (display == 5)
                {
                    resX = 1920;
                    resY = 1200;
                    displayOffset = new Point2(2560, 0);
                }
                else if (display == 6)
                {
                    resX = 1920;
                    resY = 1200;
                    displayOffset = new Point2(600, 340);
                }
                else
                {

                    // Other indexes halve the requested size and pick a quadrant. For example,
                    // display 4 with res 1280 720 gives a 640x360 window at (640, 360). Display 1
                    // keeps (0, 0).
                    resX /= 2;
                    resY /= 2;

                    switch (display)
                    {
                        case 2:
                            displayOffset += new Point2(resX, 0);
                            break;
                        case 3:
                            displayOffset += new Point2(0, resY);
                            break;
                        case 4:
                            displayOffset += new Point2(resX, resY);
                            break;
                        default:
                            break;
                    }
                }
            }


            // A size is set only when both axes ended up positive, so a missing or halved -1
            // leaves the default resolution.
            if (resX > 0 && resY > 0)
                SetResolution(resX, resY);

            // Position is always assigned, (0,0) when no display index is given. The window mode
            // is applied by Initialize, after size and position.
            Position = displayOffset;

            // Stored rather than applied, because the WindowMode setter must not run before
            // Initialize.
            argWindowMode = winMode;
        }





        /// <summary>
        /// Set by the Component constructor. updateScaling and the Game* properties read the frames
        /// through it.
        /// </summary>
        public static Component Instance { get; private set; }


        public class Component : GComponent
        {
            /// <summary>
            /// Current and previous keyboard snapshots, refreshed only while hotkeys are enabled.
            /// </summary>
            KeyboardState lastKey, curKey;

            /// <summary>
            /// Windowed size to return to when leaving borderless fullscreen through its hotkey.
            /// </summary>
            Point2 toggleSize;

            public Component(GameBase game, GraphicsDeviceManager gdm, string[] startupArguments, int defaultResolutionX = 1280, int defaultResolutionY = 720, bool enableHotkeys = true, bool vsync = false, SpriteBatch fpsSpritebatch = null)
                : base(game)
            {
                // Assigned first, so any scaling triggered further down in the constructor already
                // finds this instance.
                Instance = this;
                Screen.Game = game;
                Screen.GDM = gdm;
                Screen.Window = game.Window;
                Screen.Window.AllowUserResizing = resizable;
                Screen.EnableHotkeys = enableHotkeys;
                    
                Screen.FPS = new FrameCounter(30, fpsSpritebatch);

                // Brings the window in line with the initial Window mode before any resolution is
                // applied.
                if (Screen.Window != null)
                    updateWindow();
                   
                game.Window.ClientSizeChanged += delegate(object sender, EventArgs args)
                {
                    ResolutionChanged();
                };
                    
                // DefaultAspect must be set before SetResolution, since SetResolution can reach
                // updateScaling, which uses it.
                gdm.SynchronizeWithVerticalRetrace = vsync;
                DefaultRes = (Point2)new Point(defaultResolutionX, defaultResolutionY);
                DefaultAspect = (float)defaultResolutionX / (float)defaultResolutionY;

                toggleSize = DefaultRes;
                SetResolution(defaultResolutionX, defaultResolutionY);
                // Arguments are read after the default resolution, so a size given on the command
                // line replaces it.
                readArguments(startupArguments);
            }


            /// <summary>
            /// Applies the window mode chosen from the arguments, or DefaultWindowMode when none
            /// was given.
            /// </summary>
            public override void Initialize()
            {
                base.Initialize();
                // WindowMode can only change once the device manager is set.
                WindowMode = argWindowMode ?? DefaultWindowMode;
            }


            public override void LoadContent()
            {
                FPS.LoadContent(Game.Content);
                base.LoadContent();
            }

            public override void Update(GTime gt)
            {
                FPS.Update();
                
                Ward.Watch("Screen.Size", Screen.Size.ToString());
                Ward.Watch("Togglesize", toggleSize.ToString());
                Ward.Watch("Screen.WindowMode", Screen.WindowMode.ToString());

                if (Screen.EnableHotkeys)
                {
                    curKey = Keyboard.GetState();

                    // The else makes at most one of the two window-mode hotkeys take effect per
                    // frame.
                    if (Screen.HotkeyFullscreen.Pressed())
                    {
                        if (Screen.WindowMode != WindowMode.Fullscreen)
                        {
                            Screen.WindowMode = WindowMode.Fullscreen;
                        }
                        else
                        {
                            Screen.WindowMode = WindowMode.Window;
                        }
                    }
                    else if (Screen.HotkeyFullscreenBorderless.Pressed())
                    {
                        if (Screen.WindowMode != WindowMode.BorderlessFullscreen)
                        {
                            // The current size is remembered only when it differs from the desktop
                            // size, so a window that is already desktop-sized keeps the earlier
                            // value.
                            if (Screen.Size != DesktopRes)
                                toggleSize = Screen.Size;
                            Screen.WindowMode = WindowMode.BorderlessFullscreen;
                        }
                        else
                        {
                            Screen.WindowMode = WindowMode.Window;
                            Ward.Watch("Screen.Size when toggle", Screen.Size.ToString());
                            // Going back to Window mode restores the default resolution first;
                            // this then sets the size remembered when entering.
                            Screen.SetResolution(toggleSize);
                        }
                    }

                    if (Screen.HotKeyShowFPS.Pressed())
                    {
                        // Flips the counter's visibility flag on each press.
                        Screen.FPS.Show.Value = !(bool)Screen.FPS.Show;
                    }
                    lastKey = curKey;
                }

                base.Update(gt);
            }


            public override void DrawMenu()
            {
                Screen.FPS.Draw();
                base.DrawMenu();
            }
        }


    }
}
