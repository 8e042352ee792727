/*
 * Adds a centred text label on top of a button. Width and Height overrides keep the label the same
 * size as the button. The label colour and offset are read from and written to the label directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.InterfaceOld
{
    public class ButtonLabeled : Button
    {
        protected Label label;
        public string FontPath;

        public virtual string LabelText
        {
            get
            {
                return label.Text;
            }
            set
            {
                label.Text = value;
            }
        }

        public Point2 LabelOffset
        {
            get
            {
                return label.TopLeftRel;
            }
            set
            {
                label.TopLeftRel = value;
            }
        }

        public Color LabelColor
        {
            get
            {
                return label.Color;
            }
            set
            {
                label.Color = value;
            }
        }

        public ButtonLabeled()
            : base()
        {
            label = new Label();
            label.AlignH = HAlignment.Centre;
            label.AlignV = VAlignment.Centre;
            label.Height = Height;
            label.Width = Width;
            Add(label, -1);
        }

        /// <summary>
        /// The label is drawn after the button's own drawing, so it lies over the texture.
        /// </summary>
        protected override void draw(SpriteBatch sb)
        {
            base.draw(sb);
            label.Draw(sb);
        }

        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
                // The null check is needed because the base constructors set the size before the
                // label exists.
                if(label != null)
                {
                    label.Width = Width;
                }
            }
        }

        public override int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
                if (label != null)
                {
                    label.Height = Height;
                }
            }
        }
    }
}
