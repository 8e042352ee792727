/*
 * Turns a 2D input vector into the parent's velocity each frame, ramping CurrentSpeed up while
 * input lasts and dropping it to zero after a frame without movement. Preframe reads MovePressed
 * and calls Move, which sets a moved flag. Apply then reads that flag to emit a particle at the
 * box's bottom center and play paced footstep sounds.
 */
using System;
using Microsoft.Xna.Framework;
using prirotra.Tools;

namespace prirotra.Game2D
{
    public class MoveXYComponent : physComponent
    {
        /// <summary>
        /// True only if Move ran since the last Preframe. It tells both the next Preframe and Apply
        /// whether movement happened.
        /// </summary>
        private bool moved;
        /// <summary>
        /// Accumulates distance toward the next footstep sound.
        /// </summary>
        private float foot;

        public EventVector2 MovePressed { get; set; }
        public float MaxSpeed { get; set; }
        public float Acceleration { get; set; }
        public float CurrentSpeed { get; set; }
        public bool ForceBinaryMovement { get; set; }
        public float SpeedMultiplier { get; set; } = 1f;
        public Vector2 LastMoveDirection { get; private set; }

        public float FootstepSoundRate { get; set; } = 12f;
        public EventString Sound { get; set; }
        public Emitter2D ParticleEmitter { get; set; }

        public MoveXYComponent(physObj parent, EventVector2 movePressed, float maxSpeed = 1f, float acceleration = 0.05f) : base(parent)
        {
            MaxSpeed = maxSpeed;
            MovePressed = movePressed;
            Acceleration = acceleration;
        }

        public override void Preframe(GTime gt)
        {
            // Reset moved
            if (!moved) CurrentSpeed = 0f;
            // The check above sees last frame's flag, so speed survives only across consecutive
            // moving frames.
            moved = false;
            if (!IsBlocked)
            {
                // Get move
                Vector2 move = Vector2.Zero;
                if (MovePressed != null)
                {
                    move = MovePressed();
                    // With no input, foot is set to FootstepSoundRate, so a step sounds on the
                    // first moving frame whenever SpeedMultiplier is 1.
                    if (move != Vector2.Zero)
                        Move(move);
                    else
                        foot = FootstepSoundRate;
                }
            }
            base.Preframe(gt);
        }

        public void Move(Vector2 move)
        {
            if (move == Vector2.Zero) return;
            if (ForceBinaryMovement)
            {
                // Normalizing makes any nonzero input full length, e.g. (0.3, 0.4) becomes (0.6,
                // 0.8).
                move.Normalize();
            }
            // Zero acceleration means reach MaxSpeed in a single frame.
            float acceleration = Acceleration == 0 ? MaxSpeed : Acceleration;

            // Input is limited to length 1 so a diagonal cannot exceed MaxSpeed.
            if (move.LengthSquared() > 1) move.Normalize();
            // Calc vel
            LastMoveDirection = move;
            // Speed grows by input length, so a partial stick push accelerates more slowly.
            float len = move.Length();
            // With MaxSpeed 1, Acceleration 0.05 and full input, speed goes 0.05, 0.10 and so on,
            // reaching the cap after 20 frames.
            CurrentSpeed = MathHelper.Clamp(CurrentSpeed + len * acceleration * SpeedMultiplier, -MaxSpeed * SpeedMultiplier, MaxSpeed * SpeedMultiplier);
            // This replaces the velocity. A half-length input also halves the velocity it gives.
            parent.Velocity = CurrentSpeed * LastMoveDirection;
            moved = true;
        }

        public override void Apply(GTime gt)
        {
            // No ground check here, so effects fire whenever Move ran this frame.
            if (moved)
            {
                // Set particle
                if (ParticleEmitter != null)
                {
                    AABB myBox = parent.BoundingBox;
                    ParticleEmitter.Trigger(new Vector2(myBox.X + myBox.Width / 2, myBox.Bottom), null);
                }
                // Sound
                if (Sound != null)
                {
                    // Lower multipliers space steps further apart. At 0.5 the rate is 24 and
                    // velocity adds 0.5 per frame, so a step sounds every 48 frames instead of
                    // every 12.
                    float rate = FootstepSoundRate / SpeedMultiplier;
                    foot += parent.Velocity.Length() / MaxSpeed;
                    if (foot >= rate)
                    {
                        // Subtracting the rate rather than resetting to zero keeps the leftover,
                        // so steps stay evenly spaced.
                        foot -= rate;
                        Audio.Play(Sound());
                    }
                }
            }
        }
    }
}
