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

namespace prirotra.Game2D
{
	public delegate bool CollisionEvent(physObj target, ref float velocity, Direction solveDirection, bool XY);
	public enum ColGroup
	{
	}
	public class physObj
	{
		public Vector2 Position { get; set; }
		public Vector2 Velocity { get; set; }
		public AABB BoundingBox { get; }
		public bool IsStatic { get; set; }
		public bool IgnoreGravity { get; set; }
		public bool CollisionResponseEnabled { get; set; }
		public Direction CollideOnlyFrom { get; set; }
		public Direction IsCollidingFrom { get; }
		public ColGroup CollisionGroup { get; }
		public bool Disposed { get; }
		public object Tag { get; set; }
		public event CollisionEvent OnCollision;
		public void AddComponent(physComponent component) { }
		public virtual void Dispose() { }
		public static void Collide(List<physObj> objects, GTime gt) { }
		public virtual void LoadContent(ContentManager content) { }
		public virtual void Update(GTime gt) { }
		public virtual void Draw(SpriteBatch sb, AABB? camCull = null) { }
		public virtual void DrawDebug(SpriteBatch sb, float thickness = 1, AABB? camCull = null) { }
	}
	public class physBox : physObj
	{
		public physBox(float width, float height, float mass) { }
		public Vector2 Size { get; set; }
		public bool CanRest { get; set; }
		public bool IsColliding { get; }
		public void PreframeReset(GTime gt) { }
		public void Collide(physObj target, bool XY) { }
	}
	public class physGrid : physObj
	{
		public physGrid(int tileWidth, int tileHeight, int gridWidth, int gridHeight) { }
		public float TileWidth { get; }
		public float TileHeight { get; }
		public Vector2 TileSize { get; }
		public int GridWidth { get; }
		public int GridHeight { get; }
		public int ChangeIndex { get; }
		public bool IsValidPosition(int x, int y) { throw prirotra.Skeleton.Missing(); }
		public object Get(int x, int y) { throw prirotra.Skeleton.Missing(); }
		public void Set(int x, int y, bool solid, float a = 0f, float b = 0f) { }
	}
	public abstract class physComponent
	{
		public physComponent(physObj parent) { }
		public physObj parent;
		public bool IsBlocked { get; }
		public virtual void LoadContent(ContentManager content) { }
		public virtual void Preframe(GTime gt) { }
		public virtual void Apply(GTime gt) { }
		public virtual void Collide(physObj target, bool XY) { }
		public virtual void Draw(SpriteBatch sb, AABB? camCull = null) { }
		public virtual void DrawDebug(SpriteBatch sb, float thickness = 1, AABB? camCull = null) { }
	}
}
