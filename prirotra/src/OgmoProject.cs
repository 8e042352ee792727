/*
 * Reads an Ogmo project file into the definitions that levels look up while they load: layers,
 * tilesets and entity types, each by name, plus project-wide colors and sizes. The constructor
 * only stores the path, the texture base directory and the caller's entity constructors.
 * LoadContent parses the XML and, when given a ContentManager, loads each tileset texture.
 * AutoLoadLevels creates a level for each .oel file without loading it. A level's LoadContent
 * should run only after this LoadContent, because its layers resolve their definitions through
 * LayerDefinitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input; 
using Microsoft.Xna.Framework.Content; 

using prirotra.Tools;

namespace prirotra
{
	//http://opencontent.org/ogmo/web/wiki/ogmo-project-file
	public class OgmoProject
	{
		public class LayerDefinition
		{
			public string Name { get; private set; }
			/// <summary>
			/// This is the cell size in pixels; OgmoLayer.Width and Height divide by it.
			/// </summary>
			public Point Grid { get; private set; }//XmlNode = Grid;
			public Point ScrollFactor { get; private set; }//XmlNode = ScrollFactor;
			/// <summary>
			/// OgmoLayer's constructor compares this with the exportMode in the level file.
			/// </summary>
			public OgmoLayer.Types ExportMode { get; private set; }//XmlNode = ExportMode;

			public LayerDefinition( string name, Point grid, Point scrollFactor, OgmoLayer.Types exportMode )
			{
				this.Name = name;
				this.Grid = grid;
				this.ScrollFactor = scrollFactor;
				this.ExportMode = exportMode;
			}
		}
		public class TileDefinition
		{
			public OgmoProject Project { get; private set; }
			public string Name { get; private set; }
			public string FilePath { get; private set; }
			public Point TileSize { get; private set; }
			/// <summary>
			/// This is the gap in pixels between neighbouring tiles in the tileset image.
			/// </summary>
			public int TileSep { get; private set; }
			public Texture2D Texture { get; private set; }
			/// <summary>
			/// This stays (0,0) until LoadContent runs; TileLayer.SourceOf(id) returns an empty
			/// rect in that case.
			/// </summary>
			public Point TileCount { get; private set; }

			public TileDefinition( OgmoProject project, string name, string filePath, Point tileSize, int tileSep )
			{
				this.Project = project;
				this.Name = name;
				this.FilePath = filePath;
				this.TileSize = tileSize;
				this.TileSep = tileSep;
			}

			public void LoadContent( ContentManager content )
			{
				string name = Path.GetFileNameWithoutExtension( FilePath );

				// The folders in FilePath are dropped and the bare name is appended to
				// TextureBaseDir, so "tiles/grass.png" with base "Textures/" loads
				// "Textures/grass". The base therefore needs its own trailing separator.
				Texture = content.Load<Texture2D>( Project.TextureBaseDir + name );
				// Integer division drops partial tiles; tiles are TileSep apart. A 100x64 texture with
				// 16x16 tiles gives 6x4, and a zero TileSize throws.
				TileCount = new Point( (Texture.Width + TileSep) / (TileSize.X + TileSep), (Texture.Height + TileSep) / (TileSize.Y + TileSep) );
			}
		}
		public class EntityDefinition
		{
			public OgmoProject Project { get; private set; }

			public string Name { get; private set; }
			public int Limit { get; private set; }
			public Point Size { get; private set; }
			public Point Origin { get; private set; }
			public OgmoEntityCreation Constructor { get; private set; }
			public Point2[] Nodes { get; internal set; }

			public EntityDefinition( OgmoProject project, string name, int limit, Point size, Point origin, OgmoEntityCreation constructor )
			{
				this.Project = project;
				this.Name = name;
				this.Limit = limit;
				this.Size = size;
				this.Origin = origin;
				this.Constructor = constructor;
			}
		}

		public string Name { get; private set; }

		/// <summary>
		/// Entity constructors are defined here, and not read from the project file.
		/// </summary>
		public Dictionary<string, OgmoEntityCreation> Constructors = new Dictionary<string, OgmoEntityCreation>();

		public Color BackgroundColor { get; private set; }//XmlNode = BackgroundColor	
		public Color GridColor { get; private set; }//XmlNode = GridColor
		public Point LevelDefaultSize { get; private set; }//XmlNode = LevelDefaultSize		
		public Point LevelMinimumSize { get; private set; }//XmlNode = LevelMinimumSize		
		public Point LevelMaximumSize { get; private set; }//XmlNode = LevelMaximumSize
		public string FileName { get; private set; }//XmlNode = Filename		
		public Point CameraSize { get; private set; }//XmlNode = CameraSize
		public string TextureBaseDir { get; private set; }//The base directory for all textures to be loaded from
		/// <summary>
		/// The keys are layer names, and they are matched against the element names of a level's
		/// children.
		/// </summary>
		public Dictionary<string, LayerDefinition> LayerDefinitions = new Dictionary<string, LayerDefinition>();//XmlNode = LayerDefinitions/LayerDefinition
		public Dictionary<string, TileDefinition> TileDefinitions = new Dictionary<string, TileDefinition>();//XmlNode = Tilesets/Tileset
		public Dictionary<string, EntityDefinition> EntityDefinitions = new Dictionary<string, EntityDefinition>();//XmlNode = EntityDefinitions/EntityDefinition

		XmlDocument xml;

		string filePath;

		public OgmoProject( string filePath, string textureBaseDir, Dictionary<string, OgmoEntityCreation> constructors )
		{
			if (string.IsNullOrEmpty( filePath ))
			{
				throw new NullReferenceException();
			}

			this.TextureBaseDir = textureBaseDir;
			this.filePath = filePath;
			// This replaces the field initializer, so the argument may be null only if the project
			// defines no entities.
			this.Constructors = constructors;
		}
		
		public void LoadContent( ContentManager content )
		{
			xml = new XmlDocument();
			xml.Load( filePath );

			XmlNode projectNode = xml.SelectSingleNode( "project" );

			// The indexer returns the first child element with that name. A missing element gives
			// null, and reading InnerText from it throws.
			this.Name = projectNode["Name"].InnerText;

			this.BackgroundColor = XmlColor( projectNode["BackgroundColor"] );
			this.GridColor = XmlColor( projectNode["GridColor"] );					
			this.LevelDefaultSize = XmlPoint( projectNode["LevelDefaultSize"] );			
			this.LevelMinimumSize = XmlPoint( projectNode["LevelMinimumSize"] );		
			this.LevelMaximumSize = XmlPoint( projectNode["LevelMaximumSize"] );

			this.FileName = projectNode["Filename"].InnerText;

			this.CameraSize = XmlPoint( projectNode["CameraSize"] );

			//Load layer definitions
			for (int i = 0; i < projectNode["LayerDefinitions"].ChildNodes.Count; i++)
			{
				XmlNode node = projectNode["LayerDefinitions"].ChildNodes.Item( i );
				string name = node["Name"].InnerText;
				OgmoLayer.Types type;
				// A definition without ExportMode is an entity layer, the same default
				// OgmoLayer.Create uses.
				if (node["ExportMode"] == null)
				{
					type = OgmoLayer.Types.Entity;	
				}
				else if (!Enum.TryParse<OgmoLayer.Types>( node["ExportMode"].InnerText, out type ))
				{
					throw new Exception( "OgmoLayer type '" + node["ExportMode"].InnerText + "' not supported!" );
				}

				// A repeated name replaces the earlier definition.
				LayerDefinitions[name] = new LayerDefinition( name, XmlPoint( node["Grid"] ), XmlPoint( node["ScrollFactor"] ), type );
			}
			
			//Load the tilesets
			for (int i = 0; i < projectNode["Tilesets"].ChildNodes.Count; i++)
			{
				XmlNode node = projectNode["Tilesets"].ChildNodes.Item( i );

				string tileName = node["Name"].InnerText;

				TileDefinitions[tileName] = new TileDefinition( this, tileName, node["FilePath"].InnerText, XmlPoint( node["TileSize"] ), XmlInt( node["TileSep"] ) );				
			}

			//Load the entity definitions
			var entitiesNode = projectNode["EntityDefinitions"];
			// This check comes before the loop, because TryGetValue on a null dictionary would
			// throw.
			if (entitiesNode.ChildNodes.Count > 0 && Constructors == null)
			{
				throw new Exception( "Project contains entity definitions, but no constructors have been defined!" );
			}

			for (int i = 0; i < entitiesNode.ChildNodes.Count; i++)
			{
				XmlNode node = entitiesNode.ChildNodes.Item( i );

				// Name and Limit are read from attributes, while Size and Origin are read from
				// child elements.
				string entName = node.Attributes["Name"].Value;
				OgmoEntityCreation constructor;
				if (!Constructors.TryGetValue( entName, out constructor ))
				{
					throw new Exception( "No constructor defined for entity type:" + entName );
				}

				// Passing the Limit attribute to XmlInt works because an attribute's InnerText is
				// its value.
				this.EntityDefinitions[entName] = new EntityDefinition( this, entName, XmlInt( node.Attributes["Limit"] ), XmlPoint( node["Size"] ), XmlPoint( node["Origin"] ), constructor );
			}			

			// With a null ContentManager only the definitions are parsed, and Texture and
			// TileCount stay unset.
			if (content != null)
			{
				foreach (var tile in TileDefinitions)
				{
					tile.Value.LoadContent( content );
				}
			}
		}

		public Dictionary<string, OgmoLevel> AutoLoadLevels()
		{
			var levels = new Dictionary<string, OgmoLevel>();

			// The search covers every folder under the project file's directory. Two levels with
			// the same file name in different folders share one key, so only one of them is kept.
			foreach (string file in Directory.GetFiles( Path.GetDirectoryName( filePath ), "*.oel", SearchOption.AllDirectories ))
			{
				var level = new OgmoLevel( this, file );				
				levels[level.Name] = level;
			}

			return levels;
		}

		/// <summary>
		/// Each channel must be 0 to 255, or Convert.ToByte throws OverflowException. The A
		/// attribute is required as well.
		/// </summary>
		public static Color XmlColor( XmlNode node )
		{
			return new Color( Convert.ToByte( node.Attributes["R"].InnerText ),
				Convert.ToByte( node.Attributes["G"].InnerText ),
				Convert.ToByte( node.Attributes["B"].InnerText ),
				Convert.ToByte( node.Attributes["A"].InnerText ) );
		}

		public static Point XmlPoint( XmlNode node )
		{
			// The point is read from X and Y elements, or from Width and Height when a Width
			// element exists. For example, Width 16 and Height 16 give (16,16).
			if (node["Width"] == null)
			{
				return new Point( Convert.ToInt32( node["X"].InnerText ), Convert.ToInt32( node["Y"].InnerText ) );
			}

			return new Point( Convert.ToInt32( node["Width"].InnerText ), Convert.ToInt32( node["Height"].InnerText ) );
		}
		public static int XmlInt( XmlNode node )
		{
			// Non-numeric text throws FormatException.
			return Convert.ToInt32( node.InnerText );
		}
	}
}
