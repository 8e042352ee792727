using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using prirotra.Tools;

namespace prirotra.Game3D
{
    /// <summary>
    /// Free flight about the camera's own axes, like a plane: the mouse turns (yaw and pitch) while
    /// looking, Q and E roll, WASD or the pad moves along the view, Space and C rise and sink.
    /// Looking follows LookMode on the right mouse button, for the keyboard player only.
    /// </summary>
    public class CamPlanefly : Camera3DController
    {
        private static InputScheme<CameraActions> scheme;
        private InputScheme<CameraActions>.InputMap input;
        private PlayerIndexExt index;
        private bool looking;

        /// <summary> Units per second. </summary>
        public float Speed { get; set; } = 10f;
        /// <summary> Radians per pixel of mouse movement. </summary>
        public float LookSpeed { get; set; } = .004f;
        /// <summary> Radians per second. </summary>
        public float RollSpeed { get; set; } = 1.5f;

        public CamPlanefly(PlayerIndexExt index)
        {
            if (scheme == null)
            {
                scheme = new InputScheme<CameraActions>();
                scheme.AddMapping(CameraActions.Move, InputVector.WASD);
                scheme.AddMapping(CameraActions.Move, InputVector.DPad);
                scheme.AddMapping(CameraActions.MoveUp, Keys.Space);
                scheme.AddMapping(CameraActions.MoveUp, PadKeys.A);
                scheme.AddMapping(CameraActions.MoveDown, Keys.C);
                scheme.AddMapping(CameraActions.MoveDown, PadKeys.B);
                scheme.AddMapping(CameraActions.RollLeft, Keys.Q);
                scheme.AddMapping(CameraActions.RollLeft, PadKeys.X);
                scheme.AddMapping(CameraActions.RollRight, Keys.E);
                scheme.AddMapping(CameraActions.RollRight, PadKeys.Y);
            }
            this.index = index;
            input = scheme.CreateInput(index);
        }

        public override bool CheckCenterMouse()
        {
            if (index != PlayerIndexExt.All && index != PlayerIndexExt.Keyboard)
                return looking = false;
            if (LookMode == CameraLookMode.AlwaysOn)
                looking = true;
            else if (LookMode == CameraLookMode.Toggle)
                looking ^= Input.KeyPressed(MouseKeys.Right);
            else
                looking = Input.KeyDown(MouseKeys.Right);
            return looking;
        }

        public override void Update(GTime gt)
        {
            float sec = gt.ElapsedSec;
            Matrix rot = Camera.Rotation;
            // The turns are about the camera's own axes (X right, Y up, Z back), so they multiply
            // in front of its rotation.
            if (looking)
            {
                Point2 d = Input.MouseDelta;
                rot = Matrix.CreateRotationX(-d.Y * LookSpeed) * Matrix.CreateRotationY(-d.X * LookSpeed) * rot;
            }
            float roll = (input[CameraActions.RollLeft].KeyDown() ? 1 : 0) - (input[CameraActions.RollRight].KeyDown() ? 1 : 0);
            rot = Matrix.CreateRotationZ(roll * RollSpeed * sec) * rot;
            // Renormalised so the many small turns do not skew the axes.
            Camera.Rotation = rot = Matrix.CreateFromQuaternion(Quaternion.Normalize(Quaternion.CreateFromRotationMatrix(rot)));

            // WASD counts y down the screen, a pad's stick up: both end with forward as -y.
            Vector2 move = input[CameraActions.Move].KeyValue();
            if (PlayerIndexExtended.IsGamepad(index))
                move = move.InvertY();
            float rise = (input[CameraActions.MoveUp].KeyDown() ? 1 : 0) - (input[CameraActions.MoveDown].KeyDown() ? 1 : 0);
            Vector3 dir = rot.Right * move.X - rot.Forward * move.Y + rot.Up * rise;
            if (dir != Vector3.Zero)
                Camera.Position += dir * Speed * sec;
        }
    }
}
