// Stands in for Windows' Microsoft.Win32.Registry (.NET on Linux has no registry): the
// per-user root key, kept as folders under the user's config folder (RegistryKey.cs).
// Compiled into the program: a source-defined type wins over the framework's (warning CS0436).
using System;
using System.IO;

namespace Microsoft.Win32
{
	public static class Registry
	{
		public static readonly RegistryKey CurrentUser = new RegistryKey("HKEY_CURRENT_USER");

		/// <summary>
		/// $XDG_CONFIG_HOME (or ~/.config)/registry, read on every key opened.
		/// </summary>
		internal static string Folder
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "registry"); }
		}
	}
}
