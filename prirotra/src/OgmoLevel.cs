/*
 * Represents one level file. The constructor only records the path and derives the level name;
 * LoadContent later reads the XML, the pixel size and one layer per child of the level node.
 * Layers are stored by element name. Tile layers get their own LoadContent call as they load, and
 * OnLoadLayer is raised for each layer. Drawing walks the tile layers in dictionary order with a
 * falling depth. CollideAll runs every enabled grid layer against one shared velocity, and
 * AddBoundaryBoxes places four static physics boxes around the level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input; 
using Microsoft.Xna.Framework.Content; 

using prirotra.Game2D;
using prirotra.Tools;

namespace prirotra
{
	//http://opencontent.org/ogmo/web/wiki/How-to-Make-a-Platformer-with-MonoGame#background
	public class OgmoLevel
	{
		public delegate void LoadEvent( OgmoLayer layer );

		public object Tag;

		XmlDocument xml;

		public LoadEvent OnLoadLayer;

		public int Width { get; private set; }
		public int Height { get; private set; }
		public Point2 Size { get; private set; }
		public Dictionary<string, OgmoLayer> Values { get; private set; }
		public Dictionary<string, OgmoLayer> Layers { get; private set; } //the actual level data
		public OgmoProject Project { get; private set; }
		public string FilePath { get; private set; }
		public string Name { get; private set; }

		public List<IOgmoEntity> AllEntities = new List<IOgmoEntity>();

		public OgmoLevel( OgmoProject project, string filePath )
		{
			if (string.IsNullOrEmpty( filePath ))
			{
				// A null or empty path is rejected before any name parsing.
				throw new NullReferenceException();
			}

			this.FilePath = filePath;
			this.Project = project;
			this.Values = new Dictionary<string, OgmoLayer>();
			this.Layers = new Dictionary<string, OgmoLayer>();

			//Get file name without any extensions
			int start = 0;
			// The loop scans backward to the last slash of either kind, so the name starts after
			// the folders.
			for (int i = filePath.Length - 1; i >= 0; i--)
			{
				if (filePath[i] == '\\' || filePath[i] == '/')
				{
					start = i + 1;
					break;
				}
			}

			// The last four characters are cut off for the extension, so "levels/one.oel" gives
			// "one".
			this.Name = filePath.Substring( start, filePath.Length - start - 4 );
		}
		public void LoadContent( ContentManager content )
		{
			xml = new XmlDocument();
			xml.Load( FilePath );

			XmlNode level = xml.SelectSingleNode( "level" );

			Width = Convert.ToInt32( level.Attributes["width"].InnerText );
			Height = Convert.ToInt32( level.Attributes["height"].InnerText );
			Size = (Point2)new Point( Width, Height );

			// Every child element becomes a layer, in file order.
			for (int i = 0; i < level.ChildNodes.Count; i++)
			{
				OgmoLayer layer = OgmoLayer.Create( this, level.ChildNodes.Item( i ) );
				
				// A second layer with the same element name replaces the first.
				Layers[layer.Name] = layer;

				// The tile layer's LoadContent runs before OnLoadLayer, so handlers see the layer
				// after it has loaded.
				if (layer is TileLayer)
				{
					(layer as TileLayer).LoadContent();
				}

				if (OnLoadLayer != null)
				{
					OnLoadLayer( layer );
				}
			}
		}

		public int TileDrawCount { get; set; }
		/// <summary>
		/// The depth is decremented before each use, so the first tile layer draws at 0.997, the
		/// next at 0.996, and so on.
		/// </summary>
		public void DrawTiles( SpriteBatch sb, float depthStart = 0.998f )
		{
			foreach (var layer in Layers)
			{
				if (layer.Value is TileLayer)
				{
					(layer.Value as TileLayer).Draw( sb, depthStart -= 0.001f );
				}
			}
		}
		/// <summary>
		/// With a startIndex of 0 or more, the indexes are positions among all layers, not only
		/// tile layers. endIndex is exclusive and clamped to the count, so 1 and 3 visit positions
		/// 1 and 2.
		/// </summary>
		public void DrawTiles( SpriteBatch sb,
			Point2 camMin, Point2 camMax,
			float depthStart = 0.998f,
			int startIndex = -1, int endIndex = 9999,
			byte colR = 255, byte colG = 255, byte colB = 255, byte colA = 255 )
		{
			// The count is reset per call; TileLayer.Draw adds one for each tile it draws.
			TileDrawCount = 0;

			if (startIndex >= 0)
			{
				for (int i = startIndex; i < Math.Min( endIndex, Layers.Count ); i++)
				{
					// ElementAt enumerates the dictionary from the start on every step.
					var layer = Layers.ElementAt( i );

					if (layer.Value is TileLayer)
					{
						(layer.Value as TileLayer).Draw( sb, (Point)camMin, (Point)camMax, depthStart -= 0.001f, colR, colG, colB, colA );
					}
				}
			}
			else
			{
				foreach (var layer in Layers)
				{
					if (layer.Value is TileLayer)
					{
						(layer.Value as TileLayer).Draw( sb, (Point)camMin, (Point)camMax, depthStart -= 0.001f, colR, colG, colB, colA );
					}
				}
			}
		}
		/// <summary>
		/// Each layer may shorten velocity before the next one tests it, so later layers check the
		/// already adjusted move. The result is true if any layer reported a hit.
		/// </summary>
		public bool CollideAll( Vector2 position, Vector2 size, ref Vector2 velocity )
		{
			bool collided = false;

			foreach (var layer in Layers)
			{
				if (layer.Value is GridLayer)
				{
					if ((layer.Value as GridLayer).EnableCollision)
					{
						if ((layer.Value as GridLayer).Collide( ref velocity, position, size ))
						{
							collided = true;
						}
					}
				}
			}

			return collided;
		}

		/// <summary>
		/// Places four static boxes of the given thickness outside the level's pixel area.
		/// </summary>
		public void AddBoundaryBoxes( physSystem system, int thickness = 32 )
		{
			// The top and bottom boxes are Width + 2*thickness long, so they also cover the
			// corners; with Width 320 and thickness 32 that is 384.
			system.Add( new physBox( Width + thickness * 2, thickness, 1 )
			{
				Position = new Vector2( -thickness, -thickness ), IsStatic = true
			} );

			system.Add( new physBox( Width + thickness * 2, thickness, 1 )
			{
				Position = new Vector2( -thickness, Height ), IsStatic = true
			} );

			// The side boxes are only Height tall, because the top and bottom boxes already cover
			// the corners.
			system.Add( new physBox( thickness, Height, 1 )
			{
				Position = new Vector2( -thickness, 0 ), IsStatic = true
			} );

			system.Add( new physBox( thickness, Height, 1 )
			{
				Position = new Vector2( Width, 0 ), IsStatic = true
			} );
		}
	}
}
