// SKELETON: temporary, member-complete declarations (from the census) of types that are still missing,
// so the tree compiles while each area writes the real type. Delete a type here when its real file lands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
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

namespace prirotra.Generation
{
	public abstract class RoomConnector : PlanEntity
	{
		public RoomConnector(PlanSettings settings, PlanEntity parent) : base(settings, parent) { }
		public Room Target { get; }
		public Direction RelDirection(Room from) { throw prirotra.Skeleton.Missing(); }
		public Room Other(Room from) { throw prirotra.Skeleton.Missing(); }
	}
	public class Door : RoomConnector
	{
		public Door(PlanSettings settings, Room from, Room to, Point2 p1, Point2 p2, Direction facing) : base(settings, from) { }
		public Direction Direction { get; }
	}
	public class Window : RoomConnector
	{
		public Window(PlanSettings settings, PlanEntity parent) : base(settings, parent) { }
	}
	public class Stairs : PlanEntity
	{
		public Stairs(PlanSettings settings, PlanEntity parent) : base(settings, parent) { }
	}
	public class RoomObj : PlanEntity
	{
		public RoomObj(PlanSettings settings, PlanEntity parent) : base(settings, parent) { }
	}
}
namespace prirotra.Generation
{
	public static class SkeletonGenerationExtensions
	{
		// SKELETON: PlanEntity.AddVs is missing on the existing class.
		public static void AddVs(this PlanEntity entity, Room room, bool reverse) { throw prirotra.Skeleton.Missing(); }
	}
}
