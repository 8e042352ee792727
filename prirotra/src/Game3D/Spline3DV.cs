/*
 * Builds a tube mesh around a SmoothSpline3D. It places a ring of segments + 1 vertices at each
 * smoothed piece's start, plus one ring at the end of the last piece, and joins neighbouring rings
 * with quads. Ring radii come from per-control-point values blended by Catmull-Rom in
 * GetSmoothRadius, plus an optional per-ring overlay. The spline's events set dirtyRadiuses and
 * the inherited dirtyBuild and dirtyUpdate flags, and Update resizes the radius arrays before
 * calling base.Update. buildVerts sizes buffers and writes indices, updateVerts places and orients
 * the rings, and updateCoords derives texture coordinates from ring position and arc length.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Game3D
{
    public class Spline3DV : Primitive3D
    {
        public SmoothSpline3D Spline
        {
            get;
            set;
        }

        private int segments = 6;
        public int Segments
        {
            get
            {
                return segments;
            }
            set
            {
                if(value != segments)
                {
                    segments = value;
                    dirtyBuild = true;
                }
            }
        }

        public Color DefaultColor
        {
            get;
            set;
        } = Color.White;
        public float DefaultRadius
        {
            get;
            set;
        }

        private float[] radiuses;
        private float[] radiusOverlay;

        private bool dirtyRadiuses = true;

        public bool DrawBaseLine
        {
            get;
            set;
        } = true;

        public Spline3DV(SmoothSpline3D spline, float defaultRadius = .05f)
            : base(0,0)
        {
            Spline = spline;
            // A size change rebuilds both the index layout and the radius arrays, while a property
            // change only moves existing vertices.
            Spline.OnSizeChanged += () => { dirtyBuild = true; dirtyRadiuses = true; };
            Spline.OnPropertiesChanges += () => dirtyUpdate = true;
            DefaultRadius = defaultRadius;
        }

        public override void Update()
        {
            // The spline updates first, so any flag its events raise during this call is handled
            // later in the same Update.
            Spline.Update();

            if (dirtyRadiuses)
                updateRadiuses();

            base.Update();
        }
        public override void Draw(ref Matrix view, ref Matrix proj)
        {
            base.Draw(ref view, ref proj);

            if (DrawBaseLine)
                Spline.Draw(ref view, ref proj);
        }

        public float GetSmoothRadius(int smoothedIndex)
        {
            if (radiuses != null)
            {
                float value1, value2, value3;
                // start is the control index and amount is the fraction toward the next one. For
                // example, with Itterations 4, index 6 gives start 1 and amount 0.5, blending
                // radii 0, 1, 2 and 3.
                int start = smoothedIndex / Spline.Itterations;
                float amount = (float)(smoothedIndex % Spline.Itterations) / (float)Spline.Itterations;
                value1 = GetRadius(start);

                // At the final ring, index Smoothed.Count, all forward values collapse to value1.
                // At the last control pair value3 repeats value2, and at start 0 the previous
                // value repeats value1.
                if(smoothedIndex == Spline.Smoothed.Count)
                {
                    value3 = value2 = value1;
                }
                else
                {
                    value2 = GetRadius(start + 1);
                    value3 = (start + 2 == radiuses.Length) ? value2 : GetRadius(start + 2);
                }

                float retVal = MathHelper.CatmullRom((start == 0) ? value1 : GetRadius(start - 1), value1, value2, value3, amount);

                // The overlay applies only once SetRadius has created radiuses. Before that, the
                // method returns DefaultRadius and ignores the overlay.
                if (radiusOverlay != null)
                    retVal += radiusOverlay[smoothedIndex];

                return retVal;
            }
            
            return DefaultRadius;
        }
        public float GetRadius(int index)
        {
            if (radiuses == null)
                return DefaultRadius;

            // There is no bounds check, so an index above Spline.Count throws.
            return radiuses[index];
        }

        public void SetRadius(int index, float radius)
        {
            if(radiuses == null)
            {
                // The array is allocated on the first set with one entry per index from 0 to
                // Spline.Count, all at DefaultRadius, so untouched points keep the default.
                radiuses = new float[Spline.Count + 1];
                for (int i = 0; i < radiuses.Length; i++)
                    radiuses[i] = DefaultRadius;
            }

            radiuses[index] = radius;
            // dirtyRadiuses lets Update match the array to the spline's current size, and
            // dirtyUpdate reshapes the rings.
            dirtyRadiuses = true;
            dirtyUpdate = true;
        }
        /// <summary>
        /// The overlay is allocated with zeros on first use. The value replaces the previous one at
        /// that index rather than accumulating.
        /// </summary>
        public void SetSmoothRadiusAddative(int index, float radius)
        {
            if (radiusOverlay == null)
                radiusOverlay = new float[Spline.Smoothed.Count + 1];

            radiusOverlay[index] =  radius;
            dirtyUpdate = true;
        }

        protected void updateRadiuses()
        {
            if(radiuses != null)
            {
                // Arrays that were never allocated stay null. Existing ones are resized to
                // Spline.Count + 1 and Smoothed.Count + 1, with DefaultRadius and 0 passed as the
                // fill values.
                if (radiuses.Length != Spline.Count + 1)
                    Collections.ResizeSet(ref radiuses, Spline.Count + 1, DefaultRadius);
            }

            if (radiusOverlay!= null)
            {
                if (radiusOverlay.Length != Spline.Smoothed.Count + 1)
                    Collections.ResizeSet(ref radiusOverlay, Spline.Smoothed.Count + 1, 0);
            }

            dirtyRadiuses = false;
        }
        protected override void buildVerts()
        {
            Spline3D smoothed = Spline.Smoothed;

            // With no smoothed pieces there is nothing to build, and existing buffers are left as
            // they are.
            if (smoothed.Count == 0)
                return;
            // Each ring repeats its first vertex at the end for the texture seam. For example, 10
            // pieces with 6 segments give 11 * 7 = 77 vertices and 10 * 6 * 6 = 360 indices.
            int vertCount = (smoothed.Count + 1) * (segments + 1);
            int indexCount = smoothed.Count * segments * 6;

            if (vertices == null)
            {
                vertices = new VertexPNTC[vertCount];
                for (int i = 0; i < vertices.Length; i++)
                    vertices[i].Color = DefaultColor;
            }
            else if (vertices.Length != vertCount)
            {
                // Resizing passes a vertex with DefaultColor as the fill, whereas the null branch
                // above colours the whole new array.
                Collections.ResizeSet(ref vertices, vertCount, new VertexPNTC() { Color = DefaultColor });
            }

            if (indices == null || indices.Length != indexCount)
                indices = new int[indexCount];

            int index = 0;
            int pCount = 0, psCount;
            for (int i = 0; i < smoothed.Count; i++)
            {
                // psCount is the first vertex of ring i and pCount the first vertex of ring i + 1.
                // Each segment j forms a quad from columns j and j + 1 on both rings, split into
                // two triangles.
                psCount = pCount;
                pCount += segments + 1;

                for (int j = 0; j < segments; j++)
                {
                    indices[index++] = j + psCount;
                    indices[index++] = j + pCount;
                    indices[index++] = j + psCount + 1;

                    indices[index++] = j + pCount;
                    indices[index++] = j + pCount + 1;
                    indices[index++] = j + psCount + 1;
                }
            }


            base.buildVerts();
        }
        protected override void updateVerts()
        {
            // While the V key is held, the rings are not recomputed and base.updateVerts is
            // skipped, so the tube keeps its last shape.
            if (Input.KeyDown(Microsoft.Xna.Framework.Input.Keys.V))
                return;

            //quick check for right size stuff
            Spline3D smoothed = Spline.Smoothed;

            if (smoothed.Count == 0)
                return;

            // A length mismatch means the spline changed size since the last build. In that case
            // the code flags a rebuild and leaves the vertices untouched.
            if((Spline.Smoothed.Count + 1) * (segments + 1) != vertices.Length)
            {
                //needs a new size
                dirtyBuild = true;
                return;
            }

            int vertIndex = 0;
            // The unit circle in local XY is computed once per call. Entry segments lands at 2pi,
            // on top of entry 0; for example, 6 segments give 60 degree steps with entries 0 and 6
            // coinciding.
            double segmentAngle = ((Math.PI * 2)) / (segments);
            
            Vector3[] convDirections = new Vector3[segments + 1];
            for(int i = 0; i < convDirections.Length;i++)
            {
                double angle = i * segmentAngle;
                convDirections[i] = new Vector3((float)Math.Sin(angle), (float)Math.Cos(angle), 0);
            }

            for(int ring = 0; ring < smoothed.Count + 1; ring++)
            {
                // Each ring is the circle scaled by the interpolated radius, turned by the point's
                // rotation and moved to the piece start. The extra last ring uses the End of the
                // final piece.
                Quaternion PointRotation = smoothed.GetPointRotation(ring);
                Vector3 position = (ring < smoothed.Count) ? smoothed[ring].Start : smoothed[smoothed.Count - 1].End;
                float curRadius = GetSmoothRadius(ring);

                for(int segment = 0; segment < segments + 1; segment++)
                {
                    Vector3 direction = convDirections[segment];
                    Vector3 vertDir = new Vector3(direction.X * curRadius, direction.Y * curRadius, 0);
                    vertDir = Vector3.Transform(vertDir, PointRotation);
                    // The normal rotates the unscaled direction, so it is not multiplied by the
                    // radius.
                    Vector3 normalDir = Vector3.Transform(direction, PointRotation);

                    vertDir = vertDir + position;

                    // Only Position and Normal are replaced; the Color and TextureCoordinate
                    // already stored in the element are kept.
                    VertexPNTC vert = vertices[vertIndex];
                    vert.Position = vertDir;
                    vert.Normal = normalDir;
                    vertices[vertIndex] = vert;
                    vertIndex++;
                }
            }

            base.updateVerts();
        }
        
        protected override void updateCoords()
        {
            if (vertices == null)
                return;

            int vIndex = 0;

            Spline3D smoothed = Spline.Smoothed;
            float distance = 0;
            // u steps by 1 / segments around the ring, so the seam column reaches 1. v is the arc
            // length travelled along the spline times vScale.
            float boxDist = 1.0f / segments;
            float vScale = 3;

            // Distance is added after each ring is written, so ring i gets the summed length of
            // the pieces before it. For example, piece lengths 2 and 1 give v values of 0, 6 and
            // 9.
            for (int i = 0; i < smoothed.Count + 1; i++)
            {
                for (int j = 0; j < segments + 1; j++)
                    vertices[vIndex++].TextureCoordinate = new Vector2(j * boxDist, distance * vScale);

                if (i < smoothed.Count)
                    distance += smoothed[i].Length();
            }

            base.updateCoords();
        }
    }
}
