/*
 * Keeps a polygon as local vertices plus a position and rotation, and produces world vertices
 * lazily. Setting any of the three properties to a different value marks the cache dirty.
 * GetVertices rebuilds the world array only then, and otherwise returns the same array. CreateStar
 * and CreateGear build vertex rings around the local origin.
 */
using Microsoft.Xna.Framework;
using System;

namespace prirotra.Game2D
{
    public class VertexPolygon : IVertexObject
    {
        bool dirtyVerts = true;
        Vector2 position;
        Vector2[] vertsLocal;
        Vector2[] verts;
        float rotation;

        public Vector2 Position { get { return position; } set { if (value != position) { dirtyVerts = true; position = value; } } }
        /// <summary>
        /// The check compares array references, so editing elements of the current array in place
        /// does not mark the cache dirty.
        /// </summary>
        public Vector2[] LocalVertices { get { return vertsLocal; } set { if (value != vertsLocal) { dirtyVerts = true; vertsLocal = value; } } }
        public float Rotation { get { return rotation; } set { if (value != rotation) { dirtyVerts = true; rotation = value; } } }

        public Vector2[] GetVertices()
        {
            if (dirtyVerts)
            {
                // The array is only reallocated when the vertex count changes, so an array
                // returned earlier is overwritten in place on the next rebuild.
                if(verts == null || vertsLocal.Length != verts.Length) verts = new Vector2[vertsLocal.Length];
                // translate localverts to world
                if(rotation == 0)
                {
                    for(int i=0;i<vertsLocal.Length;i++) verts[i] = new Vector2(Position.X + vertsLocal[i].X, position.Y + vertsLocal[i].Y);
                }
                else
                {
                    // The rotation is applied to each local vertex about the local origin, and
                    // then the position is added.
                    var mx = Matrix.CreateRotationZ(Rotation);
                    for (int i = 0; i < vertsLocal.Length; i++) verts[i] = Position + Vector2.Transform(vertsLocal[i], mx);
                }
                dirtyVerts = false;
            }
            return verts;
        }
        public static VertexPolygon CreateStar(Vector2 position, int points, float radiusInner, float radiusOuter)
        {
            if (points < 2) throw new Exception("Must have atleast 2 points");
            Vector2[] verts = new Vector2[points * 2];
            // The step is half the spacing between spikes. For example, points=5 gives 10 vertices
            // 36 degrees apart, with even indices on the outer radius and odd ones on the inner.
            // The ++i moves to the odd slot.
            float step = (float)Math.PI * 2 / (points * 2);
            for (int i = 0; i < points*2; i++)
            {
                verts[i] = new Vector2((float)Math.Sin(i * step) * radiusOuter, (float)Math.Cos(i * step) * radiusOuter); ++i;
                verts[i] = new Vector2((float)Math.Sin(i * step) * radiusInner, (float)Math.Cos(i * step) * radiusInner);
            }

            return new VertexPolygon { Position = position, LocalVertices = verts };
        }
        public static VertexPolygon CreateGear(Vector2 position, int gears, float radiusInner, float radiusOuter, float gearRatio = 0.5f, float gearBevel = 0.15f)
        {
            if (gears < 2) throw new Exception("Must have atleast 2 points"); 
            Vector2[] verts = new Vector2[gears * 4];
            // For example, gears=8 gives step=45°, gear=22.5°, gear1=3.375° and gear2=19.125°.
            // Each tooth is inner 0°, outer 3.375°, outer 19.125°, inner 22.5°, and the gap runs
            // to 45°.
            float step = (float)Math.PI * 2 / gears;
            float gear = step * gearRatio;
            float gear1 = gear * gearBevel;
            float gear2 = gear - gear1;
            // Assign points at radius, using gear drawing method
            int i = 0;
            for (int g = 0; g < gears; g++)
            {
                verts[i++] = new Vector2((float)Math.Sin(step*g) * radiusInner, (float)Math.Cos(step* g) * radiusInner);
                verts[i++] = new Vector2((float)Math.Sin(step* g + gear1) * radiusOuter, (float)Math.Cos(step* g + gear1) * radiusOuter);
                verts[i++] = new Vector2((float)Math.Sin(step* g + gear2) * radiusOuter, (float)Math.Cos(step* g + gear2) * radiusOuter);
                verts[i++] = new Vector2((float)Math.Sin(step * g + gear) * radiusInner, (float)Math.Cos(step*g + gear) * radiusInner);
            }

            return new VertexPolygon { Position = position, LocalVertices = verts };
        }
    }
}
