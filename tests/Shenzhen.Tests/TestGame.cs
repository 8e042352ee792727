using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using prirotra;
using SDL2;

namespace Shenzhen.Tests
{
	/// <summary>
	/// The one game of the test run (MonoGame allows one Game per process), the program's own
	/// ShenzhenGame on GameBase: created, initialised and content-loaded on first use, in a
	/// 1280x720 window (under Xvfb), showing its menu. Step runs
	/// whole frames: the window's pending events, then one Update and one Draw. The registry lives
	/// in a folder of this run (XDG_CONFIG_HOME), not the user's. If a frame throws, GameBase shows
	/// its crash box; a watchdog answers it with Abort, so the exception reaches the test instead
	/// of the run hanging.
	/// </summary>
	class TestGame : ShenzhenGame
	{
		static TestGame instance;
		static Exception startFailure;
		static readonly object gate = new object();

		public static TestGame Instance
		{
			get
			{
				lock (gate)
				{
					// A game that failed to start is not made again: one Game per process.
					if (startFailure != null)
						throw new InvalidOperationException("The test game failed to start", startFailure);
					if (instance == null)
					{
						var config = Path.Combine(Path.GetTempPath(), "shenzhen-tests-" + Environment.ProcessId);
						Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
						AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
						{
							if (Directory.Exists(config))
								Directory.Delete(config, true);
						};
						Screen.DefaultWindowMode = WindowMode.Window;
						var game = new TestGame();
						try
						{
							game.run(game.RunOneFrame);
						}
						catch (Exception e)
						{
							startFailure = e;
							throw;
						}
						// As Game.Run's loop does before its first frame.
						SDL.SDL_ShowWindow(game.Window.Handle);
						instance = game;
					}
					return instance;
				}
			}
		}

		readonly object platform;
		readonly MethodInfo pumpEvents;
		long frameStart;

		TestGame()
		{
			// One Update per Step; the game's fixed 60 Hz step would add catch-up updates.
			IsFixedTimeStep = false;
			platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
			pumpEvents = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
			new Thread(watchCrashBox) { IsBackground = true }.Start();
		}

		/// <summary>
		/// The frames' targets are not multisampled here (nor after a resolution change): Mesa's
		/// llvmpipe (Xvfb) now and then crashes resolving multisampled targets when the machine is
		/// busy.
		/// </summary>
		protected override void initialize()
		{
			gdm.PreferMultiSampling = false;
			gd.PresentationParameters.MultiSampleCount = 0;
			base.initialize();
		}

		public void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				run(() =>
				{
					pumpEvents.Invoke(platform, null);
					Tick();
				});
		}

		/// <summary>
		/// Queues a key event, as the window gets it from the keyboard; the next Step sees it.
		/// </summary>
		public void Key(SDL.SDL_Keycode key, bool down)
		{
			var e = new SDL.SDL_Event();
			e.type = down ? SDL.SDL_EventType.SDL_KEYDOWN : SDL.SDL_EventType.SDL_KEYUP;
			e.key.keysym.sym = key;
			SDL.SDL_PushEvent(ref e);
		}

		/// <summary>
		/// Queues typed text (SDL_TEXTINPUT, up to 31 bytes of UTF-8).
		/// </summary>
		public void Type(string text)
		{
			var bytes = System.Text.Encoding.UTF8.GetBytes(text);
			var ptr = Marshal.AllocHGlobal(Marshal.SizeOf<SDL.SDL_Event>());
			try
			{
				for (int i = 0; i < Marshal.SizeOf<SDL.SDL_Event>(); i++)
					Marshal.WriteByte(ptr, i, 0);
				Marshal.WriteInt32(ptr, (int)SDL.SDL_EventType.SDL_TEXTINPUT);
				Marshal.Copy(bytes, 0, ptr + 12, bytes.Length);
				var e = Marshal.PtrToStructure<SDL.SDL_Event>(ptr);
				SDL.SDL_PushEvent(ref e);
			}
			finally
			{
				Marshal.FreeHGlobal(ptr);
			}
		}

		void run(Action frame)
		{
			Interlocked.Exchange(ref frameStart, Environment.TickCount64);
			try
			{
				frame();
			}
			finally
			{
				Interlocked.Exchange(ref frameStart, 0);
			}
		}

		void watchCrashBox()
		{
			while (true)
			{
				Thread.Sleep(500);
				long start = Interlocked.Read(ref frameStart);
				if (start != 0 && Environment.TickCount64 - start > 10000)
					X11.PressReturn("Crash :(");
			}
		}

		/// <summary>
		/// Sends Return to a top-level window by title (the crash box is SDL's own X11 window).
		/// </summary>
		static class X11
		{
			const string lib = "libX11.so.6";
			[DllImport(lib)] static extern IntPtr XOpenDisplay(IntPtr name);
			[DllImport(lib)] static extern int XCloseDisplay(IntPtr display);
			[DllImport(lib)] static extern IntPtr XDefaultRootWindow(IntPtr display);
			[DllImport(lib)] static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out uint count);
			[DllImport(lib)] static extern int XGetWMName(IntPtr display, IntPtr window, out TextProperty name);
			[DllImport(lib)] static extern int XFree(IntPtr data);
			[DllImport(lib)] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
			[DllImport(lib)] static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref KeyEvent e);
			[DllImport(lib)] static extern int XFlush(IntPtr display);

			[StructLayout(LayoutKind.Sequential)]
			struct TextProperty
			{
				public IntPtr value, encoding;
				public int format;
				public IntPtr nitems;
			}

			[StructLayout(LayoutKind.Sequential, Size = 192)]
			struct KeyEvent
			{
				public int type;
				public IntPtr serial;
				public int send_event;
				public IntPtr display, window, root, subwindow, time;
				public int x, y, x_root, y_root;
				public uint state, keycode;
				public int same_screen;
			}

			public static void PressReturn(string title)
			{
				var display = XOpenDisplay(IntPtr.Zero);
				if (display == IntPtr.Zero)
					return;
				var root = XDefaultRootWindow(display);
				XQueryTree(display, root, out _, out _, out var children, out uint count);
				for (int i = 0; i < count; i++)
				{
					var window = Marshal.ReadIntPtr(children, i * IntPtr.Size);
					if (XGetWMName(display, window, out var name) == 0 || name.value == IntPtr.Zero)
						continue;
					bool match = Marshal.PtrToStringUTF8(name.value, (int)name.nitems) == title;
					XFree(name.value);
					if (!match)
						continue;
					var e = new KeyEvent { display = display, window = window, root = root, same_screen = 1, keycode = XKeysymToKeycode(display, (IntPtr)0xff0d) };
					foreach (int type in new[] { 2, 3 })
					{
						e.type = type;
						XSendEvent(display, window, false, (IntPtr)3, ref e);
					}
				}
				if (children != IntPtr.Zero)
					XFree(children);
				XFlush(display);
				XCloseDisplay(display);
			}
		}
	}
}
