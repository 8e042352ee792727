/*
 * Places four supplied sprites so that each hugs the middle of one edge of the parent element.
 * Positions are recomputed on every draw, so the decorations follow the parent's size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.InterfaceOld
{
    public class BorderDecorations : JElement
    {

        private TexElement topSprite;
        private TexElement leftSprite;
        private TexElement rightSprite;
        private TexElement botSprite;

        public BorderDecorations(TexElement top, TexElement left, TexElement right, TexElement bot)
        {
            topSprite = top;
            Add(topSprite, -1);
            leftSprite = left;
            Add(leftSprite, -1);
            rightSprite = right;
            Add(rightSprite, -1);
            botSprite = bot;
            Add(botSprite, -1);
        }

        /// <summary>
        /// Runs each frame and needs a Parent. The element matches the parent's size, then each
        /// sprite is pinned to its edge and centred along it. For example, on a 300x200 parent the
        /// top sprite is centred at X 150 and the right sprite's right edge sits at 300.
        /// </summary>
        protected override void draw(SpriteBatch sb)
        {
            Width = Parent.Width;
            Height = Parent.Height;

            topSprite.TopRel = 0;
            topSprite.CenterXRel = Parent.CenterSelf.X;

            leftSprite.LeftRel = 0;
            leftSprite.CenterYRel = Parent.CenterSelf.Y;

            rightSprite.RightRel = Parent.Width;
            rightSprite.CenterYRel = Parent.CenterSelf.Y;

            botSprite.BottomRel = Parent.Height;
            botSprite.CenterXRel = Parent.CenterSelf.X;


            base.draw(sb);
        }
    }
}
