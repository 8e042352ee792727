/*
 * Player commands; the lobby is built over these, using Use and Help.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra;

namespace Shenzhen
{
	public enum PlayerCmd {
		Move,
		Pickup,
		Use,
		Help,
		Pause,
		Back
	}
}
