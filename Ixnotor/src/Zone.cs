/*
 * A zone that emits bubbles along its bottom edge and drains once the player holds Sample1. Its
 * emitter joins and leaves the level's bubble system together with the entity. Update re-places
 * the emit line on every update, so it follows the changing area.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using prirotra.Game2D;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Ixnotor
{
    class Zone : Entity
    {
        public string Type { get; set; }

        Emitter2D bubbleEmitter;
        /// <summary>
        /// Every new Zone overwrites this field, whatever its Type, so it points to the most
        /// recently built zone.
        /// </summary>
        public static Zone Water;

        public Zone(string type)
            : base(true, 0, 128, false, true)
        {
            Type = type;
            Water = this;
            bubbleEmitter = new Emitter2D();
            bubbleEmitter.SpawnEnable = true;
            bubbleEmitter.SpawnPerSecond = 6;
            bubbleEmitter.LifeTimeMin = 300;
        }

        public override void Update()
        {
            // With Sample1, each update removes one pixel of body height and moves the zone down
            // one pixel, until the height is no longer positive; a 64-pixel zone empties in 64
            // updates.
            if (Player.S.Abilites.HasFlag(Powerups.Sample1))
                if (PhysBody.Size.Y > 0)
                {
                    PhysBody.Size = new Vector2(PhysBody.Size.X, PhysBody.Size.Y - 1);
                    Position += new Vector2(0, 1);
                }

            // Update particle positions
            Vector2 offset = new Vector2(125f, 125f);
            // The emit line runs from the bottom-left to the bottom-right corner, shifted by the
            // offset.
            bubbleEmitter.Define(new Vector2(Position.X, Position.Y + Size.Y) + offset, new Vector2(Position.X + Size.X, Position.Y + Size.Y) + offset);

            base.Update();
        }

        public override void SetOgmoProperties(int id, Vector2 position, int width, int height, float angle)
        {
            base.SetOgmoProperties(id, position, width, height, angle);

            Vector2 offset = new Vector2(150f, 150f);
            bubbleEmitter.Define(new Vector2(Position.X, Position.Y + Size.Y) + offset, new Vector2(Position.X + Size.X, Position.Y + Size.Y) + offset);
        }

        public override void Draw(SpriteBatch sb)
        {
            DefaultSourceRect = new Rectangle(0, 128, 16, 16);

            // Stretches one 16-pixel tile over the bounding box, plus 16 extra pixels above its
            // top.
            sb.Draw(Texture, new Rectangle((int)Position.X, (int)Position.Y - 16, (int)(PhysBody as physObj).BoundingBox.Width, (int)(PhysBody as physObj).BoundingBox.Height + 16), DefaultSourceRect, Color.White);
        }

        public override void onAdded(Level level, physSystem phys, Lighting2D lighting)
        {
            level.pBubbles.Emitters.Add(bubbleEmitter);
            base.onAdded(level, phys, lighting);
        }

        public override void onRemoved(Level level, physSystem phys, Lighting2D lighting)
        {
            level.pBubbles.Emitters.Remove(bubbleEmitter);
            base.onRemoved(level, phys, lighting);
        }
    }
}
