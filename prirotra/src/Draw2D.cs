/*
 * Draws 2D primitives on a SpriteBatch by stretching and rotating the Globals.Pixel texture, and
 * draws bordered text by drawing the string several times at small offsets before the main copy.
 * Rectangles, crosses and polylines reduce to the DrawLine overloads. Circles and ellipses read
 * per-segment unit vectors from a cache keyed by segment count. The cache, a lazily created spline
 * and LineDrawingDepth are static state shared by every call, and all calls need to fall between
 * the caller's SpriteBatch Begin and End.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra
{
	public static class Draw2D
	{
		/// <summary>
		/// Layer depth for every line, circle and ellipse segment; being an int it can only hold
		/// whole values, and it changes ordering only when the batch sorts by depth.
		/// </summary>
		public static int LineDrawingDepth = 0;

		/// <summary>
		/// For one segment count, pos holds unit-circle points and rot the unit tangent midway
		/// between consecutive points; the cache keeps one entry per distinct count and never
		/// removes any.
		/// </summary>
		private class ellipseData
		{
			public Vector2[] pos;
			public Vector2[] rot;
			public ellipseData(int size)
			{
				pos = new Vector2[size];
				rot = new Vector2[size];
			}
		}
		private static Dictionary<int, ellipseData> circleCache = new Dictionary<int, ellipseData>();
		/// <summary>
		/// Created on first use and reused by every DrawSmoothedSpline call.
		/// </summary>
		private static SmoothSpline sp;

		public static void DrawLine(SpriteBatch sb, Vector2 pos, float length, Color color, float rotation = 0, float thickness = 1f)
		{
			// Origin (0, 0.5) with a y-scale of thickness centres the strip across pos for a
			// one-pixel-high texture, and the strip runs length pixels along rotation.
			sb.Draw(Globals.Pixel, pos, null, color, rotation, new Vector2(0f, 0.5f), new Vector2(length, thickness), SpriteEffects.None, LineDrawingDepth);
		}

		public static void DrawLine(SpriteBatch sb, Vector2 pos, Vector2 pos2, Color color, float thickness = 1f)
		{
			Vector2 dif = pos2 - pos;
			float length = dif.Length();
			// Length is the distance between the points, and rotation comes from Maths.V2toRot of
			// their difference, so the strip starts at pos.
			float rotation = (float)Maths.V2toRot(dif);
			DrawLine(sb, pos, length, color, rotation, thickness);
		}

		public static void DrawLineSegment(SpriteBatch sb, bool closeEnds, Color color, float thickness, params Vector2[] points)
		{
			DrawLineSegment(sb, points, closeEnds, color, thickness);
		}

		public static void DrawLineSegment(SpriteBatch sb, List<Vector2> points, bool closeEnds, Color color, float thickness = 1f)
		{
			// Draws Count - 1 joined lines. An empty list draws nothing unless closeEnds is set,
			// in which case indexing at Count - 1 throws, and a single point with closeEnds draws
			// one zero-length line.
			for (int i = 0; i < points.Count - 1; i++)
			{
				DrawLine(sb, points[i], points[i + 1], color, thickness);
			}
			if (closeEnds)
			{
				DrawLine(sb, points[points.Count - 1], points[0], color, thickness);
			}
		}
		public static void DrawLineSegment(SpriteBatch sb, Vector2[] points, bool closeEnds, Color color, float thickness = 1f)
		{
			for (int i = 0; i < points.Length - 1; i++)
			{
				DrawLine(sb, points[i], points[i + 1], color, thickness);
			}
			if (closeEnds)
			{
				DrawLine(sb, points[points.Length - 1], points[0], color, thickness);
			}
		}
		public static void DrawLineSegment(SpriteBatch sb, Point2[] points, bool closeEnds, Color color, float thickness = 1f)
		{
			for (int i = 0; i < points.Length - 1; i++)
			{
				DrawLine(sb, (Vector2)points[i], (Vector2)points[i + 1], color, thickness);
			}
			if (closeEnds)
			{
				DrawLine(sb, (Vector2)points[points.Length - 1], (Vector2)points[0], color, thickness);
			}
		}

		public static void DrawSmoothedSpline(SpriteBatch sb, List<Vector2> points, Color color, float thickness = 1f, int itterations = 5, SplineSmoothMethod method = SplineSmoothMethod.CatmullRom)
		{
			if (sp == null)
			{
				sp = new SmoothSpline();
			}
            // Method and iteration count are written into the shared instance before FromPoints,
            // so settings from an earlier call do not carry over.
            sp.Method = method;
            sp.Itterations = itterations;
            sp.FromPoints(points, true);
            sp.Draw(sb, color, thickness);
		}

		public static void DrawRectangle(SpriteBatch sb, Rectangle rec, Color color, float thickness = 1f)
		{
			DrawRectangle(sb, rec.Location.X, rec.Location.Y, rec.Width, rec.Height, color, thickness);
		}

		public static void DrawRectangle(SpriteBatch sb, fRectangle rec, Color color, float thickness = 1f)
		{
			DrawRectangle(sb, rec.Position.X, rec.Position.Y, rec.Width, rec.Height, color, thickness);

		}

		public static void DrawRectangle(SpriteBatch sb, Vector2 pos, Vector2 size, Color color, float thickness = 1f)
		{
			DrawRectangle(sb, pos.X, pos.Y, size.X, size.Y, color, thickness);
		}

		/// <summary>
		/// Draws a rectangle outline
		/// </summary>
		/// <param name="sb">SpriteBatch for drawing</param>
		/// <param name="x">Upper left X</param>
		/// <param name="y">Upper left Y</param>
		/// <param name="width">Width of rectangle</param>
		/// <param name="height">height of rectangle</param>
		/// <param name="color">Rectangle color</param>
		/// <param name="thickness">Line thickness(inward)</param>
		public static void DrawRectangle(SpriteBatch sb, float x, float y, float width, float height, Color color, float thickness = 1f)
		{
			// Top and left edges start at (x, y) with rotation 0 and Pi/2, which points down
			// because y grows downward; bottom and right start at the far corner and point back
			// with Pi and -Pi/2. For example x=10, y=20, width=30, height=40 gives end (40, 60).
			Vector2 end = new Vector2(x + width, y + height);
			DrawLine(sb, new Vector2(x, y), width, color, 0, thickness);
			DrawLine(sb, new Vector2(x, y), height, color, MathHelper.PiOver2, thickness);
			DrawLine(sb, end, width, color, MathHelper.Pi, thickness);
			DrawLine(sb, end, height, color, -MathHelper.PiOver2, thickness);
		}

		public static void DrawCross(SpriteBatch sb, Vector2 pos, Color color, float thickness = 1f)
		{
			DrawCross(sb, pos, thickness * 10, color, thickness);
		}

		public static void DrawCross(SpriteBatch sb, Vector2 pos, float size, Color color, float thickness = 1f)
		{
			// size is the full span, so halving it gives the arm on each side of pos; a size of 10
			// draws from -5 to +5 on both axes.
			size /= 2;
			DrawLine(sb, pos + new Vector2(-size, 0), pos + new Vector2(size, 0), color, thickness);
			DrawLine(sb, pos + new Vector2(0, -size), pos + new Vector2(0, size), color, thickness);
		}

		public static void DrawFilledBox(SpriteBatch sb, Rectangle rec, Color color)
		{
			sb.Draw(Globals.Pixel, rec, color);
		}

		public static void DrawCircle(SpriteBatch sb, Vector2 centerPos, float radius, Color color, float thickness = 1f, int segments = 16)
		{
			ellipseData d = getCircleData(segments);

			// The negative step turns the cache's sin/cos angle into a sprite rotation:
			// -(i+0.5)·2π/segments points from pos[i] toward pos[i+1], the same direction as
			// rot[i].
			float step = -MathHelper.TwoPi / segments;
			// Each segment is the arc length, slightly longer than the chord, so neighbouring
			// segments overlap. With segments=4, i=0 starts at (0, radius), heads up-right toward
			// (radius, 0) at -π/4, and is about 1.57·radius long against a 1.41·radius chord.
			float length = radius * 2 * MathHelper.Pi / segments; // tangent

			for (int i = 0; i < segments; i++)
			{
				Vector2 pos = centerPos + (d.pos[i] * radius);
				float angle = step * (i + 0.5f);

				sb.Draw(Globals.Pixel, pos, null, color, angle, new Vector2(0, 0.5f), new Vector2(length, thickness), SpriteEffects.None, LineDrawingDepth);
			}
		}

		public static void DrawEllipse(SpriteBatch sb, Vector2 centerPos, Vector2 radius, Color color, float thickness = 1f, int segments = 16)
		{
			ellipseData d = getCircleData(segments);

			for (int i = 0; i < segments; i++)
			{
				Vector2 pos = d.pos[i] * radius + centerPos;
				// Scaling the unit tangent by radius on each axis gives the ellipse's tangent at
				// the midpoint. Its length times the step angle approximates the arc, and its
				// direction sets the rotation.
				Vector2 t = d.rot[i] * radius;
				float length = t.Length() * MathHelper.TwoPi / segments; // tangent
				float angle = (float)Maths.V2toRot(t);

				sb.Draw(Globals.Pixel, pos, null, color, angle, new Vector2(0, 0.5f), new Vector2(length, thickness), SpriteEffects.None, LineDrawingDepth);
			}
		}

		private static ellipseData getCircleData(int segments)
		{
			ellipseData ret;

			// Built once per segment count; a count of zero leaves both arrays empty, so the draw
			// loops do nothing.
			if (!circleCache.TryGetValue(segments, out ret))
			{
				ret = new ellipseData(segments);
				float step = MathHelper.TwoPi / segments;

				for (int i = 0; i < segments; i++)
				{
					// Since sin(θ+π/2)=cos θ and cos(θ+π/2)=-sin θ, rot[i] is (cos θ, -sin θ), the
					// derivative of pos at the segment's midpoint angle θ.
					float angle = step * (i + 0.5f) + MathHelper.PiOver2;

					// Points start at (0, 1) and, with y downward, pass through (1, 0) on the way
					// to (0, -1).
					ret.pos[i] = new Vector2((float)Math.Sin(step * i), (float)Math.Cos(step * i));
					ret.rot[i] = new Vector2((float)Math.Sin(angle), (float)Math.Cos(angle));
				}

				circleCache[segments] = ret;
			}
			return ret;
		}

		public static void DrawStringWithBorder(SpriteBatch sb, SpriteFont font, string text, Vector2 position, Color textColor, Color borderColor, bool centerHACK, float scale)
		{
			Vector2 origin = Vector2.Zero;
			if (centerHACK)
			{
				// Using half the measured size as the origin centres the text on position;
				// otherwise position is the top-left corner.
				origin = font.MeasureString(text) / 2;
			}
			DrawStringWithBorder(sb, font, text, position, textColor, borderColor, origin, scale);
		}

		public static void DrawStringWithBorder(SpriteBatch sb, SpriteFont font, string text, Vector2 position, Color textColor, Color borderColor)
		{
			for (int i = 0; i < 4; i++)
			{
				// Four border copies use even direction indices 0, 2, 4 and 6 with 0.7 as the
				// second argument, and the main text is drawn after them so it lies on top in call
				// order.
				sb.DrawString(font, text, position + Directions.ToVector(Directions.FromIndex(i * 2), 0.7f), borderColor);
			}
			sb.DrawString(font, text, position, textColor);
		}

		public static void DrawStringWithBorder(SpriteBatch sb, SpriteFont font, string text, Vector2 position, Color textColor, Color borderColor, Vector2 origin, float scale = 1f, float depth = 0)
		{
			// Eight copies offset by scale pixels along the diagonals and axes form the border, so
			// its width follows the text scale; at scale 2 each copy is 2 pixels off.
			sb.DrawString(font, text, new Vector2(position.X + -scale, position.Y - scale), borderColor, 0f, origin, scale, SpriteEffects.None, depth);
			sb.DrawString(font, text, new Vector2(position.X + scale, position.Y - scale), borderColor, 0f, origin, scale, SpriteEffects.None, depth);
			sb.DrawString(font, text, new Vector2(position.X + -scale, position.Y + scale), borderColor, 0f, origin, scale, SpriteEffects.None, depth);
			sb.DrawString(font, text, new Vector2(position.X + scale, position.Y + scale), borderColor, 0f, origin, scale, SpriteEffects.None, depth);

			sb.DrawString(font, text, new Vector2(position.X + -scale, position.Y), borderColor, 0f, origin, scale, SpriteEffects.None, depth);
			sb.DrawString(font, text, new Vector2(position.X + scale, position.Y), borderColor, 0f, origin, scale, SpriteEffects.None, depth);
			sb.DrawString(font, text, new Vector2(position.X, position.Y - scale), borderColor, 0f, origin, scale, SpriteEffects.None, depth);
			sb.DrawString(font, text, new Vector2(position.X, position.Y + scale), borderColor, 0f, origin, scale, SpriteEffects.None, depth);

			// The main text uses layer depth 0 rather than depth, which changes its order against
			// the border only when the batch sorts by depth.
			sb.DrawString(font, text, position, textColor, 0f, origin, scale, SpriteEffects.None, 0f);
		}

		public static void DrawCenteredString(SpriteBatch sb, SpriteFont font, string text, Vector2 position, Color textColor)
		{
			Vector2 size = font.MeasureString(text);
			sb.DrawString(font, text, position, textColor, 0f, size / 2, 1, SpriteEffects.None, 0f);
		}
	}
}
