using Microsoft.Win32;

namespace prirotra
{
	/// <summary>
	/// A named setting kept in the game's registry key (GameBase.RegKey) under its name. Every
	/// instance registers with RegVarMaster, which reads its stored value as soon as the key is
	/// known and writes changed values back once per update.
	/// </summary>
	public abstract class RegVar
	{
		public string Name { get; private set; }

		/// <summary>
		/// Changed since it was last read from or written to the registry.
		/// </summary>
		internal bool Dirty;

		protected RegVar(string name)
		{
			Name = name;
		}

		internal void Load(RegistryKey key)
		{
			var stored = key.GetValue(Name);
			if (stored != null)
				Parse(stored);
			Dirty = false;
		}

		internal void Save(RegistryKey key)
		{
			key.SetValue(Name, Format());
			Dirty = false;
		}

		/// <summary>
		/// Takes a stored value; one that cannot be read leaves the current value.
		/// </summary>
		protected abstract void Parse(object stored);
		protected abstract string Format();
	}
}
