// SKELETON: temporary FNA-only members so the tree compiles; stubs/FNA replaces this file.
using System;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework
{
	public static class FNALoggerEXT
	{
		public static Action<string> LogInfo;
		public static Action<string> LogWarn;
		public static Action<string> LogError;
	}

	public static class SkeletonFnaExtensions
	{
		extension(GameWindow window)
		{
			public bool IsBorderlessEXT { get { return window.IsBorderless; } set { window.IsBorderless = value; } }
		}
		extension(MediaQueue queue)
		{
			public int Count { get { throw prirotra.Skeleton.Missing(); } }
		}
	}
}
