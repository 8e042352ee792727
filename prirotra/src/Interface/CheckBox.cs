/*
 * Flips Checked each time the control is used and, while checked, fills its inner bounds with the
 * style's foreground color on top of the base drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Interface
{
    public class CheckBox : Control
    {
        public bool Checked { get; set; }

        public CheckBox()
        {
            OnUse += use;
        }

        private void use(prirotra.Tools.Point2 p, object sender)
        {
            Checked = !Checked;
        }

        protected override void draw(SpriteBatch sb)
        {
            base.draw(sb);

            if (Checked)
            {
                Rectangle r = AbsBoundsInternal;
                Style.DrawFilledBox(sb, r, Style.ForeColor);
            }
        }
    }
}
