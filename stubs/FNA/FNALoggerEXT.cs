// Stands in for FNA's FNALoggerEXT (MonoGame has no such class): the hooks through which the
// framework layer reports information, warnings and errors. Until a game sets them they write to
// the console, as FNA's defaults do. On MonoGame the only reports come from the stubs in this
// folder (SDL2Library.cs).
using System;

namespace Microsoft.Xna.Framework
{
	public static class FNALoggerEXT
	{
		public static Action<string> LogInfo = Console.WriteLine;
		public static Action<string> LogWarn = Console.WriteLine;
		public static Action<string> LogError = Console.Error.WriteLine;
	}
}
