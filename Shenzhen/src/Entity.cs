/*
 * Base level object that a level loader fills through SetOgmoProperties with an id, a top-left
 * position and a size. Each entity owns a sprite selector bound to the shared objects sheet. The
 * virtual LoadContent, Update and Draw methods load, advance and draw that sprite at Position, and
 * subclasses extend them. Draw skips the sprite while Visible is false.
 */
using prirotra;
using prirotra.Tools;
using prirotra.Game2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shenzhen
{
    class Entity : IOgmoEntity
    {
        public SpritesheetSelector Sprite { get; private set; }
        
        public int ID { get; private set; }
        public Vector2 Position { get; set; }
        public Point2 Size { get; protected set; }

        public World World { get; set; }

        /// <summary>
        /// A new box is built from Position and Size on each read, so it follows every move, and
        /// changing the returned box does not move the entity.
        /// </summary>
        public AABB BoundingBox
        {
            get
            {
                return new AABB(Position, Size);
            }
        }
        /// <summary>
        /// Center is the position offset by half of Size. For example, a 32 by 16 entity at (0,0)
        /// has Center (16,8), and setting Center to (16,8) puts Position back at (0,0).
        /// </summary>
        public Vector2 Center
        {
            get
            {
                return new Vector2(Position.X + Size.X / 2, Position.Y + Size.Y / 2);
            }
            set
            {
                Position = new Vector2(value.X - Size.X / 2, value.Y - Size.Y / 2);
            }
        }
        public bool Visible { get; set;} = true;

        public Entity()
        {
            Sprite = new SpritesheetSelector()
            {
                TexturePath = "Textures/objects",
                AnimationsPath = "Textures/objectAnims.xml"
            };
        }
        public virtual void LoadContent(ContentManager content)
        {
            if (Sprite != null)
                Sprite.LoadContent(content);
        }
        public virtual void Update(GTime gt)
        {
            if (Sprite != null)
                Sprite.Update(gt);
        }
        public virtual void Draw(Frame frame, SpriteBatch sb)
        {
            if (Sprite != null && Visible)
                Sprite.Draw(sb, Position);
        }

        /// <summary>
        /// The angle is taken but not stored, and Size is replaced with the given width and height.
        /// </summary>
        public void SetOgmoProperties(int id, Vector2 position, int width, int height, float angle)
        {
            ID = id;
            Position = position;
            Size = new Point2(width, height);
        }
    }
}
