using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using prirotra.Tools;

namespace prirotra
{
	/// <summary>
	/// Keyboard, mouse and the four gamepads, read once per update. GameBase adds it to the XNA
	/// components, so its Update runs before the game components'; every query then answers for
	/// the current frame. "Pressed" means down this frame and not the one before, "released" the
	/// reverse.
	/// </summary>
	public class Input : GameComponent
	{
		static readonly TimeSpan repeatDelay = TimeSpan.FromMilliseconds(500);
		static readonly TimeSpan repeatInterval = TimeSpan.FromMilliseconds(40);

		static Game game;
		static KeyboardState keyCur, keyLast;
		static MouseState mouseCur, mouseLast;
		static int scrollCur, scrollLast;
		static GamePadState[] padCur = new GamePadState[4], padLast = new GamePadState[4];
		static readonly StringBuilder textBuffer = new StringBuilder();
		static readonly Dictionary<Keys, DateTime> nextRepeat = new Dictionary<Keys, DateTime>();
		static readonly HashSet<Keys> repeated = new HashSet<Keys>();

		/// <summary>
		/// Stick deflection below which a stick counts as centred.
		/// </summary>
		public static float DeadZoneSticksInner { get; set; } = 0.25f;

		public static bool GameIsActive
		{
			get { return game != null && game.IsActive; }
		}

		/// <summary>
		/// True while a frame holds the mouse at its centre (mouse-look); MousePos is then not a
		/// pointer position.
		/// </summary>
		public static bool MouseCentering
		{
			get
			{
				var frames = (game as GameBase)?.Frames;
				if (frames == null)
					return false;
				if (frames.Main.CenterMouse)
					return true;
				foreach (var frame in frames)
					if (frame.CenterMouse)
						return true;
				return false;
			}
		}

		/// <summary>
		/// Mouse position in window pixels.
		/// </summary>
		public static Point2 MousePos
		{
			get { return new Point2(mouseCur.X, mouseCur.Y); }
		}

		/// <summary>
		/// Mouse movement since the last update; a frame that centres the mouse sets it to the
		/// offset from the centre instead.
		/// </summary>
		public static Point2 MouseDelta { get; set; }

		public static MouseState StateMouse
		{
			get { return mouseCur; }
		}

		/// <summary>
		/// The characters typed since the last update, control characters included ('\b' for
		/// backspace, '\r' for enter).
		/// </summary>
		public static string LastTextInput { get; private set; } = "";

		/// <summary>
		/// Raised for each typed character as it arrives.
		/// </summary>
		public static event Action<char> OnTextInput;

		public Input(Game game) : base(game)
		{
			Input.game = game;
			game.Window.TextInput += (sender, e) =>
			{
				textBuffer.Append(e.Character);
				OnTextInput?.Invoke(e.Character);
			};
		}

		public override void Update(GameTime gameTime)
		{
			keyLast = keyCur;
			keyCur = Keyboard.GetState();
			mouseLast = mouseCur;
			mouseCur = Mouse.GetState();
			scrollLast = scrollCur;
			scrollCur = mouseCur.ScrollWheelValue - mouseLast.ScrollWheelValue;
			for (int i = 0; i < padCur.Length; i++)
			{
				padLast[i] = padCur[i];
				padCur[i] = GamePad.GetState((PlayerIndex)i);
			}
			MouseDelta = new Point2(mouseCur.X - mouseLast.X, mouseCur.Y - mouseLast.Y);
			LastTextInput = textBuffer.ToString();
			textBuffer.Clear();
			updateRepeats();
			base.Update(gameTime);
		}

		/// <summary>
		/// A held key repeats after repeatDelay, then every repeatInterval.
		/// </summary>
		static void updateRepeats()
		{
			var now = DateTime.Now;
			repeated.Clear();
			foreach (var key in keyCur.GetPressedKeys())
			{
				DateTime next;
				if (!keyLast.IsKeyDown(key) || !nextRepeat.TryGetValue(key, out next))
				{
					nextRepeat[key] = now + repeatDelay;
					repeated.Add(key);
				}
				else if (now >= next)
				{
					nextRepeat[key] = now + repeatInterval;
					repeated.Add(key);
				}
			}
			foreach (var key in new List<Keys>(nextRepeat.Keys))
				if (!keyCur.IsKeyDown(key))
					nextRepeat.Remove(key);
		}

		public static bool KeyDown(Keys key)
		{
			return keyCur.IsKeyDown(key);
		}

		public static bool KeyPressed(Keys key)
		{
			return keyCur.IsKeyDown(key) && !keyLast.IsKeyDown(key);
		}

		/// <summary>
		/// Pressed, or held long enough to repeat this frame, as typed characters repeat.
		/// </summary>
		public static bool KeyPressedRepeated(Keys key)
		{
			return repeated.Contains(key);
		}

		public static bool KeyDown(MouseKeys key)
		{
			return KeyDown(key, true);
		}

		/// <summary>
		/// For the wheel, true in every frame in which it turned that way.
		/// </summary>
		public static bool KeyPressed(MouseKeys key)
		{
			if (key == MouseKeys.ScrollUp || key == MouseKeys.ScrollDown)
				return KeyDown(key, true);
			return KeyDown(key, true) && !KeyDown(key, false);
		}

		public static bool KeyReleased(MouseKeys key)
		{
			return !KeyDown(key, true) && KeyDown(key, false);
		}

		/// <summary>
		/// The first key pressed this frame, or Keys.None; with ignoreModifiers, Shift, Control,
		/// Alt and the Windows keys are passed over.
		/// </summary>
		public static Keys FirstPressedKey(bool ignoreModifiers)
		{
			foreach (var key in keyCur.GetPressedKeys())
			{
				if (keyLast.IsKeyDown(key))
					continue;
				if (ignoreModifiers && isModifier(key))
					continue;
				return key;
			}
			return Keys.None;
		}

		static bool isModifier(Keys key)
		{
			switch (key)
			{
				case Keys.LeftShift:
				case Keys.RightShift:
				case Keys.LeftControl:
				case Keys.RightControl:
				case Keys.LeftAlt:
				case Keys.RightAlt:
				case Keys.LeftWindows:
				case Keys.RightWindows:
					return true;
				default:
					return false;
			}
		}

		public static InputKey GetInputKey(Keys key)
		{
			return new InputKey(key);
		}

		public static InputKey GetInputKey(MouseKeys key)
		{
			return new InputKey(key);
		}

		/// <summary>
		/// A gamepad button of one pad, or of any pad with PlayerIndexExt.All.
		/// </summary>
		public static InputKey GetInputKey(PadKeys key, PlayerIndexExt index)
		{
			return new InputKey(key, index);
		}

		/// <summary>
		/// Applies this frame's typed characters to text: backspace removes the last character,
		/// enter adds a line break when multiline, other control characters are dropped, and so
		/// are characters the font cannot draw or that the filter matches (both optional).
		/// </summary>
		public static string TextInputEdit(string text, bool multiline, SpriteFont font, Regex filter)
		{
			var sb = new StringBuilder(text ?? "");
			foreach (char c in LastTextInput)
			{
				if (c == '\b')
				{
					if (sb.Length > 0)
						sb.Length--;
				}
				else if (c == '\r' || c == '\n')
				{
					if (multiline)
						sb.Append('\n');
				}
				else if (char.IsControl(c))
				{
				}
				else if (font != null && !font.Characters.Contains(c))
				{
				}
				else if (filter != null && filter.IsMatch(c.ToString()))
				{
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		internal static bool KeyDown(Keys key, bool current)
		{
			return (current ? keyCur : keyLast).IsKeyDown(key);
		}

		internal static bool KeyDown(MouseKeys key, bool current)
		{
			var state = current ? mouseCur : mouseLast;
			switch (key)
			{
				case MouseKeys.Left:
					return state.LeftButton == ButtonState.Pressed;
				case MouseKeys.Right:
					return state.RightButton == ButtonState.Pressed;
				case MouseKeys.Middle:
					return state.MiddleButton == ButtonState.Pressed;
				case MouseKeys.Back:
					return state.XButton1 == ButtonState.Pressed;
				case MouseKeys.ScrollUp:
					return (current ? scrollCur : scrollLast) > 0;
				default:
					return (current ? scrollCur : scrollLast) < 0;
			}
		}

		internal static bool KeyDown(PadKeys key, PlayerIndexExt index, bool current)
		{
			var states = current ? padCur : padLast;
			var button = toButton(key);
			for (int i = 0; i < states.Length; i++)
				if (readsPad(index, i) && states[i].IsButtonDown(button))
					return true;
			return false;
		}

		/// <summary>
		/// The value of a two-axis input for a player index; gamepad values of several pads (All)
		/// are added and shortened to length 1.
		/// </summary>
		internal static Vector2 VectorValue(InputVector vector, PlayerIndexExt index, bool current)
		{
			if (vector == InputVector.WASD)
			{
				var keys = current ? keyCur : keyLast;
				return new Vector2((keys.IsKeyDown(Keys.D) ? 1 : 0) - (keys.IsKeyDown(Keys.A) ? 1 : 0),
					(keys.IsKeyDown(Keys.S) ? 1 : 0) - (keys.IsKeyDown(Keys.W) ? 1 : 0));
			}
			var states = current ? padCur : padLast;
			var value = Vector2.Zero;
			for (int i = 0; i < states.Length; i++)
			{
				if (!readsPad(index, i))
					continue;
				var dpad = states[i].DPad;
				var pad = new Vector2((dpad.Right == ButtonState.Pressed ? 1 : 0) - (dpad.Left == ButtonState.Pressed ? 1 : 0),
					(dpad.Up == ButtonState.Pressed ? 1 : 0) - (dpad.Down == ButtonState.Pressed ? 1 : 0));
				value += pad != Vector2.Zero ? pad : states[i].ThumbSticks.Left;
			}
			if (value.LengthSquared() > 1)
				value.Normalize();
			return value;
		}

		static bool readsPad(PlayerIndexExt index, int pad)
		{
			return index == PlayerIndexExt.All || (int)index == pad;
		}

		static Buttons toButton(PadKeys key)
		{
			switch (key)
			{
				case PadKeys.A: return Buttons.A;
				case PadKeys.B: return Buttons.B;
				case PadKeys.X: return Buttons.X;
				case PadKeys.Y: return Buttons.Y;
				case PadKeys.Start: return Buttons.Start;
				case PadKeys.Back: return Buttons.Back;
				case PadKeys.DPadUp: return Buttons.DPadUp;
				case PadKeys.DPadDown: return Buttons.DPadDown;
				case PadKeys.DPadLeft: return Buttons.DPadLeft;
				case PadKeys.DPadRight: return Buttons.DPadRight;
				case PadKeys.LeftThumbstickUp: return Buttons.LeftThumbstickUp;
				case PadKeys.LeftThumbstickDown: return Buttons.LeftThumbstickDown;
				case PadKeys.LeftThumbstickLeft: return Buttons.LeftThumbstickLeft;
				case PadKeys.LeftThumbstickRight: return Buttons.LeftThumbstickRight;
				case PadKeys.RightThumbstickUp: return Buttons.RightThumbstickUp;
				case PadKeys.RightThumbstickDown: return Buttons.RightThumbstickDown;
				case PadKeys.RightThumbstickLeft: return Buttons.RightThumbstickLeft;
				default: return Buttons.RightThumbstickRight;
			}
		}
	}
}
