using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    /// <summary>
    /// A Line that works out its length and rotation once and keeps them until Start or End is
    /// set. Pool holds spare lines for the splines.
    /// </summary>
    public class LineCached : Line
    {
        public static Pool<LineCached> Pool { get; } = new Pool<LineCached>();

        private Vector2 start, end;
        private float length, rotation;
        private bool dirtyLength = true, dirtyRotation = true;

        public override Vector2 Start
        {
            get { return start; }
            set { start = value; dirtyLength = dirtyRotation = true; }
        }

        public override Vector2 End
        {
            get { return end; }
            set { end = value; dirtyLength = dirtyRotation = true; }
        }

        public override float Length()
        {
            if (dirtyLength)
            {
                length = base.Length();
                dirtyLength = false;
            }
            return length;
        }

        public override float RotationRadians()
        {
            if (dirtyRotation)
            {
                rotation = base.RotationRadians();
                dirtyRotation = false;
            }
            return rotation;
        }
    }
}
