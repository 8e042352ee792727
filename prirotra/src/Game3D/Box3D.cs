/*
 * Builds an axis-aligned box with four vertices per face, so the eight corners become 24 vertices
 * and each face keeps its own flat normal. buildVerts writes the 36 indices and the per-face
 * normals. updateVerts runs buildVerts again, then places every corner into the three face
 * vertices that share it, centred on the origin and shifted by PivotOffset. Changing Size only
 * marks the shape dirty, and Primitive3D.Update then calls updateVerts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Game3D
{
    public class Box3D : Primitive3D
    {
        public Vector3 Size
        {
            get { return size; }
            // Only flags the change; positions are recomputed when Primitive3D.Update next sees
            // dirtyUpdate and calls updateVerts.
            set { size = value; dirtyUpdate = true; }
        }
        Vector3 size = new Vector3(1, 1, 1);


        /// <summary>
        /// 24 = 6 faces × 4 vertices and 36 = 6 faces × 2 triangles × 3 indices.
        /// </summary>
        public Box3D()
            : base(24, 36)
        {
        }

        protected override void buildVerts()
        {
            int i = 0;
            int startnormals = 0;

            // Colours are set only on the first build, while vertex 0 has no normal yet, so
            // colours set with SetColor survive the rebuilds of later size changes.
            if (vertices[0].Normal == Vector3.Zero)
                for (int j = 0; j < vertices.Length; j++)
                    vertices[j].Color = Color;

            // Face f uses vertices 4f to 4f+3, written as two triangles over its quad; the faces
            // come in the order -Z, +Z, -Y, +X, +Y, -X.
            indices[i++] = 3;
            indices[i++] = 1;
            indices[i++] = 0;
            indices[i++] = 0;
            indices[i++] = 2;
            indices[i++] = 3;
            for (int n = startnormals; n < startnormals + 4; n++)
                vertices[n].Normal = -Vector3.UnitZ;


            startnormals += 4;
            indices[i++] = 4;
            indices[i++] = 6;
            indices[i++] = 5;
            indices[i++] = 6;
            indices[i++] = 7;
            indices[i++] = 5;
            for (int n = startnormals; n < startnormals + 4; n++)
                vertices[n].Normal = Vector3.UnitZ;


            startnormals += 4;
            indices[i++] = 8;
            indices[i++] = 10;
            indices[i++] = 11;
            indices[i++] = 11;
            indices[i++] = 9;
            indices[i++] = 8;
            for (int n = startnormals; n < startnormals + 4; n++)
                vertices[n].Normal = -Vector3.UnitY;


            startnormals += 4;
            indices[i++] = 12;
            indices[i++] = 14;
            indices[i++] = 15;
            indices[i++] = 15;
            indices[i++] = 13;
            indices[i++] = 12;
            for (int n = startnormals; n < startnormals + 6; n++)
                vertices[n].Normal = Vector3.UnitX;


            startnormals += 4;
            indices[i++] = 16;
            indices[i++] = 18;
            indices[i++] = 19;
            indices[i++] = 19;
            indices[i++] = 17;
            indices[i++] = 16;
            for (int n = startnormals; n < startnormals + 4; n++)
                vertices[n].Normal = Vector3.UnitY;


            startnormals += 4;
            indices[i++] = 20;
            indices[i++] = 22;
            indices[i++] = 23;
            indices[i++] = 23;
            indices[i++] = 21;
            indices[i++] = 20;
            for (int n = startnormals; n < startnormals + 4; n++)
                vertices[n].Normal = -Vector3.UnitX;

            // Must run last: it clears dirtyBuild and raises dirtyUpdate and dirtyCoords.
            base.buildVerts();
        }

        protected override void updateVerts()
        {
            // buildVerts raises dirtyUpdate through its base call, so base.updateVerts at the end
            // of this method is what clears it; without that final call the flag would stay set
            // and Update would rerun the whole rebuild every frame.
            buildVerts();
            updateCoords();

            // Half extents, so the box is centred on the origin before PivotOffset: Size (2, 4, 6)
            // gives w = 1, h = 2, l = 3 and a corner at (-1, 2, -3).
            float w = size.X / 2;
            float h = size.Y / 2;
            float l = size.Z / 2;

            // Each corner belongs to three faces, and the ref locals write straight into the array
            // so all three get one position; vertex 0 (-Z face), 17 (+Y face) and 20 (-X face)
            // meet at the -X, +Y, -Z corner.
            ref var vert = ref vertices[0];
            ref var vert1 = ref vertices[17];
            ref var vert2 = ref vertices[20];
            vert.Position = vert1.Position = vert2.Position = new Vector3(-w, h, -l) + PivotOffset;

            
            vert = ref vertices[1];
            vert1 = ref vertices[13];
            vert2 = ref vertices[16];
            vert.Position = vert1.Position = vert2.Position = new Vector3(w, h, -l) + PivotOffset;

            
            vert = ref vertices[2];
            vert1 = ref vertices[8];
            vert2 = ref vertices[21];
            vert.Position = vert1.Position = vert2.Position = new Vector3(-w, -h, -l) + PivotOffset;

            
            vert = ref vertices[3];
            vert1 = ref vertices[9];
            vert2 = ref vertices[12];
            vert.Position = vert1.Position = vert2.Position = new Vector3(w, -h, -l) + PivotOffset;

            
            vert = ref vertices[4];
            vert1 = ref vertices[10];
            vert2 = ref vertices[23];
            vert.Position = vert1.Position = vert2.Position = new Vector3(-w, -h, l) + PivotOffset;

            
            vert = ref vertices[5];
            vert1 = ref vertices[11];
            vert2 = ref vertices[14];
            vert.Position = vert1.Position = vert2.Position = new Vector3(w, -h, l) + PivotOffset;

            
            vert = ref vertices[6];
            vert1 = ref vertices[19];
            vert2 = ref vertices[22];
            vert.Position = vert1.Position = vert2.Position = new Vector3(-w, h, l) + PivotOffset;

            
            vert = ref vertices[7];
            vert1 = ref vertices[15];
            vert2 = ref vertices[18];
            vert.Position = vert1.Position = vert2.Position = new Vector3(w, h, l) + PivotOffset;

            base.updateVerts();
        }


        protected override void updateCoords()
        {
            // Every face gets the same layout: slots 0 to 3 take (0, sy), (sx, sy), (0, 0) and
            // (sx, 0), where (sx, sy) = TextureScale; on the -Z face this maps vertex 0 at (-w, h)
            // to (0, sy) and vertex 3 at (w, -h) to (sx, 0).
            for (int i = 0; i < 6; i++)
            {
                vertices[i * 4 + 0].TextureCoordinate = new Vector2(0, TextureScale.Y);
                vertices[i * 4 + 1].TextureCoordinate = TextureScale;
                vertices[i * 4 + 2].TextureCoordinate = new Vector2(0, 0);
                vertices[i * 4 + 3].TextureCoordinate = new Vector2(TextureScale.X, 0);
            }

            base.updateCoords();
        }
    }
}
