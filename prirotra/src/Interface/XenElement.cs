/*
 * Base for textured interface elements that adds to JElement a tint Color starting as white and a
 * stored AlphaMode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Interface
{
    public abstract class XenElement : JElement
    {
        private Color color;

        public XenElement()
        {
            // Goes through the virtual property, so an override of Color runs before a derived
            // constructor's body.
            Color = Color.White;
        }

        public virtual Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        AlphaBlendMode alphaMode;

        public AlphaBlendMode AlphaMode
        {
            get
            {
                return alphaMode;
            }
            set
            {
                alphaMode = value;
            }
        }
    }
}
