/*
 * Defines an axis-aligned box type for overlap and containment tests, and the abstract base for a
 * level's collision grids. The box stores only two corners and derives every edge, size and center
 * from them. It converts to and from Rectangle, so collision code can test a float box against a
 * layer's integer rects. GridLayer adds a collision switch and two abstract operations: Collide,
 * which in the layers that override it adjusts a velocity against the solid area, and Foreach,
 * which passes each solid region to a callback in grid cells or in pixels.
 */
using System.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using prirotra.Game2D;

namespace prirotra
{
	public struct AABB
	{
		/// <summary>
		/// Min is the top-left corner, since Top reads Min.Y, and Max is the bottom-right. The
		/// constructors set Max = Min + size, so a negative size puts Max above or left of Min and
		/// gives a negative Width.
		/// </summary>
		public Vector2 Min;
		public Vector2 Max;

		public float Left { get { return Min.X; } }
		public float Right { get { return Max.X; } }
		public float Top { get { return Min.Y; } }
		public float Bottom { get { return Max.Y; } }

		public float Width { get { return Max.X - Min.X; } }
		public float Height { get { return Max.Y - Min.Y; } }
		public Vector2 Size { get { return new Vector2( Max.X - Min.X, Max.Y - Min.Y ); } }

		public float X { get { return Min.X; } }
		public float Y { get { return Min.Y; } }

		/// <summary>
		/// The top-left corner; setting it moves the box and keeps its size.
		/// </summary>
		public Vector2 Position
		{
			get { return Min; }
			// Max is shifted by the move before Min is overwritten; in the other order the move
			// would read as zero. For example, with Min (0,0) and Max (10,5), setting (3,4) gives
			// Max (13,9).
			set { Max += value - Min; Min = value; }
		}
		public Vector2 Center { get { return (Min + Max) / 2f; } }

		public AABB( Vector2 pos, Vector2 size )
		{
			Min = pos;
			Max = pos + size;
		}
		public AABB( float x, float y, float W, float H )
		{
			Min = new Vector2( x, y );
			Max = new Vector2( x + W, y + H );
		}

		//point collision
		public bool Contains( Vector2 point )
		{
			// Edges count as inside here, unlike Intersects(Vector2), which rejects a point on any
			// edge.
			if (point.X < Left) return false;
			if (point.X > Right) return false;
			if (point.Y < Top) return false;
			if (point.Y > Bottom) return false;

			return true;
		}
		public bool Contains( AABB rectangle )
		{
			// The rectangle must lie wholly inside, and a shared edge is allowed.
			if (rectangle.Left < Left) return false;
			if (rectangle.Right > Right) return false;
			if (rectangle.Top < Top) return false;
			if (rectangle.Bottom > Bottom) return false;

			return true;
		}
		public bool Contains( Rectangle rectangle )
		{
			if (rectangle.Left < Left) return false;
			if (rectangle.Right > Right) return false;
			if (rectangle.Top < Top) return false;
			if (rectangle.Bottom > Bottom) return false;

			return true;
		}


		public bool Intersects( Vector2 point )
		{
			if (point.X <= Left) return false;
			if (point.X >= Right) return false;
			if (point.Y <= Top) return false;
			if (point.Y >= Bottom) return false;

			return true;
		}
		public bool Intersects( AABB rectangle )
		{
			// Boxes that only touch don't intersect: (0,0,10,10) and a box starting at X 10 give
			// 10 >= 10 and return false.
			if (rectangle.Right <= Left || rectangle.Left >= Right || rectangle.Bottom <= Top || rectangle.Top >= Bottom)
			{
				return false;
			}

			return true;
		}
		public bool Intersects( Rectangle rectangle )
		{
			// collide in GridBitstringLayer uses this overload, so a box moved exactly flush
			// against a rect isn't counted as a hit.
			if (rectangle.Right <= Left || rectangle.Left >= Right || rectangle.Bottom <= Top || rectangle.Top >= Bottom)
			{
				return false;
			}

			return true;
		}

		public static implicit operator Rectangle( AABB value )
		{
			// The int casts truncate toward zero, so (1.7, 2.9) becomes (1, 2). The width is
			// truncated from the float difference, so the rect can end up to a pixel short of the
			// box.
			return new Rectangle( (int)value.Min.X,
				(int)value.Min.Y,
				(int)(value.Max.X - value.Min.X),
				(int)(value.Max.Y - value.Min.Y) );
		}

		public static implicit operator AABB( Rectangle value )
		{
			return new AABB( value.X, value.Y, value.Width, value.Height );
		}

		/// <summary>
		/// Grows the box by amount on every side (shrinks it for a negative amount).
		/// </summary>
		public AABB Expand( float amount )
		{
			// For example, Expand(2) on (0,0,10,10) gives (-2,-2,14,14).
			return new AABB( Min.X - amount, Min.Y - amount, Width + 2 * amount, Height + 2 * amount );
		}

		/// <summary>
		/// Line segment test, inclusive like Contains: true when an end lies inside or the segment
		/// crosses the box (Liang-Barsky clipping).
		/// </summary>
		public bool Intersects( Vector2 lineStart, Vector2 lineEnd )
		{
			Vector2 d = lineEnd - lineStart;
			float t0 = 0f, t1 = 1f;
			// Each index pairs with one edge (left, right, top, bottom). The point at parameter t
			// lies on the inner side of edge i when p[i]*t <= q[i].
			float[] p = { -d.X, d.X, -d.Y, d.Y };
			float[] q = { lineStart.X - Left, Right - lineStart.X, lineStart.Y - Top, Bottom - lineStart.Y };
			for (int i = 0; i < 4; i++)
			{
				// The segment runs parallel to this edge, so it is rejected only when its start
				// lies outside that edge.
				if (p[i] == 0)
				{
					if (q[i] < 0) return false;
				}
				else
				{
					float t = q[i] / p[i];
					// A negative p enters across the edge and raises t0; a positive p leaves and
					// lowers t1. Once t0 passes t1, no part of the segment is inside. Worked
					// example: box (0,0,10,10) and segment (-5,5) to (5,5) give t0 0.5 and t1 1,
					// so the result is true.
					if (p[i] < 0) { if (t > t1) return false; if (t > t0) t0 = t; }
					else { if (t < t0) return false; if (t < t1) t1 = t; }
				}
			}
			return true;
		}
	}

	public abstract class GridLayer : OgmoLayer
	{
		/// <summary>
		/// The four values are cells or pixels, as the valuesAreGridBased argument of Foreach
		/// chooses.
		/// </summary>
		public delegate void GridEnumeration( float x, float y, float width, float height );

		/// <summary>
		/// OgmoLevel.CollideAll skips any layer with this set to false.
		/// </summary>
		public bool EnableCollision = true;


		public GridLayer( OgmoLevel level, XmlNode node, OgmoLayer.Types type ) : base( level, node, type )
		{
		}

		/// <summary>
		/// The velocity is passed by ref so the layer can cut it short. The result tells whether
		/// any solid area was hit.
		/// </summary>
		public abstract bool Collide( ref Vector2 velocity, Vector2 position, Vector2 size );
		public abstract void Foreach( GridEnumeration run, bool valuesAreGridBased = true );
	}
}
