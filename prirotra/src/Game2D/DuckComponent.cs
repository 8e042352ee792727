/*
 * Shrinks the parent box vertically while the duck input is held and restores it otherwise. It
 * also slows an attached MoveXComponent and shifts an optional sprite offset. Preframe decides
 * each frame: a true Block forces an unduck, and otherwise ducking needs DuckPressed to return
 * true with SafeCounter below SafeFrames. Duck and Unduck return early when already in the target
 * state, so the size change is never applied twice.
 */
using Microsoft.Xna.Framework;
using prirotra.Tools;

namespace prirotra.Game2D
{
    public class DuckComponent : physComponent
    {
        private physBox pBox;
        private SpritesheetSelector sprite;

        public EventBool DuckPressed { get; set; }
        public float SizeChange { get; set; }
        public EventBool Block { get; set; }
        public bool IsDucking { get; private set; }
        public MoveXComponent Move { get; set; }
        public float SpeedMultiplier { get; set; }
        public int SafeFrames { get; set; } = 2;
        public int SafeCounter { get; private set; }

        public DuckComponent(physBox parent, int sizeDecrease, EventBool duckPressed, MoveXComponent move = null, float speedMultiplier = 0.5f, SpritesheetSelector spriteParent = null) : base(parent)
        {
            pBox = parent;
            SizeChange = sizeDecrease;
            DuckPressed = duckPressed;
            sprite = spriteParent;
            Move = move;
            SpeedMultiplier = speedMultiplier;
        }

        public override void Preframe(GTime gt)
        {
            // A null Block never blocks; when blocked, only an existing duck is undone.
            if (Block == null || !Block())
            {
                if (SafeCounter < SafeFrames && DuckPressed != null && DuckPressed())
                {
                    if (!IsDucking)
                        Duck();
                }
                else
                    Unduck();
            }
            else
                if (IsDucking)
                    Unduck();
            base.Preframe(gt);
        }

        public void Duck()
        {
            if (IsDucking) return;
            // The change has negative Y, so Size shrinks by SizeChange and Position moves down by
            // the same amount, keeping the bottom edge fixed; e.g. height 20 with SizeChange 8
            // gives height 12 and Y increased by 8.
            Vector2 change = new Vector2(0, -SizeChange);
            IsDucking = true;
            pBox.Size = pBox.Size + change;
            pBox.Position = pBox.Position - change;
            if (Move != null) Move.SpeedMultiplier = SpeedMultiplier;
            if (sprite != null) sprite.Offset = change;
        }

        public void Unduck()
        {
            if (!IsDucking) return;
            Vector2 change = new Vector2(0, -SizeChange);
            IsDucking = false;
            pBox.Size = pBox.Size - change;
            pBox.Position = pBox.Position + change;
            // Resets to 1 rather than to an earlier value, overwriting any multiplier another
            // component set on the same MoveXComponent.
            if (Move != null) Move.SpeedMultiplier = 1f;
            if (sprite != null) sprite.Offset = Vector2.Zero;
        }

        private bool parentCollision(physObj target, ref float velocity, Direction solveDirection, bool XY)
        {
            if (solveDirection == Direction.North)
            {
                SafeCounter = 1;
            }
            return true;
        }
    }
}
