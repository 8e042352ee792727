/*
 * Builds a procedural floor plan as a tree of entities: a FloorPlan root owns Levels, and each
 * Level owns Rooms. Generation runs inside constructors. The FloorPlan seeds its random sources
 * and locks the settings to itself. Each Level then picks a size, drops rooms into an object grid,
 * rings them with Wall cells, links walls shared by two rooms and asks rooms for doors. Level
 * reads Plan.Rn and the plan flags while it is being built, so Plan and the settings lock must be
 * in place first. Generate then calls initialize to build meshes, and Update and DrawDebug3D walk
 * the same tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using prirotra.Game3D;
using prirotra.Tools;

using V3 = Microsoft.Xna.Framework.Vector3;
namespace prirotra.Generation
{
    public abstract class PlanEntity
    {
        public FloorPlan Plan { get; internal set; }
        public PlanEntity Parent { get; private set; }
        public PlanSettings Settings { get; private set; }

        public Point3 Size { get; set; }
        public Point3 Pos { get; set; }
        /// <summary>
        /// Sums Pos up the parent chain, so Pos is relative to the parent. For example, a child at
        /// (3,4,0) under a level at (0,0,20) under a root at the origin has AbsPos (3,4,20).
        /// </summary>
        public Point3 AbsPos
        {
            get
            {
                if (Parent != null)
                    return Pos + Parent.AbsPos;
                return Pos;
            }
        }
        /// <summary>
        /// Scales the grid position by GridScale and lifts it 0.01 for each level of nesting. With
        /// the default scale of 0.1, a depth-1 entity at AbsPos (0,0,20) lands at (0,0,2.01), so a
        /// flat child mesh does not sit exactly in its parent's plane.
        /// </summary>
        public V3 WorldPos
        {
            get
            {
                return (V3)AbsPos * Settings.GridScale + new V3(0, 0, 0.01f * branchNum); 
            }
        }
        /// <summary>
        /// Depth in the tree: 0 for the root, 1 for its direct children, and one more for each
        /// level below that.
        /// </summary>
        private int branchNum
        {
            get
            {
                if (Parent != null)
                    return 1 + Parent.branchNum;
                return 0;
            }
        }

        /// <summary>
        /// Built from Pos rather than AbsPos, so the box is in the parent's coordinates.
        /// </summary>
        public AABB3 Bounds
        {
            get { return new AABB3((V3)Pos, (V3)Size); }
        }

        /// <summary>
        /// Children are initialized, updated and drawn recursively; subclasses keep their own typed
        /// list in step with this one through Add and Remove.
        /// </summary>
        internal List<PlanEntity> children = new List<PlanEntity>();
        internal Microsoft.Xna.Framework.Color color = Microsoft.Xna.Framework.Color.White;
        /// <summary>
        /// Meshes owned by this entity alone; children draw their own.
        /// </summary>
        protected List<Primitive3D> meshes = new List<Primitive3D>();

        /// <summary>
        /// A root has no parent, so Plan stays unset here and FloorPlan assigns it itself. Every
        /// other entity copies its parent's Plan, which must therefore already be set.
        /// </summary>
        internal PlanEntity(PlanSettings settings, PlanEntity parent)
        {
            Settings = settings;

            if (parent != null)
            {
                Parent = parent;
                Plan = Parent.Plan;
            }
        }

        

        /// <summary>
        /// Children are built first, then this entity's own mesh. Every mesh in the list is loaded
        /// at the end, including any a subclass added before calling this.
        /// </summary>
        internal virtual void initialize()
        {
            foreach (var child in children)
                child.initialize();

            // An entity with zero size gets no mesh of its own and skips the loading step, though
            // its children were still initialized above.
            if (Size == Point3.Zero)
                return;

            // Create mesh
            if (Size.Z == 0)
            {
                // A zero-height entity becomes a flat textured plane sized in world units, with a
                // pivot offset of half its width and depth.
                var vsize = new Microsoft.Xna.Framework.Vector2(Size.X * Settings.GridScale.X, Size.Y * Settings.GridScale.Y);
                meshes.Add(new Plane3D(1, 1)
                {
                    Position = WorldPos,
                    TexturePath = @"Textures/ground1",
                    Size = vsize,
                    PivotOffset = new V3(vsize.X / 2f, vsize.Y / 2f, 0),
                    Color = color
                });
            }
            else
            {
                var vsize = (V3)Size * Settings.GridScale;
                // Anything with height becomes a box sized in world units with a pivot offset of
                // half its size. It is turned into an editable mesh so its triangle list can be
                // flipped before it is stored.
                var box = new Box3D()
                {
                    Position = WorldPos,
                    TexturePath = @"Textures/ground1",
                    Color = color,
                    Size = vsize,
                    PivotOffset = vsize / 2f
                }.ConvertToEditableMesh();
                Game3D.Mesh3D.FlipTriangleList(box);

                meshes.Add(box);
            }
            foreach (var mesh in meshes)
                mesh.LoadContent();
        }

        /// <summary>
        /// Each entity in the tree checks C and V itself, so one key press toggles wireframe or
        /// normals on every mesh in the tree. Children update before this entity's own meshes.
        /// </summary>
        public virtual void Update()
        {
            if (Input.KeyPressed(Microsoft.Xna.Framework.Input.Keys.C))
                foreach (var mesh in meshes)
                    mesh.WireframeEnabled = !mesh.WireframeEnabled;

            if (Input.KeyPressed(Microsoft.Xna.Framework.Input.Keys.V))
                foreach (var mesh in meshes)
                    mesh.ShowNormals = !mesh.ShowNormals;

            foreach (var child in children)
                child.Update();

            foreach (var mesh in meshes)
                mesh.Update();
        }
        public virtual void Add(PlanEntity entity)
        {
            children.Add(entity);
        }
        public virtual void Remove(PlanEntity entity)
        {
            children.Remove(entity);
        }
        public void DrawDebug3D(Microsoft.Xna.Framework.Matrix view, Microsoft.Xna.Framework.Matrix proj)
        {
            foreach (var mesh in meshes)
                mesh.Draw(ref view, ref proj);

            foreach (var child in children)
                child.DrawDebug3D(view, proj);
        }

        /// <summary>
        /// Adds this entity's outline points on the room's wall to vs, for the room's wall mesh;
        /// reverse is set for the walls the room walks backwards.
        /// </summary>
        internal virtual void AddVs(Room room, bool reverse) { }

        /// <summary>
        /// Static, so a single list is shared by every entity and every plan rather than held per
        /// instance; AddVs adds outline points to it.
        /// </summary>
        protected static List<object> vs = new List<object>();
        protected struct vWall { public V3 P0; public V3 P1; public vWall(V3 p0, V3 p1) { P0 = p0; P1 = p1; } }
        /// <summary>
        /// A door's outline on a wall; Reversed records that the wall is walked backwards, and
        /// IsStart folds that in.
        /// </summary>
        protected struct vDoor { 
            public bool Start; 
            public bool Reversed; 
            public V3 P0; 
            public V3 P1; 
            public V3 P2;
            public vDoor(bool start, bool reversed, V3 p0, V3 p1, V3 p2)
            {
                Start = start;
                Reversed = reversed;
                P0 = p0;
                P1 = p1;
                P2 = p2;
            }

            /// <summary>
            /// Start is flipped when Reversed is set: Start true with Reversed true gives false,
            /// and Start false with Reversed true gives true.
            /// </summary>
            public bool IsStart
            {
                get
                {
                    if (Reversed)
                        return !Start;
                    return Start;
                }
            }
        }
        /// <summary>
        /// Window counterpart of vDoor with one more point; IsStart follows the same Reversed rule.
        /// </summary>
        protected struct vWindow
        {
            public bool Start;
            public bool Reversed;
            public V3 P0;
            public V3 P1;
            public V3 P2;
            public V3 P3;
            public vWindow(bool start, bool reversed, V3 p0, V3 p1, V3 p2, V3 p3)
            {
                Start = start;
                Reversed = reversed;
                P0 = p0;
                P1 = p1;
                P2 = p2;
                P3 = p3;
            }

            public bool IsStart
            {
                get
                {
                    if (Reversed)
                        return !Start;
                    return Start;
                }
            }
        }

        protected static List<PlanEntity> objs = new List<PlanEntity>();
        protected static List<PlanEntity> objs2 = new List<PlanEntity>();
    }

    public class FloorPlan : PlanEntity
    {
        public System.Random Rn { get; private set; }
        public prirotra.Tools.RandomFlux Flux { get; private set; }
        public List<Level> Levels = new List<Level>();
        public bool AllLevelsSameSize { get; private set; }
        public bool AllowConnectedRooms { get; private set; }
        public Microsoft.Xna.Framework.Vector2 LevelRatio { get; private set; }

        private List<prirotra.Tools.Pathnode> pathnodes = new List<prirotra.Tools.Pathnode>();

        public int Seed { get; private set; }


        internal FloorPlan(PlanSettings settings, int seed = 0) : base(settings, null)
        {
            // Plan is set to this before Lock, so Settings.CurrentPlan, and through it every
            // attribute's Random and Flux, resolve to this plan's sources.
            Plan = this;
            Settings.Lock(Plan);

            // A seed of 0 is replaced by a fresh random seed. Seed keeps the value actually used,
            // and both Rn and Flux are seeded from it.
            if (seed == 0)
                seed = prirotra.Tools.Rnd.Int();
            Rn = new System.Random(seed);
            Flux = new prirotra.Tools.RandomFlux(seed);
            Seed = seed;

            // These consume Rn in a fixed order, so reordering them, or adding a draw before them,
            // changes what any given seed produces.
            AllLevelsSameSize = Settings.LevelsSameSize.Next();
            AllowConnectedRooms = Settings.AllowConnectedRooms.Next();
            LevelRatio = settings.LevelSizeRatio.Next();

            // The number of levels is one single draw from the range.
            for (int l = 0, levelCount = settings.LevelCount.Next(); l < levelCount; l++)
                Add(new Level(settings, this));
        }

        /// <summary>
        /// Meshes are built first. Afterwards, each door's Direction across all levels and rooms is
        /// concatenated in order into one string and handed to Ward.Watch under "Door Dirs".
        /// </summary>
        internal override void initialize()
        {
            base.initialize();

            string dstr = "";
            foreach (var level in Levels)
                foreach (var room in level.Rooms)
                    foreach (var door in room.Doors)
                        dstr += door.Direction;
            Ward.Watch("Door Dirs", dstr, false);
        }

        /// <summary>
        /// Only Levels are accepted, and each is added both to Levels and to children so the typed
        /// list and the tree stay in step; anything else throws.
        /// </summary>
        public override void Add(PlanEntity entity)
        {
            if (!(entity is Level))
                throw new Exception();
            Levels.Add(entity as Level);
            base.Add(entity);
        }
        public override void Remove(PlanEntity entity)
        {
            if (entity is Level)
                Levels.Remove(entity as Level);
            base.Remove(entity);
        }

        /// <summary>
        /// Generates a new FloorPlan using the given settings and seed. Seed can be set to
        /// value other than 0 for consistency.
        /// </summary>
        /// <param name="settings">Defines the random ranges used for levels, rooms, walls, doors and windows.</param>
        /// <param name="seed">Seed for consistency. </param>
        public static FloorPlan Generate(PlanSettings settings, int seed = 0)
        {
            // Construction does all the random layout; initialize must follow to build and load
            // the meshes before the plan can be drawn.
            var plan = new FloorPlan(settings, seed);
            plan.initialize();
            return plan;
        }


        /// <summary>
        /// Draws each level's grid as 8-pixel squares, with the levels side by side. Empty cells
        /// are black and room cells take the room's color. Corners are dark green, horizontal walls
        /// blue and vertical walls green, each in a lighter shade when the wall is shared by two
        /// rooms.
        /// </summary>
        public void DrawDebugGrid(Microsoft.Xna.Framework.Graphics.SpriteBatch sb)
        {
            var start = new Point2(0, 0);
            foreach (var level in Levels)
            {
                for (var i = 0; i < level.RoomGrid.GetLength(0); i++)
                {
                    for (var j = 0; j < level.RoomGrid.GetLength(1); j++)
                    {
                        var val = level.RoomGrid[i, j];
                        var clr = Microsoft.Xna.Framework.Color.Black;
                        if (val is PlanEntity) clr = (val as PlanEntity).color;
                        else if (val is Wall)
                        {
                            var w = val as Wall;
                            if (w.Corner)
                                clr = Microsoft.Xna.Framework.Color.DarkGreen;
                            else if (w.Type == WallType.Horizontal)
                                if (w.Connected)
                                    clr = Microsoft.Xna.Framework.Color.LightBlue;
                                else
                                    clr = Microsoft.Xna.Framework.Color.Blue;
                            else if (w.Connected)
                                clr = Microsoft.Xna.Framework.Color.LightGreen;
                            else
                                clr = Microsoft.Xna.Framework.Color.Green;
                        }

                        sb.Draw(Globals.Pixel, new Microsoft.Xna.Framework.Rectangle(start.X + i * 8, start.Y + j * 8, 8, 8), clr);
                    }
                }

                // Each level is followed by a 16-pixel gap: a level 40 cells wide moves the next
                // start right by 40*8+16 = 336 pixels.
                start.X += level.RoomGrid.GetLength(0) * 8 + 16;
            }
        }
    }

    public class Level : PlanEntity
    {
        public List<Room> Rooms = new List<Room>();
        public object[,] RoomGrid;

        /// <summary>
        /// Runs inside FloorPlan's constructor before the level is added, so Plan.Levels.Count is
        /// this level's index: 0 for the first.
        /// </summary>
        internal Level(PlanSettings settings, PlanEntity parent) : base(settings, parent)
        {
            // The first level, or every level when sizes may differ, redraws LevelSize until
            // width/height falls inside LevelRatio. With LevelRatio (0.5, 1.5), 80x100 gives 0.8
            // and is kept, while 150x50 gives 3 and is redrawn. Other levels copy level 0's size.
            if (Plan.Levels.Count == 0 || !Plan.AllLevelsSameSize)
            {
                Point2 vec2;
                float ratio;
                do
                {
                    vec2 = settings.LevelSize.Next();
                    ratio = (float)vec2.X / vec2.Y;
                } while (!(ratio >= Plan.LevelRatio.X && ratio <= Plan.LevelRatio.Y));

                Size = new Point3(vec2, 0);
            }
            else
                Size = Plan.Levels[0].Size;


            // Levels stack 20 grid units apart in Z by index; the grid itself covers only X and Y.
            Pos = new Point3(0, 0, Plan.Levels.Count * 20);
            RoomGrid = new object[Size.X, Size.Y];

            // Sets the number of placement attempts. RoomFill gives 0.5 to 1, so the exclusive
            // upper bound is 50 to 100: a draw of 0.75 gives Rn.Next(1, 75), which is 1 to 74
            // attempts. Rooms that find no space are skipped, so fewer rooms may be placed.
            var roomnum = Plan.Rn.Next(1, (int)(Settings.RoomFill.Next() * 100));

            for (var i = 0; i < roomnum; i++)
            {
                // Determine room size
                Microsoft.Xna.Framework.Vector2 ratio;
                Point3 vec3;
                float rat;
                do
                {
                    // A new ratio range is drawn on each try, through Flux because RoomSizeRatio
                    // has a flux factor. The size is drawn with the grid width and height passed
                    // as limits, and the pair repeats until the size's width/height falls in that
                    // range.
                    ratio = settings.RoomSizeRatio.Next();
                    vec3 = settings.RoomSize.Next(RoomGrid.GetLength(0), RoomGrid.GetLength(1), settings.RoomSize.Max.Z);
                    rat = (float)vec3.X / vec3.Y;
                } while (!(rat >= ratio.X && rat <= ratio.Y));

                // Place room

                for (var c = 0; c < 50; c++)
                {
                    // Find an X,Y with room to spare
                    var x = Plan.Rn.Next(0, Size.X - vec3.X);
                    var y = Plan.Rn.Next(0, Size.Y - vec3.Y);

                    // x and y use exclusive upper bounds, so the rect never runs past the grid and
                    // checkFreeSpace stays in range. After 50 failed spots the room is dropped.
                    if (checkFreeSpace(x, y, vec3.X, vec3.Y))
                    {
                        var room = new Room(settings, this, new Point3(x, y, 0), vec3);
                        placeRoom(x, y, vec3.X, vec3.Y, room);
                        break;
                    }
                }
            }

            // Second pass, after all rooms are placed. Each non-corner wall cell already shared by
            // two rooms spreads the second room across the rest of its wall band: left and right
            // for Horizontal cells, up and down for Vertical ones.
            for (var i = 0; i < RoomGrid.GetLength(0); i++)
            {
                for (var j = 0; j < RoomGrid.GetLength(1); j++)
                {
                    var w = RoomGrid[i, j] as Wall;

                    // Walk direction of a connected wall
                    if (w != null && w.Connected && w.Type != WallType.Corner)
                    {
                        if (w.Type == WallType.Horizontal)
                        {
                            walkWall(i, j, 1, 0, w);
                            walkWall(i, j, -1, 0, w);
                        }
                        else
                        {
                            walkWall(i, j, 0, -1, w);
                            walkWall(i, j, 0, 1, w);
                        }
                    }
                }
            }

            // A foreach over a 2D array visits every cell, so each wall cell is registered with
            // its first room and, if shared, with its second.
            foreach (var _w in RoomGrid)
                if (_w is Wall)
                {
                    var w = _w as Wall;
                    w.A.Walls.Add(w);
                    if (w.B != null) w.B.Walls.Add(w);
                }

            foreach (var room in Rooms)
                room.GenerateDoors(RoomGrid);

            // Clean up rooms with no doors or windows
            for (var i = Rooms.Count - 1; i >= 0; i--)
            {
                // Iterating backwards keeps removals from shifting indices not yet visited. A
                // removed room leaves both the Rooms and children lists.
                if (Rooms[i].Doors.Count == 0 && Rooms[i].Windows.Count == 0)
                    Remove(Rooms[i]);
            }

            color = Microsoft.Xna.Framework.Color.DarkGray;
        }

        /// <summary>
        /// Walks from a shared wall cell up to WallThickness.Max - 1 cells in one direction (4 with
        /// the default range). It stops at the grid edge, at a non-wall cell or at a cell that is
        /// already shared.
        /// </summary>
        private void walkWall(int x, int y, int ix, int iy, Wall source)
        {
            for (var i = 1; i < Settings.WallThickness.Max; i++)
            {
                var gx = x + ix * i;
                var gy = y + iy * i;
                if (gx < 0 || gy < 0 || gx >= RoomGrid.GetLength(0) || gy >= RoomGrid.GetLength(1))
                    break;

                var w = RoomGrid[gx, gy] as Wall;
                if (w == null || w.Connected)
                    break;

                // Gives the cell the room on the far side of source. With source A=r1 and B=r2, a
                // neighbor owned by r2 gets r1, and a neighbor owned by r1 gets r2.
                var room = (source.A == w.A) ? source.B : source.A;
                w.SetB(room, source.Type);
            }
        }

        /// <summary>
        /// Checks if every position in the rect is unoccupied.
        /// Note that this function expects the x,y coordinates to be valid.
        /// </summary>
        private bool checkFreeSpace(int x, int y, int w, int h)
        {
            // With AllowConnectedRooms, only room cells block, so a new room may cover another
            // room's walls and share them. Without it, any occupied cell blocks, wall or room.
            for (var i = 0; i < w; i++)
                for (var j = 0; j < h; j++)
                    if ((Plan.AllowConnectedRooms && RoomGrid[x + i, y + j] is PlanEntity) || (!Plan.AllowConnectedRooms && RoomGrid[x + i, y + j] != null))
                        return false;
            return true;
        }

        /// <summary>
        /// Places a Room in the grid.
        /// Note that this function expects the x,y coordinates to be valid.
        /// </summary>
        private void placeRoom(int x, int y, int w, int h, Room room)
        {
            // The room is added as a child before its cells are written. When connected rooms are
            // allowed, these writes may replace Wall cells of an earlier room.
            Add(room);

            // Place room on grid
            for (var i = 0; i < w; i++)
                for (var j = 0; j < h; j++)
                    RoomGrid[x + i, y + j] = room;

            // One thickness per room, drawn from WallThickness (1 to 4 cells with the default
            // range). The band covers wt cells on every side and is clipped at the grid edge.
            var wt = Settings.WallThickness.Next();
            // Add walls
            for (var i = -wt; i < w + wt; i++)
                for (var j = -wt; j < h + wt; j++)
                {
                    var i_ = x + i;
                    var j_ = y + j;
                    if (i_ >= 0 && j_ >= 0 && i_ < RoomGrid.GetLength(0) && j_ < RoomGrid.GetLength(1))
                    {
                        var val = RoomGrid[i_, j_];
                        // Only empty cells and existing walls are touched; cells owned by any
                        // room, including this one, are left alone.
                        if (!(val is PlanEntity))
                        {
                            var wall = val as Wall;

                            var left = i < 0;
                            var up = j < 0;
                            var right = i >= w;
                            var down = j >= h;

                            // Check to make sure we're not inside the room
                            if (left || up || right || down)
                            {
                                WallType ty;
                                // Cells outside the rect on both axes are corners, cells beside
                                // the left or right edge are Horizontal, and cells above or below
                                // are Vertical. For example, with wt 2, i = -1 and j = 3 in a room
                                // 5 cells tall is Horizontal.
                                if ((left && up) || (left && down) || (right && up) || (right && down)) ty = WallType.Corner;
                                else if (left || right) ty = WallType.Horizontal;
                                else ty = WallType.Vertical;

                                // An empty cell gets a new wall owned by this room, while a wall
                                // from an earlier room becomes shared through SetB.
                                if (wall == null)
                                    RoomGrid[i_, j_] = new Wall(room, i_, j_, ty);
                                else wall.SetB(room, ty);
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Only Rooms are accepted, kept in both Rooms and children; anything else throws.
        /// </summary>
        public override void Add(PlanEntity entity)
        {
            if (!(entity is Room))
                throw new Exception();
            Rooms.Add(entity as Room);
            base.Add(entity);
        }
        public override void Remove(PlanEntity entity)
        {
            if (entity is Room)
                Rooms.Remove(entity as Room);
            base.Remove(entity);
        }
    }

    /// <summary>
    /// One grid cell of wall: A is the room that created it, and B is a second room sharing it, set
    /// later through SetB.
    /// </summary>
    internal class Wall
    {
        public Room A { get; private set; }
        public Point2 GridPos { get; private set; }
        public Room B { get; private set; }
        public bool Corner { get { return Type == WallType.Corner; } }
        public WallType Type { get; private set; }
        public bool Connected { get { return B != null; } }

        public Wall(Room room, int gridX, int gridY, WallType type)
        {
            A = room;
            GridPos = new Point2(gridX, gridY);
            Type = type;
        }

        /// <summary>
        /// Replaces any earlier B. A cell classified two different ways, such as Horizontal by one
        /// room and Vertical by another, becomes a Corner, as does any cell given the Corner type.
        /// </summary>
        public void SetB(Room room, WallType type)
        {
            B = room;
            if (type == WallType.Corner || type != Type)
                Type = WallType.Corner;
        }

        /// <summary>
        /// Returns the room opposite from. For an unshared wall asked from A this is null, and any
        /// room other than A gets A.
        /// </summary>
        public Room Other(Room from)
        {
            return (A == from) ? B : A;
        }
    }
}
