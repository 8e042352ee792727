using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.InterfaceOld
{
	/// <summary>
	/// JElement is the base structure for all interface components.
	/// A hierarchy of JElements is used to create interfaces, with children
	/// effectively inheriting their parent's position. Each frame the root gets Update(pointer)
	/// and Draw(sb); both pass down to the children.
	/// </summary>
	public class JElement : System.Collections.IEnumerable
	{
		/// <summary>
		/// Size in which the mouse pointer will change to "resizing" mode when a component is resizable
		/// and the cursor is near it's edge
		/// </summary>
		public const int ResizeBorder = 9;

		/// <summary>
		/// Font the text-showing elements load in LoadContent.
		/// </summary>
		public static string DefaultFontPath = "Fonts/default";


		#region Fields

		/// <summary>
		/// Child components of this component
		/// </summary>
		protected List<JElement> children = new List<JElement>();

		/// <summary>
		/// Parent of this component
		/// </summary>
		public JElement Parent;

		/// <summary>
		/// Should this component and its children check for mouse events
		/// </summary>
		public bool CheckMouse = true;

		/// <summary>
		/// Should this component and its children be drawn
		/// </summary>
		public bool Visible = true;

		/// <summary>
		/// Sound to be played when it is left-clicked
		/// </summary>
		public string OnLeftClickSound;

		/// <summary>
		/// Sound to be played when it is right-clicked
		/// </summary>
		public string OnRightClickSound;

		/// <summary>
		/// Sound to be played when the cursor starts hovering over it
		/// </summary>
		public string OnHoverSound;
		/// <summary>
		/// Whether this component ignores the mouse in determining
		/// which components are being hovered
		/// </summary>
		public bool TranslucentForCursor = false;

		/// <summary>
		/// Whether this component is the root component (should not check active status)
		/// </summary>
		public bool IsRootObject = false;

		/// <summary>
		/// object to store extra data in
		/// </summary>
		public object Tag;

		/// <summary>
		/// Tint the element draws with; white by default.
		/// </summary>
		public virtual Color Color { get; set; } = Color.White;

		/// <summary>
		/// Should this component check for mouse events even if its parent is not hovered over?
		/// </summary>
		public bool AlwaysCheckMouse = false;
		
		/// <summary>
		/// Should this component be ignored by an auto-arrangement function called on its parents?
		/// </summary>
		public bool IgnoreAutoArrange = false;
        
		/// <summary>
		///	Minimum size when being resized
		/// </summary>
        public Point2 MinSize = new Point2(10, 10);
        
        /// <summary>
        ///	Maximum size when being resized. Values of 0 or less are ignored.
        /// </summary>
        public Point2 MaxSize = Point2.Zero;

		/// <summary>
		/// Whether this component is focused
		/// </summary>
		private bool focused = false;

		/// <summary>
		/// Relative to Parent
		/// </summary>
		private Point2 topLeftRel = Point2.Zero;

		/// <summary>
		/// Where the element gets placed on the Xen Element.
		/// Precalculated for use at onDraw.
		/// </summary>
		private Point2 xenPos;

		/// <summary>
		/// Where the text gets placed on the Xen Element.
		/// Precalculated for use at onDraw.
		/// </summary>
		private Point2 xenTextPos;

		/// <summary>
		/// Where the element is absolutely on the Screen.
		/// Precalculated for efficiency.
		/// </summary>
		private Point2 topLeftAbsolute;

		/// <summary>
		/// Width of element
		/// </summary>
		protected int width;

		/// <summary>
		/// Height of element
		/// </summary>
		protected int height;


		/// <summary>
		/// Fires when the screen size changes.
		/// </summary>
		public ElementEvent OnScreenChanged;


		/// <summary>
		/// Fires when the component is left-clicked
		/// </summary>
		public ElementPointerEvent OnLeftClickHandler;
		/// <summary>
		/// Fires when the component is right-clicked
		/// </summary>
		public ElementPointerEvent OnRightClickHandler;
		/// <summary>
		/// Fires as long as the component is held down
		/// </summary>
		public ElementPointerEvent OnLeftClickDownHandler;
		/// <summary>
		/// Fires as long as the component is held down with right click.
		/// </summary>
		public ElementPointerEvent OnRightClickDownHandler;
		/// <summary>
		/// Fires every frame.
		/// </summary>
		public ElementPointerEvent OnUpdate;

		/// <summary>
		/// If true, mouse presses are not available to components that are earlier in the update order.
		/// Used to avoid clicking through the front-most layers to components behind
		/// </summary>
		public bool IsClickstopper;



		public EventVoid OnCustomInitialize;


		/// <summary>
		///	Whether the user is allowed to freely resize this component
		/// </summary>
		public bool Resizable = false;

		/// <summary>
		/// Whether the user can resize this component on the left side
		/// </summary>
		public bool ResizeL = false;

		/// <summary>
		/// Whether the user can resize this component on the right side
		/// </summary>
		public bool ResizeR = false;

		/// <summary>
		/// Whether the user can resize this component on the top side
		/// </summary>
		public bool ResizeT = false;

		/// <summary>
		/// Whether the user can resize this component on the bottom side
		/// </summary>
		public bool ResizeB = false;


		/// <summary>
		/// Whether the user is currently dragging the edge of this element
		/// </summary>
		private bool isDraggingEdge = false;

		/// <summary>
		/// The direction of the edge which the user is currently dragging
		/// </summary>
		private Direction resizeDirection;

		/// <summary>
		/// Size of element at start of drag
		/// </summary>
		private int dragSizeStart = 0;

		/// <summary>
		/// Mouse position at start of drag
		/// </summary>
		private int dragPosStart = 0;
        
        /// <summary>
        ///	Position of element at start of drag
        /// </summary>
        private Point2 dragElementPos = Point2.Zero;
        
        /// <summary>
        ///	Whether we are dragging intop-left to change elementsize
        /// </summary>
        private bool dragIsResizeTopLeft = false;



		/// <summary>
		/// Fires when the element gets changed in size.
		/// </summary>
		public ElementEvent onResize;

		/// <summary>
		/// Whether an intersecting traversal has been stopped by its procedure
		/// </summary>
		private static bool end;

		/// <summary>
		/// Whether the cursor is hovering over this component this frame
		/// </summary>
		private bool mouseOver;

		/// <summary>
		/// Whether this component is no longer being hovered over
		/// </summary>
		private bool mouseOverEnd;

		/// <summary>
		/// Whether this component is now being hovered over for the first time
		/// </summary>
		private bool mouseOverStart;



		#endregion
		
		#region ResizeCursor Control

		/// <summary>
		/// If resizing is in progress, this is a reference to this element.
		/// If not, it is null
		/// </summary>
		public static JElement ResizingElement = null;

		/// <summary>
		/// Substitute to look at inside static manager and see if it is the last procedure to have set it.
		/// This is a really hacky solution.
		/// </summary>
		public static int CursorIndexPointer = -1;
				/// <summary>
		/// Substitute to look at inside static manager and see if it is the last procedure to have set it.
		/// This is a really hacky solution.
		/// </summary>
		public static int CursorIndexResizeX = -1;
		/// <summary>
		/// Substitute to look at inside static manager and see if it is the last procedure to have set it.
		/// This is a really hacky solution.
		/// </summary>
		public static int CursorIndexResizeY = -1;

		#endregion
		#region Properties
		
		/// <summary>
		/// This component's children elements
		/// </summary>
		public List<JElement> Children
		{
			// This is the live list. Adding to it directly skips setting Parent and updPos, which
			// Adopt does.
			get { return children; }
		}

		/// <summary>
		/// Whether the component is focused
		/// </summary>
		public bool Focused
		{
			get { return focused; }
		}
		/// <summary>
		/// Focuses the element. Subclasses may specialize the handling but should always focus.
		/// </summary>
		public virtual void Focus()
		{
			focused = true;
		}
		/// <summary>
		/// Unfocuses the element and all of its children. Subclasses may specialize the handling but should always unfocus.
		/// </summary>
		public virtual void Unfocus()
		{
			focused = false;
			foreach (JElement item in children)
				item.Unfocus();
		}
		/// <summary>
		///	Width of this element
		/// </summary>
		public virtual int Width
		{
			get
			{
				return width;
			}
			set
			{
				// Setting the same width is a no-op, so no refresh runs.
				if( value != width ) {
					width = value;
					updSize();
				}
			}
		}
		
		/// <summary>
		///	Height of this element
		/// </summary>
		public virtual int Height
		{
			get
			{
				return height;
			}
			set
			{
				if( value != height ) {
					height = value;
					updSize();
				}
			}
		}
		
		/// <summary>
		///	Center point on this element, relative to its top left corner
		/// </summary>
		public Point2 CenterSelf
		{
			get
			{
				return new Point2( (this.Width /2), (this.Height/2) );
			}
		}
		/// <summary>
		///	Left edge of this element, always 0
		/// </summary>
		public int LeftSelf
		{
			get
			{
				return 0;
			}
		}
		/// <summary>
		///	Right edge of this element, relative to its top left corner
		/// </summary>
		public int RightSelf
		{
			get
			{
				return this.Width;
			}
		}
		/// <summary>
		///	Top edge of this element, always 0
		/// </summary>
		public int TopSelf
		{
			get
			{
				return 0;
			}
		}
		/// <summary>
		///	Bottom edge of this element, relative to its top left corner
		/// </summary>
		public int BottomSelf
		{
			get
			{
				return this.Height;
			}
		}
		
		/// <summary>
		///	Position of top-left corner of this element, relative to its parent
		///	(or to Screen, if it has no parent)
		/// </summary>
		public Point2 TopLeftRel
		{
			get
			{
				return topLeftRel;
			}
			set
			{
				if( value != topLeftRel ) {
					topLeftRel = value;
					updPos();
				}
			}
		}
		
		/// <summary>
		///	Position of center of this element, relative to its parent
		///	(or to Screen, if it has no parent)
		/// </summary>
		public Point2 CenterRel
		{
			get
			{
				return new Point2( this.TopLeftRel.X + (this.Width /2), this.TopLeftRel.Y + (this.Height/2) );
			}
			set
			{
				// Halves round down, e.g. width 101 puts the centre 50 pixels right of the left
				// edge.
				TopLeftRel = value - new Point2( (this.Width /2), (this.Height/2) );
			}
		}
		/// <summary>
		///	Horizontal coordinate of the center of this element, relative to its parent
		///	(or to Screen, if it has no parent)
		/// </summary>
		public virtual int CenterXRel
		{
			get
			{
				return this.TopLeftRel.X + (this.Width /2);
			}
			set
			{
				TopLeftRel = new Point2( value - (this.Width /2), this.TopLeftRel.Y );
			}
		}
		/// <summary>
		///	Vertical coordinate of the center of this element, relative to its parent
		///	(or to Screen, if it has no parent)
		/// </summary>
		public virtual int CenterYRel
		{
			get
			{
				return this.TopLeftRel.Y + (this.Height /2);
			}
			set
			{
				TopLeftRel = new Point2( this.TopLeftRel.X, value - (this.Height /2) );
			}
		}
		
		/// <summary>
		///	Position of left edge of this element, relative to its parent
		///	(or to Screen, if it has no parent)
		/// </summary>
		public virtual int LeftRel
		{
			get
			{
				return this.TopLeftRel.X;
			}
			set
			{
				TopLeftRel = new Point2( value, this.TopLeftRel.Y );
			}
		}
		
		/// <summary>
		///	Position of right edge of this element, relative to its parent
		///	(or to Screen, if it has no parent)
		/// </summary>
		public virtual int RightRel
		{
			get
			{
				return this.TopLeftRel.X + this.Width;
			}
			set
			{
				TopLeftRel = new Point2( value - this.Width , this.TopLeftRel.Y );
			}
		}
		
		/// <summary>
		///	Position of top edge of this element, relative to its parent
		///	(or to Screen, if it has no parent)
		/// </summary>
		public virtual int TopRel
		{
			get
			{
				return this.TopLeftRel.Y;
			}
			set
			{
				TopLeftRel = new Point2( this.TopLeftRel.X, value );
			}
		}
		/// <summary>
		///	Position of bottom edge of this element, relative to its parent
		///	(or to Screen, if it has no parent)
		/// </summary>
		public virtual int BottomRel
		{
			get
			{
				return this.TopLeftRel.Y + this.Height;
			}
			set
			{
				TopLeftRel = new Point2( this.TopLeftRel.X, value - this.Height );
			}
		}
		
		/// <summary>
		/// Updates positional values. Call when position and size gets updated.
		/// </summary>
		protected virtual void updPos()
		{
			if( Parent == null ) { // object is a direct child of the screen
				topLeftAbsolute = TopLeftRel;
			} else {
				topLeftAbsolute = Parent.TopLeftAbs + TopLeftRel;
			}
			
			// Flips to a bottom-left origin. With Screen.Height 600, top 100 and Height 50,
			// xenPos.Y is 450.
			xenPos = new Point2( topLeftAbsolute.X, Screen.Height - topLeftAbsolute.Y - Height );
			xenTextPos = new Point2( topLeftAbsolute.X, -topLeftAbsolute.Y );

			// Children's absolute positions derive from this one, so they are recomputed after it.
			for (int i = 0; i < children.Count; i++) {
				children[i].updPos();
			}
		}

		/// <summary>
		/// Updates positional values. To be called when size of component and/or its parent's size gets updated.
		/// </summary>
		protected virtual void updSize()
		{
			//move only xen pos up - topleft = bottomleft
			xenPos = new Point2( topLeftAbsolute.X, Screen.Height - topLeftAbsolute.Y - Height );
			// A size change leaves the absolute top-left as it is; only the flipped positions
			// depend on Height.
			xenTextPos = new Point2( topLeftAbsolute.X, -topLeftAbsolute.Y );

			for (int i = 0; i < children.Count; i++) {
				children[i].updSize();
			}
		}

		/// <summary>
		/// Recursively fires onScreenChanged on this element and its children
		/// </summary>
		public void ScreenChanged()
		{
			if (OnScreenChanged != null)
				OnScreenChanged.Invoke(this);
			for (int i = 0; i < children.Count; i++)
			{
				children[i].ScreenChanged();
			}
		}

		/// <summary>
		/// Absolute position of element
		/// </summary>
		public Point2 TopLeftAbs
		{
			get
			{
				return topLeftAbsolute;
			}
			set
			{
				TopLeftRel = Parent == null ? value : value - Parent.TopLeftAbs;
			}
		}

		/// <summary>
		/// Position of element in Xen engine (bottom left corner)
		/// </summary>
		protected Point2 XenElementPos
		{
			get
			{
				return xenPos;
			}
		}
		/// <summary>
		/// Position of text in Xen engine (bottom left corner)
		/// </summary>
		protected Point2 XenTextPos
		{
			get
			{
				return xenTextPos;
			}
		}
		
		/// <summary>
		/// Rectangle where this element is on the screen
		/// </summary>
		public virtual Microsoft.Xna.Framework.Rectangle RectAbs
		{
			get { return new Microsoft.Xna.Framework.Rectangle(this.TopLeftAbs.X, this.TopLeftAbs.Y, this.Width, this.Height); }
		}

		/// <summary>
		/// Rectangle where this element is in its parent
		/// </summary>
		public virtual Microsoft.Xna.Framework.Rectangle Rect
		{
			get { return new Microsoft.Xna.Framework.Rectangle(this.TopLeftRel.X, this.TopLeftRel.Y, this.Width, this.Height); }
		}

		/// <summary>
		/// Whether the cursor is hovering over this component this frame
		/// </summary>
		public bool MouseOver
		{
			get { return mouseOver; }
			protected set { mouseOver = value; }
		}
		/// <summary>
		/// Whether this component is no longer being hovered over
		/// </summary>
		public bool MouseOverEnd
		{
			get { return mouseOverEnd; }
		}
		private void setMouseOverEnd(bool value)
		{
			mouseOverEnd = value;
		}
		/// <summary>
		/// Whether this component is now being hovered over for the first time
		/// </summary>
		public bool MouseOverStart
		{
			get { return mouseOverStart; }
		}
		private void setMouseOverStart(bool value)
		{
			mouseOverStart = value;
		}


		#endregion

		#region Resize Logic
		private void resizeActivate(Direction dir, JPointer pointer)
		{
			// Set on hover even without a press; setResizingOver clears it again.
			ResizingElement = this;
			
			
			// The cursor indices stay -1 until set from outside, and without them the cursor is
			// left unchanged.
			if (CursorIndexResizeX >= 0 && CursorIndexResizeY >= 0)
			{
				if (dir == Direction.North || dir == Direction.South)
					JCursor.Cursor = CursorIndexResizeY;
				else
					JCursor.Cursor = CursorIndexResizeX;
			}

			// Hovering an edge only claims the resize cursor. A drag begins on the frame the left
			// button is pressed.
			if (!pointer.LeftPressed)
				return;
			
			isDraggingEdge = true;
			resizeDirection = dir;
			pointer.Eaten = true;

			// Start size, position and mouse coordinate are kept so every frame resizes from the
			// drag origin, not from the previous frame.
			dragElementPos = TopLeftRel;
			
			if (resizeDirection == Direction.North || resizeDirection == Direction.South)
			{
				dragSizeStart = Height;
				dragPosStart = pointer.Y;
				if(resizeDirection == Direction.North)
				  dragIsResizeTopLeft = true;
				else
				  dragIsResizeTopLeft = false;
			}
			else
			{
				dragSizeStart = Width;
				dragPosStart = pointer.X;
				if(resizeDirection == Direction.West)
				  dragIsResizeTopLeft = true;
				else
				  dragIsResizeTopLeft = false;
			}
			
		}

		private void resizeUpdate(JPointer pointer)
		{
			pointer.Eaten = true;
			if (pointer.LeftDown)
			{
				int mousePos, elementSize;
				if (resizeDirection == Direction.North || resizeDirection == Direction.South)
				{
					mousePos = pointer.Y;
					elementSize = Height;
				}
				else
				{
					mousePos = pointer.X;
					elementSize = Width;
				}
				int newSize = dragSizeStart;



				// North and West grow when the mouse moves toward smaller coordinates. E.g. width
				// 200 with the West edge dragged from x 50 to 30 gives a width of 220.
				if (resizeDirection == Direction.North || resizeDirection == Direction.West)
				{
					newSize += dragPosStart - mousePos;
				}
				else
				{
					newSize -= dragPosStart - mousePos;
				}

				if (newSize != elementSize)
				{
					if (resizeDirection == Direction.North || resizeDirection == Direction.South)
					{
					  
					  // Clamped to MinSize, and to MaxSize only when that is positive.
					  newSize = Math.Max(MinSize.Y, newSize);
					  if(MaxSize.Y > 0)
					    newSize = Math.Min(MaxSize.Y, newSize);
					  Height = newSize;
					  // The top edge moves up by the clamped growth, so the bottom edge stays
					  // where it was.
					  if(dragIsResizeTopLeft)
					    TopRel = dragElementPos.Y - (newSize - dragSizeStart);
					}
					else
					{
					  
					  newSize = Math.Max(MinSize.X, newSize);
					  if(MaxSize.X > 0)
					    newSize = Math.Min(MaxSize.X, newSize);
					  Width = newSize;
					  // In the example above, LeftRel becomes the start X minus 20, which keeps
					  // the right edge fixed.
					  if(dragIsResizeTopLeft)
					    LeftRel = dragElementPos.X - (newSize - dragSizeStart);
					}
					if (onResize != null)
						onResize.Invoke(this);
				}
			}
			else
				setResizingOver(pointer);
		}
		internal void setResizingOver(JPointer pointer)
		{
			// Does nothing while the left button is held, so releasing the button is what ends the
			// drag.
			if (pointer.LeftDown)
				return;
			isDraggingEdge = false;
			if (CursorIndexPointer >= 0)
				JCursor.Cursor = CursorIndexPointer;
			ResizingElement = null;
		}



		#endregion

		#region Public Methods

		public virtual void LoadContent(ContentManager content)
		{
		    for (int i = 0; i < children.Count; i++) {
			children[i].LoadContent(content);
		    }
		}
		
		public virtual void PostInitialize()
		{
		  ScreenChanged();
		  updSize();
		}

		public void Update(JPointer pointer)
		{
			// Children first, the last (front-most) first, so elements in front can eat the
			// pointer before the ones behind them see it.
			for (int i = children.Count - 1; i >= 0; i--)
				if (i < children.Count && children[i].Visible)
					children[i].Update(pointer);

			// While the game is inactive, the mouse is being centred, or CheckMouse is off, hover
			// and focus state keep their previous values.
			if (Input.GameIsActive && !Input.MouseCentering && CheckMouse)
			{


				// The start and end flags last one frame, so they are cleared before hover is
				// recomputed.
				setMouseOverEnd(false);
				setMouseOverStart(false);

				// A child is hit-tested only while its parent is hovered, unless it is visible
				// with AlwaysCheckMouse set. Top-level elements always test.
				if (Parent == null || Parent.MouseOver || (AlwaysCheckMouse && Visible))
				{
					if (Contains(pointer.Position))
					{

						// The root does not take focus.
						if (!IsRootObject && pointer.LeftPressed)
							Focus();

						if (Resizable && !pointer.Eaten)
						{                       // ^ don't try to resize several nested components at once.

							Point2 pos = pointer.Position - TopLeftAbs;
						
							// Edges are tested right, left, top, then bottom, so a corner picks
							// the horizontal edge. With ResizeBorder 9 and width 100, a local X
							// above 91 hits the right edge.
							if (ResizeR && pos.X > RightSelf - ResizeBorder)
								resizeActivate(Direction.East, pointer);
							else if (ResizeL && pos.X < ResizeBorder)
								resizeActivate(Direction.West, pointer);
							else if (ResizeT && pos.Y < ResizeBorder)
								resizeActivate(Direction.North, pointer);
							else if (ResizeB && pos.Y > BottomSelf - ResizeBorder)
								resizeActivate(Direction.South, pointer);
							else if (ResizingElement == this)
								setResizingOver(pointer);

						}

                        // mouse clicks
						if (pointer.LeftPressed && !pointer.Eaten)
						{
							// Each mouse block runs only while the pointer is not yet eaten.
							// A clickstopper sets the flag, so later checks see the press as
							// taken.
							if (OnLeftClickHandler != null)
							{
							    OnLeftClickHandler(this, pointer);
							    if (OnLeftClickSound != null && OnLeftClickSound.Length > 0)
							      Audio.Play(OnLeftClickSound, 5, false);
							}
							if (IsClickstopper)
							{
                                pointer.Eaten = true;
							}
						}
						if (pointer.LeftDown && !pointer.Eaten)
						{
							if (OnLeftClickDownHandler != null)
							  OnLeftClickDownHandler(this, pointer);
							if (IsClickstopper)
							{
								pointer.Eaten = true;
							}
						}
						if (pointer.RightPressed && !pointer.Eaten)
						{
						    if (OnRightClickHandler != null)
						    {
						    OnRightClickHandler(this, pointer);
						    if (OnRightClickSound != null && OnRightClickSound.Length > 0)
						      Audio.Play(OnRightClickSound, 5, false);
						    }
							if (IsClickstopper)
							{
								pointer.Eaten = true;
							}
						}
						if (pointer.RightDown && !pointer.Eaten)
						{
						    if (OnRightClickDownHandler != null)
						      OnRightClickDownHandler(this, pointer);
							if (IsClickstopper)
							{
								pointer.Eaten = true;
							}
						}

						// MouseOverStart is true only on the first hovered frame, so the hover
						// sound plays once per entry.
						if (!MouseOver)
						{
							setMouseOverStart(true);
						}

						MouseOver = true;

						if (MouseOverStart && !String.IsNullOrEmpty(OnHoverSound))
						{
						    Audio.Play(OnHoverSound, 10, false);
						}
					}
					else
					{
						// MouseOverEnd is true only on the frame the cursor leaves.
						if (MouseOver)
						{
							setMouseOverEnd(true);
						}

						MouseOver = false;
					}
				}
				else
				{
					// When the parent is not hovered, this element also stops being hovered, even
					// if the cursor lies over it.
					if (MouseOver)
					{
						setMouseOverEnd(true);
					}
					MouseOver = false;
				}
				// A left press outside the element unfocuses it and all its children.
				if (!MouseOver && Focused && pointer.LeftPressed)
					Unfocus();
			}
			// Runs even when the cursor has left the element or CheckMouse is off, so an edge drag
			// continues until release.
			if (isDraggingEdge)
				resizeUpdate(pointer);
            // OnUpdate fires before the subclass update().
            if (OnUpdate != null)
              OnUpdate(this, pointer);

			update(pointer);
		}
		
		protected virtual void update(JPointer pointer)
		{
		}


		/// <summary>
		/// Draws the element and its children, unless it is hidden.
		/// </summary>
		public void Draw(SpriteBatch sb)
		{
			if (Visible)
				draw(sb);
		}

		/// <summary>
		/// Override to draw the element itself, then call the base, which draws the children in
		/// order, so later children lie on top.
		/// </summary>
		protected virtual void draw(SpriteBatch sb)
		{
			for (int i = 0; i < children.Count; i++)
				children[i].Draw(sb);
		}

		public virtual void Draw3D()
		{
			//ignore by default
		}

		/// <summary>
		/// Places the specified element inside this element.
		/// </summary>
		/// <param name="element">Element to be adopted</param>
		/// <param name="insertAt">Index where the element should be inserted.
		/// Pass a negative value to add as last element.</param>
		/// <returns>The reference to the incoming element</returns>
		public JElement Adopt(JElement element, int insertAt = -1)
		{
			// Detaching first keeps an element in only one parent's children list.
			if (element.Parent != null)
				element.ClearParent();

		    element.Parent = this;
		    // A negative index appends, so the child is visited first by Foreach.
		    if (insertAt < 0)
		    children.Add(element);
		    else
		    children.Insert(insertAt, element);
		    // Recomputes the absolute position from the new parent, down through the child's own
		    // descendants.
		    element.updPos();
		    return element;
		}
		/// <summary>
		/// Puts the element inside this element and optionally extends
		/// this element to contain the new child.
		/// </summary>
		public JElement Adopt(JElement element, bool growToFitChild)
		{
			Adopt(element);
			// Only grows; a child already inside the bounds leaves the size unchanged.
			if (growToFitChild)
			{
				if (element.RightRel > Width)
					Width = element.RightRel;
				if (element.BottomRel > Height)
					Height = element.BottomRel;
			}
			return element;

		}

		/// <summary>
		/// Cuts ties between this element and its parent, removing it from the parent's children list
		/// </summary>
		public void ClearParent()
		{
			if (Parent != null)
			{
				Parent.children.Remove(this);
				Parent = null;
			}
		}


		/// <summary>
		///	Whether a point is inside this component
		/// </summary>
		public virtual bool Contains(Point2 point)
		{
			Microsoft.Xna.Framework.Rectangle RA = RectAbs;

			// Edges are inclusive. At X 0 with Width 100, a point at X 100 counts as inside.
			if (point.X > RA.Right)
				return false;
			if (point.X < RA.Left)
				return false;
			if (point.Y > RA.Bottom)
				return false;
			if (point.Y < RA.Top)
				return false;

			return true;
		}
		/// <summary>
		///	Whether a component is at least partially inside this component
		/// </summary>
		public virtual bool Intersects(JElement element)
		{
			Microsoft.Xna.Framework.Rectangle RA = RectAbs;
			Microsoft.Xna.Framework.Rectangle OA = element.RectAbs;

			// Rectangles that only touch at an edge count as intersecting.
			if (OA.Left > RA.Right)
				return false;
			if (OA.Right < RA.Left)
				return false;
			if (OA.Top > RA.Bottom)
				return false;
			if (OA.Bottom < RA.Top)
				return false;

			return true;
		}

		/// <summary>
		///	Make this component last in the parent's list of children,
		///	so that it will be drawn on top of the other components
		///	and checked for mouse events before all other components
		/// </summary>
		public void GetOnTop()
		{
			// Needs a Parent. Being last also makes Foreach visit this element first among its
			// siblings.
			Parent.children.Remove(this);
			Parent.children.Add(this);
		}

		/// <summary>
		/// Modifies the element to be big enough to contain all the children.
		/// The children must have location values set already for this to make sense.
		/// </summary>
		public void FitChildren()
		{
			// Starting from zero lets the element shrink. Children marked IgnoreAutoArrange are
			// counted too, and with no children the size ends at 0 by 0.
			Width = 0;
			Height = 0;

			foreach (JElement child in children)
			{
				if (child.RightRel > Width)
					Width = child.RightRel;
				if (child.BottomRel > Height)
					Height = child.BottomRel;
			}

		}

		/// <summary>
		/// Modifies the element to be big enough to contain all the children,
		/// with a border on the right and bottom with the specified size.
		/// The children must have location values set already for this to make sense.
		/// </summary>
		public void FitChildren(int padding)
		{
			FitChildren();

			// Padding is added only on the right and bottom, since children keep their positions.
			Width += padding;
			Height += padding;
		}

		/// <summary>
		/// Arranges the elements in the simple alignments.
		/// </summary>
		/// <param name="arrangement">
		/// 0 = single collumn
		/// 1 = single line
		/// 2 = square collumn order gusy
		/// 3 = randomizer
		/// </param>
		/// <param name="itemPadding">Amount of space between elements while arranging</param>
		/// <param name="borderPadding">Amount of space between arrangement and borders</param>
		public void ArrangeChildren(ArrangementType arrangement, int itemPadding, int borderPadding, int sizeX = 0, int sizeY = 0)
		{
			// An element with no children keeps its size.
			if (children.Count == 0)	return;
			switch (arrangement)
			{
				case ArrangementType.SimpleVertical:

					Width = 0;
					Height= 0;

					int vPos = borderPadding;

					for (int i = 0; i < children.Count; i++)
					{
						JElement item = children[i];
						if (item.IgnoreAutoArrange)
							continue;
						item.TopLeftRel = new Point2(borderPadding, vPos);
						vPos += item.Height + itemPadding;
						// Height leaves out the last itemPadding but keeps the bottom border, and
						// Width is the widest child plus borderPadding on both sides. E.g.
						// borderPadding 5, itemPadding 2 and heights 10 and 20 give tops 5 and 17
						// and Height 42.
						if (vPos - itemPadding + borderPadding > Height)
							Height = vPos - itemPadding + borderPadding;
						if (item.Width + borderPadding * 2 > Width)
							Width = item.Width + borderPadding * 2;
					}
					break;


				case ArrangementType.SimpleHorizontal:

					Width = 0;
					Height = 0;

					int hPos = borderPadding;

					for (int i = 0; i < children.Count; i++)
					{
						JElement item = children[i];
						if (item.IgnoreAutoArrange)
							continue;
						item.TopLeftRel = new Point2(hPos, borderPadding);
						hPos += item.Width + itemPadding;
						if (hPos - itemPadding + borderPadding > Width)
							Width = hPos - itemPadding + borderPadding;
						if (item.Height + borderPadding * 2 > Height)
							Height = item.Height + borderPadding * 2;
					}
					break;

				case ArrangementType.CollumnPackOrder:
					Width = 0;
					Height = 0;

					int numWidth = 0;
					int numHeight = 0;

					int avWidth = 0;
					int totalHeight = 0;
					
					// These totals include children marked IgnoreAutoArrange, though those are not
					// placed below.
					foreach (JElement item in children)
					{
						avWidth		+= item.Width;
						totalHeight	+= item.Height;
						if (item.Width > numWidth)
							numWidth = item.Width;
						if (item.height > numHeight)
							numHeight = item.height;
					}
					
					avWidth /= children.Count;
					int avHeight = totalHeight / children.Count;

					int targetWidthUnits = 1;

					const int MAX_HIEGHT_UNITS = 10;


					// Picks the column count. Each i splits the summed height into i columns and
					// compares that height with the widest item. i is kept while the ratio stays
					// above 1 and shrinks, or falls below 1 but ends closer to 1 than the last
					// one. The first worse i stops the search, so there are at most 9 columns.
					// E.g. six items 40 wide and 30 high give 4.5, 2.25, 1.5, 1.125 and 0.9; then
					// 0.75 is worse, so 5 columns.
					float lastHeightToWidthRatio = (float)totalHeight / (float)numWidth;

					for (int i = 2; i < MAX_HIEGHT_UNITS; i++)
					{
						float heightToWidthRatio = ((float)totalHeight / (float)i) / (float)numWidth;
						//idea: prefer one-over numbers, fully unused numbers closer to one
						if (heightToWidthRatio > 1 && heightToWidthRatio < lastHeightToWidthRatio || ( heightToWidthRatio < 1 && 1 - heightToWidthRatio < (lastHeightToWidthRatio > 1 ? lastHeightToWidthRatio - 1 : 1 - lastHeightToWidthRatio) ) )
						{
							lastHeightToWidthRatio = heightToWidthRatio;
							targetWidthUnits = i;
						}
						else
							break;
					}
					// The column height limit is whole rows times the mean height. With 6 items in
					// 5 columns and a mean of 30, that is 30.
					int fullHeight = (children.Count / targetWidthUnits) * avHeight;



					int zPosY = borderPadding;
					int zPosX = borderPadding;

					int collumnLargestWidth = 0;
					for (int i = 0; i < children.Count; i++)
					{
						JElement item = children[i];
						if (item.IgnoreAutoArrange)
							continue;
						item.TopLeftRel = new Point2(zPosX, zPosY);
						if (item.Width > collumnLargestWidth)
							collumnLargestWidth = item.Width;

						// The item that crosses the limit stays in the current column; only the
						// next item starts a new one.
						if (zPosY + item.Height > fullHeight)
						{
							zPosY = borderPadding;
							zPosX = zPosX + collumnLargestWidth + itemPadding;
							collumnLargestWidth = 0;
						}
						else
						{
							zPosY = zPosY + item.Height + itemPadding;
						}
						if (item.BottomRel > Height)
							Height = item.BottomRel;
						if (item.RightRel > Width)
							Width = item.RightRel;
					}

					break;

				case ArrangementType.RandomPacker:

					// Fixed seed, so the same children and sizes give the same layout on every
					// call.
					Random placer = new Random(523423);
					for (int i = 0; i < children.Count; i++)
					{
						// Arrangeable children are first moved to -999,-999, away from the
						// placement area of 0 to sizeX and 0 to sizeY.
						if(!children[i].IgnoreAutoArrange)
						children[i].TopLeftRel = new Point2(-999,-999);
					}

					for (int i = 0; i < children.Count; i++)
					{
						// Up to 100 random tries. If none is clear of the others, the last try is
						// kept.
						for (int iters = 0; iters < 100; iters++)
						{
							if (!children[i].IgnoreAutoArrange)
							{
								// sizeX and sizeY must be at least each child's width and height,
								// or Random.Next throws.
								children[i].TopLeftRel = new Point2(placer.Next(sizeX - children[i].width), placer.Next(sizeY - children[i].height));

								// The candidate is grown by itemPadding on every side, so accepted
								// children end up at least that far apart.
								Microsoft.Xna.Framework.Rectangle newRect = new Microsoft.Xna.Framework.Rectangle(children[i].TopLeftRel.X - itemPadding, children[i].TopLeftRel.Y - itemPadding, children[i].width + itemPadding + itemPadding, children[i].height + itemPadding + itemPadding);

								bool foundGood = true;
								// Every other child is checked against its current Rect, including
								// ignored ones.
								for (int j = 0; j < children.Count; j++)
								{
									if (j != i && newRect.Intersects(children[j].Rect))
									{
										foundGood = false;
										break;
									}
								}
								if (foundGood)
								{
									break;
								}
							}
						}
					}
					break;
				case ArrangementType.SimpleTopLeft:

					int posX = borderPadding;
					int posY = borderPadding;
					int newHeight = 0;

					for (int i = 0; i < children.Count; i++)
					{
						JElement item = children[i];
						if (item.IgnoreAutoArrange)
							continue;

						
						// Flows children left to right inside the current Width, which stays
						// unchanged. A child that would pass Width minus borderPadding starts a
						// new row below the tallest child of the last row.
						if (posX + item.Width > Width - borderPadding)
						{
							posX = borderPadding;
							posY = posY + newHeight + itemPadding;
							newHeight = item.Height;
						}

						item.TopLeftRel = new Point2(posX, posY);
						posX += item.Width + itemPadding;
						if (item.Height > newHeight)
							newHeight = item.Height;
					}
					break;




			}
		}

		/// <summary>
		/// Changes position of this element so that it will not be outside the screen
		/// </summary>
		public void EnsureInsideScreen()
		{
			Point2 oriTopLeft = TopLeftAbs;
			
			// Within 20 pixels of, or past, the right or bottom screen edge, the element snaps to
			// the bottom-right. E.g. Screen.Width 800 and left 790 give 810, which is over 800.
			if (oriTopLeft.X + 20 > Screen.Width || oriTopLeft.Y + 20 > Screen.Height) //20 for min decency
			{
				BottomRel = Screen.Bottom;
				RightRel = Screen.Right;
			}
			else if (RightRel < 20 || BottomRel < 20)
			{
				// A right or bottom edge closer than 20 pixels to the origin moves the element to
				// 0,0.
				TopRel = 0;
				LeftRel = 0;
			}
		}

		/// <summary>
		/// Procedurally loops all visible descendants and itself.
		/// Work happens in an order that should be good for GUI input hit target detection.
		/// </summary>
		public void Foreach(ElementEventBool run)
		{
			// A hidden element skips its whole subtree.
			if (!Visible)
				return;
			// Children go last to first, and each subtree comes before its parent, so the topmost
			// element is visited before what lies under it.
			for (int i = children.Count - 1; i >= 0; i--)
				children[i].Foreach(run);

			run(this);
		}

		/// <summary>
		/// Procedurally runs over all visible descendants and itself until something breaks the procedure,
		/// and only on elements that intersect the given parameter element.
		/// Work happens in an order that should be good for GUI input hit target detection.
		/// </summary>
		public void ForeachIntersecting(JElement intersects, ElementEventBool run)
		{
			// end is static and shared by all elements, so one such traversal runs at a time. It
			// is reset here before starting.
			end = false;
			Foreach(intersects, run);
		}
		private void Foreach(JElement intersects, ElementEventBool run)
		{
			if (!Visible || !Intersects(intersects) || end)
				return;
			for (int i = children.Count - 1; i >= 0; i--)
				children[i].Foreach(intersects, run);
			// A true result from run stops every remaining visit, including the ancestors.
			end = run(this);
		}

		/// <summary>
		/// Required for IEnumerable interface for use with foreach statements.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			// Changing children during a foreach over this element throws, as with any List
			// enumerator.
			return children.GetEnumerator();
		}

		/// <summary>
		/// Shortcut method to Adopt()
		/// </summary>
		public void Add(JElement e, int index = -1)
		{
			// Together with IEnumerable, Add allows collection initializer syntax such as new
			// JElement { child1, child2 }.
			Adopt(e, index);
		}

		/// <summary>
		/// Property that returns reference to a child of this element
		/// </summary>
		/// <param name="childIndex">Index of the child to access</param>
		/// <returns>Reference to the desired child, with index childIndex</returns>
		public JElement this[int childIndex]
		{
			get { return children[childIndex]; }
		}

		#endregion

		public enum ArrangementType
		{
			SimpleVertical = 0,
			SimpleHorizontal = 1,
			CollumnPackOrder = 2,
			RandomPacker = 3,
			SimpleTopLeft = 4

		}

	}

}
