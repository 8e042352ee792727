// Stands in for FNA's own loading of SDL2: under FNA, SDL2-CS's [DllImport("SDL2")] and the
// framework share one SDL. MonoGame DesktopGL loads SDL itself (its copy in
// runtimes/<rid>/native where the package ships one, else the system's libSDL2-2.0.so.0), so
// SDL2-CS's "SDL2" import is resolved to that same library: the window handles MonoGame gives
// out are then valid for SDL2-CS calls.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;

namespace prirotra
{
	static class SDL2Library
	{
#pragma warning disable CA2255 // must run before any SDL2-CS call, whoever makes it
		[ModuleInitializer]
#pragma warning restore CA2255
		internal static void Register()
		{
			NativeLibrary.SetDllImportResolver(typeof(SDL2.SDL).Assembly, Resolve);
		}

		static IntPtr handle;

		/// <summary>
		/// Asked once for every SDL2-CS function on its first call.
		/// </summary>
		static IntPtr Resolve(string name, Assembly assembly, DllImportSearchPath? searchPath)
		{
			if (name != "SDL2")
				return IntPtr.Zero;
			if (handle != IntPtr.Zero)
				return handle;
			// MonoGame keeps the handle of the SDL it loaded in its internal Sdl.NativeLibrary;
			// reading it loads SDL the way MonoGame does if it has not happened yet.
			var field = typeof(Game).Assembly.GetType("Sdl")?.GetField("NativeLibrary", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
			handle = field != null ? (IntPtr)field.GetValue(null) : IntPtr.Zero;
			string from = "MonoGame's handle";
			if (handle == IntPtr.Zero)
			{
				// A name without a path finds an already loaded library by its soname.
				handle = NativeLibrary.Load(OperatingSystem.IsWindows() ? "SDL2.dll" : OperatingSystem.IsMacOS() ? "libSDL2-2.0.0.dylib" : "libSDL2-2.0.so.0");
				from = "the system's loader";
			}
			FNALoggerEXT.LogInfo?.Invoke("SDL2-CS bound to the SDL library from " + from);
			return handle;
		}
	}
}
