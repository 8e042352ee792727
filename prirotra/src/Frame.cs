/*
 * Represents one rectangular region of the game screen inside a FrameCollection, with 2D and 3D
 * cameras, a root interface control and a render target sized to the region. The pixel Viewport
 * and the relative position and size (fractions of the collection's width and height) are kept in
 * step: setting either side recomputes the other. Size changes go through OnViewportSizeChanged,
 * which does its work only after Initialize; position-only changes just refresh ScreenBounds.
 * Update runs the interface, handles mouse capture for the 3D camera controller, then updates the
 * cameras.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using prirotra.Tools;
using prirotra.Game2D;
using prirotra.Game3D;
using prirotra.Interface;
using static prirotra.Shaders;

namespace prirotra
{
	public class Frame
	{
		private Camera3D cam3D;
		private Camera2D cam2D;
		// Depth range 0 to 1 (a default Viewport has 0 to 0, which Unproject divides by).
		private Viewport vp = new Viewport(0, 0, 0, 0);
		private Vector2 relPos;
		private Vector2 relSize = Vector2.One;
		private PlayerIndexExt playerIndex = PlayerIndexExt.All;
		/// <summary>
		/// These hold the previous Update's values, so Update can detect when capture or window
		/// focus starts or stops.
		/// </summary>
		private bool centerMouseLast;
		/// <summary>
		/// Set when capture ends or focus is lost, so the saved cursor position is restored on the
		/// next Update.
		/// </summary>
		private bool resetMouseNext;
		private bool activeLast;
		private bool rtDirty;
		/// <summary>
		/// Cursor position saved when capture begins, restored once capture ends.
		/// </summary>
		private Point mousePos;
		private RenderTarget2D rt;

		#region Public Fields

		public Camera2D Camera2D
		{
			get
			{
				return cam2D;
			}
			set
			{
				cam2D = value;
				cam2D.Frame = this;
			}
		}

		public Camera3D Camera3D
		{
			get
			{
				return cam3D;
			}
			set
			{
				cam3D = value;
				cam3D.Frame = this;
			}
		}

		public Viewport Viewport
		{
			get
			{
				return vp;
			}
			set
			{
				// The size check runs before the field is overwritten. A change of position alone
				// fires no size event, so only the bounds are refreshed.
				bool sizeChanged = vp.Width != value.Width || vp.Height != value.Height;
				vp = value;
				vpRelFromVp();
				if (sizeChanged)
				{
					OnViewportSizeChanged?.Invoke();
				}
				else
				{
					calcBounds();
				}
			}
		}

		public RootControl Interface { get; set; }

		public bool Enabled { get; set; } = true;

		/// <summary>
		/// Created on first read and recreated after a size change sets rtDirty, so callers should
		/// read this property again rather than keep an old instance.
		/// </summary>
		public RenderTarget2D RenderTarget
		{
			get
			{
				if (rt == null || rtDirty)
				{
					createRT();
				}
				return rt;
			}
		}

		public Point2 Size
		{
			get
			{
				return new Point2(Viewport.Width, Viewport.Height);
			}
		}

		/// <summary>
		/// The event fires even when the value is unchanged. For example, (0.5, 1) in a 1280x720
		/// collection gives a 640x720 viewport.
		/// </summary>
		public Vector2 RelativeSize
		{
			get
			{
				return relSize;
			}
			set
			{
				relSize = value;
				vpSizeFromRel();
				OnViewportSizeChanged?.Invoke();
			}
		}

		public Vector2 RelativePosition
		{
			get
			{
				return relPos;
			}
			set
			{
				relPos = value;
				vpPosFromRel();
				calcBounds();
			}
		}

		public bool CenterMouse { get; set; }

		public FrameCollection Collection { get; private set; }

		/// <summary>
		/// Uses Screen.GameWidth and GameHeight, not the collection size. For example, position
		/// (0.5, 0), size (0.5, 1) and GameWidth 1280 give X = 640 + 320 = 960.
		/// </summary>
		public Vector2 Center
		{
			get
			{
				return new Vector2(RelativePosition.X * Screen.GameWidth + RelativeSize.X * Screen.GameWidth / 2f, RelativePosition.Y * Screen.GameHeight + RelativeSize.Y * Screen.GameHeight / 2f);
			}
		}

		/// <summary>
		/// Reads and writes Interface, so Interface must already be set.
		/// </summary>
		public PlayerIndexExt PlayerIndex
		{
			get { return Interface.PlayerIndex; }
			set { Interface.PlayerIndex = value; }
		}

		public bool Initialized { get; private set; }

		public EventVoid OnViewportSizeChanged { get; set; }

		public EventVoid OnScreenSizeChanged { get; set; }

		public AABB ScreenBounds { get; private set; }

		#endregion

		#region Public Shader Fields

		#region Post Processing

		public TargetSet PostProcessingTargets { get; set; }

		#endregion

		#endregion

		/// <summary>
		/// Handlers are attached before defaults are generated. With generateDefaults false,
		/// Camera2D and Interface must be set before Initialize and Update.
		/// </summary>
		public Frame(FrameCollection collection, bool generateDefaults = true)
		{
			Collection = collection;
			OnViewportSizeChanged += onViewportSizeChanged;
			OnScreenSizeChanged += onScreenSizeChanged;
			if (generateDefaults)
			{
				GenerateMissingMembers();
			}
		}

		#region Init, Update, & Draw

		public void Initialize()
		{
			Interface.Initialize();
			Initialized = true;
		}

		public void LoadContent()
		{
			Interface.LoadContent(Collection.Game.Content);
		}

		public void Update(GTime gt)
		{
			Interface.Update();
			if (Camera3D != null && Camera3D.Controller != null)
			{
				// The controller decides on each frame whether the mouse is captured.
				CenterMouse = Camera3D.Controller.CheckCenterMouse();
			}
			bool isActive = Collection.Game.IsActive;
			GraphicsDevice gd = Collection.Game.GraphicsDevice;
			MouseState mouseState = Input.StateMouse;
			Point2 centerPoint = Point2.Zero;
			// The delta is the offset from the frame centre, where the cursor was warped on the
			// last frame. For example, centre (640, 360) and mouse (650, 355) give (10, -5). It is
			// zero on the first captured frame because the cursor was not centred yet.
			if (CenterMouse & isActive)
			{
				centerPoint = new Point2(Viewport.X + Viewport.Width / 2, Viewport.Y + Viewport.Height / 2);
				if (!centerMouseLast || !isActive || !activeLast)
				{
					Input.MouseDelta = (Point2) Point.Zero;
				}
				else
				{
					Input.MouseDelta = (Point2) new Point(mouseState.X - centerPoint.X, mouseState.Y - centerPoint.Y);
				}
			}
			// This deferred restore shows the cursor again at the position saved when capture
			// began.
			if (resetMouseNext)
			{
				Mouse.SetPosition(mousePos.X, mousePos.Y);
				resetMouseNext = false;
				Collection.Game.IsMouseVisible = true;
			}
			if (isActive && !activeLast && !CenterMouse && !Collection.Game.IsMouseVisible)
			{
				Collection.Game.IsMouseVisible = true;
			}
			if (isActive)
			{
				// When capture starts, or focus returns while capturing, the cursor is saved,
				// moved to the centre of the device viewport and hidden.
				if (CenterMouse != centerMouseLast || (!activeLast && CenterMouse))
				{
					if (CenterMouse)
					{
						mousePos = new Point(mouseState.X, mouseState.Y);
						Mouse.SetPosition(gd.Viewport.Width / 2, gd.Viewport.Height / 2);
						Collection.Game.IsMouseVisible = false;
						Input.MouseDelta = (Point2) Point.Zero;
					}
					else
					{
						resetMouseNext = true;
					}
				}
			}
			if (!isActive && activeLast && CenterMouse)
			{
				resetMouseNext = true;
			}
			if (CenterMouse & isActive)
			{
				// The cursor is moved back to the frame centre on every captured frame, so the
				// next delta is measured from there.
				Mouse.SetPosition(centerPoint.X, centerPoint.Y);
			}
			Camera2D.Update(gt);
			if (Camera3D != null)
			{
				Camera3D.Update(gt);
			}
			centerMouseLast = CenterMouse;
			activeLast = isActive;
		}

		public void Draw()
		{
			Interface.Draw();
		}

		#endregion

		#region Events

		private void onViewportSizeChanged()
		{
			// Before Initialize this does nothing; GenerateMissingMembers computes the starting
			// viewport directly.
			if (Initialized)
			{
				vpPosFromRel();
				vpSizeFromRel();
				Camera2D.SetDirtySize();
				if (Camera3D != null)
				{
					// The cast avoids integer division: 640x720 gives about 0.889.
					Camera3D.Aspect = (float) Viewport.Width / Viewport.Height;
				}
				rtDirty = true;
				calcBounds();
			}
		}

		private void onScreenSizeChanged()
		{
			calcBounds();
		}

		#endregion

		private void calcBounds()
		{
			// Scales the viewport and offsets it by the collection location. For example, location
			// X 100, scale 0.5 and viewport X 640, width 640 give X 420, width 320.
			ScreenBounds = new AABB(Collection.Location.X + Viewport.X * Collection.Scale, Collection.Location.Y + Viewport.Y * Collection.Scale, Viewport.Width * Collection.Scale, Viewport.Height * Collection.Scale);
		}

		/// <summary>
		/// Only needed if you don't intend to initialize this using object initializers (instead calling named functions)
		/// </summary>
		public void GenerateMissingMembers()
		{
			// Only an all-zero viewport counts as unset, so a viewport assigned earlier is kept.
			if (Viewport.Width == 0 && Viewport.Height == 0 && Viewport.X == 0 && Viewport.Y == 0)
			{
				vpPosFromRel();
				vpSizeFromRel();
			}
			if (Camera2D == null)
			{
				Camera2D = Collection.Game.GetDefaultCamera2D();
			}
			if (Camera3D == null)
			{
				Camera3D = Collection.Game.GetDefaultCamera3D();
			}
			if (Interface == null)
			{
				Interface = new RootControl(Collection.Game, this, true, true, PlayerIndexExt.All);
			}
			calcBounds();
		}

		private void vpSizeFromRel()
		{
			// The int cast truncates, so 0.333 of 1280 gives 426.
			vp.Width = (int) (RelativeSize.X * Collection.Width);
			vp.Height = (int) (RelativeSize.Y * Collection.Height);
		}

		private void vpPosFromRel()
		{
			vp.X = (int) (RelativePosition.X * Collection.Width);
			vp.Y = (int) (RelativePosition.Y * Collection.Height);
		}

		private void vpRelFromVp()
		{
			// Float divisors avoid integer division, which would round fractions down to 0.
			float w = Collection.Width;
			float h = Collection.Height;
			relSize = new Vector2(vp.Width / w, vp.Height / h);
			relPos = new Vector2(vp.X / w, vp.Y / h);
		}

		private void createRT()
		{
			if (rt != null)
			{
				// The old target is disposed before being replaced, since its size no longer
				// matches.
				rt.Dispose();
			}
			GraphicsDevice gd = Collection.Game.GraphicsDevice;
			PresentationParameters pp = gd.PresentationParameters;
			// Kept on rebinding: the gizmo binds its pick map mid-frame and then this target again.
			rt = new RenderTarget2D(gd, Viewport.Width, Viewport.Height, false, pp.BackBufferFormat, pp.DepthStencilFormat, pp.MultiSampleCount, RenderTargetUsage.PreserveContents);
			rtDirty = false;
		}

		public override string ToString()
		{
			return string.Format("Frame {{ {0}, {1} }}", Viewport, PlayerIndex);
		}

		public Vector2 TransformScreenToViewport(Vector2 input)
		{
			// Reverses TransformViewportToScreen: it removes the collection offset, undoes the
			// scale, then subtracts the viewport origin.
			return new Vector2((input.X - Collection.Location.X) / Collection.Scale - Viewport.X, (input.Y - Collection.Location.Y) / Collection.Scale - Viewport.Y);
		}

		public Vector2 TransformViewportToScreen(Vector2 input)
		{
			return new Vector2((input.X + Viewport.X) * Collection.Scale + Collection.Location.X, (input.Y + Viewport.Y) * Collection.Scale + Collection.Location.Y);
		}

		public Vector2 TransformScreenToLocalViewport(Vector2 input)
		{
			// Only the collection scale is undone; no location or viewport offset is applied.
			return new Vector2((input.X / Collection.Scale), input.Y / Collection.Scale);
		}
	}
}
