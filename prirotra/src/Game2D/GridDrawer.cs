/*
 * Draws a static tile grid from cached sprites. Each occupied cell of the associated physGrid gets
 * a tile sprite cut from TexTile, plus padding sprites cut from TexPadding on sides that face an
 * empty cell or, when asked, the grid edge. UpdateCache builds the cache, Preframe rebuilds it
 * whenever the grid's ChangeIndex moves, and Draw walks only the cells inside the cull box.
 * LoadContent comes first, so the textures and any TilesAlongX-based Scale exist before the first
 * build.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;
using System;

namespace prirotra.Game2D
{
	/// <summary>
	/// Static only, non moving only.
	/// Requires an associated phys grid.
	/// </summary>
    public class GridDrawer : physComponent
	{
		/// <summary>
		/// Shared by every GridDrawer: tiles draw from DrawDepth and padding from DrawDepthPadding,
		/// and each sprite nudges its band up (see sprite.Draw).
		/// </summary>
		public static float DrawDepth = 0.51f;
		public static float DrawDepthPadding = 0.52f;

        private physGrid grid;

        /// <summary>
        /// Indexed [x, y] by grid cell; null for empty cells.
        /// </summary>
        private tile[ , ] drawCache;
        /// <summary>
        /// The grid's ChangeIndex at the last build; Preframe rebuilds when they differ.
        /// </summary>
        private int lastCacheUpdateIndex;
        /// <summary>
        /// Reused by the rebuilds that Preframe triggers.
        /// </summary>
        private bool lastPadBounds;
        
        public float Scale { get; set; } = 1f;
        public Color Color { get; set; } = Color.White;
        public string TexTilePath { get; set; }
        public string TexPaddingPath { get; set; }
        public Texture2D TexTile { get; set; }
        public Texture2D TexPadding { get; set; }
        public float TilesAlongX { get; set; }

        public GridDrawer(physGrid grid) : base(grid)
        {
            this.grid = grid;
        }

        public override void LoadContent(ContentManager content)
        {
            if (TexTilePath != null)
                TexTile = content.Load<Texture2D>(TexTilePath);

            if (TexPaddingPath != null)
                TexPadding = content.Load<Texture2D>(TexPaddingPath);

            // Scale makes TexTile's width span TilesAlongX tiles: with TilesAlongX 4, a 64-pixel
            // texture and TileWidth 32, Scale = 4 / 64 * 32 = 2, so 16 texels cover each 32-unit
            // tile.
            if (TilesAlongX != 0)
                Scale = TilesAlongX / TexTile.Width * grid.TileWidth;

            base.LoadContent(content);
        }

        /// <summary>
        /// Rebuilds the cached tile and padding sprites for every cell. Without TexPadding nothing
        /// is built (and nothing is drawn). The cache is only reallocated when the grid dimensions
        /// change. padBounds also puts padding on edges that face outside the grid.
        /// </summary>
        public void UpdateCache(bool padBounds = false)
        {
            if (TexPadding == null) return;
            lastCacheUpdateIndex = grid.ChangeIndex;
            lastPadBounds = padBounds;

            // Reallocated only when the grid size changed; otherwise the loop below overwrites
            // every cell, so no stale entry survives.
            if (drawCache == null || drawCache.GetLength(0) != grid.GridWidth || drawCache.GetLength(1) != grid.GridHeight)
            {
                drawCache = new tile[grid.GridWidth, grid.GridHeight];
            }

            int tw = (int)grid.TileWidth;
            int th = (int)grid.TileHeight;
            Vector2 halfTileSize = grid.TileSize / 2f;
            // padTexTileSize is the number of padding cells across TexPadding, and tileSize is
            // each cell's width in texels. For example, a 64-pixel padding texture with TileWidth
            // 32 and Scale 2 gives 64 / 32 * 2 = 4 columns of 64 / 4 = 16 texels.
            float padTexTileSize = (TexPadding.Width / grid.TileWidth) * Scale;
            int tileSize = (int)(TexPadding.Width / padTexTileSize);

            for (int x = 0; x < grid.GridWidth; x++)
            {
                for (int y = 0; y < grid.GridHeight; y++)
                {
                    if (grid.Get(x, y) != null)
                    {
                        Vector2 tileWorldPos = new Vector2(grid.Position.X + (x * tw), grid.Position.Y + (y * th));

                        // The source moves through TexTile by tw / Scale texels per cell, so
                        // neighbouring cells sample neighbouring parts of the texture; with tw 32
                        // and Scale 2, cell (3, 0) reads a 16-texel square at x 48.
                        drawCache[x, y] = new tile(new sprite(tileWorldPos, new Rectangle(
                            (int)(x * tw / Scale),
                            (int)(y * th / Scale),
                            (int)(tw / Scale),
                            (int)(th / Scale)
                            )));
                        // Each padding sprite sits half a tile toward its neighbour. TexPadding
                        // row 0 holds up edges, row 1 down edges and row 2 sides, and Left is
                        // Right's row flipped. The column is ((x + y) * k) % padTexTileSize, with
                        // k being 11, 17 or 19, so adjacent cells vary; with 4 columns and x + y =
                        // 1, Up takes column 11 % 4 = 3.
                        tile t = drawCache[x, y];

                        bool valid;
                        // && binds tighter than ||, so padding is added when the neighbour is
                        // inside the grid and empty, or outside it with padBounds set; valid is
                        // assigned before any short-circuit.
                        if ((valid = grid.IsValidPosition(x, y - 1)) && grid.Get(x, y - 1) == null || !valid && padBounds)
                            t.Up = new sprite(new Vector2(tileWorldPos.X, tileWorldPos.Y - halfTileSize.Y), new Rectangle((int)((x + y) * 11 % padTexTileSize * tileSize), 0, tileSize, tileSize));

                        if ((valid = grid.IsValidPosition(x, y + 1)) && grid.Get(x, y + 1) == null || !valid && padBounds)
                            t.Down = new sprite(new Vector2(tileWorldPos.X, tileWorldPos.Y + halfTileSize.Y), new Rectangle((int)((x + y) * 17 % padTexTileSize * tileSize), tileSize, tileSize, tileSize));

                        if ((valid = grid.IsValidPosition(x - 1, y)) && grid.Get(x - 1, y) == null || !valid && padBounds)
                            t.Left = new sprite(new Vector2(tileWorldPos.X - halfTileSize.X, tileWorldPos.Y), new Rectangle((int)((x + y) * 19 % padTexTileSize * tileSize), 2 * tileSize, tileSize, tileSize), SpriteEffects.FlipHorizontally);

                        if ((valid = grid.IsValidPosition(x + 1, y)) && grid.Get(x + 1, y) == null || !valid && padBounds)
                            t.Right = new sprite(new Vector2((int)(tileWorldPos.X + halfTileSize.X), tileWorldPos.Y), new Rectangle((int)((x + y) * 19 % padTexTileSize * tileSize), 2 * tileSize, tileSize, tileSize));
                    }
                    else
                    {
                        // Clearing lets a cell emptied since the last build lose its sprites, and
                        // Draw skips it.
                        drawCache[x, y] = null;
                    }
                }
            }
        }

        public override void Preframe(GTime gt)
        {
            // The cache is rebuilt lazily, only when the grid reports a change. That rebuild keeps
            // the padBounds of the last UpdateCache.
            if (lastCacheUpdateIndex != grid.ChangeIndex)
            {
                UpdateCache(lastPadBounds);
            }
            base.Preframe(gt);
        }

		public override void Draw(SpriteBatch sb, AABB? camCull = null)
        {
            int tw = (int)grid.TileWidth;
            int th = (int)grid.TileHeight;
            Point viewTopLeft, viewBottomRight;
            if (!camCull.HasValue)
            {
                viewTopLeft = Point.Zero;
                viewBottomRight = new Point(grid.GridWidth, grid.GridHeight);
            }
            else
            {
                AABB cull = camCull.Value;
                // AABB is a value type here, so shifting this copy into grid-local space leaves
                // the caller's box unchanged.
                cull.Position = cull.Position - grid.Position;
                // Bounds become clamped cell indices: with the grid at x 100, a box starting at x
                // 164 and tw 32, the first column is (164 - 100) / 32 = 2. The +1 keeps a partly
                // visible last column, and the clamps keep indices inside drawCache.
                viewTopLeft = new Point((int)Math.Max(0, cull.X / tw), (int)Math.Max(0, cull.Y / th));
                viewBottomRight = new Point((int)Math.Min(grid.GridWidth, cull.Right / tw + 1), (int)Math.Min(grid.GridHeight, cull.Bottom / th + 1));
            }

            // If TexPadding is still null, this leaves drawCache null, and the texture check below
            // keeps it from being read.
            if (drawCache == null) UpdateCache();
            // Passed by ref, these locals rise with each sprite drawn, so later sprites in this
            // call get slightly higher depths; every call restarts from the static values.
            float depth = DrawDepth, depth2 = DrawDepthPadding;
            Color color = Color;
            float scale = Scale;

            if (TexTile != null && TexPadding != null)
            {
                for (int x = viewTopLeft.X; x < viewBottomRight.X; x++)
                {
                    for (int y = viewTopLeft.Y; y < viewBottomRight.Y; y++)
                    {
                        if (drawCache[x, y] != null)
                            drawCache[x, y].Draw(sb, TexTile, TexPadding, ref color, ref scale, ref depth, ref depth2);
                    }
                }
            }
            base.Draw(sb, camCull);
        }

        #region Support Classes

        private class tile
        {
            public sprite Tile;
            public sprite Up, Down, Left, Right;

            public tile(sprite t)
            {
                Tile = t;
            }

            public void Draw(SpriteBatch sb, Texture2D texTile, Texture2D texPadding, ref Color color, ref float scale, ref float depthTile, ref float depthPadding)
            {
                if (Tile != null)
                    Tile.Draw(sb, texTile, ref color, ref scale, ref depthTile);

                if (Up != null)
                    Up.Draw(sb, texPadding, ref color, ref scale, ref depthPadding);
                if (Down != null)
                    Down.Draw(sb, texPadding, ref color, ref scale, ref depthPadding);
                if (Left != null)
                    Left.Draw(sb, texPadding, ref color, ref scale, ref depthPadding);
                if (Right != null)
                    Right.Draw(sb, texPadding, ref color, ref scale, ref depthPadding);
            }
        }

        private class sprite
        {
            private const float di = 0.0000001f;
            public Vector2 Position;
            public Rectangle Source;
            public SpriteEffects Flip;

            public sprite(Vector2 pos, Rectangle rec, SpriteEffects flip = SpriteEffects.None)
            {
                Position = pos;
                Source = rec;
                Flip = flip;
            }

            public void Draw(SpriteBatch sb, Texture2D tex, ref Color color, ref float scale, ref float depth)
            {
                // depth is raised before use, so each sprite in a pass gets a slightly higher
                // layer depth than the one before.
                sb.Draw(tex, Position, Source, color, 0f, Vector2.Zero, scale, Flip, depth += di);
            }
        }

        #endregion
    }
}
