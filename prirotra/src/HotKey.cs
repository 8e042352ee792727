using Microsoft.Xna.Framework.Input;

namespace prirotra
{
	/// <summary>
	/// A key chord such as Ctrl+M. Pressed is true in the frame the chord completes: all its keys
	/// are down and at least one of them went down this frame.
	/// </summary>
	public class HotKey
	{
		readonly Keys[] keys;

		public HotKey(params Keys[] keys)
		{
			this.keys = keys;
		}

		public bool Pressed()
		{
			bool newlyDown = false;
			foreach (var key in keys)
			{
				if (!Input.KeyDown(key))
					return false;
				if (Input.KeyPressed(key))
					newlyDown = true;
			}
			return newlyDown;
		}

		/// <summary>
		/// The chord as shown to players, e.g. "LeftControl+M".
		/// </summary>
		public override string ToString()
		{
			return string.Join("+", keys);
		}
	}
}
