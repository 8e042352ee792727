/*
 * Draws lines as stretched, rotated sprites of the single-pixel texture. Pathway joins each point
 * to the next one, while PathLines takes points in pairs as separate segments and negates their Y
 * values in the caller's array.
 */
using System;
using Microsoft.Xna.Framework;

namespace prirotra.InterfaceOld
{
	public class Pathway : TexSpriteElement
	{
		public float Thickness = 1;

		public Pathway()
		{
		}
		
		public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
		{
			SetTextureAndClear(Globals.Pixel);
			base.LoadContent(content);
		}

		public void ClearPoints()
		{
			ClearAllSprites();
			width = 0;
			height = 0;
		}
		
		/// <summary>
		/// n points give n - 1 sprites, each Thickness wide and as long as its segment; an empty
		/// array throws at points[0].
		/// </summary>
		public virtual void AddPoints(Vector2[] points)
		{
			Vector2 min = points[0], max = points[0];
			
			for (int i = 1; i < points.Length; i++)
			{
				if (points[i].X < min.X) min.X = points[i].X;
				if (points[i].X > max.X) max.X = points[i].X;
				
				if (points[i].Y < min.Y) min.Y = points[i].Y;
				if (points[i].Y > max.Y) max.Y = points[i].Y;

				int index = AddSprite(points[i], new Vector2(Thickness, Vector2.Distance(points[i], points[i - 1])), Color.ToVector4());
				SetSpriteRotation(index, (float)Tools.Maths.V2toRot(points[i] - points[i - 1]));
			}
		}
	}


	public class PathLines : Pathway
	{
		public override void AddPoints(Vector2[] points)
		{
			// Two points make one segment, so an odd count throws before anything is drawn.
			if (points.Length % 2 == 1) throw new Exception("Must be multiple of two!");
			
			for (int i = 0; i < points.Length; i++)
				points[i] = new Vector2(points[i].X, points[i].Y * -1);

			Vector2 min = points[0], max = points[0];
			
			for (int i = 1; i < points.Length; i++)
			{
				if (points[i].X < min.X) min.X = points[i].X;
				if (points[i].X > max.X) max.X = points[i].X;
				
				if (points[i].Y < min.Y) min.Y = points[i].Y;
				if (points[i].Y > max.Y) max.Y = points[i].Y;
				
				if (i % 2 == 1)
				{
					float dist = Vector2.Distance(points[i], points[i - 1]);
					Vector2 rel = points[i] - points[i - 1];
					// Atan2 takes X first, so the angle is measured from the Y axis: rel (0,10)
					// gives angle 0 and length 10.
					float ang = (float)Math.Atan2(rel.X, rel.Y);

					Vector2 sc = Tools.Maths.FastSinCos(ang);
					
					int index = AddSprite(new Vector2(points[i].X - sc.X * dist / 2, points[i].Y - sc.Y * dist / 2 - dist / 2), new Vector2(Thickness, dist), Color.ToVector4());
					SetSpriteRotation(index, ang);
				}
			}
		}
	}
}
