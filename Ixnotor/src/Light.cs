/*
 * Wraps a Light2D in a level entity, so the light moves with the entity and is registered only
 * while the entity is in a level.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using prirotra.Game2D;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;
using Microsoft.Xna.Framework.Content;

namespace Ixnotor
{
    class Light : Entity
    {
        /// <summary>
        /// Every position change is copied to Light2D, so the light stays at the entity's spot.
        /// </summary>
        public override Vector2 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = value;
                Light2D.Position = value;
            }
        }

        public string Name { get; set; }
        public Light2D Light2D { get; private set; }

        /// <summary>
        /// Builds the Light2D from the arguments, converting the color to a Vector4 and storing
        /// this entity in its Tag.
        /// </summary>
        public Light(string name, bool enabled, Light2D.LightType type, bool castShadows, Color color, float size, float falloff)
            : base(false, 0, 0, false, true)
        {
            Name = name;
            Light2D = new Light2D();
            Light2D.Enabled = enabled;
            Light2D.CastShadows = castShadows;
            Light2D.Color = color.ToVector4();
            Light2D.Size = size;
            Light2D.Falloff = falloff;
            Light2D.Tag = this;
        }

        /// <summary>
        /// Adding and removing the entity register and unregister the light in the lighting list.
        /// </summary>
        public override void onAdded(Level level, physSystem phys, Lighting2D lighting)
        {
            lighting.Lights.Add(Light2D);
            base.onAdded(level, phys, lighting);
        }

        public override void onRemoved(Level level, physSystem phys, Lighting2D lighting)
        {
            lighting.Lights.Remove(Light2D);
            base.onRemoved(level, phys, lighting);
        }
    }
}
