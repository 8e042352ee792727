/*
 * Raises the speed multiplier of an attached MoveXComponent while the sprint input is held. Its
 * Preframe follows the same Block and press logic as DuckComponent, with Duck and Unduck starting
 * and stopping the sprint.
 */
using Microsoft.Xna.Framework;
using prirotra.Tools;

namespace prirotra.Game2D
{
    public class SprintComponent : physComponent
    {
        private physBox pBox;

        public EventBool SprintPressed { get; set; }
        public EventBool Block { get; set; }
        public bool IsSprinting { get; private set; }
        public MoveXComponent Move { get; set; }
        public float SpeedMultiplier { get; set; }

        public SprintComponent(physBox parent, EventBool sprintPressed, MoveXComponent move = null, float speedMultiplier = 1.2f) : base(parent)
        {
            pBox = parent;
            SprintPressed = sprintPressed;
            Move = move;
            SpeedMultiplier = speedMultiplier;
        }

        public override void Preframe(GTime gt)
        {
            if (Block == null || !Block())
            {
                if (SprintPressed != null && SprintPressed())
                {
                    if (!IsSprinting)
                        Duck();
                }
                else
                    Unduck();
            }
            else
            if (IsSprinting)
                Unduck();
            base.Preframe(gt);
        }

        /// <summary>
        /// Both this and DuckComponent write Move.SpeedMultiplier, so when they share one
        /// MoveXComponent, whichever writes last in a frame decides the speed; Unduck here always
        /// writes 1.
        /// </summary>
        public void Duck()
        {
            if (IsSprinting) return;
            IsSprinting = true;
            if (Move != null) Move.SpeedMultiplier = SpeedMultiplier;
        }

        public void Unduck()
        {
            if (!IsSprinting) return;
            IsSprinting = false;
            if (Move != null) Move.SpeedMultiplier = 1f;
        }
    }
}
