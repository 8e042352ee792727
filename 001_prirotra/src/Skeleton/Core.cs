// SKELETON: temporary, member-complete declarations (from the census) of types that are still missing,
// so the tree compiles while each area writes the real type. Delete a type here when its real file lands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using prirotra.Tools;
using prirotra.Game2D;
using prirotra.Game3D;
using prirotra.Interface;
using prirotra.Network;
using prirotra.Generation;

namespace prirotra
{
	public class TileCSVLayer : TileLayer
	{
		public override void LoadContent() { }
		public TileCSVLayer(OgmoLevel level, XmlNode node, OgmoLayer.Types type) : base(level, node, type) { }
	}
	public class TileXMLLayer : TileLayer
	{
		public override void LoadContent() { }
		public TileXMLLayer(OgmoLevel level, XmlNode node, OgmoLayer.Types type) : base(level, node, type) { }
	}
	public class EntityLayer : OgmoLayer
	{
		public EntityLayer(OgmoLevel level, XmlNode node) : base(level, node, OgmoLayer.Types.Entity) { }
	}
}
