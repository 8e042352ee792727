// Stands in for Windows' Microsoft.Win32.RegistryKey, the members the code calls. A key is a
// folder under Registry.Folder named by its path, its values a values.json file in it. As on
// Windows, SetValue keeps an int as a number and stores any other value as its ToString(), value
// names ignore case, and every change is on disk at once, seen by every key opened on that path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Microsoft.Win32
{
	public sealed class RegistryKey
	{
		const string ValuesFile = "values.json";
		readonly string[] path;

		internal RegistryKey(params string[] path)
		{
			this.path = path;
		}

		/// <summary>
		/// Full path from the root, e.g. HKEY_CURRENT_USER\SOFTWARE\Company\Game.
		/// </summary>
		public string Name
		{
			get { return string.Join("\\", path); }
		}

		/// <summary>
		/// Opens the subkey, creating it if missing. '/' separates like '\': callers build paths
		/// with Path.Combine, which joins with '/' here.
		/// </summary>
		public RegistryKey CreateSubKey(string subkey)
		{
			var key = new RegistryKey(path.Concat(subkey.Split('\\', '/').Where(s => s.Length > 0)).ToArray());
			Directory.CreateDirectory(key.Folder);
			return key;
		}

		public object GetValue(string name)
		{
			return GetValue(name, null);
		}

		public object GetValue(string name, object defaultValue)
		{
			JsonElement value;
			if (!Load().TryGetValue(name ?? "", out value))
				return defaultValue;
			return value.ValueKind == JsonValueKind.Number ? value.GetInt32() : (object)value.GetString();
		}

		public void SetValue(string name, object value)
		{
			var values = Load();
			values[name ?? ""] = value is int ? JsonSerializer.SerializeToElement((int)value) : JsonSerializer.SerializeToElement(value.ToString());
			Save(values);
		}

		public void DeleteValue(string name, bool throwOnMissingValue)
		{
			var values = Load();
			if (!values.Remove(name ?? ""))
			{
				if (throwOnMissingValue)
					throw new ArgumentException("No value named '" + name + "' in " + Name);
				return;
			}
			Save(values);
		}

		string Folder
		{
			get { return Path.Combine(new[] { Registry.Folder }.Concat(path).ToArray()); }
		}

		Dictionary<string, JsonElement> Load()
		{
			var file = Path.Combine(Folder, ValuesFile);
			var values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : null;
			return new Dictionary<string, JsonElement>(values ?? new Dictionary<string, JsonElement>(), StringComparer.OrdinalIgnoreCase);
		}

		void Save(Dictionary<string, JsonElement> values)
		{
			Directory.CreateDirectory(Folder);
			var file = Path.Combine(Folder, ValuesFile);
			// Written beside the file and moved over it, so a crash mid-write leaves the old values.
			File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
			File.Move(file + ".tmp", file, true);
		}
	}
}
