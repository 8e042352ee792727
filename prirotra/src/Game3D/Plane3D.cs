/*
 * Builds a flat grid of Segments.X by Segments.Y cells in the XY plane, facing +Z, and uses each
 * point's Z value as its height. Points are stored row by row, so point (x, y) is vertex y *
 * (Segments.X + 1) + x in every method here. Heights come from SetHeight or from a sampled
 * function in SetHeightmap. CalcNormals derives normals from the current positions, and
 * updateVerts lays out X and Y again on a Size change while keeping each Z.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Game3D
{
    public class Plane3D : Primitive3D
    {
        public Vector2 Size
        {
            get { return size; }
            // Only flags the change; Update then calls updateVerts.
            set { size = value; dirtyUpdate = true; }
        }
        Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// Cell counts per axis; each row holds Segments.X + 1 points.
        /// </summary>
        public Point2 Segments { get; private set; }


        /// <summary>
        /// Segments (2, 1) gives 3 × 2 = 6 points and 2 cells × 6 = 12 indices.
        /// </summary>
        public Plane3D(int segmentsX = 1, int segmentsY = 1)
            : base((1 + segmentsX) * (1 + segmentsY), segmentsX * segmentsY * 6)
        {
            Segments = new Point2(segmentsX, segmentsY);
        }

        protected override void buildVerts()
        {
            // Fills normals and colours only while vertex 0 is still as the constructor left it,
            // with no normal and white. After that, later rebuilds keep computed normals and set
            // colours. If vertex 0 was coloured non-white before the first build, this fill is
            // skipped.
            if (vertices[0].Normal == Vector3.Zero && vertices[0].Color == Color.White)
                for (int i = 0; i < vertices.Length; i++)
                {
                    vertices[i].Normal = Vector3.UnitZ;
                    vertices[i].Color = Color;
                }
            int j = 0;
            for (int y = 0; y < Segments.Y; y++)
            {
                for (int x = 0; x < Segments.X; x++)
                {
                    // Cell corners: a is point (x, y), b its neighbour in the next column, c the
                    // same column in the next row, and d diagonal to a; with Segments.X = 2, cell
                    // (1, 0) gives a = 1, b = 2, c = 4, d = 5.
                    int a = y * (Segments.X + 1) + x;
                    int b = a + 1;
                    int c = a + Segments.X + 1;
                    int d = c + 1;


                    // Two triangles per cell, wound (a, c, b) and (c, d, b); CalcNormals passes
                    // its corners to Mesh3D.CalcNormal in this same order.
                    indices[j++] = a; indices[j++] = c; indices[j++] = b;
                    indices[j++] = c; indices[j++] = d; indices[j++] = b;
                }
            }

            base.buildVerts();
        }
        protected override void updateVerts()
        {
            // Starts at -Size/2 and moves one cell per step: Size (4, 2) with Segments (2, 1) puts
            // columns at x = -2, 0, 2 and rows at y = -1, 1.
            float w = -size.X / 2;
            float h = -size.Y / 2;
            float stepw = size.X / (Segments.X);
            float steph = size.Y / (Segments.Y);

            int i = 0;
            for (int y = 0; y < Segments.Y + 1; y++)
            {
                for (int x = 0; x < Segments.X + 1; x++)
                {
                    // Copy of the current vertex, so its Z, the height, is carried into the new
                    // position.
                    var vert = vertices[i];

                    vertices[i++].Position = new Vector3(
                        w + x * stepw,
                        h + y * steph,
                        vert.Position.Z) + PivotOffset;
                }
            }

            base.updateVerts();
        }


        protected override void updateCoords()
        {
            // Texture step per cell: Segments.X = 2 with TextureScale.X = 1 gives u = 0.5, so the
            // columns get 0, 0.5 and 1.
            float u = 1.0f / Segments.X * TextureScale.X;
            float y = 1.0f / Segments.Y * TextureScale.Y;

            int i = 0;
            for (int r = 0; r < Segments.Y + 1; r++)
            {
                for (int c = 0; c < Segments.X + 1; c++)
                {
                    vertices[i++].TextureCoordinate = new Vector2(c * u, r * y);
                }
            }

            base.updateCoords();
        }

        Vector3[,] tpos;
        Vector3[,] tnorm;
        public void SetHeight(int x, int y, float height)
        {
            // x runs 0..Segments.X and y runs 0..Segments.Y. The vertex is written in place
            // without raising any dirty flag, so normals and the normal lines change only after
            // CalcNormals.
            vertices[y * (Segments.X + 1) + x].Position.Z = height;
        }

        public float GetHeight(int x, int y)
        {
            return vertices[y * (Segments.X + 1) + x].Position.Z;
        }
        
        /// <summary>
        /// Samples getHeight at grid steps offset + (x, y), one unit per point rather than per
        /// world distance. It writes full positions, including PivotOffset on all three axes, then
        /// recomputes normals. No dirty flag is raised, because the writes go straight into the
        /// vertex array.
        /// </summary>
        public void SetHeightmap(HeightFunc getHeight, Vector2 offset)
        {
            int x0 = Segments.X + 3;
            int y0 = Segments.Y + 3;
            if (tpos == null || tpos.GetLength(0) != x0 || tpos.GetLength(1) != y0)
                tpos = new Vector3[x0, y0];

            if (tnorm == null || tnorm.GetLength(0) != Segments.X + 1 || tnorm.GetLength(1) != Segments.Y + 1)
                tnorm = new Vector3[Segments.X + 1, Segments.Y + 1];


            float w = -size.X / 2;
            float h = -size.Y / 2;
            float stepw = size.X / (Segments.X);
            float steph = size.Y / (Segments.Y);

            // Rows Segments.Y + 1 and Segments.Y + 2 are sampled into tpos only; only rows up to
            // Segments.Y reach the vertices.
            for (int y = 0; y < y0; y++)
            {
                for (int x = 0; x < Segments.X + 1; x++)
                {
                    tpos[x, y] = new Vector3(PivotOffset.X + w + x * stepw, PivotOffset.Y + h + y * steph,
                        PivotOffset.Z + getHeight(offset.X+x, offset.Y+y));
                    if (y <= Segments.Y)
                        vertices[y * (Segments.X + 1) + x].Position = tpos[x, y];
                }
            }
            CalcNormals();
        }

        /// <summary>
        /// Each cell's normal is written to its top-left point; points on the far column and row,
        /// the far corner included, copy from their neighbour.
        /// </summary>
        public void CalcNormals(float[,] dummyHeights = null)
        {
            for (int y = 0; y < Segments.Y; y++)
            {
                for (int x = 0; x < Segments.X; x++)
                {
                    int a = y * (Segments.X + 1) + x;
                    int b = a + 1;
                    int c = a + Segments.X + 1;
                    int d = c + 1;

                    var A = vertices[a].Position;
                    var B = vertices[b].Position;
                    var C = vertices[c].Position;
                    var D = vertices[d].Position;

                    var normal1 = Mesh3D.CalcNormal(ref A, ref C, ref B);
                    var normal2 = Mesh3D.CalcNormal(ref C, ref D, ref B);

                    // Each cell's normal is the mean of its two triangles' normals.
                    Vector3 normal = (normal1 + normal2) / 2;

                    vertices[a].Normal = normal;
                }
            }
            
            // fill in edge normals with plagerized normals
            for (int y = 0; y < Segments.Y; y++)
            {
                int ea = Segments.X + y * (Segments.X + 1); // right side
                int eb = Segments.X -1 + y * (Segments.X + 1); // previous
                vertices[ea].Normal = vertices[eb].Normal;
            }
            for (int x = 0; x <= Segments.X; x++)
            {
                int ea = Segments.Y * (Segments.X + 1) + x; // bottom side
                int eb = (Segments.Y - 1) * (Segments.X + 1) + x; // previous
                vertices[ea].Normal = vertices[eb].Normal;
            }

            // Makes the next Update rebuild the normal lines from these values.
            dirtyNorms = true;
        }


        public void SetColor(int x, int y, Color color)
        {
            // Uses the same row-major index as the grid; no dirty flag is needed because Draw
            // reads colours straight from the vertex array.
            SetColor(y * (Segments.X+1) +x, color);
        }


        public bool RayIntersection(Ray ray)
        {
            // Passes the vertex grid with its point counts per row and column, plus the local
            // translation; neither World nor the rotation in Local is passed.
            return ray.IntersectsHeightMap(vertices, Segments.X + 1, Segments.Y + 1, Position);
        }
    }
}
