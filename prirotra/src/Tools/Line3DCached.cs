using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    /// <summary>
    /// A Line3D that works out its length and squared length once and keeps them until Start or
    /// End is set. Pool holds spare lines for the 3D splines.
    /// </summary>
    public class Line3DCached : Line3D
    {
        public static Pool<Line3DCached> Pool { get; } = new Pool<Line3DCached>();

        private float length, lengthSquared;
        private bool dirtyLength = true, dirtyLengthSquared = true;

        public override Vector3 Start
        {
            get { return base.Start; }
            set { base.Start = value; dirtyLength = dirtyLengthSquared = true; }
        }

        public override Vector3 End
        {
            get { return base.End; }
            set { base.End = value; dirtyLength = dirtyLengthSquared = true; }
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

        public override float LengthSquared()
        {
            if (dirtyLengthSquared)
            {
                lengthSquared = base.LengthSquared();
                dirtyLengthSquared = false;
            }
            return lengthSquared;
        }
    }
}
