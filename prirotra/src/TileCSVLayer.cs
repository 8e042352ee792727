using System;
using System.Xml;

using Microsoft.Xna.Framework;

namespace prirotra
{
	/// <summary>
	/// Tiles exported as rows of comma-separated tile ids, -1 for empty. TrimmedCSV rows may stop
	/// early; the missing cells are empty.
	/// </summary>
	public class TileCSVLayer : TileLayer
	{
		string data;

		public TileCSVLayer( OgmoLevel level, XmlNode node, OgmoLayer.Types type )
			: base( level, node, type )
		{
			data = node.InnerText;
		}

		public override void LoadContent()
		{
			Tiles = new TileRect[Width, Height];

			var rows = data.Split( '\n' );
			for (int y = 0; y < rows.Length && y < Height; y++)
			{
				if (rows[y].Trim().Length == 0) continue;
				var ids = rows[y].Split( ',' );
				for (int x = 0; x < ids.Length && x < Width; x++)
				{
					int id = Convert.ToInt32( ids[x] );
					if (id >= 0)
					{
						Tiles[x, y] = new TileRect( CellRect( x, y ), SourceOf( id ) );
					}
				}
			}
		}
	}
}
