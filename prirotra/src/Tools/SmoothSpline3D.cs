/*
 * Keeps a spline of control segments and a second, smoothed spline built from it by sampling
 * curves between the segment endpoints. Any list change, or a change of Method, ConnectEnds or
 * Itterations, marks the smoothed copy dirty. The next Update then rebuilds it through the static
 * CalculateSpline before updating both splines. Drawing shows the smoothed copy unless Method is
 * None, while the baseline methods draw the control segments and their indexes. CalculateSpline
 * fills a static point buffer through addPoints, then joins consecutive points into pooled
 * segments.
 */
using prirotra.Game3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace prirotra.Tools
{
    public class SmoothSpline3D : Spline3D
    {
        /// <summary>
        /// What type of smoothing is needed to be done on the spline.
        /// </summary>
        public SplineSmoothMethod Method { get { return method; } set { method = value; OnListChanged(null); } }
        /// <summary>
        /// Defaults to CubicBSpline, which CalculateSpline switches to BezierMerged when there are
        /// exactly three segments.
        /// </summary>
        private SplineSmoothMethod method = SplineSmoothMethod.CubicBSpline;

        /// <summary>
        /// Whether the smoothed spline needs to be recalculated.
        /// </summary>
        private bool dirtySmooth = true;

        /// <summary>
        /// Controls if an original point in the spline is connected to first point forming a continious loop around the groupping.
        /// </summary>
        private bool connectEnds = false;
        /// <summary>
        /// When true, curves wrap from the last segment back to the first through modulo indexing.
        /// </summary>
        public virtual bool ConnectEnds { get { return connectEnds; } set { connectEnds = value; OnListChanged(null); } }

        /// <summary>
        /// Holds the output of CalculateSpline, which clears and refills it on each rebuild.
        /// </summary>
        public Spline3D Smoothed { get; set; } = new Spline3D();

        /// <summary>
        /// Number of steps per curve piece, so each piece yields Itterations + 1 samples. Setting
        /// the same value again does not trigger a rebuild.
        /// </summary>
        public int Itterations { get { return itt; } set { if (value != itt) { itt = value; dirtySmooth = true; } } }
        private int itt = 5;

        public SmoothSpline3D():base()
        {
            

        }

        /// <summary>
        /// The flag is cleared before rebuilding, and the rebuild reads the current list, so
        /// several edits between Updates fold into one rebuild.
        /// </summary>
        public override void Update()
        {
            if (dirtySmooth)
            {
                dirtySmooth = false;
                CalculateSpline(this, Smoothed, Itterations, Method, ConnectEnds);
            }

            Smoothed.Update();
            base.Update();
        }

        /// <summary>
        /// Raised by the base list on edits, and called directly with null by the Method and
        /// ConnectEnds setters.
        /// </summary>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            base.OnListChanged(e);
            dirtySmooth = true;
        }

        /// <summary>
        /// Shows the smoothed copy, which matches the control segments only after Update has
        /// rebuilt it; None falls back to the control segments.
        /// </summary>
        public override void Draw(SpriteBatch sb, Color color, Matrix view, Matrix projection, float thickness = 1)
        {
            if (Method == SplineSmoothMethod.None)
            {
                base.Draw(sb, color, view, projection, thickness);
                return;
            }
            Smoothed.Draw(sb, color, view, projection, thickness);
        }

        public override void Draw(ref Matrix view, ref Matrix projection)
        {
            if (Method == SplineSmoothMethod.None)
            {
                base.Draw(ref view, ref projection);
                return;
            }
            Smoothed.Draw(ref view, ref projection);
        }

        /// <summary>
        /// Draws the control segments whatever Method is, and does nothing when there are none.
        /// </summary>
        public void DrawBaseline(SpriteBatch sb, Color color, Matrix view, Matrix projection, float thickness = 1)
        {
            if (Count == 0)
                return;
            base.Draw(sb, color, view, projection, thickness);
        }

        public void DrawBaseline(ref Matrix view, ref Matrix projection)
        {
            if (Count == 0)
                return;
            base.Draw(ref view, ref projection);
        }

        /// <summary>
        /// Labels each segment with its index at the projected screen position of its start,
        /// skipping any whose projected Z exceeds 1.
        /// </summary>
        public void DrawBaselinePoints(SpriteBatch sb, Color color, Camera3D camera, SpriteFont numberingFont)
        {
            for (int i = 0; i < Count; i++)
            {
                Vector3 pos = camera.Project(this[i].Start);
                if (pos.Z <= 1)
                    sb.DrawString(numberingFont, i.ToString(), new Vector2(pos.X, pos.Y), color);
            }
        }

        private void ensureSmoothed()
        {
            

        }

        // Static

        private static List<Vector3> points;
        /// <summary>
        /// Static and shared by every instance. The points buffer is created on first use with
        /// capacity count * itterations and cleared on later calls. output is cleared before being
        /// refilled, so its earlier segments are dropped.
        /// </summary>
        private static void CalculateSpline(Spline3D input, Spline3D output, int itterations, SplineSmoothMethod method, bool connectedEnds)
        {
            int count = input.Count;

            if (points == null)
                points = new List<Vector3>(count * itterations);
            else
                points.Clear();

            output.Clear();

            Line3DCached line0;
            Line3DCached lineEnd;
            int i;

            // Two or fewer segments, or any with None, are copied unchanged, since every curve
            // method below needs at least three segments to build control points.
            if (count <= 2 || method == SplineSmoothMethod.None)
            {
                for (i = 0; i < count; i++)
                {
                    output.Add(input[i]);
                }
                return;
            }

            // The cubic B-spline path is not used for three segments; they fall back to a single
            // merged Bezier curve.
            if (method == SplineSmoothMethod.CubicBSpline && count <= 3)
                method = SplineSmoothMethod.BezierMerged;


            line0 = input[0];
            lineEnd = input[count - 1];

            switch (method)
            {
                case SplineSmoothMethod.CatmullRom:
                    {
                        // Open splines run count - 2 pieces, because each piece reads three
                        // consecutive segments; closed ones run count pieces and wrap. With 5 open
                        // segments, pieces start at 0, 1 and 2.
                        int iLen = count - (connectedEnds ? 0 : 2);

                        for (i = 0; i < iLen; i++)
                        {
                            var line1 = input[(i + 0) % count];
                            var line2 = input[(i + 1) % count];
                            var line3 = input[(i + 2) % count];

                            // The four control points are the first segment's start followed by
                            // the ends of the three consecutive segments.
                            addPoints(line1.Start, line1.End, line2.End, line3.End, itterations, method);
                        }
                    }

                    break;
                case SplineSmoothMethod.Bezier:
                    {
                        int iLen = count - (connectedEnds ? 0 : 2);

                        // Steps two segments at a time. Each Bezier runs from line1.Start to
                        // line2.Start, with line1.End as the first handle.
                        for (i = 0; i < iLen; i += 2)
                        {
                            var line1 = input[(i + 0) % count];
                            var line2 = input[(i + 2) % count];
                            // Mirrors line2's end about its start, so the curve arrives heading
                            // along line2. With Start (2,0,0) and End (3,0,0), this gives (1,0,0).
                            var reverseEnd = line2.Start - (line2.End - line2.Start);

                            addPoints(line1.Start, line1.End, reverseEnd, line2.Start, itterations, method);
                        }
                    }


                    break;
                case SplineSmoothMethod.BezierSplit:
                    {

                        int iLen = count - (connectedEnds ? 0 : 2);

                        // Steps three segments at a time, using the start of the first and the
                        // ends of all three as one cubic Bezier's control points, so every third
                        // segment begins a new curve.
                        for (i = 0; i < iLen; i += 3)
                        {
                            var line1 = input[(i + 0) % count];
                            var line2 = input[(i + 1) % count];
                            var line3 = input[(i + 2) % count];

                            addPoints(line1.Start, line1.End, line2.End, line3.End, itterations, method);
                        }
                    }

                    break;
                case SplineSmoothMethod.BezierMerged:

                    // With exactly three segments, one curve uses the same four points as
                    // BezierSplit.
                    if (count == 3)
                    {
                        var line1 = input[0];
                        var line2 = input[1];
                        var line3 = input[2];
                        addPoints(line1.Start, line1.End, line2.End, line3.End, itterations, method);

                    }
                    else
                    {
                        // Longer lists use segment midpoints as anchors, with each curve ending at
                        // a midpoint and the segment's Start doubled as both handles. Open splines
                        // begin at the first segment's Start, closed ones at its midpoint.
                        Vector3 prevPoint;

                        if (connectedEnds)
                            prevPoint = (line0.End + line0.Start) / 2;
                        else
                            prevPoint = line0.Start;

                        // Covers segments 1 to count - 2; the last segment is handled after the
                        // loop, depending on whether the ends connect.
                        for (i = 1; i < count - 1; i++)
                        {
                            var line1 = input[i];
                            var line2 = input[i + 1];
                            var point = (line1.End + line1.Start) / 2;

                            addPoints(prevPoint, line1.Start, line1.Start, point, itterations, method);

                            prevPoint = point;
                        }


                        // Closed: one curve runs to the last segment's midpoint, and another runs
                        // back to the first segment's midpoint to close the loop.
                        if (connectedEnds)
                        {
                            var lastMinusOne = input[count - 1];
                            var point1 = (lineEnd.End + lineEnd.Start) / 2f;

                            addPoints(prevPoint, lastMinusOne.Start, lastMinusOne.Start, point1, itterations, method);

                            var point2 = (line0.End + line0.Start) / 2f;
                            addPoints(point1, line0.Start, line0.Start, point2, itterations, method);
                        }
                        else
                        {
                            // Open: the last curve ends exactly at the final segment's End.
                            var lastMinusOne = input[count - 1];
                            addPoints(prevPoint, lastMinusOne.Start, lastMinusOne.Start, input[count - 1].End, itterations, method);
                        }

                    }



                    break;
                case SplineSmoothMethod.CubicBSpline:
                    // One buffer of itterations + 1 samples is reused for every piece and written
                    // through ref.
                    Vector3[] newPoints = new Vector3[itterations + 1];

                    // Open splines start at -1 and stop at count - 2, which adds a clamped first
                    // and last piece; closed splines run 0 to count - 1 and wrap with modulo. With
                    // 5 open segments, ii runs from -1 to 3.
                    for (int ii = connectedEnds ? 0 : -1; ii < count- (connectedEnds? 0:1); ii++)
                    {
                        Line3DCached line1, line2, line3;

                        // The first control point is repeated and the first sample forced onto it,
                        // so the curve starts exactly at the first segment's Start.
                        if (ii == -1) // first cases
                        {

                            line1 = input[0];
                            line2 = input[1];
                            Maths.CalculateCubicBSplinePoints(line1.Start, line1.Start, line2.Start, line2.End, itterations, ref newPoints);
                            newPoints[0] = line1.Start;
                        }
                        else if (ii == count-2 && !connectedEnds)
                        {
                            // last couple points if no connected ends.
                            Maths.CalculateCubicBSplinePoints(input[input.Count - 2].Start, lineEnd.Start, lineEnd.End, lineEnd.End, itterations, ref newPoints);
                            // Likewise, the end point is repeated and the last sample forced onto
                            // the final segment's End.
                            newPoints[newPoints.Length-1] = lineEnd.End;
                        }else
                        {
                            line1 = input[ii];
                            line2 = input[(ii + 1) % count];
                            line3 = input[(ii + 2) % count];
                            Maths.CalculateCubicBSplinePoints(line1.Start, line1.End, line2.End, line3.End, itterations, ref newPoints);
                        }

                        // Each piece becomes itterations pooled segments coloured with the input
                        // spline's colour. The method returns afterwards because this path never
                        // uses the shared points buffer.
                        for (i = 0; i < newPoints.Length - 1; i++)
                        {
                            var smoothedLine = Line3DCached.Pool.Fetch();
                            smoothedLine.Start = newPoints[i];
                            smoothedLine.End = newPoints[i + 1];
                            smoothedLine.StartColor = input.Color;
                            smoothedLine.EndColor = input.Color;
                            output.Add(smoothedLine);
                        }
                    }

                    return;

                default: throw new NotImplementedException();
            }

            // Joins every pair of consecutive buffered samples into a pooled segment, including a
            // curve's last sample and the next curve's first sample.
            for (i = 0; i < points.Count - 1; i++)
            {
                var smoothedLine = Line3DCached.Pool.Fetch();
                smoothedLine.Start = points[i];
                smoothedLine.End = points[i + 1];
                smoothedLine.StartColor = input.Color;
                smoothedLine.EndColor = input.Color;
                output.Add(smoothedLine);
            }
        }


        /// <summary>
        /// Samples t from 0 to 1 inclusive in steps of 1/itterations; with itterations 5, t is 0,
        /// 0.2, 0.4, 0.6, 0.8 and 1. CubicBSpline adds nothing here, since CalculateSpline samples
        /// it separately.
        /// </summary>
        private static void addPoints(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, int itterations, SplineSmoothMethod method)
        {
            for (int i = 0; i < itterations + 1; i++)
            {
                float t = (1f / (itterations) * i);

                switch (method)
                {
                    case SplineSmoothMethod.CubicBSpline: break;

                    case SplineSmoothMethod.Bezier:
                    case SplineSmoothMethod.BezierSplit:
                    case SplineSmoothMethod.BezierMerged:
                        points.Add(Maths.CalculateBezierPoint(p0, p1, p2, p3, t));
                        break;
                    case SplineSmoothMethod.CatmullRom:
                        points.Add(Maths.CalculateCatmullRomPoint(p0, p1, p2, p3, t));
                        break;

                    default: throw new NotImplementedException();
                }
            }
        }
    }
}
