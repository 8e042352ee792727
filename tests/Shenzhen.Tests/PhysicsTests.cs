/*
 * Checks physSystem behaviour: falling and resting on boxes and grids, one-way platforms,
 * collision handlers and the components that drive movement, grabbing, sensing, squashing and
 * swimming. Each test builds a world with World, advances it with Run by whole 1/60 s frames, then
 * checks positions, bounding boxes and flags. A body's Position is its top-left corner, so a
 * 10-high box at y 40 has its bottom at 50. Bodies fall toward +Y.
 */
using System;
using Microsoft.Xna.Framework;
using prirotra;
using prirotra.Game2D;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class PhysicsTests
	{
		static GTime frame = Frame();

		/// <summary>
		/// A GTime that has seen a single 1/60 s update; the other test classes also use it for
		/// their frames.
		/// </summary>
		internal static GTime Frame()
		{
			var gt = new GTime();
			gt.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
			return gt;
		}

		static physSystem World(params physObj[] objs)
		{
			var s = new physSystem();
			foreach (var o in objs) s.Add(o);
			return s;
		}

		static void Run(physSystem s, int frames)
		{
			for (int i = 0; i < frames; i++) s.Update(frame);
		}

		/// <summary>
		/// How far the body moves along X in one frame.
		/// </summary>
		static float StepX(physSystem s, physObj o)
		{
			float x = o.Position.X;
			Run(s, 1);
			return o.Position.X - x;
		}

		static physBox Wall(float x, float y, float w, float h)
		{
			return new physBox(w, h, 1) { Position = new Vector2(x, y), IsStatic = true };
		}

		[Fact]
		public void BodiesFallAndRestOnABoxAndOnAGrid()
		{
			// A 4x4 grid of 16-pixel cells at x 200; filling row 3 puts its top surface at y 48.
			var grid = new physGrid(16, 16, 4, 4) { Position = new Vector2(200, 0) };
			grid.Set(0, 3, true);
			grid.Set(1, 3, true);
			var onBox = new physBox(10, 10, 1);
			var onGrid = new physBox(10, 10, 1) { Position = new Vector2(206, 0) };
			// The second wall's top is at 50.2, below the first wall's top at 50, so the box comes
			// to rest on the first wall at 50.
			var s = World(Wall(-50, 50, 100, 10), Wall(5, 50.2f, 20, 10), grid, onBox, onGrid);
			Run(s, 5);
			Assert.True(onBox.Position.Y > 0);
			Run(s, 115);
			// A bottom of 48 is 3 × 16, the top of grid row 3.
			Assert.Equal(50, onBox.BoundingBox.Bottom, 3);
			Assert.Equal(48, onGrid.BoundingBox.Bottom, 3);
			Assert.Equal(0, onBox.Position.X);
			Assert.True(onBox.IsCollidingFrom.HasFlag(Direction.South) && onGrid.IsCollidingFrom.HasFlag(Direction.South));

			// an empty cell lets it fall on
			grid.Set(1, 3, false);
			// Cell (1, 3) is now empty, so pushing the box right takes it off the one filled cell,
			// and it falls below the grid's bottom at 64.
			onGrid.Velocity = new Vector2(2, 0);
			Run(s, 60);
			Assert.True(onGrid.Position.Y > 64);
		}

		[Fact]
		public void OneWayPlatformLetsBodiesUpFromBelowAndDropThrough()
		{
			var platform = Wall(-50, 50, 100, 4);
			// Only bodies that reach the platform from above are stopped by it.
			platform.CollideOnlyFrom = Direction.North;
			// The body starts below the platform and moves up through it.
			var body = new physBox(10, 10, 1) { Position = new Vector2(0, 70), Velocity = new Vector2(0, -10) };
			bool drop = false;
			var dropper = new DropThroughComponent(body, () => drop);
			body.AddComponent(dropper);
			var s = World(platform, body);
			Run(s, 120);
			Assert.Equal(50, body.BoundingBox.Bottom, 3);

			// When the predicate returns true, the dropper lets the body fall through the
			// platform.
			drop = true;
			Run(s, 30);
			Assert.True(body.Position.Y > 60);
		}

		[Fact]
		public void HandlersSeeTheSideHitAndCanCancel()
		{
			var floor = Wall(-50, 50, 100, 10);
			var wall = Wall(30, 0, 10, 50);
			var body = new physBox(10, 10, 1) { Velocity = new Vector2(3, 0) };
			Direction bodySaw = Direction.None, floorSaw = Direction.None, wallSaw = Direction.None;
			bool pass = false;
			// Returning false from the handler cancels the collision; each handler collects the
			// directions it is passed.
			body.OnCollision += (physObj t, ref float v, Direction d, bool xy) => { bodySaw |= d; return !pass; };
			floor.OnCollision += (physObj t, ref float v, Direction d, bool xy) => { floorSaw |= d; return true; };
			wall.OnCollision += (physObj t, ref float v, Direction d, bool xy) => { wallSaw |= d; return true; };
			var s = World(floor, wall, body);
			Run(s, 60);
			// The body and the object it hits get opposite directions: North with the floor's
			// South, West with the wall's East.
			Assert.Equal(Direction.North | Direction.West, bodySaw);
			Assert.Equal(Direction.South, floorSaw);
			Assert.Equal(Direction.East, wallSaw);
			// The body stops with its right edge against the wall's left side at 30 and its bottom
			// on the floor.
			Assert.Equal(30, body.BoundingBox.Right, 3);
			Assert.Equal(50, body.BoundingBox.Bottom, 3);

			// Now the body's handler returns false, so it falls through the floor.
			pass = true;
			Run(s, 30);
			Assert.True(body.Position.Y > 60);
		}

		[Fact]
		public void WalkSprintAndDuckChangeTheBody()
		{
			var body = new physBox(10, 10, 1) { Position = new Vector2(0, 40) };
			float input = 1;
			bool sprint = false, duck = false;
			var move = new MoveXComponent(body, () => input, 2f, 0.5f);
			body.AddComponent(move);
			body.AddComponent(new SprintComponent(body, () => sprint, move, 1.5f));
			body.AddComponent(new DuckComponent(body, 4, () => duck, move, 0.5f));
			var s = World(Wall(-50, 50, 1000, 10), body);
			Run(s, 10);
			// Walking moves 2 per frame; sprinting at 1.5 times gives 3; ducking at 0.5 times
			// gives 1.
			Assert.Equal(2f, StepX(s, body), 3);
			Assert.True(move.LastMoveRight);

			sprint = true;
			Run(s, 10);
			Assert.Equal(3f, StepX(s, body), 3);

			sprint = false;
			duck = true;
			Run(s, 10);
			Assert.Equal(1f, StepX(s, body), 3);
			// Ducking makes the body 4 shorter, 10 to 6, and its bottom stays on the floor at 50.
			Assert.Equal(6, body.Size.Y);
			Assert.Equal(50, body.BoundingBox.Bottom, 3);

			duck = false;
			input = 0;
			Run(s, 60);
			Assert.Equal(10, body.Size.Y);
			Assert.Equal(0f, StepX(s, body));
		}

		[Fact]
		public void TopDownWalkerMovesAtMaxSpeedDiagonallyAndStepsAnyWay()
		{
			var body = new physBox(10, 10, 1) { IgnoreGravity = true };
			var input = new Vector2(1, 1);
			int steps = 0;
			body.AddComponent(new MoveXYComponent(body, () => input, 2f, 0) { Sound = () => { steps++; return null; } });
			var s = World(body);
			var start = body.Position;
			Run(s, 1);
			// With diagonal input the body moves 2 in total, not 2 on each axis.
			Assert.Equal(2f, Vector2.Distance(start, body.Position), 3);

			input = new Vector2(0, 1);
			Run(s, 30);
			// Walking straight down also triggers the step sound.
			Assert.True(steps >= 2);
		}

		[Fact]
		public void JumpFromTheGroundAndGrabALedge()
		{
			var body = new physBox(10, 10, 1) { Position = new Vector2(0, 40) };
			bool jump = false;
			float push = 0;
			body.AddComponent(new JumpComponent(body, -8, () => jump));
			var grab = new EdgeGrabComponent(body, () => push);
			body.AddComponent(grab);
			var ledge = Wall(10, 20, 20, 30);
			var s = World(Wall(-50, 50, 100, 10), ledge, body);
			Run(s, 10);

			jump = true;
			Run(s, 1);
			// One frame of gravity has taken only part of the jump speed of -8.
			Assert.True(body.Velocity.Y < -6);
			jump = false;
			Run(s, 5);
			// The body has risen above the ledge top at 20, and with no push it does not grab.
			Assert.True(body.BoundingBox.Bottom < 20);
			Assert.False(grab.IsGrabbing);

			push = 1;
			Run(s, 30);
			Assert.Equal(EdgeGrabComponent.GrabDir.Right, grab.State);
			Assert.Same(ledge, grab.GrabbedObj);
			// The right edge hangs 0.001 left of the ledge at x 10, and the top is level with the
			// ledge top at 20.
			Assert.Equal(new Vector2(10 - 10 - .001f, 20), body.Position);
		}

		[Fact]
		public void SensorSeesWithoutTouchingAndPickupsGetCollected()
		{
			var body = new physBox(10, 10, 1) { Position = new Vector2(0, 30) };
			var sensor = new SensorComponent(body, 10, 2, 0, 10);
			body.AddComponent(sensor);
			physObj collector = null;
			var coin = new physBox(4, 4, 1) { Position = new Vector2(3, 44), IsStatic = true };
			// Only the body can collect the coin; the callback records who took it.
			coin.AddComponent(new PickupComponent(coin, o => o == body, (p, by) => collector = by));
			var ghost = new physBox(4, 4, 1) { Position = new Vector2(60, 0), CollisionGroup = (ColGroup)1 };
			var gate = Wall(58, 20, 10, 2);
			// The gate's pickup accepts nothing and ignores group 1, so the ghost passes through
			// it and lands on the floor with its bottom at 50.
			gate.AddComponent(new PickupComponent(gate, o => false) { IgnoreGroup = (ColGroup)1 });
			var s = World(Wall(-50, 50, 200, 10), coin, body, gate, ghost);
			Run(s, 1);
			Assert.False(sensor.Activated);
			Run(s, 60);
			Assert.True(sensor.Activated);
			Assert.Same(body, collector);
			// The coin is taken out of the system once it is collected.
			Assert.DoesNotContain(coin, s.Objects);
			Assert.Equal(40, body.Position.Y, 3);
			Assert.Equal(46, ghost.Position.Y, 3);
		}

		[Fact]
		public void BodiesPressedFromBothSidesGetSquashed()
		{
			Assert.NotNull(TestGame.Instance);
			var body = new physBox(10, 10, 1) { Position = new Vector2(0, 40) };
			bool? squashedSideways = null;
			var squash = new SquashComponent(body, h => squashedSideways = h);
			body.AddComponent(squash);
			var s = World(Wall(-50, 50, 100, 10), body);
			Run(s, 30);
			Assert.Null(squashedSideways);
			// A box dropped on top presses the body between itself and the floor; the callback
			// receives false, meaning the squash was not sideways.
			s.Add(new physBox(10, 10, 1) { Position = new Vector2(0, 20) });
			Run(s, 30);
			Assert.False(squashedSideways);
			Assert.True(squash.Squashed);
			// A body set on the floor is pressed from one side only, also with a longer squash time.
			bool restingSquashed = false;
			var resting = new physBox(10, 10, 1) { Position = new Vector2(30, 40) };
			// The third argument gives a longer squash time; a body pressed only by the floor is
			// not squashed.
			resting.AddComponent(new SquashComponent(resting, h => restingSquashed = true, 3));
			s.Add(resting);
			Run(s, 5);
			Assert.False(restingSquashed);
		}

		[Fact]
		public void SwimmersFloatAndMoveInWater()
		{
			var ps = new Particle2DSystem("none");
			var body = new physBox(10, 10, 1) { Position = new Vector2(0, 100) };
			var move = Vector2.Zero;
			bool stroke = false;
			// The water-level delegate returns 50, above the body at 100, so the body starts in
			// water.
			var swim = new SwimFreeComponent(body, () => move, () => stroke, () => 50f) { BubbleEmitter = new Emitter2D(ps), MaxSpeed = 0.2f, SwimTime = 4.5f };
			body.AddComponent(swim);
			var s = World(body);
			Run(s, 30);
			// In water gravity is switched off and the body rises.
			Assert.True(body.IgnoreGravity && swim.IsInWater);
			Assert.True(body.Position.Y < 100);
			Assert.True(ps.ActiveParticles > 0);

			move = new Vector2(1, 0);
			Run(s, 30);
			Assert.True(body.Position.X > 5 && swim.LastMoveRight);
			// Horizontal swim speed is capped at MaxSpeed.
			Assert.Equal(0.2f, swim.speed.X, 3);

			// swimming straight down keeps the facing; a held stroke comes again once SwimTime has run out
			move = new Vector2(0, 1);
			stroke = true;
			Run(s, 10);
			Assert.True(swim.LastMoveRight);
			Assert.True(swim.CurrentSwim > 0);
		}
	}
}
