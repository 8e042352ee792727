using System;
using System.Collections.Generic;

using prirotra.Game3D;
using prirotra.Tools;

using Microsoft.Xna.Framework;

namespace prirotra.Generation
{
	public class Room : PlanEntity
	{
		public List<Door> Doors = new List<Door>();
		public List<Window> Windows = new List<Window>();
		public List<Stairs> Stairs = new List<Stairs>();
		public List<RoomObj> Objects = new List<RoomObj>();

		internal List<Wall> Walls = new List<Wall>();

		private List<Pathnode> pathnodes = new List<Pathnode>();

		// this dictionary and all read/write operations to it are only used within the brief generation of doors, 
		// doesn't need to be saved, and it's cheaper not to initialize it for each and every room.
		private static Dictionary<Room, List<Wall>> adjacentRooms = new Dictionary<Room, List<Wall>>();

		internal Room(PlanSettings settings, PlanEntity parent, Point3 pos, Point3 size)
			: base(settings, parent)
		{
			Size = size;
			Pos = pos;

			color = Color.Gray;
		}

		public override void Add(PlanEntity entity)
		{
			if (entity is Door)
				Doors.Add(entity as Door);
			else if (entity is Window)
				Windows.Add(entity as Window);
			else if (entity is Stairs)
				Stairs.Add(entity as Stairs);
			else if (entity is RoomObj)
				Objects.Add(entity as RoomObj);
			else
				throw new Exception();

			base.Add(entity);
		}

		public override void Remove(PlanEntity entity)
		{
			if (entity is Door)
				Doors.Remove(entity as Door);
			else if (entity is Window)
				Windows.Remove(entity as Window);
			else if (entity is Stairs)
				Stairs.Remove(entity as Stairs);
			else if (entity is RoomObj)
				Objects.Remove(entity as RoomObj);

			base.Remove(entity);
		}

		#region door generation
		internal void GenerateDoors(object[,] roomGrid)
		{
			// find all adjacent rooms and store the shared walls
			foreach (Wall w in Walls)
			{
				if (w.Corner) // only wall segments, not corners
					continue;

				// null: outside flag
				Room other = w.Other(this);

				if (other != null)
				{
					List<Wall> wallBetweenRooms;
					// Walls are grouped per neighbour, so each neighbour gets its own door roll
					// over all shared segments.
					if (!adjacentRooms.TryGetValue(other, out wallBetweenRooms))
						adjacentRooms[other] = wallBetweenRooms = new List<Wall>();

					wallBetweenRooms.Add(w);
				}
			}

			// Both values are drawn once per room, so every neighbour of this room uses the same
			// base chance and multiplier.
			float firstDoorChance = Settings.FirstDoorChance.Next();
			float multipleDoorMultiplier = Settings.MultipleDoorMultiplier.Next();

			// for each adjacent room generate doors
			foreach (KeyValuePair<Room, List<Wall>> pair in adjacentRooms)
			{
				// chance of a new door being added that connects this room with this neighbour
				float nextDoorChance = firstDoorChance;

				// increase chance of next door if doors between these rooms exist
				foreach (Door door in Doors)
				{
					if (door.Other(this) == pair.Key)
						nextDoorChance *= multipleDoorMultiplier;
				}

				// determine size of possible door area
				Point2 min, max;
				// Starting at the extreme values lets the first wall set both corners; pair.Value
				// always has at least one wall, so min and max always end up set.
				min = Point2.MaxValue;
				max = Point2.MinValue;

				foreach (Wall w in pair.Value)
				{
					if (w.GridPos.X < min.X)
						min.X = w.GridPos.X;
					if (w.GridPos.Y < min.Y)
						min.Y = w.GridPos.Y;

					if (w.GridPos.X > max.X)
						max.X = w.GridPos.X;
					if (w.GridPos.Y > max.Y)
						max.Y = w.GridPos.Y;
				}

				Point2 size = max - min;

				// The type of the first shared wall decides the orientation for the whole group,
				// so all walls to one neighbour are taken to run the same way.
				bool horizontal = pair.Value[0].Type == WallType.Horizontal;

				int range, width;
				if (horizontal)
				{
					range = size.Y;
					// The thickness is one more than the span across the wall because min and max
					// are both inclusive cells, e.g. min.X 4 and max.X 4 give width 1.
					width = size.X + 1;
				}
				else
				{
					range = size.X;
					width = size.Y + 1;
				}

				// can any door exist on this wall?
				if (Settings.DoorWidth.Min > range)
					continue;
				
				// randomly generate doors
				while (Rnd.NextFloat(Settings.CurrentPlan.Rn) < nextDoorChance)
				{
					int doorSize, maxOffset, minZ;
					Point2 p1; Point2 p2;

					// the second door position is always at P1 + Size
					doorSize = Settings.DoorWidth.Next(range);
					// maxOffset keeps the door inside the run, e.g. range 6 and doorSize 2 give
					// offsets from 0 up to 4 from min.
					maxOffset = range - doorSize;

					// random offset from min
					minZ = Settings.CurrentPlan.Rn.Next(maxOffset);

					if (horizontal)
					{
						p1 = min + new Point2(0, minZ);
						p2 = p1 + new Point2(width, doorSize);
					}
					else
					{
						p1 = min + new Point2(minZ, 0);
						p2 = p1 + new Point2(doorSize, width);
					}

					int posX, posY, sizeW, sizeH;
					posX = p1.X;
					posY = p1.Y;
					sizeW = p2.X - p1.X;
					sizeH = p2.Y - p1.Y;

					// A blocked cell drops this attempt without retrying; the chance still drops
					// below.
					if (checkFreeDoor(roomGrid, posX, posY, sizeW, sizeH))
					{
						// make positions relative to this room
						p1.X -= base.Pos.X;
						p1.Y -= base.Pos.Y;
						p2.X -= base.Pos.X;
						p2.Y -= base.Pos.Y;

						// size
						Point2 doorSizeObj = p2 - p1;

						// direction is away from other
						Direction facing;
						if (horizontal)
						{
							// A door on the far side of the room (positive offset) faces west or
							// north, one at the room's own origin faces east or south.
							if (p1.X > 0)
								facing = Direction.West;
							else
								facing = Direction.East;
						}
						else
						{
							if (p1.Y > 0)
								facing = Direction.North;
							else
								facing = Direction.South;
						}

						Door d = new Door(Settings, this, pair.Key, p1, p2, facing);

						placeDoor(roomGrid, posX, posY, sizeW, sizeH, d);
					}

					// decrease chance of next door
					nextDoorChance *= multipleDoorMultiplier;
				}
			}

			// clear for next generation run
			adjacentRooms.Clear();
		}
		#endregion

		#region mesh generation
		public override string ToString()
		{
			return $"{GetType().Name} {{ {Pos} {Size} }}";
		}

		internal override void initialize()
		{
			base.initialize();

			EditableMesh floor = new EditableMesh
			{
				TexturePath = @"Textures/ground1",

				Position = (Vector3)AbsPos + new Vector3(0, 0, 0.1f),
				TextureScale = new Vector2(0.04f)
			};
			Mesh3D.CreateQuad(floor, new Vector3(0, 0, 0), new Vector3(0, Size.Y, 0), new Vector3(Size.X, Size.Y, 0), new Vector3(Size.X, 0, 0));
			floor.LoadContent();
			meshes.Add(floor);


			Direction doorDir, winDir;
			doorDir = Direction.South;
			winDir = Direction.West;
			// Each corner wall is added before the connectors on the side that follows it, so
			// doors and windows sit between the right pair of corners in vs.
			vs.Add(new vWall(new Vector3(0, 0, Size.Z), new Vector3(0, 0, 0)));
			if ((bool)Globals.Ds3)
				findAdd(new BoolEventObject(
					(o) => (o as RoomConnector).RelDirection(this) == doorDir),
					false);

			vs.Add(new vWall(new Vector3(Size.X, 0, Size.Z), new Vector3(Size.X, 0, 0)));
			if ((bool)Globals.Ds4)
				findAdd(new BoolEventObject(
					(o) => (o as RoomConnector).RelDirection(this) == winDir),
					false);

			vs.Add(new vWall(new Vector3(Size.X, Size.Y, Size.Z), new Vector3(Size.X, Size.Y, 0)));
			if ((bool)Globals.Ds5)
				findAdd(new BoolEventObject(
					(o) => (o as RoomConnector).RelDirection(this) == Directions.Invert(doorDir)),
					true);
			
			vs.Add(new vWall(new Vector3(0, Size.Y, Size.Z), new Vector3(0, Size.Y, 0)));
			if ((bool)Globals.Ds6)
				findAdd(new BoolEventObject(
					(o) => (o as RoomConnector).RelDirection(this) == Directions.Invert(winDir)),
					true);

			// recalculate first wall for ceiling
			vs.Add(new vWall(new Vector3(0, 0, Size.Z), new Vector3(0, 0, 0)));


			EditableMesh ceiling = new EditableMesh
			{
				TexturePath = @"Textures/ground2",
				Position = (Vector3)AbsPos,
				TextureScale = new Vector2(0.04f)
			};

			vWall nw, w;
			vDoor nd, d;
			vWindow nwin, win;

			// for removing intialization errors
			d = default(vDoor);
			win = default(vWindow);

			List<VertexPNTC> vertices = ceiling.EditVertices();
			// vs[0] is always a vWall because the first wall is added before any door or window,
			// so the cast and the start vertices are valid.
			object last = (vWall)vs[0];
			w = nw = (vWall)last;

			// add first wall
			vertices.Add(new VertexPNTC(w.P0, -Vector3.UnitY, Color.White, Mesh3D.UVFromAxis(w.P0, -Vector3.UnitY, ceiling.TextureScale)));
			vertices.Add(new VertexPNTC(w.P1, -Vector3.UnitY, Color.White, Mesh3D.UVFromAxis(w.P1, -Vector3.UnitY, ceiling.TextureScale)));
			// Each step joins the previous element (wall, door or window) to the current one, so
			// the ceiling outline follows the order vs was filled in; reordering the four wall
			// blocks above changes the mesh.
			for (int i = 1; i < vs.Count; i++)
			{
				object vCurrent = vs[i];

				if (last is vWall)
				{
					// wall to...

					// ...wall
					if (vCurrent is vWall)
					{
						nw = (vWall)vCurrent;

						Mesh3D.CreateQuad(ceiling, w.P0, w.P1, nw.P1, nw.P0);

						w = nw;
					}
					// ...door
					else if (vCurrent is vDoor)
					{
						nd = (vDoor)vCurrent;

						// L shape
						Mesh3D.CreateTriangle(ceiling, w.P0, nd.P1, nd.P0);
						Mesh3D.CreateQuad(ceiling, w.P0, w.P1, nd.P2, nd.P1);

						d = nd;
					}
					// ...window
					else if (vCurrent is vWindow)
					{
						nwin = (vWindow)vCurrent;

						// similar to above
						Mesh3D.CreateTriangle(ceiling, w.P0, nwin.P1, nwin.P0);
						Mesh3D.CreateQuad(ceiling, w.P0, w.P1, nwin.P2, nwin.P1);
						Mesh3D.CreateTriangle(ceiling, w.P1, nwin.P3, nwin.P2);

						win = nwin;
					}
				}
				else if (last is vDoor)
				{
					// door to...

					// ...wall
					if (vCurrent is vWall)
					{
						nw = (vWall)vCurrent;

						// similar to using a wall as a start
						Mesh3D.CreateTriangle(ceiling, d.P0, d.P1, nw.P0);
						Mesh3D.CreateQuad(ceiling, d.P1, d.P2, nw.P1, nw.P0);

						w = nw;
					}
					// ...door
					else if (vCurrent is vDoor)
					{
						nd = (vDoor)vCurrent;

						// square shape
						Mesh3D.CreateQuad(ceiling, d.P0, d.P1, nd.P1, nd.P0);

						// doesn't exist when it's the first one
						if (!d.IsStart)
							Mesh3D.CreateQuad(ceiling, d.P1, d.P2, nd.P2, nd.P1);

						d = nd;
					}
					// window
					else if (vCurrent is vWindow)
					{
						nwin = (vWindow)vCurrent;

						// very similar to using a door as a start and a wall to End
						Mesh3D.CreateQuad(ceiling, d.P0, d.P1, nwin.P1, nwin.P0);
						Mesh3D.CreateQuad(ceiling, d.P1, d.P2, nwin.P2, nwin.P1);
						Mesh3D.CreateTriangle(ceiling, d.P2, nwin.P3, nwin.P2);

						win = nwin;
					}
				}
				else if (last is vWindow)
				{
					// window to...

					// ...wall
					if (vCurrent is vWall)
					{
						nw = (vWall)vCurrent;

						// almost identical as wall to window
						Mesh3D.CreateTriangle(ceiling, win.P0, win.P1, nw.P0);
						Mesh3D.CreateQuad(ceiling, win.P1, win.P2, nw.P1, nw.P0);
						Mesh3D.CreateTriangle(ceiling, win.P2, win.P3, nw.P1);

						w = nw;
					}
					// ...door
					else if (vCurrent is vDoor)
					{
						nd = (vDoor)vCurrent;

						// almost identical to door to window
						Mesh3D.CreateQuad(ceiling, win.P0, win.P1, nd.P1, nd.P0);
						Mesh3D.CreateQuad(ceiling, win.P1, win.P2, nd.P2, nd.P1);
						Mesh3D.CreateTriangle(ceiling, win.P2, win.P3, nd.P2);

						d = nd;
					}
					// window
					else if (vCurrent is vWindow)
					{
						nwin = (vWindow)vCurrent;

						// border like the others
						Mesh3D.CreateQuad(ceiling, win.P0, win.P1, nwin.P1, nwin.P0);

						// only add it if the window isn't the first
						if (!win.IsStart)
							Mesh3D.CreateQuad(ceiling, win.P1, win.P2, nwin.P2, nwin.P1);

						Mesh3D.CreateQuad(ceiling, win.P2, win.P3, nwin.P3, nwin.P2);

						win = nwin;
					}
				}

				last = vs[i];
			}

			ceiling.LoadContent();
			meshes.Add(ceiling);

			vs.Clear();
		}

		private void findAdd(BoolEventObject check, bool reverse)
		{
			foreach (Door d in Doors)
			{
				if (check(d))
					objs.Add(d);
			}
			foreach (Window w in Windows)
			{
				if (check(w))
					objs.Add(w);
			}

			// somewhat matching indexes
			objs.Sort((a, b) =>
			{
				Direction d = ((RoomConnector)a).RelDirection(this);

				if (d == Direction.East)
					return b.Pos.X.CompareTo(a.Pos.X);
				else if (d == Direction.West)
					return b.Pos.X.CompareTo(a.Pos.X);
				else
					return b.Pos.Y.CompareTo(a.Pos.Y);
			});

			foreach (PlanEntity objFound in objs)
				objFound.AddVs(this, reverse);

			// objs is shared working storage and must be empty before the next side is collected.
			objs.Clear();
		}
		#endregion

		#region door generation helper methods
		private bool checkFreeDoor(object[,] grid, int x, int y, int w, int h)
		{
			for (int rX = 0; rX < w; rX++)
			{
				for (int rY = 0; rY < h; rY++)
				{
					// Doors sit on wall cells, so with or without connected rooms plain cell
					// markers count as free and only placed entities block.
					if (grid[x + rX, y + rY] is PlanEntity)
						return false;
				}
			}

			return true;
		}

		private void placeDoor(object[,] grid, int x, int y, int w, int h, RoomConnector door)
		{
			// The door is added to both rooms so either side finds it in Doors, and every covered
			// cell is marked with it so later attempts see them taken.
			Add(door);
			door.Target.Add(door);

			for (int rX = 0; rX < w; rX++)
			{
				for (int rY = 0; rY < h; rY++)
				{
					grid[x + rX, y + rY] = door;
				}
			}
		}
		#endregion
	}
}
