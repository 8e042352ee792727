/*
 * Loads a grid layer exported as a list of rect elements. It keeps the rects in pixels for
 * collision and enumeration and also marks the cells they cover in the inherited Grid. For these
 * types the base constructor only checks the type, so both the rects and the Grid are built here
 * after it returns. Collide hands the rects to the shared collide routine, and Foreach reports
 * them either converted to cells or as pixels.
 */
using System;
using System.Xml;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using prirotra.Game2D;

namespace prirotra
{
	public class GridRectLayer : GridBitstringLayer
	{
		//Bitstring data will automatically be generated in this case
		//And be stored in the Grid variable
		public Rectangle[] Rectangles { get; private set; }

		public GridRectLayer( OgmoLevel level, XmlNode node, OgmoLayer.Types type )
			: base( level, node, type )
		{
			// The array has one slot per child node. Any child that is not a rect throws, so every
			// slot is filled once the loop ends.
			Rectangles = new Rectangle[node.ChildNodes.Count];

			if (type == OgmoLayer.Types.Rectangles || type == OgmoLayer.Types.GridRectangles)
			{
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode child = node.ChildNodes.Item( i );
					
					if (child.Name != "rect")
					{
						throw new Exception( "XML Element must be rect" );
					}

					// The attributes are pixel values. A missing attribute gives a null node, and
					// reading Value from it throws.
					Rectangles[i] = new Rectangle( Convert.ToInt32( child.Attributes["x"].Value ), Convert.ToInt32( child.Attributes["y"].Value ), Convert.ToInt32( child.Attributes["w"].Value ), Convert.ToInt32( child.Attributes["h"].Value ) );
				}
			}
			else
			{
				// Bitstring types get past the base constructor, which parses them, and are
				// rejected here.
				throw new Exception( type + " is not a Grid Rect layer type." );
			}

			// The grid size is the level size in cells, and integer division drops a partial cell
			// at the edge.
			Grid = new bool[level.Width / Definition.Grid.X, level.Height / Definition.Grid.Y];

			//Calculate the collision grid
			foreach (var rect in Rectangles)
			{
				// Only whole cells are marked: a rect 40 wide on a 16-pixel grid covers 2 columns.
				// A rect at X 8 starts at column 0, since 8/16 is 0.
				for (int x = 0; x < rect.Width / Definition.Grid.X; x++)
				{
					for (int y = 0; y < rect.Height / Definition.Grid.Y; y++)
					{
						int gridX = rect.X / Definition.Grid.X + x;
						int gridY = rect.Y / Definition.Grid.Y + y;
						// Cells outside the level are skipped, so a rect that hangs over the
						// border doesn't throw.
						if (gridX >= 0 && gridY >= 0 && gridX < Grid.GetLength( 0 ) && gridY < Grid.GetLength( 1 ))
						{
							Grid[gridX, gridY] = true;
						}
					}
				}
			}
		}

		public override void Foreach( GridLayer.GridEnumeration run, bool valuesAreGridBased = true )
		{
			if (valuesAreGridBased)
			{
				foreach (var r in Rectangles)
				{
					// Integer division turns pixels into cells, so Left 48 on a 16-pixel grid
					// gives 3.
					run( r.Left / Definition.Grid.X, r.Top / Definition.Grid.Y, r.Width / Definition.Grid.X, r.Height / Definition.Grid.Y );
				}
			}
			else
			{
				foreach (var r in Rectangles)
				{
					run( r.Left, r.Top, r.Width, r.Height );
				}
			}
		}

		public override bool Collide( ref Vector2 velocity, Vector2 position, Vector2 size )
		{
			return collide( ref velocity, position, size, Rectangles );
		}
	}
}
