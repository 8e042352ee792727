/*
 * Checks the 2D and 3D spline types. These are arc-length sampling of straight-line splines,
 * smoothing by Catmull-Rom, Bezier and the default method, drawing unsmoothed base lines through a
 * SpriteBatch, and SplineSmoothed rebuilt from a list of lines. The zigzag (0,0), (10,0), (20,10),
 * (30,10) is point-symmetric about (15,5), so each smoothed curve here is expected to pass (15,5)
 * at half its length. Positions are compared within 0.01 by the Near helpers.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class SplineTests
	{
		static readonly Vector2[] zigzag = { new Vector2(0, 0), new Vector2(10, 0), new Vector2(20, 10), new Vector2(30, 10) };

		static void Near(Vector2 expected, Vector2 actual) => Assert.True(Vector2.Distance(expected, actual) < 0.01f, $"{actual} is not {expected}");
		static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{actual} is not {expected}");

		[Fact]
		public void LinearSplinesSampleByArcLength()
		{
			var s = new Spline(new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 30));
			// The relative lengths are computed before Length or any Lerp is used.
			s.GetRelativeLengths();
			Assert.Equal(40f, s.Length());
			// The lines are 10 and 30 long, 40 in all. Half of that is 20, which is 10 along the
			// second line, at (10,10).
			Near(new Vector2(10, 10), s.LerpLinear(0.5f));
			// Headings just below and just above +X blend through +X, not round the back.
			var across = new Spline(new Vector2(0, 0), new Vector2(10, -1), new Vector2(20, 0));
			across.GetRelativeLengths();
			across.LerpLinear(0.25f, out float heading);
			Assert.True(System.Math.Cos(heading) > 0.99, heading.ToString());
			s[1].End = new Vector2(10, 10);
			Assert.Equal(10f, s[1].Length());

			var s3 = new Spline3D(new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 30, 10));
			s3.GetRelativeLengths();
			// The same 10 + 30 layout in 3D: half way is 10 along the second line.
			Near(new Vector3(0, 10, 10), s3.LerpLinear(0.5f));
			Near(new Vector3(0, 0, 2.5f), s3.LerpSq(25));
		}

		[Fact]
		public void SmoothSplinesCurveThroughThePoints()
		{
			// An open Catmull-Rom spans the 2nd to 3rd point; this curve is symmetric about (15,5).
			var sm = new SmoothSpline { Method = SplineSmoothMethod.CatmullRom, Itterations = 8 };
			sm.FromPoints(zigzag);
			var c = sm.GetSmoothedSpline();
			// Eight iterations over the one spanned segment give 8 lines.
			Assert.Equal(8, c.Count);
			c.GetRelativeLengths();
			Near(new Vector2(15, 5), c.LerpLinear(0.5f));

			var sm3 = new SmoothSpline3D { Method = SplineSmoothMethod.CatmullRom, Itterations = 8 };
			sm3.FromPoints(System.Array.ConvertAll(zigzag, p => new Vector3(p, 0)));
			sm3.Update();
			sm3.Smoothed.GetRelativeLengths();
			Near(new Vector3(15, 5, 0), sm3.Smoothed.LerpLinear(0.5f));

			// The default cubic B-spline needs four lines; with three it falls back to one
			// Bezier from the first point to the last.
			var def = new SmoothSpline();
			def.FromPoints(zigzag);
			var d = def.GetSmoothedSpline();
			Near(zigzag[0], d[0].Start);
			Near(zigzag[3], d[d.Count - 1].End);
		}

		[Fact]
		public void UnsmoothedSplinesDrawTheirBaseLines()
		{
			var gd = TestGame.Instance.GraphicsDevice;
			var sm = new SmoothSpline { Method = SplineSmoothMethod.None };
			sm.FromPoints(new[] { new Vector2(2, 8), new Vector2(14, 8) });
			var px = new Color[16 * 16];
			using (var sb = new SpriteBatch(gd))
			using (var rt = new RenderTarget2D(gd, 16, 16))
			{
				gd.SetRenderTarget(rt);
				gd.Clear(Color.Black);
				sb.Begin();
				sm.Draw(sb, Color.White, 2);
				sb.End();
				gd.SetRenderTarget(null);
				rt.GetData(px);
			}
			// The 2-wide white line from (2,8) to (14,8) covers pixel (8,8), at index 8 * 16 + 8.
			Assert.Equal(Color.White, px[8 * 16 + 8]);
			// Their smoothed copies are the base lines.
			Assert.Equal(sm, sm.GetSmoothedSpline());
			var sm3 = new SmoothSpline3D { Method = SplineSmoothMethod.None };
			sm3.FromPoints(System.Array.ConvertAll(zigzag, p => new Vector3(p, 0)));
			sm3.Update();
			Assert.Equal(sm3, sm3.Smoothed);
		}

		[Fact]
		public void SplineSmoothedRebuildsItsLinesFromTheBaseLines()
		{
			var lines = new List<SimpleLine>();
			for (int i = 0; i < 3; i++)
				lines.Add(new SimpleLine(zigzag[i], zigzag[i + 1]));

			foreach (var method in new[] { SplineSmoothMethod.CatmullRom, SplineSmoothMethod.Bezier })
			{
				var s = new SplineSmoothed(lines, 8, method);
				s.RecalculateLines();
				// Catmull-Rom gives 8 lines for each of the three base lines, 24 in all; Bezier
				// gives 16.
				Assert.Equal(method == SplineSmoothMethod.CatmullRom ? 24 : 16, s.Count);
				Near(zigzag[0], s[0].Start);
				Near(zigzag[3], s[s.Count - 1].End);
				s.GetRelativeLengths();
				Near(new Vector2(15, 5), s.LerpLinear(0.5f));
			}
		}
	}
}
