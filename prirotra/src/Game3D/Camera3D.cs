/*
 * Keeps a perspective camera's position, rotation and lens settings, and derives view, projection,
 * view-projection, frustum and a screen-center ray from them on demand. Setters only raise flags
 * marking which derived values are stale, and each Get method rebuilds its value on the first read
 * after a change, so several properties can change in a frame for the cost of one rebuild. During
 * Update an optional controller moves the camera, and a renderer created on first draw shows debug
 * helpers. The Frame's viewport supplies the aspect ratio, screen projection and picking rays, and
 * position changes also refresh the audio listener and emitter.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Game3D
{
    public class Camera3D
    {
        /// <summary>
        /// The translation row (M41..M43) is the only place Position is stored; GetView rebuilds
        /// the rest of this matrix from rotation and that row.
        /// </summary>
        private Matrix world;
        private Matrix view;
        private Matrix proj;
        private Matrix viewProj;
        private Matrix rotation;
        private float aspect = (float)16 / 9;
        private float fov;
        private float nearClip;
        private float farClip;
        private BoundingFrustum frustum;
        /// <summary>
        /// Each flag marks one cached value as stale; the matching Get method clears it after
        /// rebuilding, and setters raise every flag that depends on what they changed.
        /// </summary>
        private bool dirtyProj = true;
        private bool dirtyWorldView = true;
        private bool dirtyFrustum = true;
        private bool dirtyViewProj = true;
        private bool dirtyCenterRay = true;
        private Ray mouseRay;
        private Ray centerRay;
        /// <summary>
        /// Position captured at the start of Update, before the controller moves the camera.
        /// </summary>
        protected Vector3 posLast;
        private Camera3DController controller;
        private Camera3DRenderer renderer;
        private Frame frame;
        /// <summary>
        /// Displacement over the current update, not per second: moving from (0,0,0) to (0,0,0.5)
        /// in one update gives a velocity of (0,0,0.5).
        /// </summary>
        public Vector3 Velocity { get { return Position - posLast; } }
        public string Name { get; set; }
        /// <summary>
        /// Only the upper-left 3x3 block is compared, so a value that differs only in its
        /// translation row or last column is ignored and no flags change.
        /// </summary>
        public Matrix Rotation { get { return rotation; } set { if (value.M11 != rotation.M11 || value.M12 != rotation.M12 || value.M13 != rotation.M13 || value.M21 != rotation.M21 || value.M22 != rotation.M22 || value.M23 != rotation.M23 ||
                                                                    value.M31 != rotation.M31 || value.M32 != rotation.M32 || value.M33 != rotation.M33) { rotation = value; dirtyWorldView = dirtyViewProj = dirtyFrustum = dirtyCenterRay = true; } } }
        /// <summary>
        /// Writes the translation row directly and skips the update when all three coordinates are
        /// unchanged.
        /// </summary>
        public Vector3 Position { get { return new Vector3(world.M41, world.M42, world.M43); } set { if (world.M41 != value.X || world.M42 != value.Y || world.M43 != value.Z) { world.M41 = value.X; world.M42 = value.Y; world.M43 = value.Z; updateAudioPositions();  dirtyWorldView = dirtyViewProj = dirtyFrustum = dirtyCenterRay = true; } } }
        /// <summary>
        /// Assigning a new controller binds it back to this camera and lets it read the current
        /// pose before its first Update.
        /// </summary>
        public Camera3DController Controller { get { return controller; } set { if (value != controller) { controller = value; if (controller != null) { controller.Camera = this; controller.UpdateFromCamera(); } } } }
        /// <summary>
        /// Casts before dividing so a 1280x720 viewport gives 1.777 rather than the integer 1.
        /// </summary>
        public Frame Frame { get { return frame; } set { frame = value; Aspect = (float)frame.Viewport.Width / frame.Viewport.Height; } }
        public float FOV { get { return fov; } set { if (value != fov) { fov = value; dirtyProj = dirtyViewProj = dirtyFrustum = dirtyCenterRay = true; } } }
        public float NearClip { get { return nearClip; } set { if (value != nearClip) { nearClip = value; dirtyProj = dirtyViewProj = dirtyFrustum = dirtyCenterRay = true; } } }
        public float FarClip { get { return farClip; } set { if (value != farClip) { farClip = value; dirtyProj = dirtyViewProj = dirtyFrustum = dirtyCenterRay = true; } } }
        public float Aspect { get { return aspect; } set { if (value != aspect) { aspect = value; dirtyProj = dirtyViewProj = dirtyFrustum = dirtyCenterRay = true; } } }

        public Camera3D(float fov = 1.37f, float nearClip = .01f, float farClip = 10000f)
        {
            this.fov = fov;
            this.aspect = aspect;
            this.nearClip = nearClip;
            this.farClip = farClip;
            // The world matrix starts as identity, which puts the camera at the origin with no
            // rotation.
            world = rotation = Matrix.Identity;
            frustum = new BoundingFrustum(Matrix.Identity);
            AudioListener = new AudioListener();
            AudioEmitter = new AudioEmitter();
        }

        /// <summary>
        /// The controller runs first so Velocity covers its movement; the renderer is only updated
        /// once DrawHelper has created it.
        /// </summary>
        public virtual void Update(GTime gt)
        {
            posLast = Position;
            if (controller != null)
                controller.Update(gt);

            if (renderer != null)
                renderer.Update();

            Ward.Watch("Camera3D.Position", Position.ToString());
            Ward.Watch("Camera3D.LinearVelocity", Velocity.Length(), 0, 1f);
        }
        
        /// <summary>
        /// Creates the renderer on the first call; an absent selection is passed on as
        /// Rectangle.Empty.
        /// </summary>
        public virtual void DrawHelper(ref Matrix view, ref Matrix projection, bool mouseRay = true, bool centerRay = true, Texture2D projectedSceneRenderTarget = null, Rectangle? selection = null, float frustumLengthOverride = 0)
        {
            if (renderer == null)
                renderer = new Camera3DRenderer(this);

            renderer.FrustumLengthOverride = frustumLengthOverride;
            renderer.SetSelectionBox(selection.HasValue? selection.Value : Rectangle.Empty);
            renderer.Draw(ref view, ref projection, mouseRay, centerRay, projectedSceneRenderTarget);
        }

        /// <summary>
        /// Calling GetView rebuilds world as a side effect, so the returned matrix includes any
        /// pending rotation change.
        /// </summary>
        public Matrix GetWorld()
        {
            if (dirtyWorldView)
                GetView();

            return world;
        }

        public Matrix GetProjection()
        {
            if (dirtyProj)
            {
                dirtyProj = false;
                proj = Matrix.CreatePerspectiveFieldOfView(fov, aspect, nearClip, farClip);
            }
            return proj;
        }

        /// <summary>
        /// Builds world as rotation followed by translation (XNA row vectors), and the view is its
        /// inverse; a new view also marks the frustum stale.
        /// </summary>
        public Matrix GetView()
        {
            if (dirtyWorldView)
            {
                // The world matrix is built from the camera's rotation and its position.
                // Through trial and error I determined that multiplying it in the opposite order used to calculate the view seems to work as well and is much faster
                dirtyWorldView = false;
                Vector3 pos = Position;
                Matrix.CreateTranslation(ref pos, out world);
                Matrix.Multiply(ref rotation, ref world, out world);

                view = Matrix.Invert(world);
                dirtyFrustum = true; // viewProj frustum must be recalculated
            }
            return view; 
        }

        public Matrix GetViewProjection()
        {
            if (dirtyViewProj)
            {
                viewProj = GetView() * GetProjection();
                dirtyViewProj = false;
            }
            return viewProj;
        }

        /// <summary>
        /// Splits an arbitrary view matrix back into Position and Rotation by inverting it into a
        /// world matrix, then tells the controller so it does not overwrite the new pose.
        /// </summary>
        public void SetView(Matrix view)
        {
            this.view = view;
            Matrix inverse = Matrix.Invert(view);
            Position = new Vector3(inverse.M41, inverse.M42, inverse.M43);
            // Multiplying by the negative translation strips the position out of the inverse,
            // leaving only the rotation part.
            Rotation = inverse * Matrix.CreateTranslation(-Position);
            if (controller != null)
                controller.UpdateFromCamera();
        }

        /// <summary>
        /// Reuses one BoundingFrustum instance, so callers that keep the returned object see later
        /// updates to it.
        /// </summary>
        public BoundingFrustum GetBoundingFrustum()
        {
            if (dirtyFrustum)
            {
                frustum.Matrix = GetViewProjection();
                dirtyFrustum = false;
            }
            return frustum;
        }

        public AudioListener AudioListener { get; private set; }
        public AudioEmitter AudioEmitter { get; private set; }

        /// <summary>
        /// Listener and emitter both take the camera's pose, using the forward and up vectors of
        /// the current view matrix.
        /// </summary>
        private void updateAudioPositions()
        {
            Matrix v = GetView();
            AudioListener.Position = Position;
            AudioListener.Forward = v.Forward;
            AudioListener.Up = v.Up;
            AudioListener.Velocity = Velocity;

            AudioEmitter.Position = Position;
            AudioEmitter.Forward = v.Forward;
            AudioEmitter.Up = v.Up;
            AudioEmitter.Velocity = Velocity;
        }

        public void LookAt(Vector3 point) { LookAt(point, Position); }

        /// <summary>
        /// Uses +Z as the up vector, so the scene is treated as Z-up.
        /// </summary>
        public void LookAt(Vector3 point, Vector3 position)
        {
            SetView(Matrix.CreateLookAt(position, point, Vector3.UnitZ));
        }

        public Vector3 Project(Vector3 worldPos)
        {
            return frame.Viewport.Project(worldPos, GetProjection(), GetView(), Matrix.Identity);
        }

        public Vector3 UnProject(Vector3 screenPos)
        {
            return frame.Viewport.Unproject(screenPos, GetProjection(), GetView(), Matrix.Identity);
        }

        /// <summary>
        /// Recomputed on every call because the mouse moves; unprojects depth 0 (near plane) and
        /// depth 1 (far plane) and normalises the difference into a direction.
        /// </summary>
        public Ray GetMouseRay()
        {
            Vector2 mouse = new Vector2((float)Input.MousePos.X, (float)Input.MousePos.Y);
            Vector3 nearPoint = frame.Viewport.Unproject(new Vector3(mouse, 0f), GetProjection(), GetView(), Matrix.Identity);
            Vector3 farPoint = frame.Viewport.Unproject(new Vector3(mouse, 1f), GetProjection(), GetView(), Matrix.Identity);
            return new Ray(nearPoint, Vector3.Normalize(farPoint - nearPoint));
        }

        /// <summary>
        /// Cached, because the viewport center only moves when the camera or projection changes.
        /// </summary>
        public virtual Ray GetCenterRay()
        {
            if (dirtyCenterRay)
            {
                // Adds the viewport's X and Y because Unproject expects screen coordinates, which
                // include the viewport's offset.
                Vector2 mouse = new Vector2(frame.Viewport.X + (frame.Viewport.Width / 2), frame.Viewport.Y + (frame.Viewport.Height / 2));
                Vector3 nearPoint = frame.Viewport.Unproject(new Vector3(mouse, 0f), GetProjection(), GetView(), Matrix.Identity);
                Vector3 farPoint = frame.Viewport.Unproject(new Vector3(mouse, 1f), GetProjection(), GetView(), Matrix.Identity);
                centerRay = new Ray(nearPoint, Vector3.Normalize(farPoint - nearPoint));
                dirtyCenterRay = false;
            }
            return centerRay;
        }

        /// <summary>
        /// Builds a frustum covering only the screen rectangle by rescaling and shifting the
        /// projection so the rectangle fills clip space, for example in box selection.
        /// </summary>
        public BoundingFrustum UnprojectRectangle(Rectangle source)
        {
            Vector2 sc = new Vector2(source.Center.X, source.Center.Y);
            Matrix unsizedProjection = GetProjection();
            Viewport viewport = frame.Viewport;
            // With a 1280-wide viewport and a 320-wide source the ratio is 0.25, so M11 is
            // multiplied by 4 and the rectangle spans the full clip width.
            unsizedProjection.M11 /= (float)source.Width / viewport.Width;
            unsizedProjection.M22 /= (float)source.Height / viewport.Height;
            // Shifts clip space so the rectangle's center maps to zero: a center at x=960 gives
            // (960-640)/160 = 2; Y is negated because screen Y points down.
            unsizedProjection.M31 = (sc.X - viewport.Width / 2f) / (source.Width / 2f);
            unsizedProjection.M32 = -(sc.Y - viewport.Height / 2f) / (source.Height / 2f);
            return new BoundingFrustum(GetView() * unsizedProjection);
        }
        public override string ToString() { return string.Format("Camera: {0} Pos: {1} Controller: {2}", Name != null ? Name : "", Position, Controller != null ? Controller.GetType().Name : ""); }
    }
}
