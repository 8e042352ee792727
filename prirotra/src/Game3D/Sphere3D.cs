/*
 * Generates a sphere centred on the local origin as Primitive3D vertex and index arrays.
 * buildVerts sizes the arrays and writes the index pattern, and updateVerts fills the vertices
 * through calcVert. updateCoords reruns updateVerts because texture coordinates come out of
 * calcVert together with positions. Changing Radius only flags a vertex update, while changing
 * Segments flags a full rebuild. Each wedge around the Z axis is laid out as a triangle at the +Z
 * pole, a column of quads and a triangle at the -Z pole, with its own unshared vertices.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Game3D
{
    public class Sphere3D : Primitive3D
    {
        private float radius = .5f;
        public float Radius
        {
            get
            {
                return radius;
            }
            set
            {
                radius = value;
                dirtyUpdate = true;
            }
        }

        private int segments = 8;
        public int Segments
        {
            get
            {
                return segments;
            }
            set
            {
                if (value != segments)
                {
                    // Each wedge needs two pole triangles plus a quad column of segments - 4
                    // bands. A value of 4 gives the caps only.
                    if (value < 4)
                        throw new Exception("Must have atleast 4 segments");

                    segments = value;
                    dirtyBuild = true;
                }
            }
        }

        public Sphere3D()
            : base(0, 0)
        {
        }

        protected override void buildVerts()
        {
            // The arrays are reallocated only when the computed length changes, so a Radius change
            // reuses them. With 8 segments this gives 30 * 8 = 240 vertices and 42 * 8 = 336
            // indices.
            int vertCount = (6 + (segments - 2) * 4) * segments;
            int indexCount = (6 + (segments - 2) * 6) * segments;

            if(vertices == null || vertices.Length != vertCount)
            {
                vertices = new VertexPNTC[vertCount];

                // Color is stamped only into a freshly allocated array. updateVerts later writes
                // Color into every vertex it fills.
                for(int i = 0; i < vertCount; i++)
                    vertices[i].Color = Color;
            }

            if (indices == null || indices.Length != indexCount)
                indices = new int[indexCount];

            int index = 0;
            int vert = 0;

            // Indices follow the exact vertex order updateVerts writes: three cap vertices, then
            // four per quad, then three cap vertices. Because of that, the vert counter simply
            // advances in step.
            for(int pie = 0; pie < segments; pie++)
            {
                for (int ii = 0; ii < 3; ii++)
                    indices[index++] = vert++;

                for(int zz = 0; zz < segments - 4; zz++)
                {
                    // Each quad's vertices are stored as (pie, z), (pie+1, z), (pie+1, z+1), (pie,
                    // z+1). The triangles 0-1-3 and 1-2-3 therefore split it along the diagonal
                    // between the second and fourth corners.
                    indices[index++] = vert;
                    indices[index++] = vert + 1;
                    indices[index++] = vert + 3;

                    indices[index++] = vert + 1;
                    indices[index++] = vert + 2;
                    indices[index++] = vert + 3;

                    vert += 4;
                }

                for (int ii = 0; ii < 3; ii++)
                    indices[index++] = vert++;
            }

            base.buildVerts();
        }
        protected override void updateVerts()
        {
            int index = 0;

            // The latitude step divides pi into segments - 2 bands, from +Z at z 0 to -Z at z
            // segments - 2. pieAngle is half the wedge width and is doubled in calcVert. With 8
            // segments that gives 30 degree bands and 45 degree wedges.
            double angle = (Math.PI) / (segments - 2);
            double pieAngle = Math.PI/ (segments);

            for(int pie = 0; pie < segments; pie++)
            {
                // The first triangle touches the +Z pole, where the point (pie, 0) of every wedge
                // lands at the same place.
                vertices[index++] = calcVert(pie, 0, angle, pieAngle);
                vertices[index++] = calcVert(pie + 1, 1, angle, pieAngle);
                vertices[index++] = calcVert(pie, 1, angle, pieAngle);

                for(int zz = 0; zz < segments - 4; zz++)
                {
                    vertices[index++] = calcVert(pie,     zz + 1, angle, pieAngle);
                    vertices[index++] = calcVert(pie + 1, zz + 1, angle, pieAngle);
                    vertices[index++] = calcVert(pie + 1, zz + 2, angle, pieAngle);
                    vertices[index++] = calcVert(pie,     zz + 2, angle, pieAngle);
                }

                // The closing triangle reaches z = segments - 2, angle pi, which is the -Z pole.
                vertices[index++] = calcVert(pie,     segments - 3, angle, pieAngle);
                vertices[index++] = calcVert(pie + 1, segments - 3, angle, pieAngle);
                vertices[index++] = calcVert(pie,     segments - 2, angle, pieAngle);
            }

            base.updateVerts();
        }
        private VertexPNTC calcVert(int pieSegment, int zSegment, double angle, double pieAngle)
        {
            double zAngle = zSegment * angle;
            // Longitude runs in the negative direction, pie times -2pi/segments. pie = segments
            // gives -2pi, the same position as pie 0 but with texture u = 1, so the last wedge is
            // not stretched back to u = 0.
            double pAngle = pieSegment * -pieAngle * 2;

            float cz = (float)Math.Sin(zAngle);
            float sz = (float)Math.Cos(zAngle);

            float pz = (float)Math.Sin(pAngle);
            float pc = (float)Math.Cos(pAngle);
            
            // The normal is the unit direction and the position is that direction times radius.
            Vector3 normal = new Vector3(pz * cz, pc * cz, sz);
            Vector3 position = new Vector3(pz * cz * radius, pc * cz * radius, sz * radius);
            // Texture coordinates run 0..1 around and pole to pole, times TextureScale.
            Vector2 texture = new Vector2((float)pieSegment / (float)segments,(float)zSegment / (float)(segments - 2)) * TextureScale;

            return new VertexPNTC(position, normal, Color, texture);
        }

        protected override void updateCoords()
        {
            // Coordinates are written with the positions, scaled by TextureScale.
            updateVerts();

            base.updateCoords();
        }

    }
}
