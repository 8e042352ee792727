/*
 * Draws an editor-style 3D transform handle (three axis arrows and three rotation rings) around
 * one selected object, and lets the left mouse button move or rotate that object. Each frame
 * UpdateAndDraw reads the mouse and keyboard, lets a click pick a new selection through
 * CheckSelection, and finds the hovered handle by drawing the gizmo into an off-screen target
 * where each handle has its own colour, then reading the pixels under the cursor. While the button
 * is held, the drag distance becomes TransformValue. Translate or Rotate apply it to the state
 * captured at press time and write the result back through the four Obj delegates. On release, a
 * changed object raises OnTransformation, whose constructor-added handler passes a GizmoEvent undo
 * record to Tools.KeyCom.Add.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace prirotra.Game3D
{
    public class TransformGizmo
    {
        /// <summary>
        /// Raised from Update on the release frame, only when the object's position or rotation
        /// differs from what was captured at press; from/to are positions and start/end are
        /// rotations.
        /// </summary>
        public delegate void GizmoTransformCompleteEvent(object obj, Vector3 from, Vector3 to, Matrix start, Matrix end);
        public GizmoTransformCompleteEvent OnTransformation;
        /// <summary>
        /// Called on a fresh left click while Mode is None; the object it returns becomes the
        /// selection, and null clears it and disables the gizmo.
        /// </summary>
        public delegate object GizmoCheckSelectionEvent();
        public GizmoCheckSelectionEvent CheckSelection;
        public delegate bool GizmoCheck();
        /// <summary>
        /// When assigned and returning true, clicks leave the current selection unchanged.
        /// </summary>
        public GizmoCheck LockSelectionCheck;
        /// <summary>
        /// Selection plus its position and rotation captured on the press frame; every drag frame
        /// recomputes from these, so changes never compound across frames.
        /// </summary>
        object selObj;
        Matrix selRot;
        Vector3 selPos;
        /// <summary>
        /// Side length, in pick-target pixels, of the square sampled around the cursor; 5 gives 25
        /// pixels with the centre at index 12.
        /// </summary>
        private const int colSize = 5;
        public delegate Vector3 GizmoGetPosEvent(object obj);
        public delegate Matrix GizmoGetRotEvent(object obj);
        public delegate void GizmoSetPosEvent(object obj, Vector3 pos);
        public delegate void GizmoSetRotEvent(object obj, Matrix pos);
        public GizmoGetRotEvent ObjGetRot;
        public GizmoGetPosEvent ObjGetPos;
        public GizmoSetPosEvent ObjSetPos;
        public GizmoSetRotEvent ObjSetRot;
        float size;
        TransformMode mode;
        /// <summary>
        /// Set by any change to position, mode or local flag; Draw then rebuilds the vertices and
        /// validateColMap redraws the pick target, and buildVerts clears it.
        /// </summary>
        bool dirty;
        Vector3 pos;
        bool local;
        public bool Enabled
        {
            get;
            set;
        }
        public Vector3 Position
        {
            get { return pos; }
            set
            {
                // Only a real change marks the gizmo dirty, so writing the same value again
                // triggers no rebuild.
                if (pos != value)
                {
                    pos = value;
                    dirty = true; 
                }
            }
        }
        public float Size
        {
            get { return size; }
            set
            {
                if (value != size)
                {
                    size = value;
                    // Rebuilds immediately, which is why the constructor can draw without any
                    // prior dirty flag.
                    buildVerts(size);
                }
            }
        }
        public bool CheckMouseCollision
        {
            get;
            set;
        }
        public Vector3 TransformVector
        {
            get;
            private set;
        }
        /// <summary>
        /// Drag amount in world units for moves and radians for rotations, recomputed each frame
        /// from the mouse offset to the press point.
        /// </summary>
        public float TransformValue
        {
            get;
            private set;
        }
        /// <summary>
        /// Toggles LocalCoordinates on the frame the key goes down; Keys.None disables the toggle.
        /// </summary>
        public Microsoft.Xna.Framework.Input.Keys LocalCoordinateToggleKey = Keys.LeftAlt;
        /// <summary>
        /// Collapses the axis-specific Mode into Move, Rotate or None, which Translate, Rotate and
        /// Update test.
        /// </summary>
        public TransformMode ModeGeneral
        {
            get;
            private set;
        }
        public TransformMode Mode
        {
            get { return mode; }
            private set
            {
                // A changed mode marks the gizmo dirty so the highlighted handle is redrawn, and
                // derives TransformVector and ModeGeneral; Move, Rotate and None get a zero axis.
                if (mode != value)
                {
                    dirty = true;
                    mode = value;
                    if (mode == TransformMode.MoveX || mode == TransformMode.RotateX)
                    {
                        TransformVector = Vector3.UnitX;
                        TransformVector = Vector3.UnitX;
                    }
                    else if (mode == TransformMode.MoveY || mode == TransformMode.RotateY)
                    {
                        TransformVector = Vector3.UnitY;
                        TransformVector = Vector3.UnitY;
                    }
                    else if (mode == TransformMode.MoveZ || mode == TransformMode.RotateZ)
                    {
                        TransformVector = Vector3.UnitZ;
                        TransformVector = Vector3.UnitZ;
                    }
                    else
                    {
                        TransformVector = Vector3.Zero;
                    }
                    if (mode == TransformMode.MoveX || mode == TransformMode.MoveY || mode == TransformMode.MoveZ || mode == TransformMode.Move)
                    {
                        ModeGeneral = TransformMode.Move;
                    }
                    else if (mode == TransformMode.RotateX || mode == TransformMode.RotateY || mode == TransformMode.RotateZ || mode == TransformMode.Rotate)
                    {
                        ModeGeneral = TransformMode.Rotate;
                    }
                    else
                    {
                        ModeGeneral = TransformMode.None;
                    }
                }
            }
        }
        public bool LocalCoordinates
        {
            get { return local; }
            set
            {
                // When on with a selection, buildVerts rotates the handles by the object's
                // rotation and Translate/Rotate use that rotated axis.
                if (value != local)
                {
                    local = value;
                    dirty = true;
                }
            }
        }

        /// <summary>
        /// Performs a translation based on the current changes
        /// CALL THIS ONLY ONCE PER FRAME
        /// </summary>
        /// <param name="startPos">The starting position</param>
        /// <param name="multiplier">a value to multiply the results in</param>
        /// <returns>The new location</returns>
        public Vector3 Translate(Vector3 startPos, float multiplier = 1)
        {
            // Outside the move modes the input passes through unchanged.
            if (ModeGeneral != TransformMode.Move) { return startPos; }
            var change = Matrix.CreateTranslation(TransformVector * TransformValue * multiplier);
            // Multiplying a translation matrix by selRot and reading back Translation transforms
            // the offset by the press-time rotation, so the move runs along the object's own axis;
            // in world mode, MoveX with value 0.7 adds (0.7, 0, 0).
            if (LocalCoordinates && selObj != null)
                change *= selRot;
            return startPos + change.Translation;
        }
        /// <summary>
        /// Performs a rotation based on the current changes
        /// CALL THIS ONLY ONCE PER FRAME
        /// </summary>
        /// <param name="startRot">The starting rotation</param>
        /// <param name="multiplier">a value to multiply the results in</param>
        /// <returns>The new rotation</returns>
        public Matrix Rotate(Matrix startRot, float multiplier = 1)
        {
            // Outside the rotate modes the input rotation is returned unchanged.
            if (ModeGeneral != TransformMode.Rotate) { return startRot; }
            Matrix resRot;
            if (LocalCoordinates && selObj != null)
            {
                // Same translation trick as Translate: the unit axis is carried through selRot to
                // get the object-space axis before building the rotation.
                resRot = Matrix.CreateFromAxisAngle((Matrix.CreateTranslation(TransformVector) * selRot).Translation, TransformValue * multiplier);
            }
            else
            {
                resRot = Matrix.CreateFromAxisAngle(TransformVector, TransformValue * multiplier);
            }
            // With XNA's row-vector order, startRot applies first and resRot second, so the turn
            // is about the chosen axis rather than the object's pre-rotated frame; a value of 0.7
            // turns about 40 degrees.
            return startRot * resRot;
        }
        /// <summary>
        /// Reused scratch list; verts is its array form, read in pairs as line segments.
        /// </summary>
        List<VertexPositionColor> vertlist = new List<VertexPositionColor>();
        VertexPositionColor[] verts;
        Effect effect;
        GraphicsDevice graphics;
        /// <summary>
        /// Matrices the pick target was last drawn with, compared in validateColMap to skip
        /// redundant redraws.
        /// </summary>
        Matrix lView, lProj;
        /// <summary>
        /// Off-screen 640x400 pick target; mouse coordinates are scaled from the viewport into it.
        /// </summary>
        RenderTarget2D render;
        /// <summary>
        /// Handle colours double as pick ids, so each must differ from the others and from cBg; the
        /// pick loop tests them in a fixed order and takes the first match.
        /// </summary>
        Color cSel = Color.Yellow;
        Color cBg = new Color(68, 34, 136);
        Color cMoveX = Color.Green;
        Color cMoveY = Color.Blue;
        Color cMoveZ = Color.Red;
        Color cRotX = new Color(20, 150, 20);
        Color cRotY = new Color(20, 20, 255);
        Color cRotZ = new Color(255, 20, 20);
        MouseState ms;
        MouseState msLast;
        KeyboardState ks;
        KeyboardState ksLast;
        Point mouseStart;
        /// <summary>
        /// LoadContent must also run before the first draw, because Draw reads effect
        /// unconditionally once enabled.
        /// </summary>
        public TransformGizmo(GraphicsDevice graphics, float size = .2f)
        {
            this.graphics = graphics;
            Size = size;
            render = new RenderTarget2D(graphics, 640, 400, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            CheckMouseCollision = true;
            msLast = new MouseState();
            ksLast = new KeyboardState();
            OnTransformation += (obj, from, to, start, end) =>
                {
                    Tools.KeyCom.Add(new GizmoEvent(this, obj, from, to, start, end));
                };
        }
        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            effect = content.Load<Effect>("Shaders/Colored");
        }
        /// <summary>
        /// Input snapshots are shifted first so mouseClick, mouseDown and mouseRelease compare this
        /// frame with the previous one.
        /// </summary>
        private void Update(
            Matrix view, Matrix proj,
            Camera3D camera)
        {
            msLast = ms;
            ms = Mouse.GetState();
            ksLast = ks;
            ks = Keyboard.GetState();
            
            // Selection runs even when disabled, so a click can select while nothing is selected,
            // but only while no handle is hovered, so clicking a handle starts a drag instead.
            if (Mode == TransformMode.None)
            {
                if (mouseClick())
                {
                    if (CheckSelection != null)
                    {
                        if (LockSelectionCheck == null || !LockSelectionCheck())
                        {
                            setSelection(CheckSelection());
                        }
                    }
                }
            }
            if (!Enabled)
            { return; }

            //checkMouseCollision
            if (CheckMouseCollision)
            {
                if (LocalCoordinateToggleKey != Keys.None && ks.IsKeyDown(LocalCoordinateToggleKey) && ksLast.IsKeyUp(LocalCoordinateToggleKey))
                {
                    LocalCoordinates = !LocalCoordinates;
                }

                // Brings the pick target up to date with this frame's camera before it is sampled.
                validateColMap(ref view, ref proj, camera);
                if (mouseDown())
                {
                    if (mouseClick())
                    {
                        // The press point is stored on the first frame of the drag; later frames
                        // measure from it.
                        mouseStart = new Point(ms.X,ms.Y);
                    }
                    var currVect = new Vector2(mouseStart.X - ms.X, mouseStart.Y - ms.Y);
                    // Dragging 50 px right and 20 px down gives currVect (-50, -20) and a value of
                    // (50 + 20) / 100 = 0.7; moving left or up makes it negative.
                    TransformValue = (-currVect.X - currVect.Y) / 100f;
                }

                // Hover is re-picked only when the mouse moves and the button is up, so the active
                // handle stays locked during a drag.
                if (ms.X - msLast.X != 0 || ms.Y - msLast.Y != 0)
                {
                    // Scales window coordinates into the target and centres the square: a 1280x800
                    // viewport gives scale 2, so mouse (700, 300) becomes a rectangle at (348,
                    // 148).
                    var mouseClickLoc = new Rectangle((int)((ms.X) / ((float)graphics.Viewport.Width / render.Width) - colSize / 2), (int)((ms.Y) / ((float)graphics.Viewport.Height / render.Height) - colSize / 2), colSize, colSize);
                    TransformMode gotMode = TransformMode.None;
                    // If the square would leave the target, nothing is sampled and Mode keeps its
                    // previous value.
                    if (mouseClickLoc.X >= 0 && mouseClickLoc.Y >= 0 && mouseClickLoc.Right < render.Width && mouseClickLoc.Bottom < render.Height)
                    {
                        if (!mouseDown())
                        {
                            // Reset while hovering so the next drag starts from zero.
                            TransformValue = 0;
                            var cols = new Color[colSize * colSize];
                            render.GetData<Color>(0, mouseClickLoc, cols, 0, cols.Length);
                            // Index -1 reads the centre pixel first, then the square in row order;
                            // the first non-background pixel ends the scan, and an unknown colour
                            // leaves None.
                            for (int i = -1; i < cols.Length; ++i)
                            {
                                //center pixel is most important, so it is checked first
                                var test = cols[i < 0 ? cols.Length / 2 : i];
                                if (test != cBg)
                                {
                                    if (test == cMoveX)
                                    {
                                        gotMode = TransformMode.MoveX;
                                        break;
                                    }
                                    else if (test == cMoveY)
                                    {
                                        gotMode = TransformMode.MoveY;
                                        break;
                                    }
                                    else if (test == cMoveZ)
                                    {
                                        gotMode = TransformMode.MoveZ;
                                        break;
                                    }
                                    else if (test == cRotX)
                                    {
                                        gotMode = TransformMode.RotateX;
                                        break;
                                    }
                                    else if (test == cRotY)
                                    {
                                        gotMode = TransformMode.RotateY;
                                        break;
                                    }
                                    else if (test == cRotZ)
                                    {
                                        gotMode = TransformMode.RotateZ;
                                        break;
                                    }
                                    else
                                    { break; }
                                }
                            }
                            Mode = gotMode;
                        }
                    }
                }
            }
            if (selObj != null)
            {
                if (mouseClick())
                {
                    // Captured on the press frame, which is also the frame mouseStart is set, so
                    // the drag and its undo both start from this state.
                    selPos = ObjGetPos(selObj);
                    selRot = ObjGetRot(selObj);
                }
                if (mouseDown())
                {
                    if (ModeGeneral == TransformMode.Move)
                    {
                        ObjSetPos(selObj, Translate(selPos));
                        // The gizmo follows the object; the Position setter marks it dirty, so the
                        // redraw below rebuilds the pick map around the new spot.
                        Position = ObjGetPos(selObj);
                        validateColMap(ref view, ref proj, camera);
                    }
                    else if (ModeGeneral == TransformMode.Rotate)
                    {
                        ObjSetRot(selObj, Rotate(selRot));
                        if (LocalCoordinates)
                        {
                            // Local axes turn with the object, so the handles must be rebuilt from
                            // its new rotation.
                            dirty = true;
                        }
                        validateColMap(ref view, ref proj, camera);
                    }
                }
                if (mouseRelease() && OnTransformation != null)
                {
                    // A click with no net change raises no event and records no undo step.
                    if (selPos != ObjGetPos(selObj) || selRot != ObjGetRot(selObj))
                    {
                        OnTransformation(selObj, selPos, ObjGetPos(selObj), selRot, ObjGetRot(selObj));
                    }
                }
            }
        }
        bool mouseClick()
        {
            // True only on the frame the button goes from released to pressed.
            return msLast.LeftButton == ButtonState.Released && ms.LeftButton == ButtonState.Pressed;
        }
        bool mouseDown()
        {
            return ms.LeftButton == ButtonState.Pressed;
        }
        bool mouseRelease()
        {
            // True only on the frame the button goes from pressed to released.
            return ms.LeftButton == ButtonState.Released && msLast.LeftButton == ButtonState.Pressed;
        }
        public object SelectedObject
        {
            get
            {
                return selObj;
            }
        }
        /// <summary>
        /// Meant to run once per frame, since Translate and Rotate assume one call per frame;
        /// Update runs before Draw so the drawn gizmo shows this frame's mode and position.
        /// </summary>
        public void UpdateAndDraw(
            ref Matrix view, ref Matrix proj,
            Camera3D camera)
        {
            Update(view, proj, camera);
            Draw(ref view, ref proj, camera);
        }
        private void validateColMap(ref Matrix view, ref Matrix proj, Camera3D cam)
        {
            if (view != lView || proj != lProj || dirty)
            {
                lView = view;
                lProj = proj;
                // Mode is cleared during the pick pass so no handle is drawn in cSel and every
                // pixel keeps its id colour; the setter's dirty flag forces rebuilds both without
                // and then with the highlight.
                var opMode = Mode;
                Mode = TransformMode.None;
                // Bound targets and viewport are saved and restored because SetRenderTarget
                // resizes the viewport to the 640x400 target.
                var targets = graphics.GetRenderTargets();
                var viewport = graphics.Viewport;
                graphics.SetRenderTarget(render);
                // Cleared to the background colour the pick loop skips: MonoGame's release build
                // clears discarded targets to black, not XNA's purple.
                graphics.Clear(cBg);
                Draw(ref view, ref proj, cam);
                graphics.SetRenderTargets(targets);
                graphics.Viewport = viewport;
                Mode = opMode;
            }
        }
        
        private void Draw(ref Matrix view, ref Matrix proj, Camera3D camera)
        {
            // Returns before touching effect, so nothing is drawn and the pick map stays
            // background while nothing is selected.
            if (!Enabled) { return; }
            if (dirty)
            {
                buildVerts(Size);
            }
            var p = Position;
            // Places the gizmo 0.6 units from the camera toward Position, keeping its screen size
            // constant: camera at origin and Position (0, 0, -10) give (0, 0, -0.6). A zero offset
            // stays zero and puts it at the camera.
            if (camera != null)
            {
                p = (camera.Position - Position);
                if (p != Vector3.Zero) { p.Normalize(); }
                p *= .6f;
                p = camera.Position - p;
            }
            effect.Parameters["World"].SetValue(Matrix.CreateTranslation(p));
            effect.Parameters["View"].SetValue(view * Matrix.CreateTranslation(0,0,-.05f));
            effect.Parameters["Projection"].SetValue(proj);
            effect.CurrentTechnique.Passes[0].Apply();
            // Each pair of vertices is one line: 12 arrow vertices plus 3 rings of 52 make 168
            // vertices, or 84 lines.
            graphics.DrawUserPrimitives(
                PrimitiveType.LineList, verts, 0, verts.Length / 2);
        }
        /// <summary>
        /// Shows the pick target at the top-left of the screen for inspecting its colours.
        /// </summary>
        public void DrawDebug(SpriteBatch sb)
        {
            if (sb != null && render != null)
            {
                sb.Begin();
                sb.Draw(render, Vector2.Zero, Color.White);
                sb.End();
            }
        }
        /// <summary>
        /// Undo record holding the press and release state; Undo and Redo write both position and
        /// rotation through the gizmo's Obj delegates as they are at that time.
        /// </summary>
        class GizmoEvent : Tools.IUndoEvent
        {
            private TransformGizmo gizmo;
            private object obj;
            private Vector3 from;
            private Vector3 to;
            private Matrix start;
            private Matrix end;
            public GizmoEvent(TransformGizmo gizmo, object obj, Vector3 from, Vector3 to, Matrix start, Matrix end)
            {
                this.gizmo = gizmo;
                this.obj = obj;
                this.from = from;
                this.to = to;
                this.start = start;
                this.end = end;
            }

            public void Undo()
            {
                gizmo.ObjSetPos(obj, from);
                gizmo.ObjSetRot(obj, start);
            }

            public void Redo()
            {
                gizmo.ObjSetPos(obj, to);
                gizmo.ObjSetRot(obj, end);
            }
        }
        /// <summary>
        /// Same object returns at once; otherwise all four Obj delegates are required, even when
        /// clearing to null, and Enabled follows whether anything is selected.
        /// </summary>
        private void setSelection(object obj)
        {
            if (selObj != obj)
            {
                if (ObjGetPos == null || ObjGetRot == null || ObjSetPos == null || ObjSetRot == null)
                {
                    throw new Exception("To use SetSelection you must specify all Obj delegates");
                }
                else
                {
                    selObj = obj;
                    Enabled = selObj != null;
                    if (Enabled)
                    {
                        Position = ObjGetPos(selObj);
                        if (LocalCoordinates)
                        {
                            dirty = true;
                        }
                    }
                }
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// Colours the active handle cSel, then emits each arrow as a shaft plus one barb; with
        /// size 0.2, X runs from the origin to (0.2, 0, 0) with a barb back to (0.16, 0.0132, 0).
        /// </summary>
        private void buildVerts(float size)
        {
            dirty = false;
            var cX = cMoveX;
            var cY = cMoveY;
            var cZ = cMoveZ;
            var rX = cRotX;
            var rY = cRotY;
            var rZ = cRotZ;
            switch (Mode)
            {
                case TransformMode.MoveX:
                    cX = cSel;
                    break;
                case TransformMode.MoveY:
                    cY = cSel;
                    break;
                case TransformMode.MoveZ:
                    cZ = cSel;
                    break;
                case TransformMode.RotateX:
                    rX = cSel;
                    break;
                case TransformMode.RotateY:
                    rY = cSel;
                    break;
                case TransformMode.RotateZ:
                    rZ = cSel;
                    break;
            }
            vertlist.Clear();
            vertlist.Add(new VertexPositionColor(Vector3.Zero, cX));
            vertlist.Add(new VertexPositionColor(new Vector3(size, 0, 0), cX));
            vertlist.Add(new VertexPositionColor(new Vector3(size, 0, 0), cX));
            vertlist.Add(new VertexPositionColor(new Vector3(size * .8f, size * .066f, 0), cX));

            vertlist.Add(new VertexPositionColor(Vector3.Zero, cY));
            vertlist.Add(new VertexPositionColor(new Vector3(0, size, 0), cY));
            vertlist.Add(new VertexPositionColor(new Vector3(0, size, 0), cY));
            vertlist.Add(new VertexPositionColor(new Vector3(0, size * .8f, size * .066f), cY));

            vertlist.Add(new VertexPositionColor(Vector3.Zero, cZ));
            vertlist.Add(new VertexPositionColor(new Vector3(0, 0, size), cZ));
            vertlist.Add(new VertexPositionColor(new Vector3(0, 0, size), cZ));
            vertlist.Add(new VertexPositionColor(new Vector3(size * .066f, 0, size * .8f), cZ));

            int circleSegments = 26;
            makeCircle(Size, vertlist, rX, Vector3.UnitX, circleSegments);
            makeCircle(Size, vertlist, rY, Vector3.UnitY, circleSegments);
            makeCircle(Size, vertlist, rZ, Vector3.UnitZ, circleSegments);

            verts = vertlist.ToArray();
            // In local mode every vertex is carried through the object's rotation, so arrows and
            // rings turn with it.
            if (LocalCoordinates && selObj != null)
            {
                if (ObjGetRot == null)
                    { throw new Exception("Must use ObjGetRot to be able to use LocalCoordinates"); }
                var rot = ObjGetRot(selObj);
                for (int i = 0; i < verts.Length; ++i)
                {
                    verts[i].Position = (Matrix.CreateTranslation(verts[i].Position) * ObjGetRot(selObj)).Translation;
                }
            }
        }
        /// <summary>
        /// Emits a ring of segments as chords, each step turning by 2 pi / segments, about 0.242
        /// radians for 26.
        /// </summary>
        private void makeCircle(float size, List<VertexPositionColor> verts, Color color, Vector3 dir, int segments=8)
        {
            var ang=0.0f;
            var past = Matrix.CreateFromAxisAngle(dir,ang);
            for (int i=0;i<segments;++i)
            {
                ang = (float)(Math.PI*2/(segments)*(i+1));
                var mat = Matrix.CreateFromAxisAngle(dir,ang);
                // About Z, Forward lies along the axis and would not move, so Up traces the ring
                // instead; about X and Y, Forward stays perpendicular.
                if(dir == Vector3.UnitZ)
                {
                    verts.Add(new VertexPositionColor(past.Up * size, color));
                    verts.Add(new VertexPositionColor(mat.Up * size, color));
                }
                else
                {
                    verts.Add(new VertexPositionColor(past.Forward * size, color));
                    verts.Add(new VertexPositionColor(mat.Forward * size, color));
                }
                // Carrying the previous endpoint makes segments join, and the last step ends at 2
                // pi, closing the ring.
                past = mat;
            }
        }
    }
}
