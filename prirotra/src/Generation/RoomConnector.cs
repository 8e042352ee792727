using prirotra.Tools;

using V3 = Microsoft.Xna.Framework.Vector3;
namespace prirotra.Generation
{
    /// <summary>
    /// An opening in a room's wall. Its parent is the room that made it, and Direction is the side
    /// of that room it sits on; Target is the room on the other side, or null for the outside.
    /// </summary>
    public abstract class RoomConnector : PlanEntity
    {
        public Room Target { get; protected set; }
        public Direction Direction { get; protected set; }

        internal RoomConnector(PlanSettings settings, Room from, Room to, Direction facing) : base(settings, from)
        {
            Target = to;
            Direction = facing;
        }

        /// <summary>
        /// The side of the given room the opening sits on: the target sees it on the opposite side.
        /// </summary>
        public Direction RelDirection(Room from)
        {
            return from == Parent ? Direction : Directions.Invert(Direction);
        }

        public Room Other(Room from)
        {
            return from == Parent ? Target : Parent as Room;
        }

        /// <summary>
        /// The two ends of the opening on the room's wall line, in room-local grid units, the
        /// start (lower coordinate along the wall) first.
        /// </summary>
        protected void wallEnds(Room room, out V3 start, out V3 end)
        {
            var dir = RelDirection(room);
            var rel = AbsPos - room.AbsPos;
            // South is the y = 0 side and North the far one; East is the x = 0 side and West the far one.
            if (dir == Direction.South || dir == Direction.North)
            {
                float y = dir == Direction.South ? 0 : room.Size.Y;
                start = new V3(rel.X, y, 0);
                end = new V3(rel.X + Size.X, y, 0);
            }
            else
            {
                float x = dir == Direction.East ? 0 : room.Size.X;
                start = new V3(x, rel.Y, 0);
                end = new V3(x, rel.Y + Size.Y, 0);
            }
        }
    }

    /// <summary>
    /// A door between two rooms; Pos and Size cover its grid cells, Size.Z is its height.
    /// </summary>
    public class Door : RoomConnector
    {
        internal Door(PlanSettings settings, Room from, Room to, Point2 p1, Point2 p2, Direction facing)
            : base(settings, from, to, facing)
        {
            Pos = new Point3(p1, 0);
            Size = new Point3(p2 - p1, settings.DoorHeight.Next());
        }

        /// <summary>
        /// Adds both door edges, each from ceiling over door top to floor; reversed walls get the
        /// end edge first.
        /// </summary>
        internal override void AddVs(Room room, bool reverse)
        {
            V3 a, b, ceiling = new V3(0, 0, room.Size.Z), top = new V3(0, 0, Size.Z);
            wallEnds(room, out a, out b);
            var start = new vDoor(true, reverse, a + ceiling, a + top, a);
            var end = new vDoor(false, reverse, b + ceiling, b + top, b);
            vs.Add(reverse ? end : start);
            vs.Add(reverse ? start : end);
        }
    }

    /// <summary>
    /// A window in a wall: Pos.Z is its sill height and Pos.Z + Size.Z its top.
    /// </summary>
    public class Window : RoomConnector
    {
        internal Window(PlanSettings settings, Room from, Room to, Point2 p1, Point2 p2, Direction facing)
            : base(settings, from, to, facing)
        {
            int lower = settings.WindowHeightLower.Next();
            Pos = new Point3(p1, lower);
            Size = new Point3(p2 - p1, settings.WindowHeight.Next() - lower);
        }

        internal override void AddVs(Room room, bool reverse)
        {
            V3 a, b, ceiling = new V3(0, 0, room.Size.Z), top = new V3(0, 0, Pos.Z + Size.Z), sill = new V3(0, 0, Pos.Z);
            wallEnds(room, out a, out b);
            var start = new vWindow(true, reverse, a + ceiling, a + top, a + sill, a);
            var end = new vWindow(false, reverse, b + ceiling, b + top, b + sill, b);
            vs.Add(reverse ? end : start);
            vs.Add(reverse ? start : end);
        }
    }
}
