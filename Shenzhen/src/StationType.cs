using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra;

namespace Shenzhen
{
	/// <summary>
	/// Kinds of factory station a tile can hold.
	/// </summary>
	enum StationType
	{
		Table,
		Solder,
		Printer,
		Packing,
		Workbench,
		Sewing,
		Trash,
		Finished
	}
}
