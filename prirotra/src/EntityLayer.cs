using System;
using System.Globalization;
using System.Xml;

using Microsoft.Xna.Framework;

using prirotra.Tools;

namespace prirotra
{
	/// <summary>
	/// Builds one entity per child element through the project's constructor for the element's
	/// name, and adds it to the level's AllEntities.
	/// </summary>
	public class EntityLayer : OgmoLayer
	{
		public EntityLayer( OgmoLevel level, XmlNode node )
			: base( level, node, OgmoLayer.Types.Entity )
		{
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode child = node.ChildNodes.Item( i );

				OgmoProject.EntityDefinition def;
				if (!level.Project.EntityDefinitions.TryGetValue( child.Name, out def ))
				{
					throw new Exception( "Level contains entity '" + child.Name + "' which is not defined in your ogmo project file!" );
				}

				// Path nodes are absolute pixel positions. Every entity gets its own array
				// (empty without nodes), since constructors may keep it.
				var nodes = child.SelectNodes( "node" );
				var points = new Point2[nodes.Count];
				for (int n = 0; n < nodes.Count; n++)
				{
					points[n] = new Point2( Convert.ToInt32( nodes[n].Attributes["x"].Value ), Convert.ToInt32( nodes[n].Attributes["y"].Value ) );
				}
				def.Nodes = points;

				IOgmoEntity entity = def.Constructor( def, child );

				// Entities that cannot be resized are written without width and height: they
				// take the definition's size.
				var attrs = child.Attributes;
				int width = attrs["width"] != null ? Convert.ToInt32( attrs["width"].Value ) : def.Size.X;
				int height = attrs["height"] != null ? Convert.ToInt32( attrs["height"].Value ) : def.Size.Y;
				float angle = attrs["angle"] != null ? Convert.ToSingle( attrs["angle"].Value, CultureInfo.InvariantCulture ) : 0f;
				entity.SetOgmoProperties( Convert.ToInt32( attrs["id"].Value ),
					new Vector2( Convert.ToSingle( attrs["x"].Value, CultureInfo.InvariantCulture ), Convert.ToSingle( attrs["y"].Value, CultureInfo.InvariantCulture ) ),
					width, height, angle );

				level.AllEntities.Add( entity );
			}
		}
	}
}
