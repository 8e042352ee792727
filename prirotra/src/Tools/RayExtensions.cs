/*
 * Ray picking helpers. IntersectsHeightMap shifts the ray into the heightmap's local space and
 * rejects it cheaply with a box around the grid. It then walks every grid cell and tests the
 * cell's two triangles with the private Möller–Trumbore Intersects. The Model overload instead
 * tests one transformed bounding sphere per mesh, built by TransformBoundingSphere.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Tools
{
    public static class RayExtensions
    {
        /// <summary>
        /// Uses the first and last vertices as the grid corners, with Z left unbounded, so the
        /// vertices must be ordered in a grid of at least width*height entries. Each grid cell is
        /// tested as the two triangles a grid plane draws; backsides (seen from below) count only
        /// with includeBacksides.
        /// </summary>
        public static bool IntersectsHeightMap(this Ray ray, VertexPNTC[] vertices, int width, int height, Vector3 heightmapPos, bool includeBacksides = false)
        {
            // Only the position is offset, so the heightmap is treated as unrotated and unscaled.
            Ray localRay = new Ray(ray.Position - heightmapPos, ray.Direction);


            // The box takes its X and Y range from the first and last vertex, which must be the
            // minimum and maximum corners.
            Vector3 p = vertices[0].Position;
            Vector3 min = new Vector3(p.X, p.Y, float.MinValue);
            p = vertices[width * height - 1].Position;
            Vector3 max = new Vector3(p.X, p.Y, float.MaxValue);
            BoundingBox boundingBox = new BoundingBox(min, max);

            if (localRay.Intersects(boundingBox) == null)
                return false;

            float? result;
            for (int y = 0; y < height - 1; y++)
            {
                for (int x = 0; x < width - 1; x++)
                {
                    // Index of the cell's first corner: with width 4, x 1 and y 2, A is vertex 9,
                    // B is 10, C is 13 and D is 14.
                    int a = y * width + x;
                    Vector3 A = vertices[a].Position, B = vertices[a + 1].Position, C = vertices[a + width].Position, D = vertices[a + width + 1].Position;
                    // A triangle normal (B - A) × (C - A) that points against the ray direction
                    // means the ray sees the front face.
                    if (includeBacksides || Vector3.Dot(Vector3.Cross(B - A, C - A), localRay.Direction) < 0)
                    {
                        localRay.Intersects(ref A, ref C, ref B, out result);
                        if (result != null) return true;
                    }
                    if (includeBacksides || Vector3.Dot(Vector3.Cross(B - C, D - C), localRay.Direction) < 0)
                    {
                        localRay.Intersects(ref C, ref D, ref B, out result);
                        if (result != null) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Möller–Trumbore test. det comes from the edges and the ray, and u and v are barycentric
        /// coordinates that must stay inside the triangle. result is the distance along the ray in
        /// units of the direction's length, or null when there is no hit.
        /// </summary>
        private static void Intersects(this Ray ray, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, [System.Runtime.InteropServices.Out] out Single? result)
        {
            Vector3 e1;
            Vector3 e2;
            Vector3 p;

            Vector3.Subtract(ref vertex2, ref vertex1, out e1);
            Vector3.Subtract(ref vertex3, ref vertex1, out e2);
            Vector3.Cross(ref ray.Direction, ref e2, out p);

            Single det;
            Vector3.Dot(ref e1, ref p, out det);

            // Single.Epsilon is the smallest positive float, so only a zero determinant, meaning a
            // ray parallel to the triangle plane, is rejected here.
            const Single EPSILON = Single.Epsilon;
            if (det > -EPSILON && det < EPSILON)
            {
                result = null;
                return;
            }

            Single invDet = 1.0f / det;

            Vector3 t;
            Vector3.Subtract(ref ray.Position, ref vertex1, out t);

            Single u;
            Vector3.Dot(ref t, ref p, out u);
            u *= invDet;

            if (u < 0 || u > 1)
            {
                result = null;
                return;
            }

            Vector3 q;
            Vector3.Cross(ref t, ref e1, out q);

            Single v;
            Vector3.Dot(ref ray.Direction, ref q, out v);
            v *= invDet;

            if (v < 0.0f || u + v > 1.0f)
            {
                result = null;
                return;
            }


            Single resultLocal;
            Vector3.Dot(ref e2, ref q, out resultLocal);
            resultLocal *= invDet;

            // A negative distance means the triangle is behind the ray origin.
            if (resultLocal < 0.0f)
            {
                result = null;
                return;
            }

            result = resultLocal;
        }

        private static bool Intersects(Ray ray, Model model, Matrix worldTransform, Matrix[] absoluteBoneTransforms)
        {
            foreach (ModelMesh _mesh in model.Meshes)
            {
                // The bone transform comes first, then the world transform, following XNA's
                // row-vector order.
                Matrix meshTransform = absoluteBoneTransforms[_mesh.ParentBone.Index] * worldTransform;

                BoundingSphere sphere = RayExtensions.TransformBoundingSphere(_mesh.BoundingSphere, meshTransform);

                if (sphere.Intersects(ray).HasValue)
            {
                return true;
            }
            }

            return false;
        }

        /// <summary>
        /// The radius goes through the rotation and scale part only, and the largest component is
        /// kept, so a uniform scale of 2 turns radius 1 into (2,2,2) and thus radius 2. The center
        /// also takes the translation.
        /// </summary>
        private static BoundingSphere TransformBoundingSphere(BoundingSphere sphere, Matrix transform)
        {
            BoundingSphere transformedSphere;

            Vector3 vector = new Vector3(sphere.Radius, sphere.Radius, sphere.Radius);
            vector = Vector3.TransformNormal(vector, transform);

            transformedSphere.Radius = Math.Max(vector.X, Math.Max(vector.Y, vector.Z));
            transformedSphere.Center = Vector3.Transform(sphere.Center, transform);

            return transformedSphere;
        }
    }
}
