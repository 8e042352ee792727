using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra
{
	/// <summary>
	/// The game frame: a Size-sized picture (the game resolution) made of one or more frames
	/// (split-screen views, laid out in a grid) and the Main frame over all of them, which holds
	/// the menu and is what reaches the window. Location and Scale place the game frame in the
	/// window: Scale mode fits it to the window keeping its aspect, the other modes draw it 1:1
	/// (the Resize modes make Size follow the window instead). The game frame is centred; the
	/// back buffer's clear colour shows around it.
	/// </summary>
	public class FrameCollection : GComponent, IEnumerable<Frame>
	{
		readonly List<Frame> frames = new List<Frame>();
		Point2 size;
		Vector2 lastLocation;
		float lastScale;

		public Frame this[int index]
		{
			get { return frames[index]; }
		}

		public int Count
		{
			get { return frames.Count; }
		}

		/// <summary>
		/// Covers the whole game frame; the frames are composed onto its target, and its
		/// interface is the game's default menu.
		/// </summary>
		public Frame Main { get; private set; }

		/// <summary>
		/// The first view.
		/// </summary>
		public Frame Default
		{
			get { return frames[0]; }
		}

		public int Width
		{
			get { return size.X; }
		}

		public int Height
		{
			get { return size.Y; }
		}

		/// <summary>
		/// Setting it re-lays out every frame from its relative position and size.
		/// </summary>
		public Point2 Size
		{
			get { return size; }
			set
			{
				if (size == value)
					return;
				size = value;
				foreach (var frame in allFrames())
				{
					frame.RelativePosition = frame.RelativePosition;
					frame.RelativeSize = frame.RelativeSize;
				}
				OnSizeChanged?.Invoke(size);
			}
		}

		/// <summary>
		/// Window position of the game frame's top-left corner.
		/// </summary>
		public Vector2 Location
		{
			get { return new Vector2((Screen.Width - size.X * Scale) / 2f, (Screen.Height - size.Y * Scale) / 2f); }
		}

		/// <summary>
		/// Window pixels per game frame pixel.
		/// </summary>
		public float Scale
		{
			get
			{
				if (Screen.ScalingMode != ScalingMode.Scale)
					return 1;
				return Math.Min((float)Screen.Width / size.X, (float)Screen.Height / size.Y);
			}
		}

		public event Point2Event OnSizeChanged;

		public FrameCollection(GameBase game, Point2 resolution, int initialFrames) : base(game)
		{
			size = resolution;
			Main = new Frame(this);
			int columns = (int)Math.Ceiling(Math.Sqrt(initialFrames));
			int rows = (initialFrames + columns - 1) / columns;
			for (int i = 0; i < initialFrames; i++)
			{
				var frame = new Frame(this);
				frame.RelativeSize = new Vector2(1f / columns, 1f / rows);
				frame.RelativePosition = new Vector2((i % columns) / (float)columns, (i / columns) / (float)rows);
				frames.Add(frame);
			}
			lastLocation = Location;
			lastScale = Scale;
		}

		/// <summary>
		/// True when a circle at a world position touches the 2D view of any enabled frame.
		/// </summary>
		public bool CullCheck(Vector2 position, float radius)
		{
			foreach (var frame in frames)
				if (frame.Enabled && frame.Camera2D.GetBoundingFrame().Expand(radius).Contains(position))
					return true;
			return false;
		}

		public override void Initialize()
		{
			foreach (var frame in allFrames())
				frame.Initialize();
			base.Initialize();
		}

		public override void LoadContent()
		{
			foreach (var frame in allFrames())
				frame.LoadContent();
			base.LoadContent();
		}

		public override void Update(GTime gt)
		{
			// The window-side placement follows the window size and scaling mode; frames keep
			// their screen bounds from it.
			var location = Location;
			var scale = Scale;
			if (location != lastLocation || scale != lastScale)
			{
				lastLocation = location;
				lastScale = scale;
				foreach (var frame in allFrames())
					frame.OnScreenSizeChanged?.Invoke();
			}
			foreach (var frame in allFrames())
				if (frame.Enabled)
					frame.Update(gt);
			base.Update(gt);
		}

		/// <summary>
		/// Draws the main frame's target to the bound target (the back buffer) at Location and
		/// Scale.
		/// </summary>
		public void DrawGameFrame()
		{
			var sb = Game.sb;
			sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, Game.Sampler, null, null);
			sb.Draw(Main.RenderTarget, Location, null, Color.White, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
			sb.End();
		}

		IEnumerable<Frame> allFrames()
		{
			foreach (var frame in frames)
				yield return frame;
			yield return Main;
		}

		public IEnumerator<Frame> GetEnumerator()
		{
			return frames.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
