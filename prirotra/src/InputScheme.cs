using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace prirotra
{
	/// <summary>
	/// Binds commands (an enum, T) to keys, gamepad buttons and two-axis inputs; CreateInput
	/// makes one player's map from it. A keyboard player (Keyboard) gets the keyboard bindings, a
	/// gamepad player (One to Four) the gamepad bindings read from that pad, and All gets both,
	/// the gamepad ones read from every pad.
	/// </summary>
	public class InputScheme<T>
	{
		readonly List<KeyValuePair<T, InputKey>> mappings = new List<KeyValuePair<T, InputKey>>();

		public void AddMapping(T command, Keys key)
		{
			mappings.Add(new KeyValuePair<T, InputKey>(command, new InputKey(key)));
		}

		public void AddMapping(T command, PadKeys key)
		{
			mappings.Add(new KeyValuePair<T, InputKey>(command, new InputKey(key, PlayerIndexExt.All)));
		}

		public void AddMapping(T command, InputVector vector)
		{
			mappings.Add(new KeyValuePair<T, InputKey>(command, new InputKey(vector, PlayerIndexExt.All)));
		}

		/// <summary>
		/// The map holds the bindings made so far; later AddMapping calls do not reach it.
		/// </summary>
		public InputMap CreateInput(PlayerIndexExt index)
		{
			var map = new InputMap(index);
			foreach (var mapping in mappings)
			{
				InputKeyCollection keys;
				if (!map.Bindings.TryGetValue(mapping.Key, out keys))
					map.Bindings[mapping.Key] = keys = new InputKeyCollection();
				bool gamepad = mapping.Value.Type == InputKey.InputKeyType.Gamepad;
				if (gamepad ? (index == PlayerIndexExt.All || PlayerIndexExtended.IsGamepad(index)) : (index == PlayerIndexExt.All || index == PlayerIndexExt.Keyboard))
					keys.Add(mapping.Value.ForIndex(index));
			}
			return map;
		}

		/// <summary>
		/// One player's bindings. A command of the scheme with no binding for this player gives an
		/// empty collection, a command the scheme never mapped gives null.
		/// </summary>
		public class InputMap
		{
			internal readonly Dictionary<T, InputKeyCollection> Bindings = new Dictionary<T, InputKeyCollection>();

			public PlayerIndexExt Index { get; private set; }

			internal InputMap(PlayerIndexExt index)
			{
				Index = index;
			}

			public InputKeyCollection this[T command]
			{
				get
				{
					InputKeyCollection keys;
					return Bindings.TryGetValue(command, out keys) ? keys : null;
				}
			}
		}
	}
}
