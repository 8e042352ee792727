using System;
using System.Linq;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace prirotra
{
	/// <summary>
	/// All the tiles are drawn based off the tiles from the project file.
	/// There is no rotation or masks.
	/// </summary>
	public abstract class TileLayer : OgmoLayer
	{
		/// <summary>
		/// Tile cells left null are empty and are skipped when drawing.
		/// </summary>
		public class TileRect
		{
			public Rectangle Destination;
			public Rectangle Source;

			public TileRect( Rectangle d, Rectangle s )
			{
				Destination = d;
				Source = s;
			}
		}

		public TileRect[,] Tiles;
		public string Tileset { get; private set; }
		public OgmoProject.TileDefinition Tile { get; private set; }

		public abstract void LoadContent();

		/// <summary>
		/// Where cell (x, y) of the layer grid lies in the level.
		/// </summary>
		protected Rectangle CellRect( int x, int y )
		{
			return new Rectangle( x * Definition.Grid.X, y * Definition.Grid.Y, Definition.Grid.X, Definition.Grid.Y );
		}

		/// <summary>
		/// The tileset part of the tile in column tx, row ty; tiles are TileSep apart.
		/// </summary>
		protected Rectangle SourceOf( int tx, int ty )
		{
			return new Rectangle( tx * (Tile.TileSize.X + Tile.TileSep), ty * (Tile.TileSize.Y + Tile.TileSep), Tile.TileSize.X, Tile.TileSize.Y );
		}

		/// <summary>
		/// The tileset part of tile id, counted row by row over the tileset's TileCount columns.
		/// Without a loaded tileset (levels only parsed) the columns are unknown and the part is
		/// empty.
		/// </summary>
		protected Rectangle SourceOf( int id )
		{
			if (Tile.TileCount.X == 0) return Rectangle.Empty;
			return SourceOf( id % Tile.TileCount.X, id / Tile.TileCount.X );
		}


		public TileLayer( OgmoLevel level, XmlNode node, Types type )
			: base( level, node, type )
		{
			// The tileset attribute is required and must name a tileset from the project.
			this.Tileset = node.Attributes["tileset"].InnerText;

			OgmoProject.TileDefinition def;
			var project = level.Project;
			if (project.TileDefinitions.TryGetValue( Tileset, out def ))
			{
				this.Tile = def;
			}
			else
			{
				throw new Exception( "Level '" + level.FilePath + "' contains tile '" + Name + "' layer undefined in your project file." );
			}
		}

		/// <summary>
		/// Draws every filled cell untinted and adds each one to Level.TileDrawCount.
		/// </summary>
		public void Draw( SpriteBatch sb, float depth = 0 )
		{
			var arr = Tiles;

			int maxBoundX = arr.GetUpperBound(0);
			int maxBoundY = arr.GetUpperBound(1);

			for (var x = arr.GetLowerBound(0); x <= maxBoundX; ++x)
			{
				for (var y = arr.GetLowerBound(1); y <= maxBoundY; ++y)
				{
					TileRect tile = arr[x,y];
					if (tile != null)
					{
						Level.TileDrawCount++;
						sb.Draw(Tile.Texture, tile.Destination, tile.Source, Color.White, 0, Vector2.Zero, SpriteEffects.None, depth);
					}
				}
			}
		}

		public void Draw( SpriteBatch sb, Point camMin, Point camMax, float depth = 0, byte colR = 255, byte colG = 255, byte colB = 255, byte colA = 255 )
		{
			// Cell indices use the tileset's tile size, so Tiles must be laid out in cells of that
			// size. The clamp covers cameras more than a tile left of or above the origin.
			Point start = new Point( Math.Max( 0, camMin.X / Tile.TileSize.X ), Math.Max( 0, camMin.Y / Tile.TileSize.Y ) );
			// The +1 keeps the partly visible last column and row; end is exclusive and clamped to
			// Tiles. camMin (40,-10), camMax (200,100) with 16 px tiles gives start (2,0) and end
			// (13,7).
			Point end = new Point( Math.Min( Tiles.GetLength(0), camMax.X / Tile.TileSize.X + 1 ), Math.Min( Tiles.GetLength(1), camMax.Y / Tile.TileSize.Y + 1 ) );

			for (int x = start.X; x < end.X; x++)
			{
				for (int y = start.Y; y < end.Y; y++)
				{
					TileRect tile = Tiles[x, y];
					if (tile != null)
					{
						Level.TileDrawCount++;
						sb.Draw( Tile.Texture, tile.Destination, tile.Source,
							new Color(colR, colG, colB, colA), 0, Vector2.Zero, SpriteEffects.None, depth );
					}
				}
			}
		}
	}
}
