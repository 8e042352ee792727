// SKELETON: temporary, member-complete declarations (from the census) of types that are still missing,
// so the tree compiles while each area writes the real type. Delete a type here when its real file lands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using prirotra.Tools;
using prirotra.Game2D;
using prirotra.Game3D;
using prirotra.Interface;
using prirotra.Network;
using prirotra.Generation;

namespace prirotra
{
	public class GTime
	{
		public static GTime StaticFrame { get; }
		public bool Paused { get; set; }
		public float ElapsedSec { get; }
		public float ElapsedFraction { get; }
		public TimeSpan ElapsedGameTime { get; }
		public void Update(GameTime gt) { }
	}
	public abstract class GComponent
	{
		public GComponent(GameBase game) { }
		public GameBase Game { get; }
		public bool Enabled { get; set; }
		public bool Visible { get; set; }
		public virtual void Initialize() { }
		public virtual void LoadContent() { }
		public virtual void Update(GTime gt) { }
		public virtual void Draw2D(Frame frame, SpriteBatch sb) { }
		public virtual void Draw3D(Frame frame) { }
		public virtual void DrawInterface(Frame frame) { }
		public virtual void DrawMenu() { }
		public virtual void DrawFinal() { }
	}
	public class GComponentCollection
	{
		public GComponentCollection(GameBase game) { }
		public void Add(GComponent component) { }
		public void Initialize() { }
		public void LoadContent() { }
		public void UnloadContent() { }
		public void Update(GTime gt) { }
		public void PreDraw() { }
		public void PreDrawView(Frame frame) { }
		public void Draw2D(Frame frame, SpriteBatch sb) { }
		public void Draw3D(Frame frame) { }
		public void DrawInterface(Frame frame) { }
		public void DrawMenu() { }
		public void DrawFinal() { }
	}
	public class FrameCollection : GComponent, IEnumerable<Frame>
	{
		public FrameCollection(GameBase game, Point2 resolution, int initialFrames) : base(game) { }
		public Frame this[int index] { get { throw prirotra.Skeleton.Missing(); } }
		public int Count { get; }
		public Frame Main { get; }
		public Frame Default { get; }
		public int Width { get; }
		public int Height { get; }
		public Point2 Size { get; set; }
		public Vector2 Location { get; }
		public float Scale { get; }
		public event Action<Point2> OnSizeChanged;
		public bool CullCheck(Vector2 position, float radius) { throw prirotra.Skeleton.Missing(); }
		public void DrawGameFrame() { }
		public IEnumerator<Frame> GetEnumerator() { throw prirotra.Skeleton.Missing(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
	public enum PlayerIndexExt
	{
		One=0,
		Two=1,
		Three=2,
		Four=3,
		Keyboard,
		All,
		None,
	}
	public static class PlayerIndexExtended
	{
		public static bool IsGamepad(PlayerIndexExt index) { throw prirotra.Skeleton.Missing(); }
	}
	public enum MouseKeys
	{
		Left,
		Right,
		Middle,
		Back,
		ScrollUp,
		ScrollDown,
	}
	public enum PadKeys
	{
		A,
		B,
		X,
		Y,
		Start,
		Back,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,
		LeftThumbstickUp,
		LeftThumbstickDown,
		LeftThumbstickLeft,
		LeftThumbstickRight,
		RightThumbstickUp,
		RightThumbstickDown,
		RightThumbstickLeft,
		RightThumbstickRight,
	}
	public enum InputVector
	{
		WASD,
		DPad,
	}
	public class Input : GameComponent
	{
		public Input(Game game) : base(game) { }
		public static float DeadZoneSticksInner { get; }
		public static bool GameIsActive { get; }
		public static bool MouseCentering { get; }
		public static Point2 MousePos { get; }
		public static Point2 MouseDelta { get; set; }
		public static MouseState StateMouse { get; }
		public static string LastTextInput { get; }
		public static event Action<char> OnTextInput;
		public static bool KeyDown(Keys key) { throw prirotra.Skeleton.Missing(); }
		public static bool KeyDown(MouseKeys key) { throw prirotra.Skeleton.Missing(); }
		public static bool KeyPressed(Keys key) { throw prirotra.Skeleton.Missing(); }
		public static bool KeyPressed(MouseKeys key) { throw prirotra.Skeleton.Missing(); }
		public static bool KeyPressedRepeated(Keys key) { throw prirotra.Skeleton.Missing(); }
		public static bool KeyReleased(MouseKeys key) { throw prirotra.Skeleton.Missing(); }
		public static Keys FirstPressedKey(bool b) { throw prirotra.Skeleton.Missing(); }
		public static InputKey GetInputKey(Keys key) { throw prirotra.Skeleton.Missing(); }
		public static InputKey GetInputKey(MouseKeys key) { throw prirotra.Skeleton.Missing(); }
		public static InputKey GetInputKey(PadKeys key, PlayerIndexExt index) { throw prirotra.Skeleton.Missing(); }
		public static string TextInputEdit(string text, bool multiline, SpriteFont font, Regex filter) { throw prirotra.Skeleton.Missing(); }
	}
	public class InputKey
	{
		public InputKeyType Type { get; }
		public string GetValueName() { throw prirotra.Skeleton.Missing(); }
		public bool KeyEquals(InputKey other) { throw prirotra.Skeleton.Missing(); }
		public enum InputKeyType
		{
			Keyboard,
			Mouse,
			Gamepad,
		}
	}
	public class InputKeyCollection : List<InputKey>
	{
		public void AddMultiple(params InputKey[] keys) { }
		public bool KeyDown() { throw prirotra.Skeleton.Missing(); }
		public bool KeyPressed() { throw prirotra.Skeleton.Missing(); }
		public Vector2 KeyValue() { throw prirotra.Skeleton.Missing(); }
	}
	public class InputScheme<T>
	{
		public void AddMapping(T command, Keys key) { }
		public void AddMapping(T command, PadKeys key) { }
		public void AddMapping(T command, InputVector vector) { }
		public InputMap CreateInput(PlayerIndexExt index) { throw prirotra.Skeleton.Missing(); }
		public class InputMap
		{
			public PlayerIndexExt Index { get; }
			public InputKeyCollection this[T command] { get { throw prirotra.Skeleton.Missing(); } }
		}
	}
	public class HotKey
	{
		public HotKey(params Keys[] keys) { }
		public bool Pressed() { throw prirotra.Skeleton.Missing(); }
	}
	public class RegBool
	{
		public RegBool(string name, bool defaultValue, object unknown1 = null, object unknown2 = null) { }
		public bool Value { get; set; }
		public static implicit operator bool(RegBool r) { throw prirotra.Skeleton.Missing(); }
	}
	public class RegFloat
	{
		public RegFloat(string name, float defaultValue) { }
		public float Value { get; set; }
		public static implicit operator float(RegFloat r) { throw prirotra.Skeleton.Missing(); }
	}
	public static class RegVarMaster
	{
		public class Component : GameComponent
		{
			public Component(Game game) : base(game) { }
		}
	}
	public class TileCSVLayer : TileLayer
	{
		public override void LoadContent() { }
		public TileCSVLayer(OgmoLevel level, XmlNode node, OgmoLayer.Types type) : base(level, node, type) { }
	}
	public class TileXMLLayer : TileLayer
	{
		public override void LoadContent() { }
		public TileXMLLayer(OgmoLevel level, XmlNode node, OgmoLayer.Types type) : base(level, node, type) { }
	}
	public class EntityLayer : OgmoLayer
	{
		public EntityLayer(OgmoLevel level, XmlNode node) : base(level, node, OgmoLayer.Types.Entity) { }
	}
}
