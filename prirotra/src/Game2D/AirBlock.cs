/*
 * Models one tile-sized cell of a fluid grid: it holds an amount of water on a 0 to 1000 scale, an
 * air amount and links to up to four neighbouring cells. Drawing turns the water amount into a
 * filled rectangle rising from the bottom of the tile, cached until the amount changes, plus a
 * two-pixel surface line on its top. Effect fields set elsewhere decide which particle emitters
 * TriggerMoveEffects fires for this cell. Cells sort by row and then column, and each keeps a
 * bounded stack of value snapshots that can be pushed and popped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using prirotra.Tools;

namespace prirotra.Game2D
{
    // contains the logic for air blocks

    #region air block

    public class AirBlock : IComparable<AirBlock>
    {
        public FluidMap Fluid { get; private set; }
        public Point2 GridPosition { get; private set; }
        public Vector2 Position
        {
            // Grid origin plus grid coordinates times tile size; for example, origin (0,0), 32x32
            // tiles and grid position (3,2) give (96,64).
            get { return new Vector2(Fluid.Grid.Position.X + GridPosition.X * Fluid.Grid.TileWidth, Fluid.Grid.Position.Y + GridPosition.Y * Fluid.Grid.TileHeight); }
        }


        static Color waterColor = new Color(20, 54, 67, 80);
        /// <summary>
        /// Rebuilt by updateRec only when Water differs from the value it was last built for.
        /// </summary>
        Rectangle drawRec;

        public bool InClosed { get; set; }
        public bool InOpen { get; set; }


        public WaterBody WaterBody = null;
        public AirPocket AirPocket = null;
        public Surface Surface = null;

        public int WaterLast = 0;
        public Vector2 EffectWaterRush;
        public float EffectBubbles;
        public Direction EffectWaterPour;

        public float WaterLevel { get; private set; }
        public int SurfaceHeight = 0; // height level of surface in pixels, counted from top of the block
        public int SurfaceChange = 0; // change in the surface in pixels 


        public AirBlock(FluidMap fluid, Point2 gridPos)
        {
            this.Fluid = fluid;
            this.GridPosition = gridPos;

        }

        /// <summary>
        /// WaterLevel is the empty fraction of the tile measured from the top. For example, Water
        /// 250 gives 0.75; with a 32-pixel tile dh is 24, so the rectangle starts 24 pixels down
        /// and is 8 pixels tall. Any level above 0.95 (Water below 50, including 0) is clamped to
        /// one pixel short of the bottom, so the rectangle never drops below 1 pixel in height.
        /// </summary>
        void updateRec()
        {
            if (lastDrawWater != Water)
            {
                WaterLevel = (1f - Water / 1000f);
                if (WaterLevel > 0.95f) WaterLevel = (Fluid.Grid.TileHeight - 1f) / Fluid.Grid.TileHeight;
                int dh = (int)(WaterLevel * Fluid.Grid.TileHeight);
                drawRec = new Rectangle((int)Position.X, (int)(Position.Y + dh), (int)Fluid.Grid.TileWidth, (int)(Fluid.Grid.TileHeight - dh));
                lastDrawWater = Water;
            }
        }

        /// <summary>
        /// Starts at -1 so the first updateRec call builds drawRec for any non-negative Water.
        /// </summary>
        int lastDrawWater = -1;

        public void DrawWater(SpriteBatch sb)
        {
            updateRec();
            // The rectangle is refreshed even for an empty cell, but only cells holding water are
            // filled.
            if (Water > 0)
                sb.Draw(Globals.Pixel, drawRec, null, waterColor, 0, Vector2.Zero, SpriteEffects.None, FluidMap.DrawDepth);
        }

        public void DrawSurface(SpriteBatch sb)
        {
            updateRec();
            // Two one-pixel rows along the top of the water rectangle, gray and then dark blue, at
            // a layer depth just below the water fill's. With no water they fall on the clamped
            // bottom row.
            sb.Draw(Globals.Pixel, new Rectangle(drawRec.X, drawRec.Y, drawRec.Width, 1), null, new Color(100, 100, 100, 100), 0, Vector2.Zero, SpriteEffects.None, FluidMap.DrawDepth - 0.0001f);
            sb.Draw(Globals.Pixel, new Rectangle(drawRec.X, drawRec.Y+1, drawRec.Width, 1), null, new Color(4,68,98,100), 0, Vector2.Zero, SpriteEffects.None, FluidMap.DrawDepth - 0.0001f);
        }

        public AirBlock NbrEast { get; set; }
        public AirBlock NbrWest { get; set; }
        public AirBlock NbrNorth { get; set; }
        public AirBlock NbrSouth { get; set; }

        // cached values:
        public int Oxygen { get; set; }
        int wat = 0;
        float air = 0;
        public int Water
        {
            get { return wat; }
            set
            {
                wat = value;
            }
        }
        public float Air
        {
            get { return air; }
            set
            {
                air = value;
            }
        }


        // quasi static data:
        public float AirPressure
        {
            get
            {
                // Air per unit of free space. When Water is 1000 the divisor is zero, so the float
                // result is infinity, or NaN when Air is also zero; ToString prints the NaN case
                // explicitly.
                return Air / (1000 - Water);
            }
        }

        public void SetNeighbours(AirBlock east, AirBlock west, AirBlock north, AirBlock south)
        {
            NbrEast = east;
            NbrWest = west;
            NbrNorth = north;
            NbrSouth = south;
        }

        /// <summary>
        /// Directions other than the four single compass values, such as None or combined flags,
        /// return null.
        /// </summary>
        public AirBlock Nbr(Direction dir)
        {
            switch (dir)
            {
                case Direction.East: return NbrEast;
                case Direction.West: return NbrWest;
                case Direction.North: return NbrNorth;
                case Direction.South: return NbrSouth;
            }
            return null;
        }

        public void TriggerMoveEffects(GTime gt, Emitter2D bubbles, Emitter2D rush, Emitter2D pour)
        {
            float width = Fluid.Grid.TileWidth;
            float height = Fluid.Grid.TileHeight;

            if (EffectBubbles > 0)
            {
                // Bubbles spawn from a 16-pixel-high strip along the bottom of the tile.
                bubbles.Define(Position.X, Position.Y + height - 16, width, 16);
                bubbles.Tag = (AirBlock)this;
                bubbles.Trigger(gt);
            }
            if (EffectWaterRush != Vector2.Zero)
            {
                float lev = WaterLevel;
                // The rush area begins one tile width east of this cell's left edge.
                rush.Define(Position.X + width, Position.Y, width, height);
                rush.Tag = EffectWaterRush;
                rush.ParticleSpawnTag = this;
                rush.Trigger(gt);
            }
            // The pour value is tested as flags, so one cell can start pours to the west, east and
            // north in the same call; other flags start nothing.
            if (EffectWaterPour != Direction.None)
            {
                if (EffectWaterPour.HasFlag(Direction.West))
                {
                    triggerPour(gt, pour, Direction.West);
                }
                if (EffectWaterPour.HasFlag(Direction.East))
                {
                    triggerPour(gt, pour, Direction.East);
                }
                if (EffectWaterPour.HasFlag(Direction.North))
                {
                    triggerPour(gt, pour, Direction.North);
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no neighbour in that direction and throws for any direction
        /// other than West, East or North.
        /// </summary>
        void triggerPour(GTime gt, Emitter2D emitter, Direction dir)
        {
            AirBlock b = Nbr(dir);
            if (b == null) return;

            float width = Fluid.Grid.TileWidth;
            float height = Fluid.Grid.TileHeight;

            float lev;
            float dh;

            emitter.Tag = b;

            Vector4 speed;
            if (dir == Direction.West)
            {
                speed = new Vector4(0.8f, 1, 0, 0);
                // The emitter becomes a vertical line on the shared edge, spanning from this
                // cell's surface down to the neighbour's. For example, with a 32-pixel tile, level
                // 0.5 here and 0.75 next door give lev 16 and dh 8.
                lev = WaterLevel * height;
                dh = b.WaterLevel * height - lev;
                emitter.Define(Position.X, Position.Y + lev, 0, dh);
            }
            else if (dir == Direction.East)
            {
                speed = new Vector4(-0.8f, -1, 0, 0);
                lev = WaterLevel * height;
                dh = b.WaterLevel * height - lev;
                emitter.Define(Position.X + width, Position.Y + lev, 0, dh);
            }
            else if (dir == Direction.North)
            {
                speed = new Vector4(-0.01f, 0.01f, 1f, 1.2f);
                // A pour upward uses a horizontal line along the top edge instead.
                emitter.Define(Position.X, Position.Y, width, 0);
            }
            else throw new Exception("Invalid pour direction");


            emitter.Tag = speed;
            emitter.ParticleSpawnTag = this;
            emitter.Trigger(gt);
        }

        /// <summary>
        /// A side counts as open exactly when a neighbour cell is linked there.
        /// </summary>
        public bool IsOpen(Direction dir)
        {
            return Nbr(dir) != null;
        }


        /// <summary>
        /// Row-major order: Y decides first, so (5,1) sorts before (0,2), and X only breaks ties
        /// within a row.
        /// </summary>
        public int CompareTo(AirBlock other)
        {
            if (GridPosition.Y < other.GridPosition.Y) return -1;
            if (GridPosition.Y > other.GridPosition.Y) return 1;
            if (GridPosition.X < other.GridPosition.X) return -1;
            if (GridPosition.X > other.GridPosition.X) return 1;
            return 0;
        }
        public static bool operator <(AirBlock left, AirBlock right)
        {
            // Works because CompareTo returns exactly -1, 0 or 1; a null left operand throws.
            return left.CompareTo(right) == -1;
        }
        public static bool operator >(AirBlock left, AirBlock right)
        {
            return left.CompareTo(right) == 1;
        }

        public override string ToString()
        {
            // Lists the linked sides as letters, for example "NE" for north and east neighbours
            // only.
            string nbrs = (NbrNorth != null ? "N" : "") + (NbrSouth != null ? "S" : "") + (NbrEast != null ? "E" : "") + (NbrWest != null ? "W" : "");
            return string.Format("{0} {{ Pos: {1}, {2}, Pressure: {3}, Water:{4}\nnbrs: {5} }}",
                "AirBlock",
                GridPosition.X.ToString(),
                GridPosition.Y.ToString(),
                (float.IsNaN(AirPressure) ? "NaN" : AirPressure.ToString("0.00")),
                Water, nbrs);
        }

        /// <summary>
        /// Snapshot of the three simulated quantities only; links, effects and drawing state are
        /// not saved.
        /// </summary>
        class backup
        {
            public int oxygen;
            public int water;
            public float air;
        }

        List<backup> backups = new List<backup>();
        /// <summary>
        /// At most 20 snapshots are kept; pushing a 21st drops the oldest.
        /// </summary>
        public void createBackup()
        {
            backup b = new backup();
            b.oxygen = Oxygen;
            b.water = Water;
            b.air = Air;
            backups.Add(b);
            if (backups.Count > 20) backups.RemoveAt(0);
        }
        /// <summary>
        /// Pops the newest snapshot, so repeated calls walk back in reverse order of saving, and it
        /// does nothing when the stack is empty.
        /// </summary>
        public void restoreBackup()
        {
            if (backups.Count > 0)
            {
                backup b = backups[backups.Count - 1];
                Oxygen = b.oxygen;
                Water = b.water;
                Air = b.air;
                backups.RemoveAt(backups.Count - 1);
            }
        }

    }

    #endregion

}
