/*
 * Keeps a graph of world sections joined by portals, with the section holding the camera treated
 * as the origin of local space. Each Update loads at most one queued section and initialises at
 * most one loaded section. It then moves the camera and active section across a portal when the
 * active section reports a crossing, and rebuilds the set of sections to update by walking outward
 * from the active one. Draw renders that same set. The constructor builds the first section from a
 * null portal, and Load loads and initialises it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using prirotra.Game3D;

namespace prirotra.Tools
{
    //layered node world that handles seamless transitions between 
    //sections, with back/forward linked list spanning x amounts of sections
    public class nWorld
    {
        public Vector3Event OnSectionMove { get; set; }
        public nSection ActiveSection { get; private set; }
        public int ActiveCount { get { return updList.Count; } }

        public Camera3D Camera { get; set; }
        public NodeCreation SectionConstructor { get; private set; }
        public NodeCheck LoadCheck { get; set; }
        public ContentManager Content { get; set; }

        private BackgroundWorker worker;

        public int LoadQueLength { get { return loadQue.Count; } }
        /// <summary>
        /// Portals whose sections still need building, oldest first; the sections built from them
        /// wait in loadDone until initialised.
        /// </summary>
        private List<nPortal> loadQue = new List<nPortal>();
        private Queue<nSection> loadDone = new Queue<nSection>();

        /// <summary>
        /// openList and tempList are swapped each round of calcUpdList, so one holds the ring being
        /// expanded while the other collects the next.
        /// </summary>
        private HashSet<nSection> openList = new HashSet<nSection>();
        private HashSet<nSection> updList = new HashSet<nSection>(); //active node list
        private HashSet<nSection> tempList = new HashSet<nSection>();

        public nWorld(Camera3D controlCamera, NodeCreation constructor, ContentManager cm)
        {
            Camera = controlCamera;
            SectionConstructor = constructor;
            ActiveSection = SectionConstructor(null);
            Content = cm;
        }

        public void Load()
        {
            ActiveSection.Load(Content, 0);
            // World is assigned before Initialize, so the section is already linked to this world
            // while it initialises.
            ActiveSection.World = this;
            ActiveSection.Initialize();
        }

        public void Update(GTime gt, int steps, int loadLen)
        {
            //non-threaded loadQue handling
            loadOne();
            initOne();
            Ward.Watch("NodeWorld.LoadQue/LoadDone", string.Format("{0} / {1}", loadQue.Count, loadDone.Count));

            Ward.Watch("NodeWorld.ActiveWorld", ActiveSection);
            //section transitions
            Vector3 testpos = Camera.Position; //camera
            // Squared distance of the camera from the local origin, where calcUpdList places the
            // active section.
            float len = testpos.LengthSquared();
            nPortal p;
            if ((p = ActiveSection.checkMove(Camera.Position, len)) != null)
            {
                //p.Offset is a static prototype, with + opposing axes, and - being the axis
                //to flip for smooth transition of cycled sections
                Camera.Position += -p.Offset;
                OnSectionMove?.Invoke(-p.Offset);
                ActiveSection = p.Connection.Section;
            }

            //get list of active nodes
            calcUpdList(steps, loadLen);

            //update active nodes
            foreach (nSection i in updList)
            {
                i.Update(gt);
            }
        }

        public void Draw(ref Matrix world, ref Matrix view, ref Matrix proj)
        {
            foreach (nSection i in updList)
            {
                i.Draw(ref world, ref view, ref proj);
            }
        }

        public nSection LoadSection(nPortal from)
        {
            nSection ret = SectionConstructor(from);
            //priority 0 = load everything
            ret.Load(Content, 0);
            return ret;
        }

        internal void QueLoad(int prio, nPortal from)
        {
            // A null LoadCheck accepts every portal, and a portal already queued is not added
            // again.
            if (LoadCheck == null || LoadCheck(from))
            {
                if (!loadQue.Contains(from))
                {
                    loadQue.Add(from);
                }
            }
        }

        internal void ReportFinishedLoading(nPortal from)
        {
            // Removes the portal if it is still queued.
            loadQue.Remove(from);
        }

        private void bgThread(object sender, DoWorkEventArgs args)
        {
            while (true)
            {
                loadOne();
                Thread.Sleep(100);
            }
        }

        private void loadOne()
        {
            if (loadQue.Count > 0)
            {
                // The portal stays queued while its section loads and is removed only afterwards,
                // so QueLoad's Contains check blocks requeuing it meanwhile.
                nPortal by = loadQue[0];
                nSection nn = LoadSection(by);
                loadQue.RemoveAt(0);
                loadDone.Enqueue(nn);
            }
        }

        private void initOne()
        {
            if (loadDone.Count > 0)
            {
                nSection nn = loadDone.Dequeue();
                nn.Initialize();
            }
        }

        public object GetObjectFromRay(Ray ray)
        {
            // Post-increment passes the current LoopID and then advances the static counter, so
            // each query gets a new value.
            return ActiveSection.GetObjFromRay(ray, true, nSection.LoopID++);
        }

        private void calcUpdList(int steps, int loadLen)
        {
            // The set is rebuilt from scratch on each Update, so a section drops out once the walk
            // no longer reaches it.
            updList.Clear();
            openList.Clear();
            int st = 0;

            //reset active to center (for movement calcs, since all sections are relative to
            //0,0,0 local space, where the "active" section is
            ActiveSection.WorldOffset = Matrix.Identity;
            ActiveSection.OffsetPosition = Vector3.Zero;

            //add base active node
            openList.Add(ActiveSection);

            while (openList.Count > 0)
            {
                var swap = openList;
                //swap in empty list (from last round) for current (to expand)
                openList = tempList;
                tempList = swap;
                // f2 and f3 tell whether ring index st is within loadLen and steps. With steps 2
                // and loadLen 3, rings 0 and 1 get both true, ring 2 gets only f2, and ring 3
                // onward gets neither.
                bool f2 = st < loadLen;
                bool f3 = st < steps;
                //while each in stepping distance from active
                foreach (nSection i in tempList)
                {
                    // Each section in the current ring receives the ring index, both flags, the
                    // next frontier and the active set. The walk ends once a round adds nothing to
                    // openList.
                    i.UpdateOffset(ref st, ref f2, ref f3, openList, updList);
                }
                ++st;
                // Leaves tempList empty for the next swap.
                tempList.Clear();
            }
        }

        private void addUpdate(nSection section, int steps, int loadLen)
        {
        }

        //asked by network for which priority
        public bool IsActive(nSection section)
        {
            // Reflects the set built by the most recent Update.
            return updList.Contains(section);
        }
    }

}
