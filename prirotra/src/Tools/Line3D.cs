/*
 * Represents a 3D segment whose endpoints and colours live in a two-element vertex array, so
 * positions and colours are read and written straight into that array. It draws either through
 * Draw3D with a SpriteBatch, or directly on the graphics device through a static BasicEffect
 * shared by all instances. Init3DRendering must create that effect before the device path is used.
 */
using prirotra.Game3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace prirotra.Tools
{
    public class Line3D
    {
        public static BasicEffect Effect;
        /// <summary>
        /// Index 0 is the start vertex and index 1 the end; every position and colour property
        /// below indexes into this array.
        /// </summary>
        protected VertexPositionColor[] verts;
        public static void Init3DRendering(GraphicsDevice gd)
        {
            Effect = new BasicEffect(gd);
            // Without vertex colouring, BasicEffect ignores the per-vertex colours.
            Effect.VertexColorEnabled = true;
        }

        public Color StartColor { get { return verts[0].Color; } set { verts[0].Color = value; } }
        public Color EndColor { get { return verts[1].Color; } set { verts[1].Color = value; } }


        public virtual Vector3 Start { get { return verts[0].Position; } set { verts[0].Position = value; } }
        public virtual Vector3 End { get { return verts[1].Position; } set { verts[1].Position = value; } }
        public Vector3 Center { get { return (Start + End) / 2; } }

        /// <summary>
        /// Vertices are structs, so these return copies; changing a copy does not alter the line.
        /// </summary>
        public VertexPositionColor StartVert { get { return verts[0]; } }
        public VertexPositionColor EndVert { get { return verts[1]; } }

        public Line3D()
            : this(Vector3.Zero, Vector3.One)
        {
        }

        public Line3D(float startX, float startY, float startZ, float endX, float endY, float endZ)
            : this(new Vector3(startX, startY, startZ), new Vector3(endX, endY, endZ))
        {
        }

        public Line3D(Vector3 start, Vector3 end)
        {
            // Both ends start out white.
            verts = new VertexPositionColor[] {
                new VertexPositionColor(start,Color.White),
                new VertexPositionColor(end,Color.White),
            };
        }

        public virtual float Length()
        {
            return Vector3.Distance(Start, End);
        }

        public virtual float LengthSquared()
        {
            return Vector3.DistanceSquared(Start, End);
        }

        public virtual void Draw(SpriteBatch sb, Color color, Matrix view, Matrix projection, float thickness = 1)
        {
            Draw3D.DrawLine(Start, End, color, sb, view, projection, thickness);
        }

        /// <summary>
        /// Builds a fresh vertex pair in the passed colour rather than using StartColor and
        /// EndColor. It throws if the shared effect was never created.
        /// </summary>
        public virtual void Draw(ref Matrix view, ref Matrix projection, Color color)
        {
            if (Effect == null)
                throw new Exception("Call Line3D.Init3DRendering() first");

            Effect.Projection = projection;
            Effect.View = view;
            // An identity world matrix makes Start and End be drawn as world-space positions.
            Effect.World = Matrix.Identity;
            foreach (var pass in Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // With a LineList, one primitive uses both vertices, drawn in the given colour.
                Effect.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, new[] { new VertexPositionColor(Start, color), new VertexPositionColor(End, color) }, 0, 1);
            }
        }

        public void Offset(Vector3 Amount)
        {
            Start += Amount;
            End += Amount;
        }

        public override string ToString()
        {
            return string.Format("{0} {{ Start: {1}, {2}, {3}, End: {4}, {5}, {6}, Len: {7} }}", GetType().Name, Start.X, Start.Y, Start.Z, End.X, End.Y, End.Z, Length());
        }

        public Vector3 Lerp(float phase)
        {
            return Start + (End - Start) * phase;
        }
    }
}
