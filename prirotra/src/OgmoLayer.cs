/*
 * Forms the base of every level layer. Create chooses the concrete layer class from a layer node's
 * exportMode attribute and treats a missing attribute as Entity. The base constructor looks up the
 * project's definition under the node's element name. It throws when the name is not defined or
 * when the project's export mode differs from the level's, so a layer never runs with a definition
 * of another kind.
 */
using System;
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input; 
using Microsoft.Xna.Framework.Content; 

namespace prirotra
{
	public abstract class OgmoLayer
	{
		public enum Types
		{
			Bitstring,
			TrimmedBitstring,
			Rectangles,
			GridRectangles,
			CSV,
			TrimmedCSV,
			XML,
			XMLCoords,
			Entity
		}

		public OgmoProject.LayerDefinition Definition { get; private set; }

		public OgmoLayer.Types Type { get; private set; }
		public string Name { get; private set; }
		public OgmoLevel Level { get; private set; }

		/// <summary>
		/// These are the level size in cells, not pixels: a level 320 wide on a 16-pixel grid gives
		/// 20. A zero grid size throws DivideByZeroException.
		/// </summary>
		public int Width { get { return Level.Width / Definition.Grid.X; } }
		public int Height { get { return Level.Height / Definition.Grid.Y; } }

		public OgmoLayer( OgmoLevel level, XmlNode node, OgmoLayer.Types type )
		{
			this.Level = level;

			// The element name is also the key into the project's LayerDefinitions and into
			// OgmoLevel.Layers.
			this.Name = node.Name;
			this.Type = type;

			var project = level.Project;
			OgmoProject.LayerDefinition layerDef;
			string layerName = node.Name;
			if (project.LayerDefinitions.TryGetValue( layerName, out layerDef ))
			{
				this.Definition = layerDef;
			}
			else
			{
				throw new Exception( "Level contains layer type '" + layerName + "' which is not defined in your ogmo project file!" );
			}

			// The level file and the project must agree on the export mode, or the layer data
			// would be parsed in the wrong format.
			if (layerDef.ExportMode != this.Type )
			{
				throw new Exception( "Layer '" + layerName + "' is defined in project as '" + layerDef.ExportMode + "' but in level file is defined as '" + Type + "'. Maybe your level data is out of date?" );
			}
		}

		public static OgmoLayer Create( OgmoLevel level, XmlNode node )
		{
			// A layer node without exportMode is taken as an entity layer, matching how
			// OgmoProject reads definitions that have no ExportMode.
			OgmoLayer.Types type = OgmoLayer.Types.Entity;
			XmlNode expMode = node.Attributes["exportMode"];
			if (expMode != null)
			{
				// TryParse here is case-sensitive, so the attribute must spell a member name
				// exactly.
				if (!Enum.TryParse<OgmoLayer.Types>( expMode.InnerText, out type ))
				{
					throw new Exception("exportType '" + expMode.InnerText + "' not supported. Is there a new type of export mode?");
				}
			}

			switch (type)
			{
				//Grid Rectangles and bitstrings exported in the bit string format
				case OgmoLayer.Types.Bitstring:
				case OgmoLayer.Types.TrimmedBitstring:
					return new GridBitstringLayer( level, node, type );

				//Grid Rectangles exported in the rectangles format
				case OgmoLayer.Types.Rectangles:
				case OgmoLayer.Types.GridRectangles:
					return new GridRectLayer( level, node, type );

				case OgmoLayer.Types.CSV:
				case OgmoLayer.Types.TrimmedCSV:
					return new TileCSVLayer( level, node, type );

				case OgmoLayer.Types.XML:
				case OgmoLayer.Types.XMLCoords:
					return new TileXMLLayer( level, node, type );

				case OgmoLayer.Types.Entity:
					return new EntityLayer( level, node );

				default:
					// This is reached for a numeric exportMode such as "42", which Enum.TryParse
					// accepts without it naming a member.
					throw new NotImplementedException( type + " not yet implented." );
			}
		}
	}
}
