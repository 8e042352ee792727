/*
 * Gives a game object a physics box, a texture and an optional animation, and lets a level update
 * and draw it. Position, velocity and size are read from and written to the physics body, so there
 * is no separate copy of them. Load must run before Draw, or nothing is drawn. Update advances the
 * animation, and Draw then uses that animation's last frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using prirotra;
using prirotra.Tools;
using prirotra.Game2D;

namespace Ixnotor
{
    class Actor
    {
        /// <summary>
        /// Setting Position moves the physics body directly.
        /// </summary>
        public virtual Vector2 Position { get { return PhysBody.Position; } set { PhysBody.Position = value; } }
        public Vector2 Velocity { get { return PhysBody.Velocity; } set { PhysBody.Velocity = value; } }
        public Vector2 Size { get { return PhysBody.Size; } }
        public Texture2D Texture { get; set; }
        public string TexturePath { get; private set; }

        public SpriteAnim Anim { get; set; }
        public Rectangle DefaultSourceRect { get; set; }

        public physBox PhysBody { get; private set; }
        public Point2 Offset { get; set; }

        public float DrawDepth = 0.2f;
        public Level CurrentLevel { get; set; }

        public SpriteEffects SpriteEffects { get; set; }

        public Actor(string texPath, int sizeX, int sizeY, bool collisionresponse = true, bool isStatic=false, Rectangle? defaultSourceRect = null)
        {
            TexturePath = texPath;
            // Tagging the body with this actor lets code that holds only the body get back to its
            // actor.
            PhysBody = new physBox(sizeX, sizeY, 1) { CollisionResponseEnabled = collisionresponse , IsStatic = isStatic, Tag = this };
            // When no rectangle is passed, it stays the zero-sized default, which Load then
            // replaces with the full texture.
            if (defaultSourceRect != null)
                DefaultSourceRect = (Rectangle)defaultSourceRect;
        }

        public virtual void Load(ContentManager content)
        {
            if (TexturePath != null)
                Texture = content.Load<Texture2D>(TexturePath);
            // Runs after the texture load so the full-texture rectangle can be taken from it; a
            // zero-sized rectangle means none was given. With no texture path, Texture stays null
            // here and the rectangle is left as it is.
            if (Texture != null && DefaultSourceRect.Width == 0 && DefaultSourceRect.Height == 0)
                DefaultSourceRect = new Rectangle(0,0,Texture.Width, Texture.Height);
        }

        public virtual void Update()
        {
            if (Anim != null)
                Anim.UpdateAndGetFrame();
        }

        public virtual void UpdatePost()
        {

        }

        public virtual void Draw(SpriteBatch sb)
        {
            if (Texture != null)
                sb.Draw(Texture, Position - (Vector2)Offset, Anim != null ? Anim.LastFrame : DefaultSourceRect, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects, DrawDepth);
        }

        public virtual void Dispose()
        {
            // Dispose only removes the actor from its level; it does not release the texture.
            if (CurrentLevel != null)
                CurrentLevel.Remove(this);
        }

        public virtual void onAdded(Level level, physSystem phys, Lighting2D lighting)
        {

        }


        public virtual void onRemoved(Level level, physSystem phys, Lighting2D lighting)
        {

        }
    }
}
