using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    /// <summary>
    /// A spline that smooths out itself based on other itterated splines, to make stuff like curved lines
    /// </summary>
    public partial class SplineSmoothed : Spline
    {
        /// <summary>
        /// Create a new Smoothed Curve
        /// </summary>
        public SplineSmoothed() { }

        /// <summary>
        /// Create a smoothed curve from a set of points
        /// </summary>
        /// <param name="Lines">The lines to smooth</param>
        /// <param name="itterations">How many times per segment to chop up the line while smoothing </param>
        /// <param name="method">The spline calculation method</param>
        public SplineSmoothed(List<SimpleLine> Lines, int itterations, SplineSmoothMethod method)
        {
            // Keeps the caller's list object, so later changes to that list feed the next
            // RecalculateLines.
            this.linesBase = Lines;
            this.Itterations = itterations;
            this.Method = method;
        }
        protected List<SimpleLine> linesBase = new List<SimpleLine>();
        /// <summary>
        /// Smoothing method
        /// </summary>
        public SplineSmoothMethod Method = SplineSmoothMethod.CatmullRom;
        /// <summary>
        /// How many times to cut the line to smooth,(lower value is less detail but faster)
        /// </summary>
        public int Itterations = 5;
        public List<SimpleLine> LinesBase { get { return linesBase; } set { linesBase = value; } }
        /// <summary>
        /// Override the line calculation, To do a certain pattern
        /// </summary>
        public override void RecalculateLines()
        {
            // Any Method other than Bezier or CatmullRom leaves lines as they were before the base
            // recalculation.
            switch (Method)
            {
                case SplineSmoothMethod.Bezier:
                    this.lines = CalculateBezier(linesBase, Itterations);
                    break;
                case SplineSmoothMethod.CatmullRom:
                    this.lines = CalculateCatmullRom(linesBase, Itterations);
                    break;
            }
            base.RecalculateLines();
        }

        /// <summary>
        /// Assumes each line starts where the previous one ends. A line's start and end are the
        /// curve points, and the previous start and next end are the control points. Each line is
        /// sampled at t = j / itterations.
        /// </summary>
        public static List<SimpleLine> CalculateCatmullRom(List<SimpleLine> input, int itterations)
        {
            // Empty input gives an empty list.
            if (input.Count == 0) return new List<SimpleLine>();

            // Copied so the inserts below do not change the caller's list.
            input = new List<SimpleLine>(input);
            // Lead-in and lead-out lines half as long as the first and last lines give the end
            // segments outer control points. A first line of (0,0)-(2,0) gets (-1,0)-(0,0).
            input.Insert(0, new SimpleLine(input[0].StartPoint - 0.5f * (input[0].EndPoint - input[0].StartPoint), input[0].StartPoint));
            input.Add(new SimpleLine(input[input.Count - 1].EndPoint, input[input.Count - 1].EndPoint + 0.5f * (input[input.Count - 1].EndPoint - input[input.Count - 1].StartPoint)));

            List<SimpleLine> ret = new List<SimpleLine>(input.Count * itterations);
            List<Vector2> points = new List<Vector2>(input.Count * itterations);

            for (int i = 1; i < input.Count - 1; ++i)
            {
                // The last real line takes one extra sample at t = 1 so the curve ends on its
                // endpoint. n lines at 5 itterations give 5n + 1 points and 5n lines.
                for (int j = 0; j < (i == input.Count - 2 ? itterations + 1 : itterations); ++j)
                {
                    points.Add(new Vector2(
                                                       MathHelper.CatmullRom(
                                                           input[i - 1].StartPoint.X,
                                                           input[i].StartPoint.X,
                                                           input[i].EndPoint.X,
                                                           input[i + 1].EndPoint.X,
                                                           (1f / (float)(itterations) * j)),
                                                       MathHelper.CatmullRom(
                                                           input[i - 1].StartPoint.Y,
                                                           input[i].StartPoint.Y,
                                                           input[i].EndPoint.Y,
                                                           input[i + 1].EndPoint.Y,
                                                           (1f / (float)(itterations) * j))));
                }
            }
            for (int i = 0; i < points.Count - 1; ++i)
            {
                ret.Add(new SimpleLine(points[i], points[i + 1]));
            }

            return ret;
        }
        /// <summary>
        /// Reset the lines back to the original ignoring any modifications you may have made
        /// </summary>
        public void ResetToOriginal()
        {
            this.lines = linesBase;
        }
    }
}
