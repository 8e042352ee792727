using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    /// <summary>
    /// Scrolling history graph. Markers are written into the current column, then Update fills
    /// that column, hands it to SetData and moves on. Subclasses keep the pixels somewhere
    /// (GraphTex2D in a texture, GraphBitmap in a bitmap).
    /// </summary>
    public abstract class Graph
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        protected Color[] texData;
        private int index;
        private Color BgColor;

        public Graph(int width, int height, Color bgColor)
        {
            Width = width;
            Height = height;
            BgColor = bgColor;
            // Colour data is row-major, with Width cells per row. The cell at (row, column) is
            // row * Width + column, and index selects the column.
            texData = new Color[Width * Height];
            for (int i = 0; i < texData.Length; ++i)
            {
                texData[i] = bgColor;
            }
        }

        /// <summary>
        /// The fraction of the graph height is truncated to whole pixels: 0.25 of 80 gives 20.
        /// </summary>
        public void Write(float heightPercentige, Color color)
        {
            Write((int)(heightPercentige * Height), color);
        }

        /// <summary>
        /// Row 0 is the top, so the height is flipped to count from the bottom. With Height 80, a
        /// height of 20 pixels lands on row 60. Heights outside the graph are clamped into the
        /// first or last row.
        /// </summary>
        public void Write(int heightPixels, Color color)
        {
            heightPixels = Height - heightPixels;
            heightPixels = (int)MathHelper.Clamp(heightPixels, 0, Height - 1);
            texData[(heightPixels * Width) + index] = color;
        }

        /// <summary>
        /// Walks the current column from top to bottom, carrying a colour. Background cells, and
        /// cells already equal to that colour, take the carried colour. A marker of another colour
        /// is averaged with it and becomes the new carried colour; white markers stay as they
        /// are. Each written marker therefore becomes a bar reaching down to the next marker or
        /// the bottom.
        /// </summary>
        public void Update()
        {
            Color c = texData[index];
            for (int y = 0; y < Height; y++)
            {
                var mem = y * Width + index;
                var Copy = (texData[mem]);
                if (Copy == Color.White)
                    texData[mem] = Copy;
                else if (Copy != c && Copy != BgColor)
                {
                    var Copy2 = (texData[mem]);
                    texData[mem] = new Color((c.R + Copy2.R) / 2, (c.G + Copy2.G) / 2, (c.B + Copy2.B) / 2);
                    c = Copy2;
                }
                else
                    texData[mem] = c;
            }
            SetData(index);
            // index is the ring-buffer write column. It wraps to 0 after Width columns, so the
            // oldest column is overwritten next.
            index++;
            if (index >= Width)
                index = 0;
            //temp remove bug by making next bar transparent
            for (int i = 0; i < Height; i++)
            {
                texData[i * Width + index] = BgColor;
            }
        }

        /// <summary>
        /// Called by Update once the column is filled, before the write column moves on.
        /// </summary>
        protected abstract void SetData(int collumn);
    }
}
