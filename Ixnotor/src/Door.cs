/*
 * A door that opens when a player touches it while it is unlocked, and closes again once that
 * player leaves a zone three door-widths wide. Collisions set Opening and the opener. Update steps
 * ClosedAmount toward 1 or 0, resizes the physics body to match and plays a sound at each end.
 * SetOgmoProperties must run before Update or Draw, because both read the boxes it captures.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using prirotra;
using prirotra.Game2D;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Ixnotor
{
    class Door : Entity
    {
        public string Name { get; set; }
        public bool Opening = false;
        /// <summary>
        /// ClosedAmount stays within 0 to 1, and at 1 the body is zero pixels tall.
        /// </summary>
        public float ClosedAmount = 0f;

        public bool Locked { get; set; }

        /// <summary>
        /// actuSize is the box as placed; fullSize is that box widened by one width on each side,
        /// the area the opener must stay in.
        /// </summary>
        AABB actuSize;
        AABB fullSize;

        /// <summary>
        /// Set before Opening becomes true, and read only while it is true.
        /// </summary>
        Player opener;

        public Door(string name, bool locked)
            : base(true, 96, 96, true, true)
        {
            Name = name;
            Locked = locked;

            (PhysBody as physObj).OnCollision += new CollisionEvent(onCollision);
        }

        SoundEffectInstance sfxOpening;

        /// <summary>
        /// Always returns true. A locked door plays its sound on every contact with any object; an
        /// unlocked door reacts only to objects tagged with a Player, and sounds only on the first
        /// contact of an opening.
        /// </summary>
        public bool onCollision(physObj target, ref float velocity, Direction solveDirection)
        {
            if (Locked)
            {
                Audio.Play("doorlocked1", 500);
            }

            if (!Locked && target.Tag is Player)
            {
                opener = target.Tag as Player;
                if (!Opening)
                {
                    Audio.Play("dooropen1");
                }
                Opening = true;
            }

            return true;
        }

        public override void Update()
        {
            if (Opening)
            {
                if (ClosedAmount < 1f) ClosedAmount += .015f;
                // At .015 per update, 66 steps give 0.99 and the 67th overshoots to 1.005 and is
                // clamped; the sound plays only then, since after clamping neither test holds.
                if (ClosedAmount > 1f)
                {
                    ClosedAmount = 1f;
                    Audio.Play("doorclose1");
                }
                // Leaving the widened zone ends the opening, so the else branch counts back toward
                // 0.
                if (!fullSize.Intersects((opener.PhysBody as physObj).BoundingBox))
                {
                    Opening = false;
                    Audio.Play("dooropen1");
                }
            }
            else
            {
                if (ClosedAmount > 0f) ClosedAmount -= .015f;
                if (ClosedAmount < 0f)
                {
                    ClosedAmount = 0f;
                    Audio.Play("doorclose1");
                }
            }

            // For example, a 48-pixel door at ClosedAmount 0.25 has a 36-pixel body anchored at
            // its placed top.
            if (ClosedAmount > 0f || Locked)
            {
                PhysBody.Size = new Vector2(actuSize.Width, actuSize.Height * (1 - ClosedAmount));
                (PhysBody as physObj).Position = actuSize.Min;
                (PhysBody as physObj).CollisionResponseEnabled = true;
            }
            else
            {
                (PhysBody as physObj).Position = fullSize.Min;
                PhysBody.Size = new Vector2(fullSize.Width, fullSize.Height);
                (PhysBody as physObj).CollisionResponseEnabled = false;
            }

            base.Update();
        }

        public override void Draw(SpriteBatch sb)
        {
            DefaultSourceRect = new Rectangle((Locked) ? 112 : 96, 96, 16, 16);

            // For a 48-pixel door at ClosedAmount 0.5, fillNeeded is 1.5 and the cut is 8 rows, so
            // a half tile is drawn at the top with one full tile 8 pixels below: 24 pixels in all.
            float fullFilled = fullSize.Height / DefaultSourceRect.Height;
            float fillNeeded = (1 - ClosedAmount) * fullFilled;
            float remainder = 1 - (fillNeeded % 1);
            int remainderYPosition = (int)(remainder * DefaultSourceRect.Height);
            // A whole tile count gives a cut of 16 and a zero-height first tile, so one extra pass
            // is added.
            if (remainder == 1) fillNeeded += 1;

            for (int i = 0; i < fillNeeded; i++)
            {
                if (i == 0)
                    sb.Draw(Texture, actuSize.Min, new Rectangle(DefaultSourceRect.X, DefaultSourceRect.Y + remainderYPosition, 16, 16 - remainderYPosition), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.7f);
                else
                    sb.Draw(Texture, actuSize.Min + new Vector2(0, i * DefaultSourceRect.Height - remainderYPosition), DefaultSourceRect, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.7f);
            }
        }

        public override void SetOgmoProperties(int id, Vector2 position, int width, int height, float angle)
        {
            base.SetOgmoProperties(id, position, width, height, angle);
            actuSize = (PhysBody as physObj).BoundingBox;
            // A door at x 100 that is 16 wide gives a zone starting at x 84 and 48 wide.
            fullSize = new AABB(actuSize.X - actuSize.Width, actuSize.Y, actuSize.Width * 3, actuSize.Height);
        }
    }
}
