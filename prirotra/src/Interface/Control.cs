using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using SDL2;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using prirotra.Tools;

namespace prirotra.Interface
{
	public partial class Control : IEnumerable<Control>, ICloneable
	{
		public static ControlStyle DefaultStyle = new ControlStyle();
		private const int resizeEdgeDist = 8;
		private const int dragStartDist = 4;
		private int width, height;
		private bool visible = true;
		private bool enabled = true;
		protected List<Control> children = new List<Control>();
		private bool mouseOn;
		private bool mouseOnLast;
		private Point2 mousePosLast;
		private static ContentManager scontent;
		private UseEvent onUse;
		private UseEvent onAltUse;
		private Point2 pos;
		private Point2 dragStartMouse;
		private Point2 dragStartPos;
		private Point2 dragStartSize;
		private Direction beginResizing;
		private bool dragInit;
		private bool leftClicked;
		private bool rightClicked;
		private DateTime tooltipStart;
		private static Control lastControl;
		public PointerEvent OnDrag;
		public PointerEvent OnDragEnd;
		public DropEvent OnDrop;
		public DropEvent OnDropped;
		public Point2 MinSize { get; set; }
		public Point2 MaxSize { get; set; } = Point2.MaxValue;
		public Control Parent { get; private set; }
		public Control TopParent { get { return Parent == null ? this : Parent.TopParent; } }
		public RootControl Root { get { var p = TopParent; return p is RootControl ? (RootControl)p : null; } }
		public ControlStyle Style { get; set; }
		public object Tag { get; set; }
		public Direction Anchor { get; set; } = Direction.NW;
		public bool AnchorResizes { get; set; } = true;
		public bool DrawBGBox = true;
		public Color? BackColorOverride { get; set; }
		public bool BGScaleFit { get; private set; } = true;

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				if (value != enabled)
				{
					enabled = value;
					navigableChanged();
				}
			}
		}
		public bool Usable { get { return OnUse != null || OnAltUse != null; } }
		public bool Visible
		{
			get { return visible; }
			set
			{
				if (value != visible)
				{
					visible = value;
					navigableChanged();
				}
			}
		}
		public bool VisibleByParent
		{
			get
			{
				if (!Visible)
					return false;
				if (Parent == null)
					return Visible;
				if (!Parent.Visible)
					return false;
				return Parent.VisibleByParent;
			}
		}
		public bool Collides { get { return Usable || Moveable || OnDropped != null; } }
		public bool Moveable { get; set; }
		public bool Moving { get; private set; }
		public Direction Resizeable { get; set; }
		public Direction Resizing { get; private set; }
		public bool CullFromParentBounds { get; set; } = true;

		//state
		public bool Dragging { get; private set; }
		public string ToolTip { get; set; }
		public bool Loaded { get; private set; }
		public Texture2D BGTexture { get; private set; }
		public string BGTexturePath { get; private set; }

		/// <summary>
		/// Navigation counts are rebuilt only when the new handler would change IsNavigable,
		/// judging by whether the handler is null.
		/// </summary>
		public virtual UseEvent OnUse { get { return onUse; } set { onUse = value; if ((value != null && !IsNavigable) || (value == null && IsNavigable)) navigableChanged(); } }
		public virtual UseEvent OnAltUse { get { return onAltUse; } set { onAltUse = value; if ((value != null && !IsNavigable) || (value == null && IsNavigable)) navigableChanged(); } }


		public PointerEvent OnMouseInput { get; set; }
		public PointerEvent OnMouseEnter { get; set; }
		public PointerEvent OnMouseMove { get; set; }
		public EventVoid OnMouseExit { get; set; }
		public EventVoid OnRelPositionChanged;
		public EventVoid OnAbsPositionChanged;
		public SizeChangedEvent OnSizeChanged;

		//(0, 0) is drawn at the top-left of the screen
		//Increasing y values go down the screen
		public Rectangle Bounds { get { return new Rectangle(Position.X, Position.Y, Width, Height); } }
		public Rectangle BoundsInternal { get { return new Rectangle(Position.X + Style.Padding, Position.Y + Style.Padding, Width - Style.Padding * 2, Height - Style.Padding * 2); } }
		public Rectangle AbsBounds { get { var pos = AbsPosition; return new Rectangle(pos.X, pos.Y, Width, Height); } }
		public virtual Rectangle AbsBoundsInternal { get { var pos = AbsPosition; return new Rectangle(pos.X + Style.Padding, pos.Y + Style.Padding, Width - Style.Padding * 2, Height - Style.Padding * 2); } }
		public Rectangle DrawArea { get { return Parent != null ? AbsBounds.Overlap(Parent.AbsBounds) : AbsBounds; } }
		public bool DrawAreaValid { get; private set; }
		public Point2 Position 
		{
			get { return pos; }
			set 
			{
				pos = value;
				PositionChanged();
			} 
		}
		public Point2 AbsPosition 
		{ 
			get 
			{
				var cur = Position;
				if (Parent != null)
					return cur + Parent.AbsPosition;
				return cur;
			}
			set
			{
				if (Parent != null)
					Position = value - Parent.AbsPosition;
				else
					Position = value;
			}
		}
		public int Left { get { return pos.X; } set { pos.X = value; PositionChanged(); } }
		public int Top { get { return pos.Y; } set { pos.Y = value; PositionChanged(); } }
		public int Right { get { return pos.X + width; } set { pos.X = value - width; PositionChanged(); } }
		public int Bottom { get { return pos.Y + height; } set { pos.Y = value - height; PositionChanged(); } }
		public int Width { get { return width; } set { sizeChanged(value - width, 0); } }
		public int Height { get { return height; } set { sizeChanged(0, value - height); } }
		/// <summary>
		/// Bounded by padding.
		/// </summary>
		public int WidthInternal { get { return width - Style.Padding * 2; } }
		/// <summary>
		/// Bounded by padding.
		/// </summary>
		public int HeightInternal { get { return height - Style.Padding * 2; } }
		public Point2 Size { get { return new Point2(width, height); } set { sizeChanged(value.X - width, value.Y - height); } }
		protected virtual void sizeChanged(int deltaWidth, int deltaHeight)
		{
			// Width and height are applied separately so that each axis only adjusts the children
			// anchored along it.
			if (deltaWidth != 0)
			{
				width += deltaWidth;
				// When submenus exist, children is just one of the menu lists, so every menu is
				// walked to keep pages that are not shown anchored as well.
				if (submenus != null)
				{
					foreach (var item in defaultSubmenu)
						updAnchorW(item, deltaWidth);
					foreach (var kv in submenus)
						foreach (var item in kv.Value)
							updAnchorW(item, deltaWidth);
				}
				else
				{
					foreach (var item in children)
						updAnchorW(item, deltaWidth);
				}
			}
			if (deltaHeight != 0)
			{
				height += deltaHeight;
				if (submenus != null)
				{
					foreach (var item in defaultSubmenu)
						updAnchorH(item, deltaHeight);
					foreach (var kv in submenus)
						foreach (var item in kv.Value)
							updAnchorH(item, deltaHeight);
				}
				else
				{
					foreach (var item in children)
						updAnchorH(item, deltaHeight);
				}
			}

			// Handlers get the change, not the new size.
			if (OnSizeChanged != null)
				OnSizeChanged(deltaWidth, deltaHeight);
		}
		private void updAnchorW(Control item, int deltaWidth)
		{
			//Element stays same size and remains in position to the east (right)
			if (item.Anchor.HasFlag(Direction.East))
			{
				//Element resizes with control
				if (item.Anchor.HasFlag(Direction.West))
				{
					if (item.AnchorResizes)
						item.Width += deltaWidth;
					//Centered horizontally
					else
						item.Left += deltaWidth / 2;
				}
				//Keep relative position to the east (right) edge
				else
					item.Position += new Point2(deltaWidth, 0);
			}
		}
		private void updAnchorH(Control item, int deltaHeight)
		{
			if (item.Anchor.HasFlag(Direction.South))
			{
				//Element resizes with control
				if (item.Anchor.HasFlag(Direction.North))
				{
					if (item.AnchorResizes)
						item.Height += deltaHeight;
					//Centered vertically
					else
						item.Top += deltaHeight / 2;
				}
				//Keep relative vertical position to the south (bottom) edge
				else
					item.Position += new Point2(0, deltaHeight);
			}
		}

		/// <summary>
		/// A change in relative position always changes the absolute position as well, so the
		/// absolute handlers run after the relative ones.
		/// </summary>
		public virtual void PositionChanged()
		{
			if (OnRelPositionChanged != null)
				OnRelPositionChanged();

			AbsPosChanged();
		}

		public virtual void AbsPosChanged()
		{
			if (OnAbsPositionChanged != null)
				OnAbsPositionChanged();

			// Only the current children are told; controls in submenus that are not shown get no
			// notice.
			foreach (var child in children)
				child.AbsPosChanged();
		}

		public bool HasNavigableSubchildren()
		{
			// NavigableChildren counts all direct children, even hidden or disabled ones; only
			// deeper levels are filtered by Visible and Enabled.
			if (NavigableChildren > 0)
				return true;
			foreach (var child in children)
				if (child.Visible && child.Enabled && child.HasNavigableSubchildren())
					return true;
			return false;
		}

		public Control()
		{
			Style = DefaultStyle;
			MinSize = new Point2(Style.Padding * 2, Style.Padding * 2);
			// Runs before the control has a parent, so only IsNavigable is set here; the parent
			// counts are updated later by Add.
			navigableChanged();
		}

		public virtual void LoadContent(ContentManager content)
		{
			// The manager is kept statically so children added after loading can be loaded in Add
			// without being handed one.
			scontent = content;
			Loaded = true;
			if (!String.IsNullOrEmpty(BGTexturePath))
				BGTexture = content.Load<Texture2D>(BGTexturePath);
			// Style content is loaded once and shared; every control using DefaultStyle skips this
			// after the first load.
			if (!Style.Loaded)
				Style.LoadContent(content);
			if (submenus != null)
				foreach (var kv in submenus)
					foreach (var child in kv.Value)
						child.LoadContent(content);
			foreach (var child in children)
				child.LoadContent(content);
		}

		//Turn off mouse input if disabled or not visible
		//Mouse input returns true if it takes the input, does not allow anything bellow it (in the render order) to take input
		//Returns true to override mouse input at the root node
		public bool CheckInput(Pointer pointer, KeyNavigator nav)
		{
			if (pointer != null)
			{
				// While a control holds the pointer (dragging or resizing), only that control gets
				// input, even if the pointer has left its bounds.
				if (pointer.UsedBy == this)
					takeMouseInput(pointer);
				else if (pointer.UsedBy == null)
				{
					// Children are tested front to back (index 0 is the most recently focused and
					// is drawn last), so the topmost control claims the pointer before anything
					// underneath it.
					for (int i = 0; i < children.Count; i++)
						if (children[i].CheckInput(pointer, nav))
							return true;

					if (Enabled && Collides)
						if (VisibleByParent)
							if (Contains(pointer.Position))
								return takeMouseInput(pointer);
				}
			}

			if (nav != null)
			{
				// Only the focused control reads the navigator; other controls just pass it on to
				// their children, so exactly one control reacts to a key press.
				if (Focused)
					takeNavigator(nav);
				else
					for (int i = children.Count - 1; i >= 0; --i)
						children[i].CheckInput(pointer, nav);
			}

			return false;
		}

		public void Update()
		{
			// mouseOnLast is set only by takeMouseInput during this frame's CheckInput and is
			// cleared at the end of Update, so a control the pointer left gets its exit event on
			// the next Update.
			if (mouseOn && !mouseOnLast)
			{
				mouseOn = false;
				if (OnMouseExit != null)
					OnMouseExit();
			}

			// Removing the focused control can leave FocusedControl null; the first control
			// updated afterwards takes focus back.
			if (FocusedControl == null) //Refocus control if previously focused one was freed
				Focus();

			if (VisibleByParent)
			{
				update();
				for (int i = 0; i < children.Count; i++)
					children[i].Update();
			}
			// A hidden control is not updated, so it and the controls below it give up focus here.
			else
				Unfocus();

			// This must be reset after the exit check, or the control would never see that the
			// pointer left.
			mouseOnLast = false;
		}
		protected virtual void update()
		{
			if (Focused && !VisibleByParent)
				Unfocus();
		}

		/// <summary>
		/// This class is responsible for ensuring the batch has began.
		/// Will not disable clipping if CullFromParentBounds is set to true.
		/// Must restore clipping to what it was in the parent before drawing in order to
		/// preserve clipping from being overwritten or disabled by the child!
		/// </summary>
		public void Draw(SpriteBatch sb)
		{
			// Children are still visited when this control is hidden; each child checks
			// VisibleByParent for itself.
			if (VisibleByParent)//Don't draw but update if element isn't visible
			{
				if (!CullFromParentBounds)
				{
					// Controls that are not culled reset the scissor to the whole viewport, so
					// they can draw past their parent, as the tooltip does.
					sb.GraphicsDevice.ScissorRectangle = sb.GraphicsDevice.Viewport.ToRectangle();
					draw(sb);
				}
				else
				{
					// The draw area is cut to the parent's bounds (children may sit in its padding, where
					// the NoPadding layouts place them) and the viewport. When the result is not valid
					// the control lies fully outside and is skipped, and DrawAreaValid records that for
					// the frame.
					var drawArea = DrawArea.Overlap(sb.GraphicsDevice.Viewport.ToRectangle());
					if ((DrawAreaValid = drawArea.IsValid()))
					{
						sb.GraphicsDevice.ScissorRectangle = drawArea;
						draw(sb);
					}
				}
			}

			//Children must be drawn in reverse order for mouse input to be processed correctly
			for (int i = children.Count - 1; i >= 0; i--)
				children[i].Draw(sb);
		}
		protected virtual void draw(SpriteBatch sb)
		{
			if (DrawBGBox)
			{
				var pos = AbsBounds;
				Color bgColor;
				// Focus takes precedence over the disabled, dragging and override colors.
				if (Focused)
					bgColor = Style.HoverColor;
				else if (!Enabled)
					bgColor = Style.DisabledColor;
				else if (Dragging)
					bgColor = Style.UseColor;
				else if (BackColorOverride != null)
					bgColor = BackColorOverride.Value;
				else
					bgColor = Style.BackColor;

				Style.DrawFilledBox(sb, pos, bgColor);
				Style.DrawBox(sb, Style.ApplyPadding(pos, -1));
			}
			
			if (BGTexture != null)
			{
				var b = AbsBounds;

				//Fits the size of the element regardless of the current aspect ratio
				if (BGScaleFit)
					sb.Draw(BGTexture, b, Color.White);
				else
					throw new NotSupportedException();
			}
		}

		//Return true means another element earlier in the draw tree won't take input this frame
		protected virtual bool takeMouseInput(Pointer pointer)
		{
			bool intercepted = false;
			mouseOnLast = true;
			if (!mouseOn)
			{
				if (OnMouseEnter != null)
					OnMouseEnter(pointer);
				mouseOn = true;
			}
			//Multiple events can fire for a single click
			if (OnMouseInput != null)
				if (OnMouseInput(pointer))
					intercepted = true;

			//Check if mouse is on resizing edge of shape
			if (Resizing == Direction.None && Resizeable != Direction.None && !pointer.Left.Down)
			{
				beginResizing = Direction.None;
				var resize = Direction.None;
				var b = AbsBounds;
				// The rectangle is shrunk by resizeEdgeDist on every side; a pointer in the
				// 8-pixel band outside it is on an edge. For example, in a 100x60 control at
				// (0,0), x=95 is past the inner right edge at 92, so that gives East.
				b = new Rectangle(b.Left + resizeEdgeDist, b.Top + resizeEdgeDist, b.Width - resizeEdgeDist * 2, b.Height - resizeEdgeDist * 2);
				bool tooHigh = pointer.Y < b.Top, tooLow = pointer.Y > b.Bottom,
					tooLeft = pointer.X < b.Left, tooRight = pointer.X > b.Right;
				//Corners first
				if (tooHigh && tooLeft) resize = Direction.NorthWest;
				else if (tooLow && tooLeft) resize = Direction.SouthWest;
				else if (tooHigh && tooRight) resize = Direction.NorthEast;
				else if (tooLow && tooRight) resize = Direction.SouthEast;
				//Sides last
				else if (tooHigh) resize = Direction.North;
				else if (tooLow) resize = Direction.South;
				else if (tooRight) resize = Direction.East;
				else if (tooLeft) resize = Direction.West;
				if (resize != Direction.None)
				{
					// Direction.All counts as every edge; otherwise the edge must be one of the
					// flags set in Resizeable.
					if (Resizeable == Direction.All || Resizeable.HasFlag(resize))
					{
						beginResizing = resize;
						setResizingCursor(beginResizing);
						pointer.IsDefaultCursor = false;
						intercepted = true;
					}
				}
			}

			if (pointer.Left.Pressed)
			{
				lastControl = this;
				Focus();
				leftClicked = true;
				// When a drag can start, the pointer is captured so that later frames come back to
				// this control through the UsedBy path, even when the pointer leaves its bounds.
				if (initDrag(pointer))
				{
					pointer.UsedBy = this;
					dragStartMouse = pointer.Position;
					dragInit = true;
					intercepted = true;
				}
				// A usable control swallows the press even if it cannot be dragged, so controls
				// underneath never see it.
				if (Usable)
					intercepted = true;
			}
			//Never nested
			if (pointer.Right.Pressed)
			{
				rightClicked = true;
				Focus();
				if (Usable)
					intercepted = true;
			}

			//Check if the mouse has moved far enough to start dragging the element
			if (pointer.Left.Down && dragInit)
				if (Point2.Manhattan(dragStartMouse, pointer.Position) > dragStartDist)
				{
					dragInit = false;
					startDrag(pointer);
					Dragging = true;
					intercepted = true;
				}

			if (pointer.Left.Released)
			{
				// A release after a real drag does not count as a use, so dropping a dragged
				// button does not also press it.
				if (leftClicked && !Dragging)
					if (Use(pointer.Position))
						intercepted = true;
				if (dragInit)
				{
					// A press that never turned into a drag gives the pointer back here, or the
					// control would keep capturing input.
					if (pointer.UsedBy == this)
						pointer.UsedBy = null;
					dragInit = false;
				}
			}

			if (pointer.Right.Released)
				if (rightClicked)
					if (AltUse(pointer.Position))
						intercepted = true;

			// Press state is cleared once the button is up, so a release that starts over another
			// control does not use this one.
			if (!pointer.Left.Down)
			{
				leftClicked = false;
				dragInit = false;
			}

			//Check if the current element was picked up and the mouse was released
			if (pointer.UsedBy == this)
				if (Dragging)
				{
					onDrag(pointer);
					// On release the drag ends before pointer.Drop, so endDrag handlers run before
					// the drop targets are resolved.
					if (pointer.Left.Released)
					{
						endDrag(pointer);
						pointer.Drop(this);
						Dragging = false;
						pointer.UsedBy = null;
						intercepted = true;
					}
				}

			if (ToolTip != null)
			{
				// The hover timer restarts whenever the pointer moves; the tooltip appears only
				// after the pointer has stayed still for Style.TooltipHoverLength.
				if (tooltipPos != pointer.Position)
				{
					tooltipPos = pointer.Position;
					tooltipStart = DateTime.Now;
				}
				if (tooltipStart + Style.TooltipHoverLength < DateTime.Now)
					ShowToolTip(ToolTip, pointer.Position, false, DefaultHeightL);
			}

			if (pointer.Position != mousePosLast)
			{
				if (OnMouseMove != null)
					OnMouseMove(pointer);
				mousePosLast = pointer.Position;
			}

			return intercepted;
		}

		//Mouse is already on a resize edge
		protected bool initDrag(Pointer p)
		{
			// Resizing takes priority over moving; beginResizing is set only while the pointer is
			// over an allowed edge.
			bool init = false;
			//Resizing
			if (beginResizing != Direction.None)
			{
				dragStartSize = Size;
				dragStartPos = Position;
				init = true;
			}
			//Moving
			else if (Moveable)
			{
				Moving = true;
				dragStartPos = Position;
				init = true;
			}
			//Acknowledge OnDrag event
			if (OnDrag != null)
				init = true;
			return init;
		}
		protected void startDrag(Pointer p)
		{
			// beginResizing is cleared here, so until the drag ends the active edge is held only
			// in Resizing.
			if (beginResizing != Direction.None)
			{
				Resizing = beginResizing;
				beginResizing = Direction.None;
				setResizingCursor(Resizing);
				p.IsDefaultCursor = false;
			}
			if (Moving)
				SDL.SDL_SetCursor(SDL.SDL_CreateSystemCursor(SDL.SDL_SystemCursor.SDL_SYSTEM_CURSOR_SIZEALL));
		}
		protected void onDrag(Pointer p)
		{
			if (Resizing != Direction.None)
			{
				// Offsets are measured from the press position and added to the sizes and
				// positions saved at the start, so clamping on one frame does not build up error
				// over later frames.
				var deltaMove = p.Position - dragStartMouse;
				switch (Resizing)
				{
					case Direction.East: tryResize(new Point2(dragStartSize.X + deltaMove.X, dragStartSize.Y)); break;
					// For west and north edges the control moves by the pointer delta and shrinks
					// by the same amount, which keeps the opposite edge fixed. For example, with a
					// start width of 200 and deltaX=-30, the control moves 30 left and is 230
					// wide.
					case Direction.West: tryMove(new Point2(dragStartPos.X + deltaMove.X, dragStartPos.Y)); tryResize(new Point2(dragStartSize.X - deltaMove.X, dragStartSize.Y)); break;
					case Direction.North: tryMove(new Point2(dragStartPos.X, dragStartPos.Y + deltaMove.Y)); tryResize(new Point2(dragStartSize.X, dragStartSize.Y - deltaMove.Y)); break;
					case Direction.South: tryResize(new Point2(dragStartSize.X, dragStartSize.Y + deltaMove.Y)); break;
					case Direction.NorthWest: tryMove(new Point2(dragStartPos.X + deltaMove.X, dragStartPos.Y + deltaMove.Y)); tryResize(new Point2(dragStartSize.X - deltaMove.X, dragStartSize.Y - deltaMove.Y)); break;
					case Direction.NorthEast: tryMove(new Point2(dragStartPos.X, dragStartPos.Y + deltaMove.Y)); tryResize(new Point2(dragStartSize.X + deltaMove.X, dragStartSize.Y - deltaMove.Y)); break;
					case Direction.SouthWest: tryMove(new Point2(dragStartPos.X + deltaMove.X, dragStartPos.Y)); tryResize(new Point2(dragStartSize.X - deltaMove.X, dragStartSize.Y + deltaMove.Y)); break;
					case Direction.SouthEast: tryResize(new Point2(dragStartSize.X + deltaMove.X, dragStartSize.Y + deltaMove.Y)); break;
				}
			}
			else if (Moving)
				tryMove(dragStartPos + (p.Position - dragStartMouse));

			if (OnDrag != null)
				OnDrag(p);
		}
		protected void endDrag(Pointer p)
		{
			if (Resizing != Direction.None)
				Resizing = Direction.None;
			if (Moving)
				Moving = false;

			if (OnDragEnd != null)
				OnDragEnd(p);
		}





		/// <summary>
		/// Never drops if control is the current one
		/// </summary>
		public bool Drop(Pointer p, Control control)
		{
			// Children are asked first, so the deepest matching target receives the drop.
			foreach (var child in children)
				if (child.Drop(p, control))
					return true;

			//Dragged origin can't be the same as the control at the drop point
			if (control != this) 
			{
				if (VisibleByParent)
				{
					// A target is taken only when one side has a handler. Without one, the pointer
					// position passes on to the controls underneath.
					if (OnDrop != null || control.OnDropped != null)
					{
						if (Contains(p.Position))
						{
							if (OnDrop != null)
								OnDrop(p, control);
							if (control.OnDropped != null)
								control.OnDropped(p, this);
							return true;
						}
					}
				}
			}

			return false;
		}

		protected void tryMove(Point2 p)
		{
			// Moves are clamped so the control stays fully inside its parent, or inside the screen
			// when it has no parent. If the control is larger than the container, maxW is
			// negative.
			var maxW = (Parent == null ? Screen.Size.X : Parent.Width) - Width;
			var maxH = (Parent == null ? Screen.Size.Y : Parent.Height) - Height;
			p.X = (int)MathHelper.Clamp(p.X, 0, maxW);
			p.Y = (int)MathHelper.Clamp(p.Y, 0, maxH);
			Position = p;
		}
		protected void tryResize(Point2 p)
		{
			// The size stays between MinSize and MaxSize. MinSize starts at twice the padding, so
			// the padded internal area is never negative.
			p.X = (int)MathHelper.Clamp(p.X, MinSize.X, MaxSize.X);
			p.Y = (int)MathHelper.Clamp(p.Y, MinSize.Y, MaxSize.Y);
			Size = p;
		}

		private void setResizingCursor(Direction dir)
		{
			switch (dir)
			{
				case Direction.East:
				case Direction.West:
					SDL.SDL_SetCursor(SDL.SDL_CreateSystemCursor(SDL.SDL_SystemCursor.SDL_SYSTEM_CURSOR_SIZEWE));
					break;
				case Direction.North:
				case Direction.South:
					SDL.SDL_SetCursor(SDL.SDL_CreateSystemCursor(SDL.SDL_SystemCursor.SDL_SYSTEM_CURSOR_SIZENS));
					break;
				case Direction.NorthWest:
				case Direction.SouthEast:
					SDL.SDL_SetCursor(SDL.SDL_CreateSystemCursor(SDL.SDL_SystemCursor.SDL_SYSTEM_CURSOR_SIZENWSE));
					break;
				case Direction.NorthEast:
				case Direction.SouthWest:
					SDL.SDL_SetCursor(SDL.SDL_CreateSystemCursor(SDL.SDL_SystemCursor.SDL_SYSTEM_CURSOR_SIZENESW));
					break;
			}
		}
	}

	public partial class Control : IEnumerable<Control>, ICloneable
	{
		private Dictionary<string, List<Control>> submenus;
		private List<Control> defaultSubmenu;

		public string CurrentSubmenu { get; private set; }
		public Control MenuParent { get; set; }
		public string MenuParentSubmenu { get; set; }
		public int Submenus { get { return submenus == null ? 0 : submenus.Count; } }

		public void MoveToMenu(string submenu = null) { MoveToMenu(this, submenu); }
		public void MoveToMenu(Control control, string menuName = null)
		{
			control.gotoSubMenu(this, menuName);
		}
		private void gotoSubMenu(Control from, string menuName)
		{
			if (submenus == null)
				throw new Exception("This control does not have any submenus");
			List<Control> menu;
			//Get the default submenu
			if (string.IsNullOrEmpty(menuName)) menu = defaultSubmenu;
			else if (!submenus.TryGetValue(menuName, out menu))
				throw new Exception(string.Format("{0} does not contain submenu named: {1}", typeof(Control).Name, menuName));

			//Change to new menu, reset navigation and focus
			children = menu;
			CurrentSubmenu = menuName;
			navigableChildrenChanged();
			Focus();
		}
	}

	public partial class Control : IEnumerable<Control>, ICloneable
	{
		/// <summary>
		/// Navigation modes define what keyboard/control pad buttons are used to navigate through this element's children
		/// </summary>
		public NavigationMode Navigation;

		private static List<Control> navSorted;

		protected virtual void takeNavigator(KeyNavigator nav)
		{
			// Because of the else chain, an Enter press also blocks AltEnter, Back and the arrow
			// keys.
			if (nav.Enter.Pressed)
				Use(nav.GetPointerPos(this));
			else if (nav.AltEnter.Pressed)
				AltUse(nav.GetPointerPos(this));

			else if (nav.Back.Pressed)
				MenuMoveBack();

			else if (nav.Left.Pressed)
				tryNavigateTo(Direction.West);
			else if (nav.Right.Pressed)
				tryNavigateTo(Direction.East);
			else if (nav.Up.Pressed)
				tryNavigateTo(Direction.North);
			else if (nav.Down.Pressed)
				tryNavigateTo(Direction.South);
		}
		//true indicates that the parent element will handle navigation
		public virtual bool Use(Point2 pointerPos)
		{
			//Focus on it immediately when using a control
			if (children.Count > 0)
				children[0].Focus();

			if (OnUse != null)
			{
				OnUse(pointerPos, this);
				return true;
			}

			return false;
		}
		public virtual bool AltUse(Point2 pointerPos)
		{
			if (OnAltUse != null)
			{
				OnAltUse(pointerPos, this);
				return true;
			}
			return false;
		}
		//Returns true when properly navigated to a new element within the currently selected element's parent
		private bool tryNavigateTo(Direction dir)
		{
			if (Parent == null || Parent.children.Count == 0)
				return false;
			if (navSorted == null)
				navSorted = new List<Control>();

			navSorted.Clear();
			// Siblings are compared by their Bounds relative to the parent, so all candidates use
			// the same coordinates.
			for (int i = 0; i < Parent.children.Count; i++)
				if (Parent.children[i].IsNavigable || Parent.children[i].NavigableSubChildren > 0)
					navSorted.Add(Parent.children[i]);
			Control found = null;
			switch (dir)
			{
				case Direction.East:
					// Candidates are sorted by the edge facing the direction of travel, nearest
					// first, and the first one past this control's edge is chosen. Position on the
					// other axis is ignored.
					navSorted.Sort((a, b) => a.Bounds.Right.CompareTo(b.Bounds.Right));
					for (int i = 0; i < navSorted.Count; i++)
						if (navSorted[i].Bounds.Right > this.Bounds.Right)
						{
							found = navSorted[i];
							break;
						}
					break;
				case Direction.West:
					navSorted.Sort((a, b) => b.Bounds.Left.CompareTo(a.Bounds.Left));
					for (int i = 0; i < navSorted.Count; i++)
						if (navSorted[i].Bounds.Left < this.Bounds.Left)
						{
							found = navSorted[i];
							break;
						}
					break;
				case Direction.North:
					navSorted.Sort((a, b) => b.Bounds.Top.CompareTo(a.Bounds.Top));
					for (int i = 0; i < navSorted.Count; i++)
						if (navSorted[i].Bounds.Top < this.Bounds.Top)
						{
							found = navSorted[i];
							break;
						}
					break;
				case Direction.South:
					navSorted.Sort((a, b) => a.Bounds.Bottom.CompareTo(b.Bounds.Bottom));
					for (int i = 0; i < navSorted.Count; i++)
						if (navSorted[i].Bounds.Bottom > this.Bounds.Bottom)
						{
							found = navSorted[i];
							break;
						}
					break;
				default:
					throw new Exception("Direction not implemented for navigation");
			}
			if (found != null)
			{
				found.Focus();
				return true;
			}
			return Parent == null ? false : Parent.tryNavigateTo(dir);
		}

		public bool MenuMoveBack()
		{
			//Multipage menu: move back to default page
			if (submenus != null && children != defaultSubmenu)
				MoveToMenu(null);
			//Submenu: move back to original parent (children will be set correctly)
			//Also sets menu both children will take navigation after
			else if (MenuParent != null)
			{
				// The previous menu is opened on MenuParent, which then takes focus itself.
				MenuParent.gotoSubMenu(this, MenuParentSubmenu);
				return true;
			}
			//Not a the top level: move to up the control tree
			else if (Parent != null)
				return Parent.MenuMoveBack();
			return false;
		}

		public int Index { get; private set; }
		public int NavigableChildren { get; private set; }
		public int NavigableSubChildren { get; private set; }
		public bool IsNavigable { get; private set; }
		//Navigable means: is visible, is enabled, has an OnUse/OnAltUse event
		private void navigableChanged()
		{
			IsNavigable = Visible && Enabled && Usable;
			if (Parent != null)
				Parent.navigableChildrenChanged();
		}
		private void navigableChildrenChanged()
		{
			int count = 0;
			foreach (var child in children)
				count += child.IsNavigable ? 1 : 0;
			NavigableChildren = count;
			// Each level both recounts its sub-children and climbs to the parent. In a deep tree
			// one change reruns the counts at many levels.
			navigableSubChildrenChanged();
			if (Parent != null)
				Parent.navigableChildrenChanged();
		}
		private void navigableSubChildrenChanged()
		{
			int count = 0;
			// Hidden or disabled children hide their whole subtree from navigation, even when
			// their own descendants could be navigated.
			foreach (var child in children)
				if (child.Visible && child.Enabled)
				{
					if (child.IsNavigable)
						count++;
					count += child.NavigableSubChildren;
				}
			NavigableSubChildren = count;
			if (Parent != null)
				Parent.navigableSubChildrenChanged();
		}
	}

	public partial class Control
	{
		public static Control FocusedControl;

		public EventVoid OnFocused;
		/// <summary>
		/// Called when:
		///   Element gets a FocusLost event such that it is not one of the parents of the selected element
		///   OR Element is the selected and either it or any of its parents get removed from their parents
		/// Call other "focuses" before this one (i.e. do values boxes before textbox)
		/// Called on all elements/sub-elements that aren't in the new selection's parent tree
		/// </summary>
		public EventVoid OnFocusLost;
		
		private bool dead;
		public bool Focused { get { return FocusedControl == this; } }
		/// <summary>
		/// A control counts as dead once it or any ancestor is removed. The detached root keeps
		/// dead=true while its descendants still point to it as Parent.
		/// </summary>
		private bool Dead { get { return Parent == null ? dead : Parent.dead || Parent.Dead; } }

		//Unfocuses the element, FocusedControl could be set to null if unable to focus on a parent element
		public void Unfocus()
		{
			if (Focused)
			{
				//Try to regain focus on parent element
				if (Dead || !focusUp())
				{
					FocusLost();
					FocusedControl = null;
				}
			}

			// Every submenu is walked, including pages not shown, so a focused control on a hidden
			// page also loses focus.
			if (submenus != null)
			{
				foreach (var c in defaultSubmenu)
					c.Unfocus();
				foreach (var kvPair in submenus)
					foreach (var c in kvPair.Value)
						c.Unfocus();
			}
			else
				foreach (var c in children)
					c.Unfocus();
		}

		//Focus can't fail
		public void Focus()
		{
			if (Focused)
				return;

			//Search for focusable option
			int successCode = focusDown();
			//No child or parent elements can receive focus, retry with direct parent if possible
			if (successCode == 0)
				focusUp();
			//This element can receive focus (0 children, not focused, and is navigable)
			else if (successCode == 1)
			{
				//Move this element to the top of its focus tree
				if (Parent != null)
					Parent.focusChild(this);

				//Set focus
				var lastControl = FocusedControl;
				FocusedControl = this;
				if (lastControl != null)
					lastControl.FocusLost();
				if (OnFocused != null)
					OnFocused();
			}
		}

		//Focus v. Select is on implicit v. explicit focuses
		//Focus Up:   true = focused control is this or one of its children and we don't need to continue
		//            false = focused control is either an ancestor or child of this branch, cannot focus this one due to it not having children
		private bool focusUp()
		{
			if (Parent == null)
				return false;

			// Focus passes to the nearest ancestor that is navigable itself or has navigable
			// controls below it. Focus on that ancestor may then move back down to a different
			// child.
			if (Parent.IsNavigable || Parent.NavigableSubChildren > 0)
			{
				Parent.Focus();
				return true;
			}
			return Parent.focusUp();
		}
		//Focus Down: 2 = the child elements can be focused
		//            1 = just this element can succesfully be focused
		//            0 = there is no way to focus this element or any of its children
		private int focusDown()
		{
			if (IsNavigable)
				return 1;
			else if (!Visible || children.Count == 0)
				return 0;

			//Direct children elements take priority in an explicit focus
			if (NavigableChildren > 0)
				foreach (var child in children)
					if (child.IsNavigable)
					{
						child.Focus();
						return 2;
					}

			//Recursive search downwards for
			if (NavigableSubChildren > 0)
			{
				foreach (var child in children)
				{
					if (child.focusDown() != 0)
					{
						child.Focus();
						return 2;
					}
				}
			}

			return 0;
		}

		//A control receiving FocusLost is a guaranteed indicator the current selection
		// has moved to another branch of the UI tree.
		public void FocusLost()
		{
			if (OnFocusLost != null)
				OnFocusLost();
		}

		public bool HasFocusedChild()
		{
			foreach (var child in children)
				if (child.Focused || child.HasFocusedChild())
					return true;
			return false;
		}
		private void focusChild(Control child)
		{
			//Set as last rendered element
			if (children.Remove(child))
			{
				children.Insert(0, child);

				//Assign indicies
				for (int i = 0; i < children.Count; i++)
					children[i].Index = i;

				if (Parent != null)
					Parent.focusChild(this);
			}
			else
				throw new Exception("control was not a child of this element!");
		}
	}

	public partial class Control : IEnumerable<Control>, ICloneable
	{
		public void Add(Control child, LayoutPositioning autoPosition, int offsetX = 0, int offsetY = 0) { Add(null, child, new Point2(offsetX, offsetY), autoPosition); }
		public void Add(string menu, Control child, LayoutPositioning autoPosition, int offsetX = 0, int offsetY = 0) { Add(menu, child, new Point2(offsetX, offsetY), autoPosition); }
		public void Add(Control child) { Add(null, child, Point2.Null, LayoutPositioning.None); }
		public void Add(string menu, Control child) { Add(menu, child, Point2.Null, LayoutPositioning.None); }
		public void Add(Control child, Point2 position) { Add(null, child, position, LayoutPositioning.None); }
		public void Add(string menu, Control child, Point2 position) { Add(menu, child, position, LayoutPositioning.None); }
		public virtual void Add(string menu, Control child, Point2 positionOrOffset, LayoutPositioning autoPosition)
		{
			if (child.Parent != null)
				throw new Exception("Cannot add a control as child which is the child of another control");
			//Allow the control to be re-added after removal/death
			child.dead = false;
			//Get the correct list of children
			List<Control> menuChildren;
			if (menu != null)
			{
				//Enable submenus
				if (submenus == null)
				{
					submenus = new Dictionary<string, List<Control>>();
					//Push the children contained before enabling to the default list
					defaultSubmenu = children;
				}

				if (String.IsNullOrEmpty(menu))
					menuChildren = defaultSubmenu;
				else if (!submenus.TryGetValue(menu, out menuChildren))
					submenus[menu] = menuChildren = new List<Control>();
			}
			else if (submenus == null) 
				menuChildren = children;
			//Not specified, add to default submenu
			else 
				menuChildren = defaultSubmenu;

			if (autoPosition == LayoutPositioning.None)
			{
				//Move the control to position
				if (positionOrOffset != Point2.Null)
					child.Position = positionOrOffset;
			}
			else
			{
				//Can't reference this below
				var lastElement = menuChildren.Count == 0 ? lastDead : menuChildren[menuChildren.Count - 1];

				Rectangle? lastInternalRect;
				Point2 pos = Point2.Zero; //calculated position

				switch (autoPosition)
				{
					case LayoutPositioning.NewRowBelowLastLeft:
						pos = new Point2(Style.Padding, lastElement.Bottom + Style.Padding);
						break;
					case LayoutPositioning.NewRowBelowLastLeftNoPadding:
						pos = new Point2(0, lastElement.Bottom);
						break;
					case LayoutPositioning.NewRowBelowLastCenter:
						pos = new Point2(Width / 2 - child.Width / 2, lastElement.Bottom + Style.Padding);
						child.Anchor = Direction.EW;
						if (lastElement.Anchor.HasFlag(Direction.North))
							child.Anchor |= Direction.North;
						if (lastElement.Anchor.HasFlag(Direction.South))
							child.Anchor |= Direction.South;
						break;
					case LayoutPositioning.RightOfLast:
						pos = new Point2(lastElement.Right + Style.Padding, lastElement.Position.Y);
						child.Anchor = lastElement.Anchor;
						break;
					case LayoutPositioning.LeftOfLast:
						pos = new Point2(lastElement.Left - child.Width - Style.Padding, lastElement.Position.Y);
						child.Anchor = lastElement.Anchor;
						break;
					case LayoutPositioning.BelowLast:
						pos = new Point2(lastElement.Left, lastElement.Bottom + Style.Padding);
						child.Anchor = lastElement.Anchor;
						break;
					case LayoutPositioning.RightOfLastNoPadding:
						pos = new Point2(lastElement.Right, lastElement.Position.Y);
						child.Anchor = lastElement.Anchor;
						break;
					case LayoutPositioning.RightOfInternalBounds:
						lastInternalRect = getInteralBounds(menuChildren, false);
						pos = new Point2(lastInternalRect.Value.Right + Style.Padding, Style.Padding);
						break;
					case LayoutPositioning.BelowInternalBounds:
						lastInternalRect = getInteralBounds(menuChildren, false);
						pos = new Point2(Style.Padding, lastInternalRect.Value.Bottom + Style.Padding);
						break;
					case LayoutPositioning.SameAsLast:
						pos = lastElement.Position;
						child.Anchor = lastElement.Anchor;
						break;
					case LayoutPositioning.NewRowCenter:
						pos = new Point2(this.Width / 2 - child.Width / 2, lastElement.Bottom + Style.Padding);
						child.Anchor = Direction.NWE;
						break;
					case LayoutPositioning.Center:
						pos = new Point2(Width / 2 - child.Width / 2, Height / 2 - child.height / 2);
						child.Anchor = Direction.NSEW;
						break;
					case LayoutPositioning.ScreenCenter:
						// Root is null unless the top of the tree is a RootControl, and this case
						// needs one.
						pos = new Point2(Root.Width / 2 - child.Width / 2, Root.Height / 2 - child.height / 2);
						child.Anchor = Direction.NSEW;
						break;
					case LayoutPositioning.TopRight:
						pos = new Point2(this.Width - Style.Padding - child.Width, Style.Padding);
						child.Anchor = Direction.NE;
						break;
					case LayoutPositioning.BottomRight:
						pos = new Point2(Width - Style.Padding - child.Width, Height - Style.Padding - child.Height);
						child.Anchor = Direction.SE;
						break;
					case LayoutPositioning.TopLeft:
						pos = new Point2(Style.Padding, Style.Padding);
						child.Anchor = Direction.NW;
						break;
					case LayoutPositioning.BottomLeft:
						pos = new Point2(Style.Padding, Height - Style.Padding - child.Height);
						child.Anchor = Direction.SW;
						break;
					case LayoutPositioning.TopCenter:
						pos = new Point2(Width / 2 - child.Width / 2, Style.Padding);
						child.Anchor = Direction.NWE;
						break;
					case LayoutPositioning.BottomCenter:
						pos = new Point2(Width / 2 - child.Width / 2, Height - Style.Padding - child.Height);
						child.Anchor = Direction.SWE;
						break;
					case LayoutPositioning.TopCenterNoPadding:
						pos = new Point2(Width / 2 - child.Width / 2, 0);
						child.Anchor = Direction.NWE;
						break;
					case LayoutPositioning.BottomCenterNoPadding:
						pos = new Point2(Width / 2 - child.Width / 2, Height - child.Height);
						child.Anchor = Direction.SWE;
						break;
					case LayoutPositioning.AboveInternalBoundsLeft:
						lastInternalRect = getInteralBounds(menuChildren, false);
						pos = new Point2(Style.Padding, lastInternalRect.Value.Y - Style.Padding - child.Height);
						break;
					case LayoutPositioning.AboveInternalBoundsRight:
						lastInternalRect = getInteralBounds(menuChildren, false);
						pos = new Point2(Width - Style.Padding - child.Width, lastInternalRect.Value.Y - Style.Padding - child.Height);
						child.Anchor = Direction.NE;
						break;
					case LayoutPositioning.AboveInternalBoundsCenter:
						lastInternalRect = getInteralBounds(menuChildren, false);
						pos = new Point2(Width / 2 - child.Width / 2, lastInternalRect.Value.Y - Style.Padding - child.Height);
						child.Anchor = Direction.NWE;
						break;
					case LayoutPositioning.RandomWithinParent:
						var parentBounds = BoundsInternal;
						pos = Rnd.Point2(Style.Padding, Math.Max(Style.Padding, parentBounds.Right - Style.Padding - child.Width), Style.Padding, Math.Max(Style.Padding, parentBounds.Bottom - Style.Padding - child.Height));
						break;
					case LayoutPositioning.RandomTryNoCollision:
						var bounds = BoundsInternal;
						// DefaultWidthS (50) is used here only as the number of tries. After 50
						// collisions the last random spot is used anyway.
						for (int i = 0; i < DefaultWidthS; i++)
						{
							pos = Rnd.Point2(Style.Padding, Math.Max(Style.Padding, bounds.Right - Style.Padding - child.Width), Style.Padding, Math.Max(Style.Padding, bounds.Bottom - Style.Padding - child.Height));
							var random = new Rectangle(pos.X, pos.Y, child.Size.X, child.Size.Y);
							bool collide = false;
							foreach (var c in menuChildren)
								if (c.Bounds.Intersects(random))
								{
									collide = true;
									break;
								}
							if (!collide)
								break;
						}
						break;
					default:
						throw new NotSupportedException();
				}
				// For automatic layouts the given point is an offset added to the computed spot;
				// with no layout it is an absolute position, and Point2.Null leaves the current
				// position unchanged.
				child.Position = new Point2(pos.X + positionOrOffset.X, pos.Y + positionOrOffset.Y);
			}
			//Add as child
			menuChildren.Add(child);
			child.Parent = this;
			//Need to do certain post-addition events on the child
			child.onAdded();

			//Child has already been loaded but wasn't a part of this element, so it requires a manual load
			if (Loaded)
				child.LoadContent(scontent);

			// The counts are updated only when the child lands in the shown list and is navigable
			// itself or has navigable descendants.
			if (menuChildren == children)
				if (child.IsNavigable || child.NavigableSubChildren > 0)
					navigableChildrenChanged();
		}
		/// <summary>
		/// Executes additional code on the child element after it has been added.
		/// Do not use this unless you are overriding the Add(...) method
		/// </summary>
		protected virtual void onAdded()
		{
			AbsPosChanged();
		}

		public bool Remove(Control child)
		{
			if (submenus != null)
			{
				//Attempt to remove from default submenu
				if (defaultSubmenu.Remove(child))
					return remove(child);
				//Attempt to remove from all other submenus
				foreach (var kvPair in submenus)
					if (kvPair.Value.Remove(child))
						return remove(child);
			}
			else
				if (children.Remove(child))
				return remove(child);
			return false;
		}
		private bool remove(Control child)
		{
			child.onRemoved();
			navigableChildrenChanged();
			return true;
		}
		protected virtual void onRemoved()
		{
			// The child is marked dead before Unfocus, so Unfocus clears focus instead of passing
			// it up the old parent chain.
			dead = true;
			Parent = null;
			//If currently focused, refocus onto another element
			Unfocus();
		}
		public void RemoveAllChildren()
		{
			for (int i = children.Count - 1; i >= 0; i--)
				children[i].onRemoved();

			children.Clear();
			navigableChildrenChanged();
		}

		public IEnumerator<Control> GetEnumerator() { return children.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		public Control this[int childIndex] { get { return children[childIndex]; } }
		public int ChildrenCount { get { return children.Count; } }
		public Control LastChild { get { return children.Count == 0 ? null : children[children.Count - 1]; } }
		public int IndexOfChild(Control control) { return children.IndexOf(control); }
	}

	public partial class Control
	{
		//Small control to always return that the last element (slot of 0 width/height at position 0,0) is dead
		//This helps reduce confusion and code branching for addition of the first control
		private static Control lastDead = new Control() { Size = Point2.Zero };

		//Collision check that explicitly supports autocutting rejected collisions based on visibility
		//Is not intended to be used in the typical mouse input sense as it is for individualized element checking
		//It also isn't performance friendly, it is only intended for individualized checks on particular elements
		public bool CheckCollision(Point2 point)
		{
			//Duplicate, individual collision check since direct collision check omits explicitly enabled and visible checks for the return type
			if (Enabled && VisibleByParent)
			{
				if (Collides && Contains(point))
					return true;
				foreach (var child in children)
					if (child.CheckCollision(point))
						return true;
			}

			return false;
		}

		public virtual bool Contains(Point2 point)
		{
			//Inlined so this function doesn't need to allocate
			var bounds = AbsBounds;
			// All edges are exclusive, so a point exactly on the border is outside. Intersects
			// treats touching edges as overlapping.
			if (point.X >= bounds.Right)
				return false;
			if (point.X <= bounds.Left)
				return false;
			if (point.Y >= bounds.Bottom)
				return false;
			if (point.Y <= bounds.Top)
				return false;
			return true;
		}
		public virtual bool Intersects(Control element)
		{
			var bounds = AbsBounds;
			var bounds2 = element.AbsBounds;
			if (bounds2.Left > bounds.Right)
				return false;
			if (bounds2.Right < bounds.Left)
				return false;
			if (bounds2.Top > bounds.Bottom)
				return false;
			if (bounds2.Bottom < bounds.Top)
				return false;
			return true;
		}

		public void AutoSize(bool CheckSubmenus = true)
		{
			var r = getInteralBounds(children, false, CheckSubmenus);
			// Padding is added only on the right and bottom. Content that starts at Padding
			// therefore ends up with equal margins on all sides.
			Size = new Point2(r.Right + Style.Padding, r.Bottom + Style.Padding);
		}

		protected Point2 getExternalBounds()
		{
			return Point2.Zero;
		}

		//Returns the rectangle bounded by line segments going through the min/max size (regardless of position) from all contained elements
		//Used on addition of a new element into this element and when re-calculating element sizes based on contents
		protected Rectangle getInteralBounds(List<Control> controls, bool ignoreAnchorResizable, bool includeAllSubmenus = false)
		{
			if (controls.Count == 0)
				return Rectangle.Empty;

			// Index 0 sets the starting min and max; addBounds walks every control of each list,
			// so with includeAllSubmenus the default page and each submenu's first control count
			// as well.
			Point2 min = controls[0].Position, max = controls[0].Position + controls[0].Size;
			//Grab the bounds of all the submenus too (such as calculating brush tool size)
			if (includeAllSubmenus && submenus != null)
			{
				addBounds(defaultSubmenu, ref min, ref max, ignoreAnchorResizable);
				foreach (var kv in submenus)
					addBounds(kv.Value, ref min, ref max, ignoreAnchorResizable);
			}
			else
				addBounds(controls, ref min, ref max, ignoreAnchorResizable);
			return new Rectangle(min.X, min.Y, max.X - min.X, max.Y - min.Y);
		}
		private void addBounds(List<Control> list, ref Point2 min, ref Point2 max, bool ignoreAnchorResizable)
		{
			for (int i = 0; i < list.Count; i++)
			{
				var elem = list[i];
				var b = elem.Bounds;

				//Element is not resizable with its parent
				if (!(ignoreAnchorResizable && elem.Anchor.HasFlag(Direction.East)))
				{
					//Horizontal
					if (b.Left < min.X) min.X = b.Left;
					if (b.Right > max.X) max.X = b.Right;
				}
				//Element is not resizable with its parent
				if (!(ignoreAnchorResizable && elem.Anchor.HasFlag(Direction.South)))
				{
					//Vertical
					if (b.Top < min.Y) min.Y = b.Top;
					if (b.Bottom > max.Y) max.Y = b.Bottom;
				}
			}
		}
	}

	public partial class Control
	{
		private DropDownMenuControl altMenu;

		protected bool hasAltMenu { get { return altMenu != null; } }

		/// <summary>
		/// Alt menu element is added to a list rooted at the TopParent
		/// </summary>
		public DropDownMenuControl AddToAltMenu(string caption, UseEvent onUse = null)
		{
			//Add a new alt menu element to this element
			if (altMenu == null)
			{
				altMenu = new DropDownMenuControl("alt", null, DropDownMenuType.Vertical) { Visible = false, AlwaysOpen = true };
				Add(altMenu);
				// The handler is added on top of any OnAltUse already set. Setting OnAltUse also
				// marks the control as usable and navigable.
				OnAltUse += (p, s) =>
				{
					altMenu.AbsPosition = p;
					altMenu.Visible = true;
					altMenu.Focus();
				};
				// The menu hides itself when it loses focus, so picking an item or clicking
				// elsewhere closes it.
				altMenu.OnFocusLost += () => altMenu.Visible = false;
			}
			return altMenu.AddMenu(caption, onUse);
		}
		public void ClearAltMenu()
		{
			if (altMenu != null)
			{
				altMenu.RemoveAllChildren();
				altMenu = null;
			}
		}

		public void MessageBox(string message)
		{
			var box = new Control() { Moveable = true };
			var label = CreateLabel(message, HAlign.Center, VAlign.Center, DefaultWidthM, DefaultHeightS, true);
			// The label is widened to fit its text but is never narrower than DefaultWidthM, with
			// padding on both sides.
			label.Size = new Point2(Math.Max((int)label.Measures.X + label.Style.Padding * 2, Control.DefaultWidthM), (int)label.Measures.Y + label.Style.Padding * 2);
			box.Add(label, LayoutPositioning.NewRowBelowLastLeft);
			// AutoSize must run before the button is added, because NewRowCenter centers by the
			// box's current width.
			box.AutoSize();
			var b = CreateButton("Ok", (p, s) => TopParent.Remove(box));
			box.Add(b, LayoutPositioning.NewRowCenter);
			box.AutoSize();
			// The popup is added at the top of the tree, on the page being shown, so it draws above
			// the calling control and closes itself from there.
			TopParent.Add(TopParent.CurrentSubmenu, box, LayoutPositioning.ScreenCenter);
			box.Focus();
		}

		public void PopupYesNo(string message, EventVoid yes = null, EventVoid no = null)
		{
			var box = new Control() { Moveable = true };
			var label = CreateLabel(message, HAlign.Center, VAlign.Center, DefaultWidthM, DefaultHeightS, true);
			label.Size = new Point2(Math.Max((int)label.Measures.X + label.Style.Padding * 2, Control.DefaultWidthM), (int)label.Measures.Y + label.Style.Padding * 2);
			box.Add(label, LayoutPositioning.NewRowBelowLastLeft);
			box.AutoSize();
			var b = CreateButton("Yes", (p, s) =>
			{
				TopParent.Remove(box);
				if (yes != null)
					yes();
			}, 75);
			box.Add(b, LayoutPositioning.NewRowCenter);
			// The first button moves left by about half its width, so it and its partner placed to
			// its right are centered together.
			b.Left -= b.Width / 2 - b.Style.Padding / 2;
			b = CreateButton("No", (p, s) =>
			{
				TopParent.Remove(box);
				if (no != null)
					no();
			}, 75);
			box.Add(b, LayoutPositioning.RightOfLast);
			box.AutoSize();
			TopParent.Add(TopParent.CurrentSubmenu, box, LayoutPositioning.ScreenCenter);
			box.Focus();
		}

		public void PopupYesNoCancel(string message, string title, EventVoid yes = null, EventVoid no = null, EventVoid cancel = null)
		{
			var box = new Control() { Moveable = true };
			var label = CreateLabel(message, HAlign.Center, VAlign.Center, DefaultWidthM, DefaultHeightS, true);
			label.Size = new Point2(Math.Max((int)label.Measures.X + label.Style.Padding * 2, Control.DefaultWidthM), (int)label.Measures.Y + label.Style.Padding * 2);
			box.Add(label, LayoutPositioning.NewRowBelowLastLeft);
			box.AutoSize();
			var b = CreateButton("Yes", (p, s) => 
			{
				TopParent.Remove(box);
				if (yes != null)
					yes();
			}, 75);
			box.Add(b, LayoutPositioning.NewRowCenter);
			// With three buttons the first moves left by almost a full width, so the middle button
			// ends up near the center.
			b.Left -= b.Width - (int)(b.Style.Padding * 1.5f);
			b = CreateButton("No", (p, s) => 
			{
				TopParent.Remove(box);
				if (no != null)
					no();
			}, 75);
			box.Add(b, LayoutPositioning.RightOfLast);
			b = CreateButton("Cancel", (p, s) => 
			{
				TopParent.Remove(box);
				if (cancel != null)
					cancel();
			}, 75);
			box.Add(b, LayoutPositioning.RightOfLast);
			box.AutoSize();
			TopParent.Add(TopParent.CurrentSubmenu, box, LayoutPositioning.ScreenCenter);
			box.Focus();
		}

		private static Control tooltipBox;
		private static TextControl tooltipText;
		private static Point2 tooltipPos;
		public void ShowToolTip(string text, Point2 absPosition, bool wordWrap = false, int width = 300)
		{
			if (tooltipBox == null)
			{
				tooltipBox = CreatePanel(DefaultWidthL, DefaultHeightL, false, true, Direction.None);
				tooltipBox.Add((tooltipText = CreateLabel("", HAlign.Left, VAlign.Top, DefaultWidthM, DefaultHeightS, true)), LayoutPositioning.TopLeft);
				tooltipBox.CullFromParentBounds = false;
				tooltipBox.OnMouseExit += () => HideToolTip();
				tooltipBox.OnMouseMove += (p) =>
				{
					HideToolTip();
					return false;
				};
			}
			// The text is cleared before the width changes, so wrapping is measured again at the
			// new width.
			tooltipText.SetText("");
			tooltipText.WordWrap = wordWrap;
			tooltipText.Width = width;
			tooltipText.SetText(text);
			tooltipText.AutoSizeFromText();
			tooltipBox.AutoSize();

			// The tooltip is removed from its old parent first, because Add throws for a control
			// that already has one.
			HideToolTip();
			Add(tooltipBox);

			// The tooltip is placed one pixel up and left of the pointer, so the pointer is over
			// it and any move hides it.
			tooltipBox.AbsPosition = absPosition + new Point2(-1, -1);
			tooltipBox.Visible = true;
		}
		public void HideToolTip()
		{
			if (tooltipBox.Parent != null)
				tooltipBox.Parent.Remove(tooltipBox);
		}
	}

	public partial class Control : IEnumerable<Control>, ICloneable
	{
		object ICloneable.Clone() { return Clone(null); }
		public virtual Control Clone(Control clonedFromParent = null)
		{
			//Clone of basic types
			var newObj = (Control)MemberwiseClone();
			if (clonedFromParent != null)
				newObj.Parent = clonedFromParent;
			else
				newObj.Parent = null;

			//Clone sub-menues under the default first if applicable
			if (defaultSubmenu != null)
			{
				newObj.children = newObj.defaultSubmenu = new List<Control>();
				for (int i = 0; i < defaultSubmenu.Count; i++)
					newObj.children.Add(defaultSubmenu[i].Clone(newObj));

				newObj.submenus = new Dictionary<string, List<Control>>();
				foreach (var kv in submenus)
				{
					var lst = new List<Control>();
					for (int i = 0; i < kv.Value.Count; i++)
						lst.Add(kv.Value[i].Clone(newObj));
					newObj.submenus[kv.Key] = lst;
				}
			}
			else
			{
				newObj.children = new List<Control>();
				for (int i = 0; i < children.Count; i++)
					newObj.children.Add(children[i].Clone(newObj));
			}

			return newObj;
		}

		public static ISavableCtor GetConstructor() { return m => new Control(m) as ISavable; }
		public virtual void Save(BinaryWriter msg) { throw new NotSupportedException(); }
		public Control(BinaryReader msg) { throw new NotSupportedException(); }
	}

	public partial class Control
	{
		public override string ToString() { return string.Format("{0} {{ Size: {1}, {2} }}", GetType().Name, Width, Height); }
	}

	public partial class Control : IEnumerable<Control>, ICloneable
	{
		public const int DefaultWidthL = 400;
		public const int DefaultWidthM = 150;
		public const int DefaultWidthS = 50;
		public const int DefaultHeightL = 300;
		public const int DefaultHeightM = 120;
		public const int DefaultHeightS = 30;

		/// <summary>
		/// If width/height are unspecified, sizes are dependant on contained controls.
		/// If there are no contained controls, width/height are given defaults from static variables.
		/// </summary>
		public static Control CreatePanel(int width = DefaultWidthL, int height = DefaultHeightL, bool moveable = false, bool BGVisible = true, Direction resizable = Direction.None, Direction anchor = Direction.NW)
		{
			return new Control() { Size = new Point2(width, height), Moveable = moveable, Resizeable = resizable, Anchor = anchor, DrawBGBox = BGVisible };
		}

		public static TextControl CreateButton(string caption, UseEvent onUse = null, int width = DefaultWidthM, int height = DefaultHeightS)
		{
			return new TextControl(caption) { Size = new Point2(width, height), HAlign = HAlign.Center, VAlign = VAlign.Center, OnUse = onUse, AnchorResizes = false };
		}
		public static TextControl CreateLabel(string text, int width, int height = DefaultHeightS, bool wordWrap = true, HAlign halign = HAlign.Left, VAlign valign = VAlign.Top, Direction anchor = Direction.NW, string fontPath = null)
		{
			return CreateLabel(text, halign, valign, width, height, wordWrap, anchor, fontPath);
		}
		//Note: Adjusting label width will not affect text size clipping
		public static TextControl CreateLabel(string text, HAlign halign = HAlign.Left, VAlign valign = VAlign.Top, int width = DefaultWidthM, int height = DefaultHeightS, bool wordWrap = true, Direction anchor = Direction.NW, string fontPath = null)
		{
			return new TextControl(text) { Size = new Point2(width, height), VAlign = valign, HAlign = halign, DrawBGBox = false, WordWrap = wordWrap, Anchor = anchor, AnchorResizes = false, FontPath = fontPath };
		}
		public static TextBox CreateTextBox(string defaultText = "", int width = DefaultWidthM, int height = DefaultHeightS, VAlign valign = VAlign.Center, HAlign halign = HAlign.Left)
		{
			return new TextBox(defaultText) { Size = new Point2(width, height), VAlign = valign, HAlign = halign };
		}
		public static TextBox CreateTextBoxMultiLine(string defaultText = "", int width = DefaultWidthM, int height = DefaultHeightM, bool wordWrap = true, ScrollBarMode scrollbars = ScrollBarMode.Vertical)
		{
			return new TextBox(defaultText) { Size = new Point2(width, height), WordWrap = wordWrap, VAlign = VAlign.Top, HAlign = HAlign.Left, Scrollbars = scrollbars, Multiline = true };
		}
		public static Control CreateImage(string imagePath, int width, int height, Direction anchor = Direction.NE, bool scaleToSize = true)
		{
			return new Control() { BGTexturePath = imagePath, Size = new Point2(width, height), DrawBGBox = false, AnchorResizes = false, Anchor = anchor, BGScaleFit = scaleToSize };
		}

		public static CheckBox CreateCheckBox() { return new CheckBox() { Size = new Point2(20, 20) }; }
		/// <summary>
		/// When no default is given, the first value is chosen, so the array must not be empty.
		/// </summary>
		public static TextControl CreateValueBox(object[] values, bool useDropDown = true, object defaultValue = null, int width = DefaultWidthM, int height = DefaultHeightS) { return new ValueBox() { Values = values, UseDropDownMenu = useDropDown, Value = defaultValue == null ? values[0] : defaultValue, Width = width, Height = height }; }
		public static TextControl CreateEnumBox(Type enumType, bool useDropDown = true, object defaultValue = null, int width = DefaultWidthM, int height = DefaultHeightS) { return CreateValueBox(Enum.GetNames(enumType), useDropDown: useDropDown, defaultValue: defaultValue, width: width, height: height); }
		public static TextControl CreateFlagEnumBox(Type enumType, int defaultValue, int width = DefaultWidthM, int height = DefaultHeightS)
		{
			if (!enumType.IsEnum)
				throw new Exception("T must be an enum");
			var valueBox = new ValueBox() { Width = width, Height = height };
			valueBox.MakeFlagEnumType(enumType, defaultValue);
			return valueBox;
		}

		public static Control CreateBox(Color color, int width = DefaultWidthL, int height = DefaultHeightL, Direction anchor = Direction.NW)
		{
			return new Control() { Size = new Point2(width, height), BackColorOverride = color };
		}
	}
}
