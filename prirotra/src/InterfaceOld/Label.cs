/*
 * Text element that starts at 100 by 18 pixels.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;

namespace prirotra.InterfaceOld
{
	public class Label : TextElement
	{
		public Label()
		{
			Width = 100;
			Height = 18;
		}
	}
}
