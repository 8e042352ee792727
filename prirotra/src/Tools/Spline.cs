/*
 * Holds an ordered chain of LineCached segments and provides drawing, length, bounds and
 * interpolation along them. The constructors, FromPoints and RecalculateLines fill the list, and
 * each fetches new lines from LineCached.Pool. Every list edit goes through OnListChanged, which
 * marks the cached total and relative lengths stale. Length sums the segment lengths, and
 * GetRelativeLengths turns them into cumulative fractions. Both LerpLinear overloads only read
 * those fractions, so GetRelativeLengths has to run after the lines are set and before
 * interpolating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Tools
{
    /// <summary>
    /// a collection of connected lines
    /// </summary>
    public class Spline : BindingList<LineCached>
    {
        /// <summary>
        /// Set by FromPoints to the connectPoints flag it used; the other ways of filling the
        /// spline leave it as it was.
        /// </summary>
        public bool ConnectedPoints { get; private set; }

        public Spline()
            : base()
        {
        }

        /// <summary>
        /// prefered method of construction uses all de lines explicitly
        /// </summary>
        /// <param name="lines">your lines to be joined</param>
        public Spline(params LineCached[] lines) : this()
        {
            foreach (var l in lines)
            {
                this.Add(l);
            }
        }
        /// <summary>
        /// construct splines from points. they are chained eitherly with each other or consist of single separate lines
        /// </summary>
        /// <param name="points">your vector collection</param>
        public Spline(params Vector2[] points)
            : this()
        {
            FromPoints(points);
        }

        /// <summary>
        /// Source lines for RecalculateLines, in the older line type; null unless a subclass fills
        /// it (SplineSmoothed).
        /// </summary>
        protected List<SimpleLine> lines;

        /// <summary>
        /// Replaces this spline's lines with copies of the lines list. Does nothing while that
        /// list is null.
        /// </summary>
        public virtual void RecalculateLines()
        {
            if (lines == null)
                return;
            // Clear and each Add raise list changes, so the cached lengths are recomputed on their
            // next request.
            this.Clear();
            foreach (var s in lines)
            {
                // Each source segment becomes a new pooled line that takes its start and end
                // points.
                var l = LineCached.Pool.Fetch();
                l.Start = s.StartPoint;
                l.End = s.EndPoint;
                this.Add(l);
            }
        }

        public virtual void Draw(SpriteBatch sb, Color color, float thickness = 1)
        {
            foreach (var l in this)
            {
                l.Draw(sb, color, thickness);
            }
        }

        /// <summary>
        /// Cumulative fractions of the total length at each segment boundary, running from 0 to 1.
        /// </summary>
        private List<float> lineLengthsRel;
        private float totalLength;

        /// <summary>
        /// Both flags start true so that the first length requests compute, and OnListChanged sets
        /// them again after any edit.
        /// </summary>
        bool dirtyLen = true;
        bool dirtyLenRel = true;

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            base.OnListChanged(e);

            dirtyLen = true;
            dirtyLenRel = true;
        }

        //phase [0,1]
        public Vector2 LerpLinear(float phase)
        {
            // Searches for the pair of neighbouring boundaries that holds phase; segment i spans
            // boundaries i and i + 1.
            for (int i = 0; i < lineLengthsRel.Count - 1; i++)
            {
                if (phase >= lineLengthsRel[i] && phase <= lineLengthsRel[i + 1])
                {
                    // Rescales phase to the segment: for lengths 1 and 3 the boundaries are [0,
                    // 0.25, 1], and phase 0.5 lands in segment 1 with singlePhase 0.25 / 0.75 ≈
                    // 0.333.
                    float singlePhase = (1.0f / (lineLengthsRel[i + 1] - lineLengthsRel[i])) * (phase - lineLengthsRel[i]);

                    return new Vector2(MathHelper.Lerp(this[i].Start.X, this[i].End.X, singlePhase), MathHelper.Lerp(this[i].Start.Y, this[i].End.Y, singlePhase));
                }
            }

            // Reached when no interval holds phase, as with a phase outside [0,1]; it then lerps
            // straight from the first start to the last end.
            return new Vector2(MathHelper.Lerp(this[0].Start.X, this[Count - 1].End.X, phase), MathHelper.Lerp(this[0].Start.Y, this[Count - 1].End.Y, phase));

        }
        public Vector2 LerpLinear(float phase, out float rotation)
        {
            // Wraps phase into [0,1): 1.25 becomes 0.25, and -0.25 becomes 0.75 after the sign
            // correction.
            phase %= 1.0f;
            if (phase < 0)
                phase += 1;
            for (int i = 0; i < lineLengthsRel.Count - 1; i++)
            {
                if (phase >= lineLengthsRel[i] && phase <= lineLengthsRel[i + 1])
                {
                    float singlePhase = (1.0f / (lineLengthsRel[i + 1] - lineLengthsRel[i])) * (phase - lineLengthsRel[i]);

                    //lerp to shortest direction, handle turn-around
                    float a = this[i].RotationRadians();
                    // The angle of the next segment is clamped to the last segment, so on the
                    // final segment a equals b and the rotation stays fixed.
                    float b = this[Math.Min(i + 1, Count - 1)].RotationRadians();
                    // When a and b lie more than half a turn apart, b is shifted by a full turn so
                    // the interpolation turns the short way round.
                    if (b - a > MathHelper.Pi)
                        b -= MathHelper.Pi * 2.0f;
                    else if (a - b > MathHelper.Pi)
                        b += MathHelper.Pi * 2.0f;
                    // For a = 3 and b = -3, a - b exceeds pi, so b becomes about 3.28 and the
                    // rotation sweeps 0.28 radians instead of almost a full turn.
                    rotation = MathHelper.Lerp(a, b, singlePhase);

                    //return actual pos
                    return new Vector2(MathHelper.Lerp(this[i].Start.X, this[i].End.X, singlePhase), MathHelper.Lerp(this[i].Start.Y, this[i].End.Y, singlePhase));
                }
            }

            // Thrown when no interval contains the wrapped phase.
            throw new Exception("phase wasnt within relative lengths. Bug in method?");
        }

        public float Length()
        {
            // The sum is cached until a list change sets dirtyLen again.
            if (dirtyLen)
            {

                totalLength = 0;
                foreach (var l in this)
                {
                    totalLength += l.Length();
                }

                dirtyLen = false;
            }
            return totalLength;
        }

        public List<float> GetRelativeLengths()
        {
            if (dirtyLenRel)
            {
                if (lineLengthsRel == null)
                {
                    lineLengthsRel = new List<float>(this.Count);
                }
                lineLengthsRel.Clear();
                //expensive procedure!

                this.lineLengthsRel.Add(0);
                // Needs at least one segment, because this[0] is read. Each fraction divides by
                // Length(), which only sums once per change.
                this.lineLengthsRel.Add(this[0].Length() / Length());


                // Adds the boundary after each middle segment; the final entry is set to exactly 1
                // instead of being summed, so rounding cannot move it.
                for (int i = 1; i < Count - 1; i++)
                {
                    this.lineLengthsRel.Add(lineLengthsRel[i] + this[i].Length() / Length());
                }

                this.lineLengthsRel.Add(1);

            }
            return lineLengthsRel;
        }

        public List<Vector2> GetPointList()
        {
            var l = new List<Vector2>();
            // For connected segments, each start followed by the last end gives back the original
            // points; an empty spline throws at this[Count - 1].
            for (int i = 0; i < Count; i++)
            {
                l.Add(this[i].Start);
            }
            l.Add(this[Count - 1].End);

            return l;
        }

        public void FromPoints(Vector2[] points, bool connectPoints = true)
        {

            this.Clear();
            // With connectPoints, 4 points give 3 chained lines (0-1, 1-2, 2-3); without it they
            // give 2 separate lines (0-1, 2-3), and an odd last point is dropped.
            for (int i = 0; i < points.Length - 1; i += connectPoints ? 1 : 2)
            {
                var l = LineCached.Pool.Fetch();
                l.Start = points[i];
                l.End = points[i + 1];
                this.Add(l);
            }

            ConnectedPoints = connectPoints;
        }

        public void FromPoints(List<Microsoft.Xna.Framework.Vector2> points, bool connectPoints = true)
        {
            this.Clear();
            // Same pairing rules as the array overload.
            for (int i = 0; i < points.Count - 1; i += connectPoints ? 1 : 2)
            {
                var l = LineCached.Pool.Fetch();
                l.Start = points[i];
                l.End = points[i + 1];
                this.Add(l);
            }

            ConnectedPoints = connectPoints;
        }

        public Vector2 Center()
        {
            // An empty spline yields the center of a default fRectangle.
            return GetBounds().Center;
        }

        public fRectangle GetBounds()
        {
            if (Count == 0)
                return new fRectangle();

            // Seeding from a real point rather than zero keeps the bounds tight when every point
            // lies away from the origin.
            Vector2 min = this[0].Start, max = this[0].Start;
            foreach (var l in this)
            {
                if (l.Start.X < min.X)
                    min.X = l.Start.X;
                if (l.Start.X > max.X)
                    max.X = l.Start.X;
                if (l.Start.Y < min.Y)
                    min.Y = l.Start.Y;
                if (l.Start.Y > max.Y)
                    max.Y = l.Start.Y;

                //repeat on the other side

                if (l.End.X < min.X)
                    min.X = l.End.X;
                if (l.End.X > max.X)
                    max.X = l.End.X;
                if (l.End.Y < min.Y)
                    min.Y = l.End.Y;
                if (l.End.Y > max.Y)
                    max.Y = l.End.Y;
            }

            // The second argument is max - min, so a spline from (1,2) to (4,6) gives corner (1,2)
            // and extent (3,4).
            return new fRectangle(min, max - min);
        }
    }
}
