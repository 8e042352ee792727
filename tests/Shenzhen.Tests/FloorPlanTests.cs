using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Generation;
using Xunit;

namespace Shenzhen.Tests
{
	public class FloorPlanTests
	{
		static string Describe(FloorPlan plan)
		{
			return string.Join("|", plan.Levels.Select(l => l.Size + ":" + string.Concat(l.RoomGrid.Cast<object>().Select(c => c == null ? '.' : c is Room ? 'r' : c is Door ? 'd' : 'w'))
				+ string.Concat(l.Rooms.Select(r => r.Pos + "" + r.Size + string.Concat(r.Doors.Select(d => d.Pos + "" + d.Size + d.Direction))))));
		}

		[Fact]
		public void SameSeedBuildsTheSameLevelsOfRoomsJoinedByDoorsAndTheirDebugViewsDraw()
		{
			Primitive3DTests.Init();
			// The debug switches that add the door openings to the room walls.
			var switches = new[] { Globals.Ds3, Globals.Ds4, Globals.Ds5, Globals.Ds6 };
			foreach (var s in switches) s.Value = true;
			try
			{
				System.Func<int, FloorPlan> generate = seed => FloorPlan.Generate(new PlanSettings { AllowConnectedRooms = new RndBool(1) }, seed);
				FloorPlan plan = generate(1234);
				Assert.Equal(1234, plan.Seed);
				Assert.Equal(Describe(plan), Describe(generate(1234)));
				Assert.NotEqual(Describe(plan), Describe(generate(99)));

				var rooms = plan.Levels.SelectMany(l => l.Rooms).ToList();
				Assert.NotEmpty(rooms);
				// Every room kept has a door, and each door is listed by both rooms it joins.
				Assert.All(rooms, r => Assert.NotEmpty(r.Doors));
				Assert.All(rooms.SelectMany(r => r.Doors.Select(d => (r, d))), x => Assert.Contains(x.d, x.d.Other(x.r).Doors));

				var grid = Primitive3DTests.Render(() =>
				{
					var sb = new SpriteBatch(TestGame.Instance.GraphicsDevice);
					// A cell is drawn 8 pixels wide: scaled to one pixel, 64 cells show.
					sb.Begin(transformMatrix: Matrix.CreateScale(.125f));
					plan.DrawDebugGrid(sb);
					sb.End();
				});
				Assert.Contains(grid, c => c == Color.Gray);
				Assert.Contains(Primitive3DTests.Render(() => plan.DrawDebug3D(Primitive3DTests.View, Primitive3DTests.Proj), new Vector3(0, -60, 60)), c => c != Color.Black);
			}
			finally
			{
				foreach (var s in switches) s.Value = false;
			}
		}

		[Fact]
		public void DefaultSettingsBuildRoomsForEverySeed()
		{
			Primitive3DTests.Init();
			// Doors sit on the walls between rooms, whether connected rooms are drawn or not.
			for (var seed = 1; seed <= 6; seed++)
				Assert.NotEmpty(FloorPlan.Generate(new PlanSettings(), seed).Levels.SelectMany(l => l.Rooms));
		}
	}
}
