/*
 * Loads an Ogmo project and its "test" level, then checks the layer order, where tiles are placed,
 * how entities are built and collision against the solid layer. Entities come from the delegates
 * in the table, keyed by entity name, and Thing keeps what it receives so the asserts can read it
 * back. The project and the level each need LoadContent before anything is read from them. The
 * Solids layer is then copied into a physGrid and run in a physSystem, and CollideAll is checked
 * on this level and on a trimmed-bitstring level written to a temp file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Game2D;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class OgmoTests
	{
		class Thing : IOgmoEntity
		{
			public string Kind;
			public Point2[] Nodes;
			public int ID { get; private set; }
			public Vector2 Position;
			public Point2 Size;

			/// <summary>
			/// Stores the id, position and size it is given; the angle is not kept.
			/// </summary>
			public void SetOgmoProperties(int id, Vector2 position, int width, int height, float angle)
			{
				ID = id;
				Position = position;
				Size = new Point2(width, height);
			}
		}

		// a tileset texture 10 tiles of 16 wide, 2 pixels apart
		class Sheet : ContentManager
		{
			public Sheet() : base(new GameServiceContainer()) { }
			/// <summary>
			/// Any asset name gives a blank 178x16 texture: 10 tiles of 16 plus 9 gaps of 2 makes
			/// 160 + 18 = 178.
			/// </summary>
			public override T Load<T>(string assetName) { return (T)(object)new Texture2D(TestGame.Instance.GraphicsDevice, 178, 16); }
		}

		[Fact]
		public void ProjectAndLevelLoadLayersAndEntitiesAndTheirGridsCollide()
		{
			// Box copies the Kind attribute from its second argument; Path copies the node list
			// from its first.
			var constructors = new Dictionary<string, OgmoEntityCreation>
			{
				{ "Box", (d, n) => new Thing { Kind = n.Attributes["Kind"].Value } },
				{ "Path", (d, n) => new Thing { Nodes = d.Nodes } },
			};
			// The path is relative to the test output folder, so Data/test.oep has to be copied
			// next to the binaries.
			var project = new OgmoProject(Path.Combine(AppContext.BaseDirectory, "Data", "test.oep"), "Textures/", constructors);
			project.LoadContent(null);
			var level = project.AutoLoadLevels()["test"];
			level.LoadContent(null);

			// The keys keep the layers' declared order.
			Assert.Equal(new[] { "Solids", "Rects", "Tiles", "Deco", "Things" }, level.Layers.Keys);
			var tiles = (TileCSVLayer)level.Layers["Tiles"];
			// Tiles are indexed [column, row], so with a 16-pixel grid the cell at column 1, row 0
			// lands at x 16.
			Assert.Equal(new Rectangle(16, 0, 16, 16), tiles.Tiles[1, 0].Destination);
			// Empty cells stay null.
			Assert.Null(tiles.Tiles[0, 0]);
			Assert.NotNull(tiles.Tiles[3, 1]);
			Assert.Null(tiles.Tiles[3, 0]);
			var deco = (TileXMLLayer)level.Layers["Deco"];
			Assert.Equal(new Rectangle(32, 16, 16, 16), deco.Tiles[2, 1].Destination);
			Assert.Equal(new Rectangle(16, 32, 16, 16), deco.Tiles[2, 1].Source);

			Assert.Equal(3, level.AllEntities.Count);
			var box = (Thing)level.AllEntities[0];
			var path = (Thing)level.AllEntities[1];
			Assert.Equal("crate", box.Kind);
			Assert.Equal(new Vector2(8, 4), box.Position);
			Assert.Equal(new Point2(16, 8), box.Size);
			Assert.Equal(new Point2(32, 16), path.Size);
			Assert.Equal(new[] { new Point2(48, 16), new Point2(48, 32) }, path.Nodes);
			// Assert.Empty fails on null, so this entity was built by the Path delegate and got an
			// empty node array.
			Assert.Empty(((Thing)level.AllEntities[2]).Nodes);
			Assert.Equal(2, level.AllEntities[2].ID);

			// The bitstring layer becomes a physics grid as the game builds it; rectangles collide through the level.
			var solids = (GridLayer)level.Layers["Solids"];
			var grid = new physGrid(solids.Definition.Grid.X, solids.Definition.Grid.Y, solids.Width, solids.Height);
			// Marks every cell that Foreach reports, so the grid matches the bitstring.
			solids.Foreach((x, y, w, h) => grid.Set((int)x, (int)y, true));
			var onSolid = new physBox(8, 8, 1) { Position = new Vector2(4, 0) };
			var overHole = new physBox(8, 8, 1) { Position = new Vector2(36, 0) };
			var s = new physSystem();
			s.Add(grid);
			s.Add(onSolid);
			s.Add(overHole);
			for (int i = 0; i < 60; i++) s.Update(PhysicsTests.Frame());
			// The box over a solid cell ends with its bottom on y 32, while the box over the hole
			// falls past 48.
			Assert.Equal(32, onSolid.BoundingBox.Bottom, 3);
			Assert.True(overHole.Position.Y > 48);

			var v = new Vector2(0, -10);
			// Moving up from y 20, the move of -10 is cut to -4, so the top stops at 16.
			Assert.True(level.CollideAll(new Vector2(36, 20), new Vector2(8, 8), ref v));
			Assert.Equal(new Vector2(0, -4), v);
			v = new Vector2(0, 10);
			// Moving down, the bottom goes from 28 to 32 and stops there, so 10 is cut to 4.
			Assert.True(level.CollideAll(new Vector2(4, 20), new Vector2(8, 8), ref v));
			Assert.Equal(new Vector2(0, 4), v);

			// a trimmed bitstring leaves out the empty end of rows and the level
			project.LayerDefinitions["Trim"] = new OgmoProject.LayerDefinition("Trim", new Point(16, 16), new Point(1, 1), OgmoLayer.Types.TrimmedBitstring);
			string trimmedPath = Path.GetTempFileName();
			// In the 64x48 level only the third row has solid cells, 1 and 2, which cover x 16 to
			// 48 and y 32 to 48.
			File.WriteAllText(trimmedPath, "<level width=\"64\" height=\"48\"><Trim exportMode=\"TrimmedBitstring\">0\n0\n011</Trim></level>");
			var trimmed = new OgmoLevel(project, trimmedPath);
			trimmed.LoadContent(null);
			File.Delete(trimmedPath);
			v = new Vector2(0, 10);
			Assert.True(trimmed.CollideAll(new Vector2(20, 20), new Vector2(8, 8), ref v));
			Assert.Equal(new Vector2(0, 4), v);
			// a box landing across the join of two floor cells is stopped, not pushed aside
			v = new Vector2(0, 7);
			// The box spans x 28 to 36, across the join at 32; its bottom moves from 30 to 32, so
			// 7 is cut to 2.
			Assert.True(trimmed.CollideAll(new Vector2(28, 22), new Vector2(8, 8), ref v));
			Assert.Equal(new Vector2(0, 2), v);

			// the level's walls stay put under gravity
			var walls = new physSystem();
			level.AddBoundaryBoxes(walls);
			for (int i = 0; i < 10; i++) walls.Update(PhysicsTests.Frame());
			Assert.Equal(new Vector2(-32, 48), walls.Objects[1].Position);

			// With a spacing of 2, (178 + 2) / (16 + 2) = 10 tiles across.
			var sheet = new OgmoProject.TileDefinition(project, "wide", "wide.png", new Point(16, 16), 2);
			sheet.LoadContent(new Sheet());
			Assert.Equal(new Point(10, 1), sheet.TileCount);
		}
	}
}
