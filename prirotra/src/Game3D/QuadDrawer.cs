/*
 * Draws one textured square in the XY plane at the origin, facing +Z, with a BasicEffect that uses
 * default per-pixel lighting. The constructor fixes the geometry in arrays that are sent to the
 * device on every draw. LoadContent creates the effect and loads the texture, so it must run
 * before Draw, which otherwise has no effect to use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using prirotra.Tools;

namespace prirotra.Game3D
{
    public class QuadDrawer
    {
        private Texture2D texture;
        private BasicEffect effect;
        private VertexPositionNormalTexture[] vertices;
        private int[] indices;
        GraphicsDevice graphics;

        public QuadDrawer(GraphicsDevice graphics, float size, float texScale)
        {
            this.graphics = graphics;

            vertices = new VertexPositionNormalTexture[4];
            indices = new int[6];

            // Corners sit at ±1 and are multiplied by size below, so size 3 gives a square 6 units
            // wide. u follows Y and v runs against X, which turns the image a quarter turn
            // relative to the axes.
            vertices[0].Position = new Vector3(-1, -1, 0);
            vertices[0].TextureCoordinate = new Vector2(0, 1);

            vertices[1].Position = new Vector3(1, -1, 0);
            vertices[1].TextureCoordinate = new Vector2(0, 0);

            vertices[2].Position = new Vector3(-1, 1, 0);
            vertices[2].TextureCoordinate = new Vector2(1, 1);

            vertices[3].Position = new Vector3(1, 1, 0);
            vertices[3].TextureCoordinate = new Vector2(1, 0);

            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i].Normal = Vector3.UnitZ;

                vertices[i].Position *= size;

                // A texScale above 1 pushes coordinates past 1. For example, 4 gives 0..4, so the
                // texture repeats when the sampler wraps.
                vertices[i].TextureCoordinate *= texScale;
            }

            // The two triangles are 3,1,2 and 2,1,0. Both wind clockwise seen from +Z, which is
            // the side XNA's default CullCounterClockwiseFace state keeps.
            indices[5] = 0;
            indices[4] = 1;
            indices[3] = 2;
            indices[2] = 2;
            indices[1] = 1;
            indices[0] = 3;
        }

        public void LoadContent(ContentManager content, string texturename)
        {
            effect = new BasicEffect(graphics);
            effect.EnableDefaultLighting();
            effect.PreferPerPixelLighting = true;
            effect.SpecularColor = new Vector3(.1f, .1f, .1f);


            effect.World = Matrix.Identity;

            texture = content.Load<Texture2D>(texturename);
            effect.Texture = texture;
            effect.TextureEnabled = true;
        }

        public void Draw(ref Matrix view, ref Matrix proj)
        {
            effect.View = view;
            effect.Projection = proj;

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();

                // The primitive count is 6 / 3 = 2 triangles, and the user arrays are passed again
                // on each call.
                graphics.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices,0 , vertices.Length, indices, 0, indices.Length / 3);
            }
        }
    }
}
