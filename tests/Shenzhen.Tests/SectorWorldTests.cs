using System.Collections.Generic;
using Microsoft.Xna.Framework;
using prirotra;
using prirotra.Game3D;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class SectorWorldTests
	{
		/// <summary> A 20 x 20 section with a portal out along +X and a box 3 units along X. </summary>
		class Hall : nSection
		{
			public static List<Hall> Made = new List<Hall>();
			public nObject Box = new nObject(Vector3.One);
			public Hall(nPortal from) : base(from, new AABB3(new Vector3(-10, -10, -5), new Vector3(20, 20, 10))) { Made.Add(this); }
			protected override void initialize()
			{
				AddObj(new nPortal(this, null, Vector3.UnitX) { Position = new Vector3(10, 0, 0) });
				AddObj(Box);
				Box.Position = new Vector3(3, 0, 0);
			}
		}

		[Fact]
		public void SectionsLoadInTurnPortalsMoveTheCameraAndRaysPickObjects()
		{
			Primitive3D.Initialize(TestGame.Instance);
			var cam = new Camera3D();
			var world = new nWorld(cam, from => new Hall(from), TestGame.Instance.Content);
			world.Load();
			var gt = new GTime();
			var counts = new List<int>();
			for (int i = 0; i < 4; i++)
			{
				world.Update(gt, 2, 2);
				counts.Add(world.ActiveCount);
			}
			// One section is loaded per update, out to two steps from the active one.
			Assert.Equal(new[] { 1, 2, 3, 3 }, counts);
			Hall a = Hall.Made[0], b = Hall.Made[1];

			Assert.Same(a.Box, world.GetObjectFromRay(new Ray(new Vector3(3, .25f, 5), -Vector3.UnitZ)));
			// The next section lies 20 units along X, its box at 23.
			Assert.Same(b.Box, world.GetObjectFromRay(new Ray(new Vector3(23, .25f, 5), -Vector3.UnitZ)));
			Assert.Null(world.GetObjectFromRay(new Ray(new Vector3(6, .25f, 5), -Vector3.UnitZ)));

			Vector3 moved = Vector3.Zero;
			world.OnSectionMove += v => moved = v;
			cam.Position = new Vector3(11, 0, 0);
			world.Update(gt, 2, 2);
			Assert.Same(b, world.ActiveSection);
			Assert.Equal(new Vector3(-9, 0, 0), cam.Position);
			Assert.Equal(new Vector3(-20, 0, 0), moved);
		}
	}
}
