/*
 * Holds a list of 3D lines and turns it into a vertex array drawn with Line3D's shared effect. Any
 * list change sets three dirty flags. Update rebuilds the vertices, raising OnSizeChanged when the
 * array length changes and OnPropertiesChanges on every rebuild, so it must run after edits and
 * before Draw(ref, ref). Length caches the total length, and GetRelativeLengths builds the
 * cumulative fractions that Lerp and LerpLinear use to find a position along the chain. FromPoints
 * refills the list with pooled lines, either chained or as separate pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.ComponentModel;

namespace prirotra.Tools
{
    public class Spline3D : BindingList<Line3DCached>
    {
        /// <summary>
        /// Set only by FromPoints and false until then; it decides whether lines share vertices
        /// (strip) or each keep two (list).
        /// </summary>
        public bool ConnectedPoints { get; private set; }

        /// <summary>
        /// Color of lines if we generate them in a certain way
        /// </summary>
        public Color Color { get; set; } = Color.Lime;

        /// <summary>
        /// Cumulative fraction of total length at each line boundary, from 0 up to 1.
        /// </summary>
        private List<float> lineLengthsRel;
        private float totalLength;

        /// <summary>
        /// Length clears dirtyLen and Update clears dirtyVerts; GetRelativeLengths rebuilds its
        /// list whenever dirtyLenRel is set.
        /// </summary>
        protected bool dirtyLen = true;
        protected bool dirtyLenRel = true;
        protected bool dirtyVerts = true;

        /// <summary>
        /// Holds Count + 1 vertices for a strip or 2 * Count + 1 for a list; for 3 lines that is 4
        /// or 7, and in list mode the last slot stays unused.
        /// </summary>
        private VertexPositionColor[] verts;

        /// <summary>
        /// Called when the size (stride/amount) of verts-array changes.
        /// </summary>
        public EventVoid OnSizeChanged;
        /// <summary>
        /// Called when the properties of the verts change, but not it's size. Primitive count and stride remain identical.
        /// </summary>
        public EventVoid OnPropertiesChanges;

        public Spline3D()
        {

        }
        public Spline3D(params Line3DCached[] lines) : this()
        {
            foreach (Line3DCached line in lines)
            {
                this.Add(line);
            }
        }
        public Spline3D(params Vector3[] points) : this()
        {
            FromPoints(points);
        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            base.OnListChanged(e);
            dirtyLen = true;
            dirtyLenRel = true;
            dirtyVerts = true;
        }

        public virtual void Update()
        {
            if (dirtyVerts)
            {
                bool dirtySize = false;
                // The array is reallocated only when its required length differs, and only then is
                // OnSizeChanged raised.
                if (verts == null || verts.Length != (this.Count * (ConnectedPoints ? 1 : 2) + 1))
                {
                    verts = new VertexPositionColor[this.Count * (ConnectedPoints ? 1 : 2) + 1];
                    dirtySize = true;
                }
                if (ConnectedPoints)
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        // Each line's start vertex, then the last line's end, so consecutive lines
                        // are taken to meet.
                        verts[i] = this[i].StartVert;
                    }
                    if (this.Count > 0)
                        verts[this.Count] = this[this.Count - 1].EndVert;
                }
                else
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        verts[i * 2] = this[i].StartVert;
                        verts[i * 2 + 1] = this[i].EndVert;
                    }
                }
                if(dirtySize)
                    OnSizeChanged?.Invoke();
                OnPropertiesChanges?.Invoke();
                dirtyVerts = false;
            }
        }

        public virtual void Draw(SpriteBatch sb, Color color, Matrix view, Matrix projection, float thickness = 1)
        {
            foreach (var item in this)
            {
                item.Draw(sb, color, view, projection, thickness);
            }
        }
        public virtual void Draw(ref Matrix view, ref Matrix projection)
        {
            // With no lines nothing is drawn.
            if (Count < 1)
                return;
            if (Line3D.Effect == null)
                throw new Exception("Call Line3D.Init3DRendering() first");

            Line3D.Effect.Projection = projection;
            Line3D.Effect.View = view;
            Line3D.Effect.World = Matrix.Identity;

            if (ConnectedPoints)
            {
                foreach (var pass in Line3D.Effect.CurrentTechnique.Passes)
                {
                    pass.Apply();

                    // A strip of N + 1 vertices draws N lines.
                    Line3D.Effect.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, verts, 0, verts.Length - 1);
                }
            }
            else
            {
                foreach (var pass in Line3D.Effect.CurrentTechnique.Passes)
                {
                    pass.Apply();

                    // Integer division turns 2N + 1 vertices into N pairs, so the trailing slot is
                    // skipped.
                    Line3D.Effect.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, verts, 0, verts.Length / 2);
                }
            }
        }

        public void SetBaseColor(Color color)
        {
            foreach (var item in this)
            {
                item.StartColor = color;
                item.EndColor = color;
            }
        }

        public Vector3 LerpLinear(float phase)
        {
            // Relies on fractions already built by GetRelativeLengths. With fractions [0, 0.25, 1]
            // and phase 0.5 the second line is chosen at (0.5 - 0.25) / 0.75 = 1/3 of its length.
            for (int i = 0; i < lineLengthsRel.Count - 1; i++)
            {
                if (phase >= lineLengthsRel[i] && phase <= lineLengthsRel[i + 1])
                {
                    float pointPhase = 1f / (lineLengthsRel[i + 1] - lineLengthsRel[i]) * (phase - lineLengthsRel[i]);
                    return new Vector3(
                        MathHelper.Lerp(this[i].Start.X, this[i].End.X, pointPhase),
                        MathHelper.Lerp(this[i].Start.Y, this[i].End.Y, pointPhase),
                        MathHelper.Lerp(this[i].Start.Z, this[i].End.Z, pointPhase)
                        );
                }
            }
            // A phase outside every interval falls back to a straight line from the first start to
            // the last end.
            return new Vector3(
                MathHelper.Lerp(this[0].Start.X, this[this.Count - 1].End.X, phase),
                MathHelper.Lerp(this[0].Start.Y, this[this.Count - 1].End.Y, phase),
                MathHelper.Lerp(this[0].Start.Z, this[this.Count - 1].End.Z, phase)
                );
        }

        public Vector3 Lerp(float phase)
        {
            GetRelativeLengths();
            return LerpLinear(phase);
        }
        public Vector3 LerpSq(float posSq)
        {
            float d = 0;
            for (int i = 0; i < this.Count; i++)
            {
                Line3DCached line = this[i];
                float ls = line.LengthSquared();
                // Positions are measured against a running sum of each line's squared length. For
                // lines of length 1 and 2 (squares 1 and 4), posSq 3 lands halfway along the
                // second line.
                if (posSq <= d + ls)
                {
                    float rel = (posSq - d) / ls;
                    return line.Lerp(rel);
                }
                d += ls;
            }
            // Positions past the end return the final point.
            return this[this.Count - 1].End;
        }

        public float Length()
        {
            // Cached until the next list change.
            if (dirtyLen)
            {
                totalLength = 0;
                foreach (Line3DCached line in this)
                {
                    totalLength += line.Length();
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
                    lineLengthsRel = new List<float>(this.Count);
                lineLengthsRel.Clear();

                // For lines of length 1, 1 and 2 the list becomes [0, 0.25, 0.5, 1]; the last
                // entry is always set to exactly 1.
                lineLengthsRel.Add(0);
                lineLengthsRel.Add(this[0].Length() / Length());
                for (int i = 1; i < this.Count - 1; i++)
                {
                    lineLengthsRel.Add(lineLengthsRel[i] + this[i].Length() / Length());
                }
                lineLengthsRel.Add(1);
            }
            return lineLengthsRel;
        }

        public List<Vector3> GetPointList()
        {
            List<Vector3> r = new List<Vector3>();
            for (int i = 0; i < this.Count; i++)
            {
                r.Add(this[i].Start);
            }
            // Gives Count + 1 points: every line's start plus the final end.
            r.Add(this[this.Count - 1].End);
            return r;
        }

        public void FromPoints(Vector3[] points, bool connectPoints = true)
        {
            this.Clear();
            // Chained mode turns n points into n - 1 lines sharing endpoints; otherwise points
            // pair up (0,1), (2,3), and an odd last point is dropped. Five points give 4 or 2
            // lines.
            for (int i = 0; i < points.Length - 1; i += connectPoints ? 1 : 2)
            {
                Line3DCached c = Line3DCached.Pool.Fetch();
                c.Start = points[i];
                c.End = points[i + 1];

                c.StartColor = this.Color;
                c.EndColor = this.Color;

                this.Add(c);
            }
            ConnectedPoints = connectPoints;

            // The vertex array is marked for rebuild in the new mode even if the line count is
            // unchanged.
            dirtyVerts = true;
        }

        public void FromPoints(List<Vector3> points, bool connectPoints = true)
        {
            this.Clear();
            // Same pairing rules as the array overload.
            for (int i = 0; i < points.Count - 1; i += connectPoints ? 1 : 2)
            {
                Line3DCached c = Line3DCached.Pool.Fetch();
                c.Start = points[i];
                c.End = points[i + 1];

                c.StartColor = this.Color;
                c.EndColor = this.Color;

                this.Add(c);
            }
            ConnectedPoints = connectPoints;
            dirtyVerts = true;
        }

        public Quaternion GetPointRotation(int index)
        {

            Vector3 start, target;
            // Index Count and index 0 take the direction of the last and first line; other indexes
            // aim from the previous line's Start to the current line's End.
            if (index == Count)
            {
                Line3DCached last = this[Count - 1];
                start = last.Start;
                target = last.End;
            }
            else if (index == 0)
            {
                Line3DCached first = this[0];
                start = first.Start;
                target = first.End;
            }
            else
            {
                Line3DCached current = this[index];
                start = this[index - 1].Start;
                target = current.End;
            }

            // Inverting the look-at view matrix gives a world orientation facing along that
            // direction, with UnitX as the up vector.
            return Quaternion.CreateFromRotationMatrix(Matrix.Invert(Matrix.CreateLookAt(start, target, Vector3.UnitX)));
        }

        /// <summary>
        /// Clears all items in the spline.
        /// </summary>
        public new void Clear()
        {
            // Hides BindingList.Clear, so it applies only through a Spline3D reference;
            // OnListChanged sets the flag either way.
            dirtyVerts = true;
            base.Clear();
        }
        /// <summary>
        /// Adds the specified item to the spline.
        /// </summary>
        public new void Add(Line3DCached item)
        {
            // Hides BindingList.Add in the same way as Clear.
            base.Add(item);
            dirtyVerts = true;
        }
    }
}
