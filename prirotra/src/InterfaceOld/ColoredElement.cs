/*
 * Paints the element as a solid block: Globals.Pixel is stretched over its absolute rectangle in
 * Color, then base.draw runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.InterfaceOld
{
	public class ColoredElement : JElement
	{
		public ColoredElement()
		{
		}

		protected override void draw(SpriteBatch sb)
		{
			sb.Draw(Globals.Pixel, new Rectangle(TopLeftAbs.X, TopLeftAbs.Y, Width, Height), Color);
			base.draw(sb);
		}
	}
}
