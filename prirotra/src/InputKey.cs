using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace prirotra
{
	/// <summary>
	/// One bound key: a keyboard key, a mouse button, a gamepad button of a player index, or a
	/// two-axis input (InputVector). Made by Input.GetInputKey and InputScheme; its state is read
	/// from Input, so it is current after Input's update of the frame.
	/// </summary>
	public class InputKey
	{
		public enum InputKeyType
		{
			Keyboard,
			Mouse,
			Gamepad,
		}

		enum Source
		{
			Key,
			MouseKey,
			PadKey,
			Vector,
		}

		readonly Source source;
		readonly Keys key;
		readonly MouseKeys mouseKey;
		readonly PadKeys padKey;
		readonly InputVector vector;

		public InputKeyType Type { get; private set; }
		/// <summary>
		/// The gamepad (or All) a gamepad key reads; Keyboard for keyboard and mouse keys.
		/// </summary>
		public PlayerIndexExt Index { get; private set; }

		internal InputKey(Keys key)
		{
			source = Source.Key;
			this.key = key;
			Type = InputKeyType.Keyboard;
			Index = PlayerIndexExt.Keyboard;
		}

		internal InputKey(MouseKeys key)
		{
			source = Source.MouseKey;
			mouseKey = key;
			Type = InputKeyType.Mouse;
			Index = PlayerIndexExt.Keyboard;
		}

		internal InputKey(PadKeys key, PlayerIndexExt index)
		{
			source = Source.PadKey;
			padKey = key;
			Type = InputKeyType.Gamepad;
			Index = index;
		}

		internal InputKey(InputVector vector, PlayerIndexExt index)
		{
			source = Source.Vector;
			this.vector = vector;
			Type = vector == InputVector.WASD ? InputKeyType.Keyboard : InputKeyType.Gamepad;
			Index = Type == InputKeyType.Keyboard ? PlayerIndexExt.Keyboard : index;
		}

		/// <summary>
		/// The same key read from another gamepad index; keyboard and mouse keys stay as they are.
		/// </summary>
		internal InputKey ForIndex(PlayerIndexExt index)
		{
			if (Type != InputKeyType.Gamepad)
				return this;
			if (source == Source.PadKey)
				return new InputKey(padKey, index);
			return new InputKey(vector, index);
		}

		public bool KeyDown()
		{
			return down(true);
		}

		public bool KeyPressed()
		{
			if (source == Source.MouseKey)
				return Input.KeyPressed(mouseKey);
			return down(true) && !down(false);
		}

		/// <summary>
		/// The two-axis value of a vector key; zero for other keys.
		/// </summary>
		public Vector2 KeyValue()
		{
			return source == Source.Vector ? Input.VectorValue(vector, Index, true) : Vector2.Zero;
		}

		bool down(bool current)
		{
			switch (source)
			{
				case Source.Key:
					return Input.KeyDown(key, current);
				case Source.MouseKey:
					return Input.KeyDown(mouseKey, current);
				case Source.PadKey:
					return Input.KeyDown(padKey, Index, current);
				default:
					return Input.VectorValue(vector, Index, current).Length() > Input.DeadZoneSticksInner;
			}
		}

		/// <summary>
		/// The name shown to players, e.g. "Enter", "A", "Mouse Left", "WASD".
		/// </summary>
		public string GetValueName()
		{
			switch (source)
			{
				case Source.Key:
					return key.ToString();
				case Source.MouseKey:
					return "Mouse " + mouseKey;
				case Source.PadKey:
					return padKey.ToString();
				default:
					return vector.ToString();
			}
		}

		/// <summary>
		/// True for the same key or button, whatever player index it reads.
		/// </summary>
		public bool KeyEquals(InputKey other)
		{
			if (other == null || other.source != source)
				return false;
			switch (source)
			{
				case Source.Key:
					return key == other.key;
				case Source.MouseKey:
					return mouseKey == other.mouseKey;
				case Source.PadKey:
					return padKey == other.padKey;
				default:
					return vector == other.vector;
			}
		}

		public override string ToString()
		{
			return GetValueName();
		}
	}
}
