using System;
using System.Collections.Generic;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input; 
using Microsoft.Xna.Framework.Content;

using prirotra.Game2D;

namespace prirotra
{
	/// <summary>
	/// Grid is indexed [column, row].
	/// </summary>
	public class GridBitstringLayer : GridLayer
	{
		public bool[,] Grid { get; protected set; }

		public GridBitstringLayer( OgmoLevel level, XmlNode node, OgmoLayer.Types type ) : base( level, node, type )
		{
			if (type == OgmoLayer.Types.Bitstring)
			{
				// The width comes from the first row, and every row must match it. Only '1' is
				// solid; any other character is empty.
				var rows = node.InnerText.Split( '\n' );

				Grid = new bool[rows[0].Length, rows.Length];
				for (int row = 0; row < rows.Length; row++)
				{
					if (rows[row].Length != Grid.GetLength( 0 ))
					{
						throw new Exception( "Width of Grid Bitstring incorrect!" );
					}

					for (int col = 0; col < rows[row].Length; col++)
					{
						Grid[col, row] = (rows[row][col] == '1');
					}
				}
			}
			else if (type == OgmoLayer.Types.TrimmedBitstring)
			{
				// Trailing empty cells and rows are left out, so the size comes from the level.
				var rows = node.InnerText.Split( '\n' );

				Grid = new bool[Width, Height];
				for (int row = 0; row < rows.Length; row++)
				{
					for (int col = 0; col < rows[row].Length; col++)
					{
						Grid[col, row] = (rows[row][col] == '1');
					}
				}
			}
			else if (type == OgmoLayer.Types.Rectangles || type == OgmoLayer.Types.GridRectangles)
			{
				// Rectangle types are accepted only for GridRectLayer, which builds Grid from its
				// rects.
				if (!(this is GridRectLayer))
				{
					throw new Exception( "Only for deriving GridRectLayer classes" );
				}
			}
			else
			{
				throw new Exception( type + " is not a Grid layer type." );
			}
		}

		/// <summary>
		/// Reports each solid cell singly, as 1x1 in cells or as grid-sized in pixels.
		/// </summary>
		public override void Foreach( GridLayer.GridEnumeration run, bool valuesAreGridBased = true )
		{
			if (valuesAreGridBased)
			{
				for (int x = 0; x < Grid.GetLength( 0 ); x++)
				{
					for (int y = 0; y < Grid.GetLength( 1 ); y++)
					{
						if (Grid[x, y])
						{
							run( x, y, 1, 1 );
						}
					}
				}
			}
			else
			{
				for (int x = 0; x < Grid.GetLength( 0 ); x++)
				{
					for (int y = 0; y < Grid.GetLength( 1 ); y++)
					{
						if (Grid[x, y])
						{
							run( x * Definition.Grid.X, y * Definition.Grid.Y, Definition.Grid.X, Definition.Grid.Y );
						}
					}
				}
			}
		}

		/// <summary>
		/// The solid cells joined into rects in pixels: each run of a row, reaching down over the
		/// rows that hold the same run, so no edge lies between two cells of one rect.
		/// </summary>
		IEnumerable<Rectangle> solidRects()
		{
			for (int y = 0; y < Grid.GetLength( 1 ); y++)
			{
				for (int x = 0; x < Grid.GetLength( 0 ); x++)
				{
					if (!Grid[x, y] || (x > 0 && Grid[x - 1, y]))
					{
						continue;
					}

					int w = 1, h = 1;
					while (x + w < Grid.GetLength( 0 ) && Grid[x + w, y])
					{
						w++;
					}

					// A run the row above holds too is part of that row's rect.
					if (y > 0 && isRun( x, y - 1, w ))
					{
						continue;
					}

					while (y + h < Grid.GetLength( 1 ) && isRun( x, y + h, w ))
					{
						h++;
					}

					yield return new Rectangle( x * Definition.Grid.X, y * Definition.Grid.Y, w * Definition.Grid.X, h * Definition.Grid.Y );
				}
			}
		}

		/// <summary>
		/// Whether row y holds the run of w solid cells from x, with no solid cell beside it.
		/// </summary>
		bool isRun( int x, int y, int w )
		{
			if ((x > 0 && Grid[x - 1, y]) || (x + w < Grid.GetLength( 0 ) && Grid[x + w, y]))
			{
				return false;
			}

			for (int i = 0; i < w; i++)
			{
				if (!Grid[x + i, y])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Collides against the solid cells, joined into rects, as GridRectLayer does against its
		/// rects.
		/// </summary>
		public override bool Collide( ref Vector2 velocity, Vector2 position, Vector2 size )
		{
			return collide( ref velocity, position, size, solidRects() );
		}

		/// <summary>
		/// GridRectLayer's collision, against any rects.
		/// </summary>
		protected static bool collide( ref Vector2 velocity, Vector2 position, Vector2 size, IEnumerable<Rectangle> rects )
		{
			var aabb = new AABB( position, size );
			var finalaabb = new AABB( aabb.X + velocity.X, aabb.Y + velocity.Y, aabb.Width, aabb.Height );

			bool collided = false;
			foreach (var r in rects)
			{
				if (finalaabb.Intersects( r ))
				{
					collided = true;

					float dBottom = finalaabb.Bottom - r.Top;
					float dTop = r.Bottom - finalaabb.Top;
					float dLeft = r.Right - finalaabb.Left;
					float dRight = finalaabb.Right - r.Left;

					// Ties fail the strict comparisons and fall to later branches. Example: bottom
					// 100, rect top 104, velocity.Y 10 gives dBottom 6 and new velocity.Y 104-100
					// = 4.
					if (dBottom < dTop && dBottom < dRight && dBottom < dLeft)
					{
						velocity.Y = r.Top - aabb.Bottom;
					}
					else if (dLeft < dTop && dLeft < dRight)
					{
						velocity.X = r.Right - aabb.Left;
					}
					else if (dRight < dTop)
					{
						velocity.X = r.Left - aabb.Right;
					}
					else
					{
						// Moves the box's top to the rect's bottom.
						velocity.Y = r.Bottom - aabb.Y;
					}
				}
			}

			return collided;
		}
	}
}
