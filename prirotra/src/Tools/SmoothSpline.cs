/*
 * Keeps a chain of 2D lines and builds a smoothed copy of it only when needed. Changes to the
 * list, Method or ConnectEnds go through OnListChanged, which marks the copy dirty, while
 * Itterations sets the flag directly. GetSmoothedSpline and Draw call ensureSmoothed, which
 * rebuilds the copy through CalculateSpline only after such a change. The Bezier and Catmull-Rom
 * modes gather sampled points in a static list through addPoints and then join neighbouring points
 * into pooled lines. CubicBSpline writes its pooled lines straight from an array that Maths fills.
 * DrawBaseline and DrawBaselinePoints show the raw lines instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace prirotra.Tools
{
    public class SmoothSpline : Spline
    {
        private SplineSmoothMethod method = SplineSmoothMethod.CubicBSpline;
        /// <summary>
        /// Starts true so that the first request builds the smoothed copy.
        /// </summary>
        private bool dirtySmooth = true;
        private bool connectEnds = false;
        /// <summary>
        /// Number of steps each curve piece is split into: addPoints samples t = 0, 0.2, ..., 1
        /// when this is 5, while CubicBSpline fills an array of this length and so yields one line
        /// fewer per piece.
        /// </summary>
        private int itt = 5;

        /// <summary>
        /// The same instance is cleared and refilled on every rebuild, so a reference returned by
        /// GetSmoothedSpline changes content after later edits.
        /// </summary>
        private Spline smoothed = new Spline();

        public virtual bool ConnectEnds
        {
            get
            {
                return connectEnds;
            }
            set
            {
                connectEnds = value;
                // Routing through the overridden OnListChanged marks the smoothed copy dirty; the
                // null argument goes on to the base handler.
                this.OnListChanged(null);
            }
        }

        public SplineSmoothMethod Method
        {
            get
            {
                return method;
            }
            set
            {
                method = value;
                this.OnListChanged(null);
            }
        }
        public int Itterations
        {
            get
            {
                return itt;
            }
            set
            {
                // Only a real change marks the copy dirty, and unlike the other setters no
                // list-change notification is raised.
                if (value != itt)
                {
                    itt = value;
                    dirtySmooth = true;
                }
            }
        }

        public SmoothSpline()
        {

        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            base.OnListChanged(e);
            // Reached for every list edit and for the ConnectEnds and Method setters.
            dirtySmooth = true;
        }

        public Spline GetSmoothedSpline()
        {
            ensureSmoothed();
            return smoothed;
        }

        public override void Draw(SpriteBatch sb, Color color, float thickness = 1)
        {
            if (Count == 0)
                return;
            // With None the raw lines are drawn directly and no smoothed copy is built.
            if (Method == SplineSmoothMethod.None)
                base.Draw(sb, color, thickness);
            else
                GetSmoothedSpline().Draw(sb, color, thickness);
        }

        public void DrawBaseline(SpriteBatch sb, Color color, float thickness = 1)
        {
            if (Count == 0)
                return;
            base.Draw(sb, color, thickness);
        }

        public void DrawBaselinePoints(SpriteBatch sb, Color color, SpriteFont numberingFont)
        {
            // Labels go at each line's Start, so the End of the last line gets no number.
            for (int i = 0; i < Count; i++)
            {
                sb.DrawString(numberingFont, i.ToString(), this[i].Start, color);
            }
        }

        #region CalculationMethods

        private void ensureSmoothed()
        {
            if (!dirtySmooth)
                return;
            // The flag is cleared before rebuilding, so a rebuild that throws is not retried until
            // the next change.
            dirtySmooth = false;
            CalculateSpline(this, smoothed, Itterations, Method, ConnectEnds);
        }


        private static void CalculateSpline(Spline input, Spline output, int itterations, SplineSmoothMethod method, bool connectedEnds)
        {
            int l = input.Count;
            // The point buffer is static and shared by every instance; it is created once with
            // room for about l * itterations points and cleared on later calls.
            if (points == null)
                points = new List<Vector2>(l * itterations);
            else
                points.Clear();
            output.Clear();

            // One or two lines cannot be curved, and None curves none, so they are copied through
            // unchanged and share the same line objects with the input.
            if (l <= 2 || method == SplineSmoothMethod.None)
            {
                for (int i = 0; i < l; i++)
                {
                    output.Add(input[i]);
                }
                return;
            }

            // Lengths of 2 or less returned above, so l is exactly 3 here, and this falls through
            // to the l == 3 branch of BezierMerged.
            if (method == SplineSmoothMethod.CubicBSpline && l <= 3)//Can't run c-bspline if we have 3 points or less
                method = SplineSmoothMethod.BezierMerged;

            // First and last lines, used by the closing pieces of BezierMerged and CubicBSpline.
            LineCached a = input[0];
            LineCached b = input[l - 1];

            switch (method)
            {
                case SplineSmoothMethod.CatmullRom:
                    {
                        int count = l - (connectedEnds ? 0 : 2);
                        for (int i = 0; i < count; i++)
                        {
                            LineCached p0 = input[i % l];
                            LineCached p1 = input[(i + 1) % l];
                            LineCached p2 = input[(i + 2) % l];

                            addPoints(p0.Start, p0.End, p1.End, p2.End, itterations, method);
                        }
                    }
                    break;
                case SplineSmoothMethod.Bezier:
                    {
                        int count = l - (connectedEnds ? 0 : 2);
                        // Each piece spans two lines: line i gives the first two control points,
                        // and line i + 2 gives the endpoint at its Start plus a third point
                        // mirrored away from its End. For a line (10,0) to (12,0) that third point
                        // is (8,0).
                        for (int i = 0; i < count; i += 2)
                        {
                            LineCached p0 = input[i % l];
                            LineCached p1 = input[(i + 2) % l];
                            Vector2 p2 = p1.Start - (p1.End - p1.Start);

                            addPoints(p0.Start, p0.End, p2, p1.Start, itterations, method);
                        }
                    }
                    break;
                case SplineSmoothMethod.BezierSplit:
                    {
                        int count = l - (connectedEnds ? 0 : 2);
                        // Pieces advance three lines at a time; an open chain of 7 lines gives
                        // count 5 and so pieces at i = 0 and 3.
                        for (int i = 0; i < count; i += 3)
                        {
                            LineCached p0 = input[i % l];
                            LineCached p1 = input[(i + 1) % l];
                            LineCached p2 = input[(i + 2) % l];

                            addPoints(p0.Start, p0.End, p1.End, p2.End, itterations, method);
                        }
                    }
                    break;
                case SplineSmoothMethod.BezierMerged:
                    {
                        if (l == 3)
                        {
                            // Three chained lines give the four control points of a single curve.
                            LineCached curve = input[0];
                            addPoints(curve.Start, curve.End, input[1].End, input[2].End, itterations, method);
                        }
                        else
                        {
                            Vector2 start;
                            if (connectedEnds)
                                start = (a.End + a.Start) * 0.5f;
                            else
                                start = a.Start;
                            for (int i = 1; i < l - 1; i++)
                            {
                                LineCached cur = input[i];
                                LineCached next = input[i + 1];

                                Vector2 end = (cur.End + cur.Start) * 0.5f;

                                addPoints(start, cur.Start, cur.Start, end, itterations, method);

                                start = end;
                            }
                            if (connectedEnds)
                            {
                                LineCached secondLast = input[l - 1];
                                Vector2 end = (b.End + b.Start) * 0.5f;
                                addPoints(start, secondLast.Start, secondLast.Start, end, itterations, method);
                                addPoints(end, a.Start, a.Start, (a.End + a.Start) * 0.5f, itterations, method);
                            }
                            else
                            {
                                LineCached secondLast = input[l - 1];
                                // For an open chain, the final piece ends exactly on the end of
                                // the last line.
                                addPoints(start, secondLast.Start, secondLast.Start, input[l - 1].End, itterations, method);
                            }
                        }
                    }
                    break;

                case SplineSmoothMethod.CubicBSpline:
                    {
                        Vector2[] sec = new Vector2[itterations];
                        // An open chain runs i2 from -1 to l - 2, and a closed one from 0 to l -
                        // 1.
                        int offset = connectedEnds ? 0 : 1;
                        for (int i2 = -offset; i2 < l - offset; i2++)
                        {
                            if (i2 == -1)
                            {
                                LineCached a0 = input[0];
                                LineCached l0 = input[1];
                                Maths.CalculateCubicBSplinePoints(a0.Start, a0.Start, l0.Start, l0.End, itterations, ref sec);
                                // Repeating the first point as a control point and forcing the
                                // first sample onto it makes the curve begin exactly at the
                                // chain's start.
                                sec[0] = a0.Start;
                            }
                            else if (i2 == l - 2 && !connectedEnds)
                            {
                                Maths.CalculateCubicBSplinePoints(input[input.Count - 2].Start, b.Start, b.End, b.End, itterations, ref sec);
                                // Mirrors the opening piece so that the curve ends exactly on the
                                // last line's End.
                                sec[sec.Length - 1] = b.End;
                            }
                            else
                            {
                                LineCached line, lineN, lineP;

                                line = input[i2 % l];
                                lineN = input[(i2 + 1) % l];
                                lineP = input[(i2 + 2) % l];

                                Maths.CalculateCubicBSplinePoints(line.Start, line.End, lineN.End, lineP.End, itterations, ref sec);
                            }

                            // Every piece after the first is joined to the previous one by an
                            // extra line. For example, an open chain of 4 lines with 5 iterations
                            // makes 4 pieces of 4 lines plus 3 joins, 19 in all.
                            if (i2 >= 0 && output.Count > 0)//Join
                            {
                                LineCached link = LineCached.Pool.Fetch();
                                link.Start = output[output.Count - 1].End;
                                link.End = sec[0];
                                output.Add(link);
                            }

                            for (int s = 0; s < sec.Length - 1; s++)
                            {
                                LineCached seg = LineCached.Pool.Fetch();
                                seg.Start = sec[s];
                                seg.End = sec[s + 1];
                                output.Add(seg);
                            }
                        }
                    }
                    // Returns directly, so the shared point buffer is not turned into lines for
                    // this method.
                    return;
                default:
                    // Unknown methods throw after the output has already been cleared.
                    throw new NotImplementedException();
            }

            // Pieces are concatenated, so one line also links the last sample of a piece to the
            // first sample of the next. Two pieces of 6 samples give 12 points and 11 lines.
            for (int i = 0; i < points.Count - 1; i++)
            {
                LineCached seg = LineCached.Pool.Fetch();
                seg.Start = points[i];
                seg.End = points[i + 1];
                output.Add(seg);
            }
        }

        private static List<Vector2> points;
        /// <summary>
        /// Appends itterations + 1 samples at t = i / itterations to the shared buffer;
        /// CubicBSpline adds nothing here because CalculateSpline computes it separately.
        /// </summary>
        private static void addPoints(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, int itterations, SplineSmoothMethod method)
        {
            for (int i = 0; i < itterations + 1; i++)
            {
                float t = (1f / (itterations)) * i;
                switch (method)
                {
                    case SplineSmoothMethod.CubicBSpline:
                        break;
                    case SplineSmoothMethod.Bezier:
                    case SplineSmoothMethod.BezierSplit:
                    case SplineSmoothMethod.BezierMerged:
                        points.Add(Maths.CalculateBezierPoint(p0, p1, p2, p3, t));
                        break;
                    case SplineSmoothMethod.CatmullRom:
                        points.Add(Maths.CalculateCatmullRomPoint(p0, p1, p2, p3, t));
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        #endregion


    }
}
