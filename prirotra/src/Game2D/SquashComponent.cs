/*
 * Detects the parent being pinched between opposite sides. Apply tracks the elapsed time since
 * each of North, South, East and West last touched. When one side touches while its opposite
 * touched less than SquashTime ago, Squash marks the axis, plays a sound if the game window is
 * active and raises OnSquashed. The marks are cleared in every Preframe, so Squashed reports only
 * the latest Apply.
 */
using Microsoft.Xna.Framework;
using System;
using prirotra.Tools;

namespace prirotra.Game2D
{
    public class SquashComponent : physComponent
    {
        /// <summary>
        /// Indexed like dir: 0/1 form the vertical pair and 2/3 the horizontal pair; MaxValue means
        /// never touched, so an opposite side cannot count before it first touches.
        /// </summary>
        private float[] lastCollision = { float.MaxValue, float.MaxValue, float.MaxValue, float.MaxValue };
        private static Direction[] dir = { Direction.North, Direction.South, Direction.East, Direction.West };
        public bool Squashed
        {
            get
            {
                return SquashX >= SquashTime || SquashY >= SquashTime;
            }
        }
        public float SquashX { get; private set; }
        public float SquashY { get; private set; }
        public float SquashTime { get; set; }
        public BoolEvent OnSquashed { get; set; }

        public SquashComponent(physBox parent, BoolEvent onSquashed = null, float squashTime = 1) : base (parent)
        {
            SquashTime = squashTime;
            OnSquashed += onSquashed;
        }

        public override void Preframe(GTime gt)
        {
            SquashX = SquashY = 0;
            base.Preframe(gt);
        }

        public override void Apply(GTime gt)
        {
            for (int i = 0; i < dir.Length; i++)
            {
                if (parent.IsCollidingFrom.HasFlag(dir[i]))
                {
                    lastCollision[i] = 0f;
                    // For example, with SquashTime 1, a North touch now while South last touched
                    // 0.5 ago gives 0.5 < 1 and squashes vertically. Touching both sides in the
                    // same frame gives a difference of 0.
                    if (i < 2 && Math.Abs(lastCollision[0] - lastCollision[1]) < SquashTime) Squash(false);
                    if (i >= 2 && Math.Abs(lastCollision[2] - lastCollision[3]) < SquashTime) Squash(true);
                }
                else
                {
                    // Adding to float.MaxValue leaves it unchanged, so untouched sides stay out of
                    // range.
                    lastCollision[i] += gt.ElapsedFraction;
                }
            }
            base.Apply(gt);
        }

        public void Squash(bool horizontal = true)
        {
            if (horizontal) SquashX = SquashTime; else SquashY = SquashTime;
            if (Screen.Game.IsActive) Audio.Play("deny1", 200);
            if (OnSquashed != null) OnSquashed(horizontal);
        }
    }
}
