/*
 * Handles free swimming once the parent's center is below the level returned by GetSurfaceHeight,
 * where NaN means no water. While in water, Preframe turns off the parent's gravity and keeps its
 * own speed vector, built from input acceleration, per-axis damping when an axis has no input,
 * timed swim boosts and a custom gravity; it then adds that vector to the parent's velocity. Apply
 * handles entering and leaving the water through sounds, splash effects and bubbles, comparing
 * IsInWater with the value it stored last frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System;
using prirotra.Tools;
using static prirotra.Tools.Maths;

namespace prirotra.Game2D
{
    public class SwimFreeComponent : physComponent
    {
        public static float MinSpeed = 0.01f;

        /// <summary>
        /// Persists across frames and is damped even out of water; it is added to the parent's
        /// velocity only while swimming.
        /// </summary>
        public Vector2 speed;
        public Vector2 lastInput;

        public EventVector2 MovePressed { get; set; }
        public EventBool SwimPressed { get; set; }

        public float MaxSpeed { get; set; }
        public float Acceleration { get; set; }
        public float Damping { get; set; }
        public float SwimBoost { get; set; }
        public float Gravity { get; set; }
        public EventFloat GetSurfaceHeight { get; set; }
        public EventBool BlockMove { get; set; }
        /// <summary>
        /// Positive Y is downward, so a center Y greater than the surface means submerged.
        /// GetSurfaceHeight is called on every read, without a null check.
        /// </summary>
        public bool IsInWater
        {
            get
            {
                float height = GetSurfaceHeight();
                if (!float.IsNaN(height)) return parent.BoundingBox.Center.Y > height;
                return false;
            }
        }

        public Emitter2D BubbleEmitter { get; set; }

        public float SwimTime { get; set; }
        public float CurrentSwim { get; set; }
        public float SpeedMultiplier { get; set; } = 1f;
        public float SoundMoveRate { get; set; } = 15f;
        public EventString SoundSwim { get; set; }
        public EventString SoundMove { get; set; }
        public EventString SoundAmbient { get; set; }
        public EventString SoundWaterIn { get; set; }
        public EventString SoundWaterOut { get; set; }
        private float moveSound;
        private bool lastInWater;
        private SoundEffectInstance ambient;
        public bool ForceBinaryMovement { get; set; }
        public bool LastMoveRight { get; private set; }
        public Emitter2D SplashInEffect { get; set; }
        public Emitter2D SplashOutEffect { get; set; }
        public bool IsAtSurface { get; private set; }
        private float bubbleRate;
        private float breathRate;

        public SwimFreeComponent(physObj parent, EventVector2 movePressed, EventBool swimPressed, EventFloat getSurfaceHeight, float maxSpeed = 0.5f, float acceleration = 0.02f, float swimBoost = 0.1f, float swimTime = 5f, float damping = 0.02f, float gravity = -0.01f) : base(parent)
        {
            MovePressed = movePressed;
            SwimPressed = swimPressed;
            MaxSpeed = maxSpeed;
            Acceleration = acceleration;
            Damping = damping;
            Gravity = gravity;
            GetSurfaceHeight = getSurfaceHeight;
            SwimBoost = swimBoost;
            SwimTime = swimTime;
        }

        public override void Preframe(GTime gt)
        {
            parent.IgnoreGravity = IsInWater;
            // Uses the previous frame's input. With the default Damping 0.02, 0.5 becomes 0.01,
            // which is not below MinSpeed, and the next frame gives 0.0002, which snaps to 0.
            if (lastInput.X == 0 && speed.X != 0)
            {
                speed.X *= Damping;
                if (Math.Abs(speed.X) < MinSpeed)
                {
                    speed.X = 0;
                }
            }
            if (lastInput.Y == 0 && speed.Y != 0)
            {
                speed.Y *= Damping;
                if (Math.Abs(speed.Y) < MinSpeed)
                {
                    speed.Y = 0;
                }
            }
            // dist is how far the parent's center is below the surface.
            if (!IsBlocked && IsInWater)
            {
                float dist = parent.BoundingBox.Center.Y - GetSurfaceHeight();

                if (MovePressed != null)
                {
                    lastInput = ClampV2(MovePressed(), -1f, 1f);
                    if (lastInput != Vector2.Zero) Move(lastInput);
                }
                // CurrentSwim is a cooldown: a boost sets it to SwimTime, and it counts down by
                // ElapsedFraction until another press is accepted.
                if (CurrentSwim <= 0f)
                {
                    if (SwimPressed())
                    {
                        if (SoundSwim != null) Audio.Play(SoundSwim());
                        CurrentSwim = SwimTime;
                        // A zero velocity cannot be normalized, so the boost then goes
                        // horizontally toward the last faced side.
                        Vector2 dir;
                        // If not moving, swim in last move direction
                        // Else swim in move direction
                        if (parent.Velocity == Vector2.Zero) dir = new Vector2(LastMoveRight ? 1 : -1, 0);
                        else {
                            dir = parent.Velocity;
                            dir.Normalize();
                        }
                        speed += dir * SwimBoost;
                    }
                }
                else
                {
                    CurrentSwim -= gt.ElapsedFraction;
                }
                // Within 3 units below the surface the custom gravity is skipped; the default
                // -0.01 is negative, so deeper down it pulls upward.
                IsAtSurface = dist < 3;
                if (!IsAtSurface)
                    parent.Velocity += new Vector2(0f, Gravity);
                // Upward speed is dropped at the surface, so input and boosts stop pushing higher
                // there.
                if (IsAtSurface && speed.Y < 0)
                {
                    speed.Y = 0;
                }
                parent.Velocity += speed;
            }
            else
            {
                IsAtSurface = false;
            }
            base.Preframe(gt);
        }

        public void Move(Vector2 move)
        {
            // Each axis snaps to ±1 only outside the dead zone; smaller values pass through.
            if (ForceBinaryMovement)
            {
                if (move.X > Input.DeadZoneSticksInner) {
                    move.X = 1f;
                } else if (move.X < -Input.DeadZoneSticksInner) {
                    move.X = -1f;
                }
                if (move.Y > Input.DeadZoneSticksInner) {
                    move.Y = 1f;
                } else if (move.Y < -Input.DeadZoneSticksInner) {
                    move.Y = -1f;
                }
            }

            // Each component is clamped separately to ±MaxSpeed × SpeedMultiplier, so a diagonal
            // can exceed MaxSpeed in length.
            speed = ClampV2(speed + move * Acceleration * SpeedMultiplier, -MaxSpeed * SpeedMultiplier, MaxSpeed * SpeedMultiplier);
            if (move.X != 0) LastMoveRight = move.X > 0;
            if (SoundMove != null)
            {
                // Full diagonal input adds 2 per call, so with rate 15 a sound plays about every 8
                // calls.
                moveSound += Vectors.Manhattan(move);
                if (moveSound >= SoundMoveRate)
                {
                    moveSound -= SoundMoveRate;
                    Audio.Play(SoundMove());
                }
            }
        }

        public override void Apply(GTime gt)
        {
            if (IsInWater)
            {
                if (SoundAmbient != null)
                {
                    // The loop is paused on leaving water and resumed here, and is recreated only
                    // if it is missing or disposed.
                    if (ambient == null || ambient.IsDisposed)
                        ambient = Audio.Play(SoundAmbient(), 0, true);
                    else
                        ambient.Play();
                }
                if (!lastInWater)
                {
                    if (SoundWaterIn != null)
                    {
                        Audio.Play(SoundWaterIn());
                    }
                    if (SplashInEffect != null)
                    {
                        SplashInEffect.Trigger(new Vector2(parent.BoundingBox.Center.X, GetSurfaceHeight()), null);
                    }
                }
                // Both timers advance only while in water and keep their values outside it.
                bubbleRate += gt.ElapsedFraction;
                breathRate += gt.ElapsedFraction;
                // Bubbles come only in the first 40 of each 120-long breathRate cycle. bubbleRate
                // keeps growing during the rest, so with ElapsedFraction 1 it reaches 100 by the
                // wrap and then emits on five frames in a row.
                if (breathRate < 40f && bubbleRate >= 20f)
                {
                    BubbleEmitter.Trigger(parent.Position, null);
                    bubbleRate -= 20f;
                }
                if (breathRate >= 120) breathRate -= 120f;
            } else if (lastInWater)
            {
                if (ambient != null && ambient.State == SoundState.Playing)
                    ambient.Pause();
                if (SoundWaterOut != null)
                    Audio.Play(SoundWaterOut());
                if (SplashOutEffect != null)
                {
                    SplashOutEffect.Trigger(parent.BoundingBox.Center, null);
                }
            }
            // Stored last, so the enter and exit branches fire once per transition.
            lastInWater = IsInWater;
        }
    }
}
