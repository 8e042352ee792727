namespace prirotra.Game3D
{
    /// <summary>
    /// Drives a Camera3D. Assigning it to Camera3D.Controller sets Camera and calls
    /// UpdateFromCamera, which the camera calls again whenever its view is set from outside.
    /// </summary>
    public abstract class Camera3DController
    {
        public Camera3D Camera { get; set; }
        public CameraLookMode LookMode { get; set; }

        /// <summary>
        /// Called by the camera's frame once per update, before the camera updates: true while
        /// the mouse steers the view, so the frame holds it at the centre and reports its movement
        /// in Input.MouseDelta.
        /// </summary>
        public virtual bool CheckCenterMouse()
        {
            return false;
        }

        public abstract void Update(GTime gt);

        /// <summary>
        /// Picks up a position or rotation the camera was given from outside.
        /// </summary>
        public virtual void UpdateFromCamera() { }
    }
}
