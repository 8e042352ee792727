/*
 * A 2D camera that keeps a position, zoom and rotation, and turns them into a view matrix that
 * maps world points to the screen. The view matrix, its inverse, the projection and the visible
 * world bounds (Min/Max) are cached behind dirty flags that the setters raise, and are rebuilt
 * when next read. Update runs once per frame: it advances the head of the animation queue, turns
 * keyboard, mouse and gamepad input into target position and zoom, and eases zoom toward its
 * target around an anchor point. Screen and world conversions go through Frame, so Frame must be
 * set before mouse control, conversions or bounds in non-Scale mode are used.
 */
using System;
using System.Collections.Generic;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace prirotra.Game2D
{
	/// <summary>
	/// A camera object.
	/// </summary>
	public class Camera2D
	{
		public bool PixelClampPosition;
		public bool ControlByMouse;
		public bool ControlByGamepad;
		public bool ControlByWASD;
		public bool ControlByArrows;

		/// <summary>
		/// Factor passed to Vectors.Inertia for each keyboard or gamepad step from Position toward
		/// targetPos.
		/// </summary>
		public float ControlInertia = 0.15f;
		public float MoveMultiplier = 1.0f;
		/// <summary>
		/// Scroll-wheel zoom factor: with 1.2, a target zoom of 1 becomes 1.2 on scroll up and
		/// about 0.833 on scroll down.
		/// </summary>
		public float ZoomIncrement = 1.2f;

		private float zoom = 1;

		private bool dirtyView = true;
		private bool dirtyInverse = true;
		private bool dirtyProj = true;
		private bool dirtyMinMax = true;
		private Vector2 min;
		private Vector2 max;
		private Vector2 pos;
		private Vector2 resScale;
		private float rot;
		private Matrix view;
		private Matrix viewInverse;
		private Matrix proj;
		private bool panning = false;
		private Vector2 targetPos;
		private float targetZoom = 1;
		private Vector2 targetZoomPos;
		private Vector2 mouseLastPos;

		public Vector2 Position
		{
			get { return pos; }
			set
			{
				if (value != pos)
				{
					// targetPos follows every direct assignment, so the input inertia in Update
					// does not pull the camera back to an older target.
					targetPos = value;
					pos = value;
					dirtyView = true;
					dirtyMinMax = true;
				}
			}
		}

		public Vector2 ResolutionScale
		{
			get { return resScale; }
			private set
			{
				if (value != resScale)
				{
					resScale = value;
					dirtyView = true;
				}
			}
		}

		public float Zoom
		{
			get { return zoom; }
			set
			{
				if (value != zoom)
				{
					zoom = value;
					// targetZoom is kept equal to the new zoom, so the zoom easing in Update
					// leaves the value alone.
					targetZoom = value;
					dirtyView = true;
					dirtyMinMax = true;
		            dirtyProj = true;
				}
			}
		}

		public float ZoomInverse
		{
			get { return 1/Zoom; }
			set { Zoom = 1/value; }
		}

		public float Rotation
		{
			get { return rot; }
			set
			{
				if (value != rot)
				{
					rot = value;
					dirtyView = true;
				}
			}
		}

		public Vector2 Min
		{
			get
			{
				if (dirtyMinMax)
					calcMinMax();
				return min;
			}
			private set { min = value; }
		}

		public Vector2 Max
		{
			get
			{
				if (dirtyMinMax)
					calcMinMax();
				return max;
			}
			private set { max = value; }
		}

		public float Width { get { return Max.X - Min.X; } }
		public float Height { get { return Max.Y - Min.Y; } }

		public Vector2 MouseMoveDelta { get; private set; }

		/// <summary>
		/// Returns the camera view translation matrix
		/// </summary>
		public Matrix GetView()
		{
			// GetView always rebuilds the matrix. Callers that only want a fresh one check
			// dirtyView first, as GetViewInverse and ClampPosition do.
			var posit = pos;
			if( PixelClampPosition )
				posit = new Vector2((int)pos.X, (int)pos.Y);

			Vector3 zoomScale;

			// In non-Scale mode, zoom is divided by the smaller default resolution scale. A
			// smaller value of 0.5 at Zoom 1 gives a scale of 2.
			if( Screen.ScalingMode == ScalingMode.Scale )
				zoomScale = new Vector3( Zoom, Zoom, 1 );
			else
			{
				// calc the smaller screen scaling factor, ie for 720p that would be.. (720/1080)
				var smaller = Math.Min( Screen.DefaultResScale.X, Screen.DefaultResScale.Y );
				zoomScale = new Vector3( Zoom / smaller, Zoom / smaller, 1 );
			}

			// adjust to get the Frame's viewport to be center of the screen..

			// we could just use Screen.Width & Height but i want this to work for split screen crap...
			posit.X += Frame.Viewport.X / zoomScale.X;
			posit.Y += Frame.Viewport.Y / zoomScale.Y;

			// With XNA row vectors the product applies left to right: shift so the camera position
			// is at the origin, scale, rotate, then move to Center. With Zoom 2, pos (100,50),
			// viewport origin (0,0) and Center (640,360), world (110,50) becomes (10,0), then
			// (20,0), then (660,360).
			Matrix translationAdjust = Matrix.CreateTranslation(new Vector3(-posit, 0));
			Matrix zoom = Matrix.CreateScale(zoomScale);
			Matrix rotation = Matrix.CreateRotationZ(-Rotation);
			Matrix translation = Matrix.CreateTranslation(new Vector3(Center, 0));

			view = translationAdjust * zoom * rotation * translation;
			dirtyView = false;
			// The inverse now belongs to an older matrix, so it is marked for recomputation.
			dirtyInverse = true;
			return view;
		}

		public Matrix GetViewInverse()
		{
			if (dirtyView)
				GetView();

			if (dirtyInverse)
			{
				// The inverse is only rebuilt after a GetView call, so repeated screen-to-world
				// conversions in one frame invert once.
				Matrix.Invert(ref view, out viewInverse);
				dirtyInverse = false;
			}
			return viewInverse;
		}

		public Matrix GetProjection()
		{
			if (dirtyProj)
			{
				// The orthographic size comes from the current visible bounds, with near and far
				// planes 0.01 and 1000.
				proj = Matrix.CreateOrthographic(Width, Height, 0.01f, 1000);
				dirtyProj = false;
			}
			return proj;
		}

		public Frame Frame { get; set; }

		public Point2 Center
		{
			// Without a Frame, the screen's game center is used as the point the camera position
			// maps to.
			get { return Frame != null ? (Point2)Frame.Center : Screen.GameCenter; }
		}

		public List<Animation> AnimationQue = new List<Animation>();

		public Camera2D()
		{
		}

	    public void Update( GTime gt )
		{
			// Only the head of the queue runs each frame. When it finishes it is removed, and the
			// next animation starts on the following Update.
			if (AnimationQue.Count > 0)
			{
				AnimationQue[0].Update();
				if (AnimationQue[0].Finished)
				{
					AnimationQue.RemoveAt(0);
				}
			}


		    // Input is read only while the game window is active. Zoom easing and bound updates
		    // below still run when it is not.
		    if (Screen.Game.IsActive)
		    {
                if (ControlByArrows || ControlByWASD)
                {
                    var state = Keyboard.GetState();
                    var dir = new Vector2();

                    if (ControlByArrows)
                    {
                        if (state.IsKeyDown(Keys.Left)) dir.X = -1;
                        else if (state.IsKeyDown(Keys.Right)) dir.X = 1;

                        if (state.IsKeyDown(Keys.Down)) dir.Y = 1;
                        else if (state.IsKeyDown(Keys.Up)) dir.Y = -1;

                        if (state.IsKeyDown(Keys.PageDown)) setZoom(targetZoom * 0.95f);
                        else if (state.IsKeyDown(Keys.PageUp)) setZoom(targetZoom * 1.05f);
                    }

                    // WASD is checked after the arrows, so when both schemes are on and keys from
                    // both are held, WASD sets the axis.
                    if (ControlByWASD)
                    {
                        if (state.IsKeyDown(Keys.A)) dir.X = -1;
                        else if (state.IsKeyDown(Keys.D)) dir.X = 1;

                        if (state.IsKeyDown(Keys.S)) dir.Y = 1;
                        else if (state.IsKeyDown(Keys.W)) dir.Y = -1;

                        // Zoom keys change only the target, by 5% per frame, anchored at Center.
                        if (state.IsKeyDown(Keys.Q)) setZoom(targetZoom * 0.95f);
                        else if (state.IsKeyDown(Keys.E)) setZoom(targetZoom * 1.05f);
                    }

                    if( state.IsKeyDown( Keys.NumPad0 ) )
                        Zoom = 1;

                    if (dir != Vector2.Zero)
                        targetPos = Position + dir * 30 * (1f / zoom) * MoveMultiplier;
                    // This step runs even with no key held, so the camera keeps closing in on
                    // targetPos after release. Steps whose summed axis distance is 1 or less are
                    // skipped, and any real move cancels queued animations.
                    var movePos = Vectors.Inertia(Position, targetPos, ControlInertia);
                    if (Math.Abs(movePos.X - Position.X) + Math.Abs(movePos.Y - Position.Y) > 1)
                    {
                        ClearAnimation();
                        Position = movePos;
                    }
                }

                if (ControlByMouse)
                {
                    // The delta is reset each frame, so it stays zero unless the cursor is in the
                    // frame or a pan is in progress.
                    MouseMoveDelta = Vector2.Zero;
                    var mPos = Input.MousePos;

                    var inWindow = Frame.ScreenBounds.Contains(mPos);
                    if (inWindow)
                    {
                        Ward.Watch("Camera2D.LocalMousePos", FromScreenspace(Input.MousePos).ToString());
                        Ward.Watch("Camera2D.Position", Position.ToString());

                        // Mouse-wheel zoom anchors at the cursor, so zoomMove keeps the world
                        // point under the cursor fixed.
                        if (Input.KeyPressed(MouseKeys.ScrollUp)) setZoom(targetZoom*ZoomIncrement, mPos);
                        if (Input.KeyPressed(MouseKeys.ScrollDown)) setZoom(targetZoom/ZoomIncrement, mPos);

                        if (Input.KeyPressed(MouseKeys.Middle)) panning = true;

                        if( Input.KeyDown( MouseKeys.Left ) && Input.KeyDown( MouseKeys.Right ) )
                            Zoom = 1;
                    }
                    // The delta is the previous cursor position minus the current one, mapped
                    // through the frame's viewport transform and divided by zoom.
                    if (panning || inWindow)
                        MouseMoveDelta = Frame.TransformScreenToLocalViewport(new Vector2(mouseLastPos.X - mPos.X,
                                                                                          mouseLastPos.Y - mPos.Y)) / zoom;
                    // Once the middle button starts a pan inside the frame, panning continues
                    // outside it until the button is released.
                    if (panning)
                    {
                        if (Input.KeyDown(MouseKeys.Middle))
                        {
                            if (Input.KeyDown(MouseKeys.Right))
                            {
                                // Holding the right button during a middle-button drag rotates
                                // instead of panning, at 1/100 radian per delta unit along X.
                                Rotation += MouseMoveDelta.X/100;
                            }
                            else if (MouseMoveDelta != Vector2.Zero)
                            {
                                ClearAnimation();
                                Position += MouseMoveDelta;
                                targetPos = Position;
                            }
                        }
                        else panning = false;
                    }
                    // The last position is stored every frame, even when not panning, so the first
                    // drag frame gives no jump.
                    mouseLastPos = new Vector2(mPos.X, mPos.Y);
                }
                if (ControlByGamepad)
                {
                    var gamepad = GamePad.GetState(PlayerIndex.One);
                    // The right trigger zooms in and the left zooms out. A fully pressed right
                    // trigger multiplies the target by 1.05 per frame.
                    var zoomSpeed = gamepad.Triggers.Right*0.05f + gamepad.Triggers.Left*-0.05f;
                    if (zoomSpeed != 0)
                    {
                        setZoom(targetZoom*(1 + zoomSpeed));
                    }
                    var controlpos = gamepad.ThumbSticks.Right;
                    // Y is flipped because stick up is positive, while this camera treats positive
                    // Y as down (the Down key gives +1).
                    controlpos.Y *= -1;
                    if (controlpos != Vector2.Zero)
                    {
                        targetPos = Position + controlpos * 30 * (1f / zoom) * MoveMultiplier;
                        var movePos = Vectors.Inertia(Position, targetPos, ControlInertia);
                        if (Math.Abs(movePos.X - Position.X) + Math.Abs(movePos.Y - Position.Y) > 1)
                        {
                            ClearAnimation();
                            Position = movePos;
                        }
                    }
                }
            }

			// Zoom eases toward targetZoom by a step scaled with the frame's elapsed fraction.
			// Once within 0.001 it snaps exactly, so the loop ends.
			if (Math.Abs(targetZoom - zoom) > 0.001f)
			{
				zoomMove(zoom.Inertia(targetZoom, 0.25f*gt.ElapsedFraction));
				if (Math.Abs(targetZoom - zoom) <= 0.001f)
					zoomMove(targetZoom);
			}
			if (dirtyMinMax)
			{
				calcMinMax();
				// Only Update clears this flag. The Min and Max getters recompute on every read
				// while it is set.
				dirtyMinMax = false;
			}
			Ward.Watch("Cam dirty", dirtyView.ToString());
		}

		private void setZoom(float targetZoom)
		{
			setZoom(targetZoom, Center);
		}

		/// <summary>
		/// Records only the target and anchor. The zoom itself changes gradually in Update through
		/// zoomMove.
		/// </summary>
		private void setZoom(float targetZoom, Vector2 pos)
		{
			targetZoomPos = pos;
			this.targetZoom = targetZoom;
		}

		private void zoomMove(float targetZoom)
		{
			// Zooms about an anchor: the world point under targetZoomPos is found before and after
			// the zoom changes, and Position shifts by the difference. If that point moved from
			// world (200,0) to (190,0), Position gains (10,0) and the point is back under the
			// anchor. The dirty flags must be raised before the second lookup so that
			// GetViewInverse rebuilds with the new zoom.
			var beforpos = FromScreenspace(targetZoomPos);
			zoom = targetZoom;
			dirtyView = true;
			dirtyMinMax = true;
			dirtyProj = true;
			var afterpos = FromScreenspace(targetZoomPos);

			var offsetDiff = beforpos - afterpos;
			Position += offsetDiff;
			zoom = targetZoom;
		}

		public void SetDirtySize()
		{
			dirtyMinMax = true;
		}

		/// <summary>
		/// The view and bounds are brought up to date first, because the checks below read Min and
		/// Max from before the adjustment.
		/// </summary>
		public void ClampPosition(Vector2 gameMin, Vector2 gameMax)
		{
			if (dirtyView)
				GetView();
			if (dirtyMinMax)
				calcMinMax();

			var gameSize = gameMax - gameMin;
			var adjustPosition = Position;

			// Y
			if (gameSize.Y < Max.Y - Min.Y)
				adjustPosition.Y = gameMin.Y + gameSize.Y / 2;
			else
			{
				if (Max.Y > gameMax.Y) adjustPosition.Y += gameMax.Y - Max.Y;
				if (Min.Y < gameMin.Y) adjustPosition.Y += gameMin.Y - Min.Y;
			}

			// X
			if (gameSize.X < Max.X - Min.X)
				adjustPosition.X = gameMin.X + gameSize.X / 2;
			else
			{
				if (Min.X < gameMin.X) adjustPosition.X += gameMin.X - Min.X;
				if (Max.X > gameMax.X) adjustPosition.X += gameMax.X - Max.X;
			}

			Position = adjustPosition;
			dirtyMinMax = true;
			dirtyProj = true;
		}

		/// <summary>
		/// Get's the world position of a screen position
		/// </summary>
		public Vector2 FromScreenspace(Vector2 pos)
		{
			// Screen to viewport through Frame, then through the inverse view matrix, which is
			// rebuilt first if it is stale.
			return Vector2.Transform(Frame.TransformScreenToViewport(pos), GetViewInverse());
		}

		/// <summary>
		/// Get's the Screen position of a world position
		/// </summary>
		public Vector2 FromWorldspace(Vector2 pos)
		{
			return Frame.TransformViewportToScreen(Vector2.Transform(pos, GetView()));
		}

		public float GetFitZoom(float w, float h)
		{
			// Returns the smaller of the two ratios so that both dimensions fit. With Center
			// (640,360), w 1280 and h 1440, the ratios are 1 and 0.5, so the result is 0.5.
			var vhw = Center.X/(w/2);
			var vhh = Center.Y/(h/2);
			return vhw < vhh ? vhw : vhh;
		}

		private void calcMinMax()
		{
			// The half extents are Center divided by zoom. With Center (640,360), Zoom 2 and pos
			// (1000,500), that gives Min (680,320) and Max (1320,680).
			var res = Center;
			var rat = new Vector2(res.X/Zoom, res.Y/Zoom);
			if (Screen.ScalingMode != ScalingMode.Scale)
			{
				// In non-Scale mode the extents are also divided by the frame collection's scale.
				rat *= 1f/Frame.Collection.Scale;
			}
			if (PixelClampPosition)
			{
				// The int casts truncate toward zero, matching the pixel-clamped position used in
				// GetView.
				Min = new Vector2((int) (pos.X - rat.X), (int) (pos.Y - rat.Y));
				Max = new Vector2((int) (pos.X + rat.X), (int) (pos.Y + rat.Y));
			}
			else
			{
				Min = new Vector2(pos.X - rat.X, pos.Y - rat.Y);
				Max = new Vector2(pos.X + rat.X, pos.Y + rat.Y);
			}
		}


		/// <summary>
		/// returns left top with and height
		/// </summary>
		public AABB GetBoundingFrame()
		{
			return new AABB(Min.X, Min.Y, Width, Height);
		}

		#region Animations

		/// <summary>
		/// A queued camera move. Its start position, zoom and time are captured on the first
		/// Update, not at creation, so chained animations begin where the previous one ended.
		/// </summary>
		public class Animation
		{
			public Vector2 TargetPos;
			/// <summary>
			/// A value of -1 means this animation leaves zoom unchanged.
			/// </summary>
			public float TargetZoom;
			public AnimationType Type;
			public AnimationMode Mode;
			public float Speed;
			public DateTime StartTime;
			public DateTime EndTime;
			public TimeSpan TotalTime { get { return EndTime - StartTime;} } 

			public Vector2 StartPos;
			public float StartZoom;
			public AnimationType TypeZoom;
			public bool Started { get; private set; }
			public bool Finished { get; private set; }
			public Camera2D Camera { get; private set; }

			/// <summary>
			/// A callback that gates completion. When it returns false, the animation stays at the
			/// head of the queue and retries each frame.
			/// </summary>
			public EventBool WaitToFinish;
			public EventBool FinishEarly;

			private int timeMS;

			internal Animation(Camera2D cam, Vector2 targetPos, float targetZoom, AnimationType type, AnimationMode mode, float speed, int timeMs)
			{
				Camera = cam;
				TargetPos = targetPos;
				TargetZoom = targetZoom;
				Type = type;
				// Zoom uses the same easing type as position, unless this public field is changed
				// afterwards.
				TypeZoom = type;
				Mode = mode;
				timeMS = timeMs;
				Speed = speed;

				if (type == AnimationType.Inertia && mode == AnimationMode.Time)
				{
					// For time-based inertia, the factor is derived from the duration. A duration
					// of 1000 ms gives 1/ln(30), about 0.294. Durations must be above about 33.3
					// ms for the logarithm, and so the factor, to be positive.
					Speed = 1/(float) Math.Log(timeMs/33.333332f);
				}
			}

			public void Update()
			{
				if (!Started)
				{
					StartTime = DateTime.Now;
					EndTime = StartTime + TimeSpan.FromMilliseconds(timeMS);
					StartPos = Camera.Position;
					StartZoom = Camera.Zoom;
					if (Type == AnimationType.Wait)
						TargetPos = StartPos;
					Started = true;
				}

				var prc = GetProgress();

				switch (Type)
				{
					case AnimationType.Linear:
						if (Mode == AnimationMode.Time)
							Camera.Position = Vector2.Lerp(StartPos, TargetPos, prc);
						else
						{
							// A step never passes the target, so the last one lands on it.
							var dir = TargetPos - Camera.Position;
							var move = dir;
							if (dir.Length() > Speed)
							{
								dir.Normalize();
								move = dir*Speed;
							}
							Camera.Position += move;
						}
						break;
					case AnimationType.Smoothstep:
						Camera.Position = Vector2.SmoothStep(StartPos, TargetPos, prc);
						break;
					case AnimationType.Inertia:
						// Inertia ignores prc and steps from the current position by Speed each
						// frame.
						Camera.Position = VectorExtensions.Inertia(Camera.Position, TargetPos, Speed);
						break;
					case AnimationType.Instant:
						Camera.Position = TargetPos;
						break;
					case AnimationType.Wait:
						break;
					default:
						throw new InvalidOperationException("Unknown animation type: " + Type);
				}

				
				if (TargetZoom != -1)
					switch (TypeZoom)
					{
						case AnimationType.Linear:
							// Zoom is set through the public setter, which also updates
							// targetZoom, so Update's zoom easing does not fight the animation.
							Camera.Zoom = MathHelper.Lerp(StartZoom, TargetZoom, prc);
							break;
						case AnimationType.Smoothstep:
							Camera.Zoom = MathHelper.SmoothStep(StartZoom, TargetZoom, prc);
							break;
						case AnimationType.Inertia:
							Camera.Zoom = Camera.Zoom.Inertia(TargetZoom, Speed);
							break;
						case AnimationType.Instant:
							Camera.Zoom = TargetZoom;
							break;
					}
				if (
					Type == AnimationType.Instant || (Mode == AnimationMode.Time && prc >= 1) ||
					(Mode == AnimationMode.Speed && VectorExtensions.Manhattan(Camera.Position, TargetPos) < 1 && (TargetZoom == -1 || Math.Abs(Camera.Zoom - TargetZoom) <= 0.01)))
					tryFinish();
			}
			public float GetProgress()
			{
				// Uses wall-clock time, not game time, and is not clamped, so it can go past 1. Speed
				// mode has no duration: its progress is the share of the way moved (1 with none).
				if (Mode == AnimationMode.Speed)
					return StartPos == TargetPos ? 1 : 1 - Vector2.Distance(Camera.Position, TargetPos) / Vector2.Distance(StartPos, TargetPos);
				return (float) ((DateTime.Now - StartTime).TotalMilliseconds/TotalTime.TotalMilliseconds);
			}

			private void tryFinish()
			{
				if( WaitToFinish == null || WaitToFinish.Invoke() )
				{
					// Completion snaps exactly to the target, so overshoot or an unfinished
					// inertia tail is removed.
					Camera.Position = TargetPos;
					if (TargetZoom != -1)
						Camera.Zoom = TargetZoom;
					Finished = true;
				}
			}

			public override string ToString()
			{
				return "Animation: { Progress: " + GetProgress().ToString("0.00") + ", Speed: " + Speed + " Type: " + Type;
			}
		}

		public enum AnimationMode
		{
			Time, Speed
		}

		public enum AnimationType
		{
			Linear, Smoothstep, Inertia, Instant, Wait
		}
		#endregion

        /// <summary>
        /// Takes one immediate step rather than queuing an animation, and must be called every
        /// frame to converge. From 0 toward 100 with 0.15, it lands on 15. A NaN zoom target leaves
        /// zoom alone.
        /// </summary>
        public void GotoPositionInertia(Vector2 target, float zoomTarget = float.NaN, float inertia = 0.15f)
        {
            Position += (target - Position) * inertia;
            if (!float.IsNaN(zoomTarget))
                Zoom += (zoomTarget - Zoom) * inertia;
        }

        public void ClearAnimation()
        {
            AnimationQue.Clear();
        }

        /// <summary>
        /// Speed mode: the camera moves by speed world units per frame. An int second argument
        /// selects the timed overload below instead.
        /// </summary>
        public void QueAnimationLinear(Vector2 targetPos, float speed, float targetZoom = -1)
        {
            AnimationQue.Add(new Animation(this, targetPos, targetZoom: targetZoom, type: AnimationType.Linear, mode: AnimationMode.Speed, speed: speed, timeMs: 0));
        }
		public void QueAnimationLinear(Vector2 targetPos, int timeMs, float targetZoom = -1)
		{
			AnimationQue.Add(new Animation(this, targetPos, targetZoom, AnimationType.Linear, AnimationMode.Time, 0, timeMs));
		}

        public void QueAnimationSmoothStep(Vector2 targetPos, int timeMs, float targetZoom = -1)
        {
            AnimationQue.Add(new Animation(this, targetPos, targetZoom, AnimationType.Smoothstep, AnimationMode.Time, 0, timeMs));
        }

        /// <summary>
        /// Speed mode: inertiaSpeed is the per-frame factor, and the animation ends when the camera
        /// is within 1 unit of the target.
        /// </summary>
        public void QueAnimationInertia(Vector2 targetPos, float inertiaSpeed = 0.1f, float targetZoom = -1)
        {
            AnimationQue.Add(new Animation(this, targetPos, targetZoom, AnimationType.Inertia, AnimationMode.Speed, inertiaSpeed, 0));
        }

		public void QueAnimationInertia(Vector2 targetPos, int timeMs, float targetZoom = -1)
		{
			AnimationQue.Add(new Animation(this, targetPos, targetZoom, AnimationType.Inertia, AnimationMode.Time, 0, timeMs));
		}

        /// <summary>
        /// Applied and finished on the first Update, so it takes exactly one frame at the head of
        /// the queue.
        /// </summary>
        public void QueAnimationInstant(Vector2 targetPos, float targetZoom = -1)
        {
            AnimationQue.Add(new Animation(this, targetPos, targetZoom, AnimationType.Instant, AnimationMode.Time, 0, 0));
        }

        public void QueAnimationWait( int waitMs )
        {
            // Holds the current position, and leaves zoom alone, for waitMs before the next queued
            // animation starts.
            AnimationQue.Add( new Animation( this, Position, -1, AnimationType.Wait, AnimationMode.Time, 0, waitMs ) );
        }
	}
}
