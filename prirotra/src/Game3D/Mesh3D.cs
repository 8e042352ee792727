/*
 * Appends geometry to an EditableMesh through its EditVertices and EditIndices lists: CreateQuad
 * and CreateTriangle start a new patch, while ContinueQuad and ContinueTriangle read the last one
 * or two vertices already in the list and either share them or copy them before adding new points.
 * Every vertex goes through addVert, which stamps the shared static SetColor and derives texture
 * coordinates from the static UVMode, so those two fields must be set before a run of calls.
 * Normals come from CalcNormal and are averaged where faces meet; the remaining helpers rebuild
 * texture coordinates afterward or reverse the winding of the whole mesh.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace prirotra.Game3D
{
    public static class Mesh3D
    {
        /// <summary>
        /// Both fields are static, so every mesh built anywhere reads the same colour and UV mode;
        /// a change affects only vertices added after it, never those already stored.
        /// </summary>
        public static Microsoft.Xna.Framework.Color SetColor = Microsoft.Xna.Framework.Color.White;
        public static UVMode UVMode = UVMode.DirectAxis;



        public static void CreateQuad(EditableMesh mesh, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            var verts = mesh.EditVertices();
            var inds = mesh.EditIndices();

            int offset = verts.Count;

            // planar ( so take the avg of the cross of the triangles )
            Vector3 n0 = CalcNormal(ref p0, ref p1, ref p2);
            // The second triangle runs p2, p3, p0, so the quad's diagonal is p0-p2 and the two
            // halves traverse that shared edge in opposite directions, keeping the same winding as
            // p0, p1, p2.
            Vector3 n1 = CalcNormal(ref p2, ref p3, ref p0);

            // The average is not renormalized: it has unit length only when n0 and n1 agree, as on
            // a planar square, and is shorter when the quad is bent.
            Vector3 n = (n0 + n1) / 2;

            // p0 takes the first triangle's normal, p3 the second's, and p1 and p2 the average.
            addVert(mesh, verts, p0, n0);
            addVert(mesh, verts, p1, n);
            addVert(mesh, verts, p2, n);
            addVert(mesh, verts, p3, n1);

            int leftBottom = offset + 0;
            int rightBottom = offset + 1;
            int rightTop = offset + 2;
            int leftTop = offset + 3;

            // Indices are offsets from the vertex count before this call, so on an empty mesh the
            // quad becomes triangles (0,1,2) and (2,3,0), and on a mesh already holding 4 vertices
            // it becomes (4,5,6) and (6,7,4).
            inds.Add(leftBottom);
            inds.Add(rightBottom);
            inds.Add(rightTop);
            inds.Add(rightTop);
            inds.Add(leftTop);
            inds.Add(leftBottom);
        }
        /// <summary>
        /// add a quad that continues from the last quad
        /// </summary>
        public static void ContinueQuad(EditableMesh mesh, Vector3 p2, Vector3 p3, bool reuseVertices = true)
        {
            var verts = mesh.EditVertices();
            var inds = mesh.EditIndices();

            int offset = verts.Count;

            Vector3 n0;
            Vector3 n1;
            Vector3 n;                

            // planar ( so take the avg of the cross of the triangles )
            var leftBottomExisting = verts[verts.Count - 1];
            // The mesh must already hold at least two vertices, taken as the far edge of the
            // previous quad; after CreateQuad those are p2 at Count-2 and p3 at Count-1. With
            // fewer vertices the list indexer throws.
            var rightBottomExisting = verts[verts.Count - 2];

            // n0 covers the triangle (previous p3, previous p2, new p2) and n1 the triangle (new
            // p2, new p3, previous p3), matching the two index triples added below.
            n0 = CalcNormal(ref leftBottomExisting.Position, ref rightBottomExisting.Position, ref p2);
            n1 = CalcNormal(ref p2, ref p3, ref leftBottomExisting.Position);

            n = (n0 + n1) / 2;

            if (reuseVertices)
            {
                // Stepping back two makes offset+0 the previous p2 and offset+1 the previous p3,
                // so the new quad shares those vertices and blends their normals instead of
                // duplicating them. Example: after one CreateQuad on an empty mesh, offset becomes
                // 2, the new points land at 4 and 5, and the triangles are (3,2,4) and (4,5,3).
                offset -= 2;

                leftBottomExisting.Normal = (leftBottomExisting.Normal + n0) / 2;
                verts[verts.Count - 1] = leftBottomExisting;

                rightBottomExisting.Normal = (rightBottomExisting.Normal + n) / 2;
                verts[verts.Count - 2] = rightBottomExisting;
            }
            else
            {
                // Copies are appended in the order the reused pair would sit, previous p2 then
                // previous p3, so the index arithmetic below serves both branches; the copies
                // carry only the new face normals.
                addVert(mesh, verts, rightBottomExisting.Position, n);
                addVert(mesh, verts, leftBottomExisting.Position, n0);
            }

            addVert(mesh, verts, p2, n);
            addVert(mesh, verts, p3, n1);

            int leftTop = offset + 1;
            int rightBottom = offset + 0;
            int rightTop = offset + 2;
            int leftBottom = offset + 3;

            inds.Add(leftTop);
            inds.Add(rightBottom);
            inds.Add(rightTop);
            inds.Add(rightTop);
            inds.Add(leftBottom);
            inds.Add(leftTop);
        }

        public static void CreateTriangle(EditableMesh mesh, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            var verts = mesh.EditVertices();
            var inds = mesh.EditIndices();

            int offset = verts.Count;

            // now calc the triangle normal
            Vector3 n = CalcNormal(ref p0, ref p1, ref p2);
            // Only the first triangle of an empty mesh sets the mesh's stored UV basis, from this
            // triangle's normal; later triangles reuse that basis.
            if (offset == 0) {
                mesh.CalcUVVectors(n);
            }

            addVert(mesh, verts, p0, n);
            addVert(mesh, verts, p1, n);
            addVert(mesh, verts, p2, n);

            int v0 = offset + 0;
            int v1 = offset + 1;
            int v2 = offset + 2;

            inds.Add(v0);
            inds.Add(v1);
            inds.Add(v2);
        }

        /// <summary>
        /// creates a triangle, reusing the last two vertices
        /// </summary>
        public static void ContinueTriangle(EditableMesh mesh, Vector3 p1, Vector3 p2, bool reuseVertices = true)
        {
            var verts = mesh.EditVertices();
            var inds = mesh.EditIndices();

            int offset = verts.Count;

            // newVert1 is the most recent vertex
            var newVert1 = verts[verts.Count - 1];

            // now calc the triangle normal
            Vector3 n = CalcNormal(ref newVert1.Position, ref p1, ref p2);
            // Needs at least one vertex. The new triangle fans out from the last vertex: with
            // reuse, offset steps back one so offset+0 is that vertex itself and its normal is
            // blended; without reuse, a copy carrying this face's normal is appended at offset+0.
            // Example: with vertices 0,1,2 and reuse, p1 and p2 land at 3 and 4 and the triangle
            // is (2,3,4).
            if (reuseVertices)
            {
                offset--;
                // we're going to make new vert coords, so adjust the normal to look more spherical
                newVert1.Normal = (newVert1.Normal + n) / 2;
                verts[verts.Count - 1] = newVert1;
            }
            else
            {
                addVert(mesh, verts, newVert1.Position, n);
            }

            addVert(mesh, verts, p1, n);
            addVert(mesh, verts, p2, n);

            // create the index list for this triangle
            int v0 = offset + 0;
            int v1 = offset + 1;
            int v2 = offset + 2;

            inds.Add(v0);
            inds.Add(v1);
            inds.Add(v2);
        }

        public static void ContinueTriangle(EditableMesh mesh, Vector3 p2, bool reuseVertices = true)
        {
            var verts = mesh.EditVertices();
            var inds = mesh.EditIndices();

            int offset = verts.Count;

            // newVert1 is the most recent vertex
            var newVert1 = verts[verts.Count - 1];
            var newVert2 = verts[verts.Count - 2];

            // now calc the tri vertex normal
            Vector3 n = CalcNormal(ref newVert1.Position, ref newVert2.Position, ref p2);
            // Needs at least two vertices. Reuse steps offset back two so offset is the
            // second-to-last vertex and offset+1 the last; the copy branch appends them in that
            // same order, so the index lines below serve both branches.
            if (reuseVertices) {
                offset -= 2;
                // we want to adjust the normal of the vertices we're using so they look more spherical
                newVert1.Normal = (newVert1.Normal + n) / 2;
                verts[verts.Count - 1] = newVert1;
                newVert2.Normal = (newVert2.Normal + n) / 2;
                verts[verts.Count - 2] = newVert2;
            }
            else {
                // create copies that have a different normal
                addVert(mesh, verts, newVert2.Position, n);
                addVert(mesh, verts, newVert1.Position, n);
            }

            addVert(mesh, verts, p2, n);

            // create the index list for this triangle
            int v0 = offset + 1;
            // The triple is (last, second-to-last, p2), the same order passed to CalcNormal, so
            // the face normal matches this winding. Example: with vertices 0,1,2 and reuse, offset
            // is 1, p2 lands at 3 and the triangle is (2,1,3).
            int v1 = offset;
            int v2 = offset + 2;

            inds.Add(v0);
            inds.Add(v1);
            inds.Add(v2);
        }

        /// <summary>
        /// The UV is computed before the Add, so while the very first vertex is being made the mesh
        /// still reports zero vertices, which is what triggers the basis setup in UVFromMode.
        /// </summary>
        private static void addVert(EditableMesh mesh, List<VertexPNTC> verts, Vector3 pos, Vector3 normal)
        {
            verts.Add(new VertexPNTC(pos, normal,
                SetColor, 
                UVFromMode(UVMode, mesh, pos, normal)));
        }
        public static Vector3 CalcNormal(ref Vector3 a, ref Vector3 b, ref Vector3 c)
        {
            // The cross product takes (c - a) before (b - a): for a=(0,0,0), b=(1,0,0), c=(0,1,0)
            // it gives (0,0,-1), so points running counter-clockwise seen from +Z yield a normal
            // toward -Z. Collinear or coincident points give a zero cross product, and the zero
            // vector is returned instead of normalizing it.
            Vector3 n = Vector3.Cross(c - a, b - a);
            if (n != Vector3.Zero)
                return Vector3.Normalize(n);
            return Vector3.Zero;
        }

        public static Vector2 UVFromMode(UVMode mode, EditableMesh mesh, Vector3 point, Vector3 normal)
        {
            // FirstSetUVVectors derives the mesh's U and V basis from the normal of its first
            // vertex and projects every later point onto that fixed basis; DirectAxis maps
            // coordinates by axis and needs no stored state; any other value throws.
            if (mode == UVMode.FirstSetUVVectors)
            {
                if (mesh.VertexCount == 0)
                {
                    mesh.CalcUVVectors(normal);
                }
                return mesh.CalcUV(point);
            }

            else if (mode == UVMode.DirectAxis)
            {
                return UVFromAxis(ref point, ref normal, mesh.TextureScale);
            }

            throw new NotSupportedException("Unsupported UV mode: " + mode);

        }

        /// <summary>
        /// Exact comparison only: a normal that is not exactly a signed unit axis falls through to
        /// XY.
        /// </summary>
        public static Vector2 UVFromAxis(ref Vector3 pos, ref Vector3 normalAxis, Vector2 scale)
        {
            // positive axis
            if (normalAxis == Vector3.UnitX)
            {
                // Each signed axis drops the coordinate along itself, and the negative axes reuse
                // the positive mapping, so opposite faces get the same unmirrored UVs. Example:
                // pos (2,3,4) with normal (0,1,0) and scale (0.5,0.5) gives (1,2).
                return new Vector2(
                        pos.Y * scale.X, 
                        pos.Z * scale.Y);
            }
            else if (normalAxis == Vector3.UnitY)
            {
                return new Vector2(
                        pos.X * scale.X,
                        pos.Z * scale.Y);
            }
            else if (normalAxis == Vector3.UnitZ)
            {
                return new Vector2(
                        pos.X * scale.X,
                        pos.Y * scale.Y);
            }
            // negative axis
            else if (normalAxis == -Vector3.UnitX)
            {
                return new Vector2(
                        pos.Y * scale.X,
                        pos.Z * scale.Y);
            }
            else if (normalAxis == -Vector3.UnitY)
            {
                return new Vector2(
                        pos.X * scale.X,
                        pos.Z * scale.Y);
            }
            else if (normalAxis == -Vector3.UnitZ)
            {
                return new Vector2(
                        pos.X * scale.X,
                        pos.Y * scale.Y);
            }

            // Same mapping as the Z faces; averaged or tilted normals, and zero normals from
            // degenerate triangles, land here. With pos (2,3,4) and scale (0.5,0.5) this gives
            // (1,1.5).
            return new Vector2(pos.X * scale.X, pos.Y * scale.Y);
        }

        public static Vector2 UVFromAxis(Vector3 pos, Vector3 normalAxis, Vector2 scale)
        {
            // The arguments are copied into this overload's own parameters, so callers can pass
            // expressions or properties, which cannot be passed by ref.
            return UVFromAxis(ref pos, ref normalAxis, scale);
        }

        public static void FindUVVectors(Vector3 normal, out Vector3 U, out Vector3 V)
        {
            // make two new UV vectors, perpendicular to the normal, to project the position vectors on
            U = Vector3.Cross(normal, new Vector3(0, 0, 1));
            // if the length of U is 0, we're in the z-plane
            if (Vector3.Dot(U, U) < 0.001f)
            {
                // A squared length under 0.001 means a length under about 0.032, i.e. the normal
                // is near-parallel to Z or near zero, so X is used as U instead. Example: normal
                // (0,1,0) gives U = (1,0,0) from the cross product and V = (0,0,-1).
                U = new Vector3(1, 0, 0);
            }
            else
            {
                U.Normalize();
            }

            // V is normalized and perpendicular to both the normal and U whenever the normal is
            // non-zero and not parallel to U.
            V = Vector3.Normalize(Vector3.Cross(normal, U));
        }

        public static Vector2 ProjectUV(Vector3 point, Vector3 U, Vector3 V, Vector2 scale)
        {
            // Example: point (2,0,3) with U (1,0,0), V (0,0,-1) and scale (1,1) gives (2,-3); the
            // origin always maps to (0,0).
            return new Vector2(Vector3.Dot(point, U) * scale.X, Vector3.Dot(point, V) * scale.Y);
        }

        public static void PlanarUVProjection(EditableMesh mesh, Vector3 direction, Vector2 scale)
        {
            Vector3 U;
            Vector3 V;
            FindUVVectors(direction, out U, out V);

            // Overwrites the texture coordinate of each vertex already in the mesh using the given
            // direction and scale, leaving the mesh's stored UVector and VVector untouched;
            // vertices added afterward still get UVs from the static UVMode.
            var verts = mesh.EditVertices();
            for (int i = 0; i < verts.Count; i++)
            {
                var v = verts[i];
                v.TextureCoordinate = ProjectUV(v.Position, U, V, scale);
                verts[i] = v;
            }
        }

        /// <summary>
        /// flips the direction on the given triangle mesh
        /// </summary>
        public static void FlipTriangleList(EditableMesh mesh)
        {
            var inds = mesh.EditIndices();
            // The check runs before any index is swapped, so a count that is not a multiple of 3
            // leaves the lists unchanged.
            if ((inds.Count % 3) != 0)
            {
                throw new Exception("indices length must be a multiple of 3");
            }

            // flip indicies
            for (int i = 0; i < inds.Count; i += 3)
            {
                // Swapping the second and third index of each triple reverses its winding, e.g.
                // (0,1,2) becomes (0,2,1), while the first index stays put.
                int temp = inds[i + 1];
                inds[i + 1] = inds[i + 2];
                inds[i + 2] = temp;
            }

            // flip vertex normal
            var verts = mesh.EditVertices();
            // Each vertex normal is negated exactly once, even when several triangles share the
            // vertex, so calling this twice restores both winding and normals.
            for (int x = 0; x < verts.Count; x++)
            {
                var v = verts[x];
                v.Normal *= -1;
                verts[x] = v;
            }
        }
    }
}
