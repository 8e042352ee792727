using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace prirotra
{
	/// <summary>
	/// The keys bound to one command: the command is down or pressed when any of them is.
	/// </summary>
	public class InputKeyCollection : List<InputKey>
	{
		public void AddMultiple(params InputKey[] keys)
		{
			AddRange(keys);
		}

		public bool KeyDown()
		{
			foreach (var key in this)
				if (key.KeyDown())
					return true;
			return false;
		}

		public bool KeyPressed()
		{
			foreach (var key in this)
				if (key.KeyPressed())
					return true;
			return false;
		}

		/// <summary>
		/// The sum of the vector keys' values, shortened to length 1 if longer.
		/// </summary>
		public Vector2 KeyValue()
		{
			var value = Vector2.Zero;
			foreach (var key in this)
				value += key.KeyValue();
			if (value.LengthSquared() > 1)
				value.Normalize();
			return value;
		}
	}
}
