/*
 * Makes the parent jump with some leeway after leaving the ground. Each collision resolved from
 * North refills SafeCounter to SafeFrames, and each Preframe decrements it. A jump is allowed
 * while it is positive or while ForceAllowJump returns true. Holding JumpBoost while moving upward
 * adds VelocityBoost every frame.
 */
using Microsoft.Xna.Framework;
using prirotra.Tools;

namespace prirotra.Game2D
{
    public class JumpComponent : physComponent
    {
        public EventBool JumpPressed { get; set; }
        public EventBool JumpBoost { get; set; }
        public EventBool ForceAllowJump { get; set; }
        public EventVoid OnJump { get; set; }
        public Emitter2D ParticleEmitter { get; set; }
        public EventString Sound { get; set; }
        public float Velocity { get; set; }
        public float VelocityBoost { get; set; }
        public int SafeFrames { get; set; } = 5;
        /// <summary>
        /// Counts down once per Preframe and goes negative in the air; a landing is detected by it
        /// being zero or less.
        /// </summary>
        public int SafeCounter { get; private set; }

        public JumpComponent(physObj parent, float velocity, EventBool PressJump, Emitter2D particleEmitter = null) : base(parent)
        {
            Velocity = velocity;
            JumpPressed = PressJump;
            parent.OnCollision += parentCollision;
            ParticleEmitter = particleEmitter;
        }

        public override void Preframe(GTime gt)
        {
            if (!IsBlocked)
            {
                // The second if has no braces of its own and is the body of this one, so the press
                // is checked only when a jump is allowed; the boost check below runs either way.
                if (SafeCounter > 0 || (ForceAllowJump != null && ForceAllowJump()))
                if (JumpPressed != null && JumpPressed())
                {
                    Jump();
                }
                if (JumpBoost != null && JumpBoost() && parent.Velocity.Y < 0)
                {
                    ApplyBoost();
                }
            }
            // Runs after the jump check, so a refill of 5 allows jumping for about 5 more Preframe
            // calls after the last North collision.
            SafeCounter--;
            base.Preframe(gt);
        }

        public void Jump()
        {
            parent.Velocity = new Vector2(parent.Velocity.X, Velocity);
            // Zeroing the counter stops a second jump during the remaining grace frames.
            SafeCounter = 0;
            if (ParticleEmitter != null)
            {
                AABB myBox = parent.BoundingBox;
                ParticleEmitter.Trigger(new Vector2(myBox.X + myBox.Width / 2, myBox.Bottom), null);
            }
            if (OnJump != null) OnJump();
            if (Sound != null) Audio.Play(Sound());
        }

        public void ApplyBoost()
        {
            parent.Velocity += new Vector2(0f, VelocityBoost);
        }

        private bool parentCollision(physObj target, ref float velocity, Direction solveDirection, bool XY)
        {
            // Emits landing particles only when the counter was already used up, i.e. not while
            // standing on ground every frame.
            if (solveDirection == Direction.North)
            {
                // If wasnt safe before, emit
                if (SafeCounter <= 0 && ParticleEmitter != null)
                {
                    AABB myBox = parent.BoundingBox;
                    ParticleEmitter.Trigger(new Vector2(myBox.X + myBox.Width / 2, myBox.Bottom), null);
                }
                SafeCounter = SafeFrames;
            }
            return true;
        }
    }
}
