/*
 * Models space as box-shaped sections joined by pairs of portals, each section holding objects.
 * Connecting two portals stores their position difference as Offset on each end and activates the
 * far section. That section's WorldOffset becomes the near section's WorldOffset followed by a
 * translation that makes the two portals coincide. UpdateOffset grows a breadth-first walk through
 * connected portals with open and closed sets, recording hop counts and queuing loads for
 * unconnected portals. Objects update at most once between draws and share one BasicEffect, and
 * ray picks cross portals using a per-query id to avoid revisiting sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Game3D;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace prirotra.Tools
{
    public class nSection
    {
        public static int       LoopID;

        public AABB3            Bounds { get; protected set; }
        public nWorld           World { get; internal set; }
        public object           Tag { get; set; }
        /// <summary>
        /// Hop count from the section the walk started at, written by UpdateOffset; only sections
        /// at zero or below draw their bounds.
        /// </summary>
        public int              StepsFromZero;

        public int              PortalCount { get { return portals.Count; } }
        /// <summary>
        /// Counts only portals whose Connection is set, unlike PortalCount.
        /// </summary>
        public int              PortalsConnectedCount
        {
            get
            {
                int c = 0;
                foreach (nPortal p in portals)
                    if (p.Connection != null)
                        ++c;
                return c;
            }
        }

        /// <summary>
        /// Maps this section's local space into the space of the section activated with a null
        /// origin; OffsetPosition is its translation row.
        /// </summary>
        public Matrix           WorldOffset { get; internal set; }
        public Vector3          OffsetPosition { get; internal set; }

        protected List<nPortal> portals = new List<nPortal>();
        protected List<nObject> objects = new List<nObject>();
        private prirotra.Game3D.Box3D boundingMesh;
        protected nPortal       origin;

        public nSection     (nPortal from, AABB3 bounds)
        {
            // Without a source portal World stays null until set elsewhere, and AddObj needs it
            // for World.Content.
            if (from != null) World = from.Section.World;
            Bounds              = bounds;
            // The box is built from size and centre, so Min (0,0,0) with Size (10,10,2) gives
            // Position (5,5,1).
            boundingMesh        = new Box3D() { Size = Bounds.Size, Position = Bounds.Min + (Bounds.Size / 2.0f) };
            boundingMesh.FillMode = PrimitiveFillMode.Invisible;
            boundingMesh.WireframeEnabled = true;
            origin              = from;
        }

        public void Initialize()
        {
            initialize();
            // The subclass hook runs before the back-portal is attached, so objects it adds come
            // first in the lists.
            AttachOrigin(origin);
        }
        protected virtual void initialize() { }

        public void Activate(nPortal origin)
        {
            if (origin == null)
            {
                WorldOffset = Matrix.Identity;
                OffsetPosition = Vector3.Zero;
            }
            else
            {
                // XNA matrices apply left to right, so the origin section's offset comes first,
                // then a shift by the negated Offset of the portal on this side; for pure
                // translations the vectors simply add.
                Matrix m = origin.Section.WorldOffset * Matrix.CreateTranslation(-origin.Connection.Offset);
                WorldOffset = m;
                OffsetPosition = new Vector3(m.M41, m.M42, m.M43);
            }
            activate(origin);
        }
        protected virtual void activate(nPortal origin) { }

        public void AddObj(nObject obj)
        {
            // An object belongs to one section at a time, so moving it removes it from the old
            // lists first.
            if (obj.Section != null) obj.Section.RemoveObj(obj);
            obj.Section = this;
            obj.Load(World.Content);
            objects.Add(obj);
            // Portals sit in both lists: objects for update, draw and picking, portals for
            // traversal.
            if (obj is nPortal) portals.Add(obj as nPortal);
        }
        public void RemoveObj(nObject obj)
        {
            objects.Remove(obj);
            if (obj is nPortal) portals.Remove(obj as nPortal);
            obj.Section = null;
        }
        public virtual void Load(Microsoft.Xna.Framework.Content.ContentManager cm, int len)
        {
            boundingMesh.LoadContent();
            foreach (nObject o in objects)
                o.Load(cm);
        }

        /// <summary>
        /// Runs one expansion step. The caller owns steps and the sets, and this section marks
        /// itself closed. It then activates each connected neighbour that is not yet closed,
        /// relative to the portal leading there, and adds it to open. With addNeighbours false only
        /// the bookkeeping happens.
        /// </summary>
        internal void UpdateOffset(ref int steps, ref bool loadNeightbours, ref bool addNeighbours, HashSet<nSection> open, HashSet<nSection> closed)
        {
            closed.Add(this);
            StepsFromZero = steps;
            if (addNeighbours)
            {
                foreach (nPortal p in portals)
                {
                    if (p.Connection != null)
                    {
                        nSection s = p.Connection.Section;
                        if (!closed.Contains(s))
                        {
                            s.Activate(p);
                            open.Add(s);
                        }
                    }
                    else if (loadNeightbours)
                    {
                        // Unconnected portals are queued for loading one hop further out.
                        World.QueLoad(steps + 1, p);
                    }
                }
            }
        }
        
        

        public virtual void Update(GTime gt)
        {
            Ward.Count("NodeSection.Update");
            boundingMesh.Update();
            foreach (nObject o in objects)
                o.Update(gt);
        }

        public virtual void Draw(ref Matrix world, ref Matrix view, ref Matrix proj)
        {
            Ward.Count("NodeSection.Draw");
            // Bounds are drawn only for the step-zero section, and only when both global flags are
            // set.
            if((bool)Globals.Ds2 && StepsFromZero <= 0 && (bool)Globals.Ds9)
            {
                boundingMesh.World = WorldOffset * world;
                boundingMesh.Draw(ref view, ref proj);
            }

            foreach (nObject o in objects)
                o.Draw(ref view, ref proj);
        }

        internal nPortal checkMove(Vector3 checkPos, float currentLen)
        {
            // A zero vector means there is no movement to test.
            if (checkPos == Vector3.Zero) return null;
            AABB3 bb = Bounds;
            // Only X and Y then decide the result, provided 0.1 lies within the bounds' Z range.
            checkPos.Z = 0.1f; // Let's reset the Z axis while we're at it.
            if (bb.Contains(checkPos))
                return null;

            // Find connection.
            Vector3 side = Vectors.ClosestUnit(checkPos);
            // Only a connected portal facing the chosen side is returned; an unconnected one
            // yields null as if there were no exit.
            foreach(nPortal p in portals)
                if (p.ConnectionDirection == side && p.Connection != null)
                    return p; 
            return null;
        }

        protected virtual void AttachOrigin(nPortal from)
        {
            if (from == null) return;
            // The mirror portal's Position is the component-wise product with the reversed
            // direction, so from at (5,3,0) facing (1,0,0) gives (-5,0,0). The constructor's
            // Connect runs before the initializer sets Position, so from.Connect(o) recomputes the
            // Offsets. o.Offset becomes (-10,-3,0), so this section is translated by (10,3,0),
            // placing o exactly on from.
            nPortal o = new nPortal(this, from, -from.ConnectionDirection) { Position = from.Position * -from.ConnectionDirection };
            from.Connect(o);
            AddObj(o);
        }

        public object GetObjFromRay(Microsoft.Xna.Framework.Ray ray, bool checkConnections, int loop)
        {
            // Each query passes one loop id, so a section reached again through a portal cycle
            // returns null instead of recursing forever.
            if (loop == lastLoop) return null;
            lastLoop = loop;
            return getObjFromRay(ray, checkConnections, loop);
        }
        protected virtual object getObjFromRay(Microsoft.Xna.Framework.Ray ray, bool checkConnections, int loop)
        {
            foreach (nObject o in objects)
                if (ray.Intersects(new BoundingBox(o.BoundingBox.Min + OffsetPosition, o.BoundingBox.Max + OffsetPosition)) != null)
                    return o;
            if (checkConnections)
            {
                foreach (nPortal p in portals)
                    if (p.Connection != null)
                    {
                        object o = p.Connection.Section.GetObjFromRay(ray, true, loop);
                        if (o != null) return o;
                    }
            }
            return null;
        }

        // Starts below every query id, so the first query (LoopID 0) does not read as already visited.
        private int lastLoop = -1;
        public override string ToString()
        {
            if (Tag != null) return Tag.ToString();
            return "Tag=NULL";
        }
    }

    public class nPortal : nObject
    {
        private nPortal connection;
        /// <summary>
        /// Assigning Connection goes through Connect, so both ends link and offsets are recomputed.
        /// </summary>
        public nPortal Connection { get { return connection; } set { Connect(value); } }
        public Vector3 ConnectionDirection { get; private set; }
        /// <summary>
        /// This portal's position minus its partner's, each in its own section's space; Activate
        /// negates the partner's value to place a section.
        /// </summary>
        public Vector3 Offset { get; private set; }

        public override Vector3 Position
        {
            get { return base.Position; }
            set
            {
                base.Position = value;
                // Reconnecting refreshes both Offsets and re-places the partner's section.
                if (connection != null)
                    Connect(Connection);
            }
        }

        public nPortal(nSection section, nPortal node, Vector3 nodeDirection) :
            base(Vector3.One)
        {
            Section = section;
            ConnectionDirection = nodeDirection;
            // Position is still at its default here, so callers that set it afterwards need
            // another Connect, as the setter and AttachOrigin provide.
            Connect(node);
        }

        protected override void update(GTime gt)
        {
            base.update(gt);
        }
        public override void Draw(ref Matrix view, ref Matrix proj)
        {
            // SharedEffect is shared by every object, so this colour stays set for whatever draws
            // next.
            if ((bool)Globals.Ds2)
                nObject.SharedEffect.DiffuseColor =
                    (Connection == null ? Color.Red : Color.LightGreen).ToVector3();
            base.Draw(ref view, ref proj);
        }

        public void UpdateConnection(GTime gt)
        {
            // The flag in nObject.Update keeps objects in the partner section from updating twice
            // before the next draw.
            if (Connection != null)
                Connection.Section.Update(gt);
        }
        public virtual void Connect(nPortal node)
        {
            connection = node;
            if (connection == null) return;
            node.connection = this;
            Offset = Position - Connection.Position;
            node.Offset = Connection.Position - Position;
            node.Section.Activate(this);
        }

        public override string ToString()
        {
            return Section.ToString() + " -> " + (Connection == null ? "NULL" : Connection.Section.ToString());
        }
    }

    public class nObject
    {
        /// <summary>
        /// Taken from the first object that loads and handed to each later one.
        /// </summary>
        public static BasicEffect SharedEffect;

        public virtual Vector3 Position { get { return pos; } set
            {
                pos = value;
                boundingMesh.Position = pos;
                // Box and picking bounds follow the position, anchored at their bottom centre.
                bb.CenterBottom = pos;
            } }
        public AABB3 BoundingBox { get { return bb; } }
        public nSection Section { get; internal set; }

        private Vector3 pos;
        private Model mesh;
        private prirotra.Game3D.Box3D boundingMesh;
        private bool updated;
        private AABB3 bb;
        public nObject(Vector3 size)
        {
            boundingMesh = new Box3D() { Size = size };
            boundingMesh.FillMode = PrimitiveFillMode.Invisible;
            boundingMesh.WireframeEnabled = true;
            bb = new AABB3(Vector3.Zero, size) { CenterBottom = pos };
        }

        bool loaded = false;
        public void Load(ContentManager cm)
        {
            // Loads once per object, however many sections add it.
            if (loaded) return;
            loaded = true;
            if (SharedEffect != null) boundingMesh.Effect = SharedEffect;
            boundingMesh.LoadContent();
            if (SharedEffect == null)
            {
                SharedEffect = boundingMesh.BasicEffect;
                SharedEffect.VertexColorEnabled = false;
            }
        }
        public void Update(GTime gt)
        {
            // Draw clears this flag, so an object reached by several paths in one frame updates
            // once.
            if (updated) return;
            updated = true;
            update(gt);
            boundingMesh.Update();
        }
        protected virtual void update(GTime gt) { }
        public virtual void Draw(ref Matrix view, ref Matrix proj)
        {
            // Detached objects skip drawing and so keep their updated flag set.
            if (Section == null) return;
            updated = false;
            if ((bool)Globals.Ds2 && (bool)Globals.Ds9)
            {
                boundingMesh.World = Section.WorldOffset;
                boundingMesh.Draw(ref view, ref proj);
            }
        }

        public virtual void Draw2D(SpriteBatch sb, Frame frame) { }
    }
    public class nPos
    {
        public Vector3 Position { get; set; }
        public nSection Section { get; set; }
        /// <summary>
        /// Section must be set; adding its offset moves the local position into shared space.
        /// </summary>
        public Vector3 RenderPos { get { return Position + Section.OffsetPosition; } }
    }
}
