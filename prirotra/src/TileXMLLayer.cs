using System;
using System.Xml;

using Microsoft.Xna.Framework;

namespace prirotra
{
	/// <summary>
	/// Tiles exported as &lt;tile x y id/&gt; elements (XML) or &lt;tile x y tx ty/&gt; (XMLCoords),
	/// with x, y the cell and tx, ty the tile's column and row in the tileset.
	/// </summary>
	public class TileXMLLayer : TileLayer
	{
		XmlNode node;

		public TileXMLLayer( OgmoLevel level, XmlNode node, OgmoLayer.Types type )
			: base( level, node, type )
		{
			this.node = node;
		}

		public override void LoadContent()
		{
			Tiles = new TileRect[Width, Height];

			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode child = node.ChildNodes.Item( i );
				if (child.Name != "tile")
				{
					throw new Exception( "XML Element must be tile" );
				}

				int x = Convert.ToInt32( child.Attributes["x"].Value );
				int y = Convert.ToInt32( child.Attributes["y"].Value );
				Rectangle source = Type == OgmoLayer.Types.XMLCoords
					? SourceOf( Convert.ToInt32( child.Attributes["tx"].Value ), Convert.ToInt32( child.Attributes["ty"].Value ) )
					: SourceOf( Convert.ToInt32( child.Attributes["id"].Value ) );
				Tiles[x, y] = new TileRect( CellRect( x, y ), source );
			}
		}
	}
}
