/*
 * Drives the parent's horizontal velocity from a move input clamped to [-1, 1]. Move accelerates
 * CurrentSpeed toward ±MaxSpeed scaled by SpeedMultiplier, which Duck and Sprint components
 * change. Apply emits particles and paced footstep sounds while the parent moved and is touching
 * ground from the South.
 */
using System;
using Microsoft.Xna.Framework;
using prirotra.Tools;

namespace prirotra.Game2D
{
    public class MoveXComponent : physComponent
    {
        /// <summary>
        /// Set by Move and read and cleared in the next Preframe, so a Move called from outside
        /// also counts.
        /// </summary>
        private bool moved;
        private float foot;

        public EventFloat MovePressed { get; set; }
        public float MaxSpeed { get; set; }
        public float Acceleration { get; set; }
        public float CurrentSpeed { get; set; }
        public bool ForceBinaryMovement { get; set; }
        public float SpeedMultiplier { get; set; } = 1f;
        public bool LastMoveRight { get; private set; }
        public bool InstantDirectionChange { get; set; } = true;


        public float FootstepSoundRate { get; set; } = 12f;
        public EventString Sound { get; set; }
        public Emitter2D ParticleEmitter { get; set; }

        public MoveXComponent(physObj parent, EventFloat movePressed, float maxSpeed = 1f, float acceleration = 0.05f) : base(parent)
        {
            MaxSpeed = maxSpeed;
            MovePressed = movePressed;
            Acceleration = acceleration;
        }

        /// <summary>
        /// If Move was not called since the last Preframe, speed restarts from zero.
        /// </summary>
        public override void Preframe(GTime gt)
        {
            // Reset moved
            if(!moved) CurrentSpeed = 0f;
            moved = false;
            if (!IsBlocked)
            {
                // Get move
                float move = 0f;
                if (MovePressed != null)
                {
                    move = MovePressed();
                    move = MathHelper.Clamp(move, -1f, 1f);
                    if (move != 0)
                        Move(move);
                    else
                        foot = FootstepSoundRate;
                }
            }
            base.Preframe(gt);
        }

        public void Move(float move)
        {
            if (ForceBinaryMovement)
            {
                // Values inside the dead zone are passed through unchanged, not set to zero.
                if (move > Input.DeadZoneSticksInner) {
                    move = 1f;
                } else if (move < -Input.DeadZoneSticksInner) {
                    move = -1f;
                }
            }
            // An Acceleration of zero means full speed in a single step.
            float acceleration = Acceleration == 0 ? MaxSpeed : Acceleration;

            // Vel reset on swap direction
            if (InstantDirectionChange) {
                // For example, holding left at speed 0.6 and then pressing right restarts from 0
                // instead of decelerating through zero.
                if (move > 0 && CurrentSpeed < 0 || move < 0 && CurrentSpeed > 0)
                {
                    CurrentSpeed = 0;
                }
            }

            // Calc vel
            CurrentSpeed = MathHelper.Clamp(CurrentSpeed + move * acceleration * SpeedMultiplier, -MaxSpeed * SpeedMultiplier, MaxSpeed * SpeedMultiplier);
            // From 0 with acceleration 0.05, MaxSpeed 1 and multiplier 1, full input reaches 1
            // after 20 calls; with multiplier 0.5 it rises 0.025 per call to a cap of 0.5.
            if (move != 0)
            {
                // Set our final velocity
                parent.Velocity = new Vector2(CurrentSpeed, parent.Velocity.Y);
                LastMoveRight = move > 0;
            }
            moved = true;
        }

        public override void Apply(GTime gt)
        {
            if(moved && parent.IsCollidingFrom.HasFlag(Direction.South))
            {
                // Set particle
                if (ParticleEmitter != null)
                {
                    AABB myBox = parent.BoundingBox;
                    ParticleEmitter.Trigger(new Vector2(myBox.X + myBox.Width / 2, myBox.Bottom), null);
                }
                if (Sound != null)
                {
                    // At full speed and multiplier 1, foot gains 1 per Apply and a step plays
                    // every 12 frames; at multiplier 0.5 the speed fraction is 0.5 and the rate
                    // 24, so once every 48 frames. Preframe sets foot to FootstepSoundRate when
                    // there is no input, so at multiplier 1 the first grounded moving Apply plays
                    // at once.
                    float rate = FootstepSoundRate / SpeedMultiplier;
                    foot += Math.Abs(parent.Velocity.X / MaxSpeed);
                    if (foot >= rate)
                    {
                        foot -= rate;
                        Audio.Play(Sound());
                    }
                }
            }
        }
    }
}
