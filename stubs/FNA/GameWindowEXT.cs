// Stands in for FNA's GameWindow.IsBorderlessEXT: MonoGame has the same switch as
// GameWindow.IsBorderless.
namespace Microsoft.Xna.Framework
{
	public static class GameWindowEXT
	{
		extension(GameWindow window)
		{
			public bool IsBorderlessEXT
			{
				get { return window.IsBorderless; }
				set { window.IsBorderless = value; }
			}
		}
	}
}
