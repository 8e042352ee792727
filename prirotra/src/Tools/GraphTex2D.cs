/*
 * Two Graph subclasses copy the shared texData pixel buffer kept by the base class into an output:
 * GraphTex2D uploads the whole buffer to a GPU texture whichever column changed, while GraphBitmap
 * writes only the given column into a System.Drawing bitmap.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bitmap = System.Drawing.Bitmap;

namespace prirotra.Tools
{
    public class GraphTex2D : Graph
    {
        public Texture2D Texture { get; private set; }

        public GraphTex2D(int width, int height, GraphicsDevice gd, Color bgColor) : base(width, height, bgColor)
        {
            Texture = new Texture2D(gd, width, height);
        }

        protected override void SetData(int collumn)
        {
            // XNA rejects SetData on a texture still bound to the device, so slot 0 is cleared
            // first.
            Texture.GraphicsDevice.Textures[0] = null;
            Texture.SetData(texData);
        }

        public void Draw(SpriteBatch sb, Vector2 position)
        {
            sb.Draw(Texture, position, Color.White);
        }
    }

    public class GraphBitmap : Graph
    {
        public Bitmap Bitmap { get; private set; }

        public GraphBitmap(int width, int height, byte R = 0, byte G = 0, byte B = 0) : 
            base(width, height, new Color(R,G,B))
        {
            Bitmap = new Bitmap(width, height);
        }

        protected override void SetData(int collumn)
        {
            for(int y = 0; y < Bitmap.Height; y++)
            {
                // texData is row-major, so with Width 100, column 3 of row 2 sits at index 203.
                Bitmap.SetPixel(collumn, y, Colors.ToSystemColor(texData[y * Width + collumn]));
            }
        }
    }
}
