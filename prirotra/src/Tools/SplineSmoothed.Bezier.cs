using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    public partial class SplineSmoothed
    {
        /// <summary>
        /// Assumes each line starts where the previous one ends. The curve starts on the first
        /// point and ends on the last. Each point in between is both handles of a cubic Bezier
        /// from the middle of the line before it to the middle of the line after it (from the
        /// first point at the first corner, to the last point at the last corner), so the curve
        /// bends around every corner. Each curve is sampled at t = j / itterations and the last
        /// one once more at t = 1, so n lines (n > 1) at 5 itterations give 5(n-1) + 1 points.
        /// </summary>
        public static List<SimpleLine> CalculateBezier(List<SimpleLine> input, int itterations)
        {
            List<SimpleLine> ret = new List<SimpleLine>();
            if (input.Count == 0) return ret;

            List<Vector2> points = new List<Vector2>(input.Count * itterations + 1);
            Vector2 start = input[0].StartPoint;
            for (int i = 1; i < input.Count - 1; ++i)
            {
                Vector2 end = (input[i].StartPoint + input[i].EndPoint) * 0.5f;
                addBezier(points, start, input[i].StartPoint, end, itterations, false);
                start = end;
            }
            // A single line has no corner: its start is both handles and the curve stays straight.
            SimpleLine lastLine = input[input.Count - 1];
            addBezier(points, start, lastLine.StartPoint, lastLine.EndPoint, itterations, true);

            for (int i = 0; i < points.Count - 1; ++i)
                ret.Add(new SimpleLine(points[i], points[i + 1]));
            return ret;
        }

        private static void addBezier(List<Vector2> points, Vector2 start, Vector2 corner, Vector2 end, int itterations, bool last)
        {
            for (int j = 0; j < (last ? itterations + 1 : itterations); ++j)
                points.Add(Maths.CalculateBezierPoint(start, corner, corner, end, 1f / itterations * j));
        }
    }
}
