/*
 * Builds an undirected graph of positioned nodes, finds routes through it with an A* search, and
 * moves a walker along the found route by distance. Connect shares one connection object between
 * both endpoints, so either node can reach the other through it. CalculatePath keeps its search
 * state in per-node fields and static open and closed lists, then resets that state before
 * returning, so two searches cannot overlap. The walker keeps its route as a list whose first
 * entry is the node it last passed, and Walk drops entries as the accumulated distance covers each
 * connection's length.
 */
using prirotra.Game3D;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace prirotra.Tools {

    public class Pathnode {
        public Pathnode(Vector3 position) {
            Position = position;
        }

        public Vector3 Position { get; set; }

        public object Tag { get; set; }
        public List<PathnodeConnection> Connections { get; } = new List<PathnodeConnection>();

        public PathnodeConnection FindConnection(Pathnode node) {
            foreach (var conn in Connections) if (conn.Other(this) == node) return conn;
            return null;
        }

        /// <summary>
        /// A distance of -1 means the Euclidean distance between the two positions is used.
        /// Repeated calls add further connections between the same pair.
        /// </summary>
        public void Connect(Pathnode other, float distance = -1) {
            if (distance == -1) distance = Vector3.Distance(Position, other.Position);
            PathnodeConnection connector = new PathnodeConnection(this, other, distance);
            Connections.Add(connector);
            other.Connections.Add(connector);
        }

        public void DrawDebug(float size, Matrix world, Matrix view, Matrix projection, Color color) {
            Draw3D.DrawPyramid(Matrix.CreateScale(0.1f, 0.1f, size) * Matrix.CreateTranslation(Position) * world, view, projection, color);
        }

        public override string ToString() {
            // The trailing X shows that the node still holds search state.
            return $"Pathnode ({Connections.Count}) {Position}" + (inClosed || inOpen || parent != null ? "X" : "");
        }

        #region Pathfinding

        /// <summary>
        /// FromStart is the cost so far, ToGoalEval is the heuristic estimate, and TotalEval is
        /// their sum, which orders the open list. The parent links are followed back to build the
        /// path.
        /// </summary>
        internal float FromStart;
        internal float ToGoalEval;
        internal float TotalEval;
        internal bool inClosed;
        internal bool inOpen;
        internal Pathnode parent;
        private static List<Pathnode> closed;
        private static List<Pathnode> open;
        private static Pathnode _to;
        private static PathnodeEval _eval;

        //Returns true if reachable
        public static bool CalculatePath(Pathnode from, Pathnode to, ref List<Pathnode> path, PathnodeEval customEval = null) {
            // The lists are created on first use and then reused by every later search.
            if (closed == null) {
                closed = new List<Pathnode>();
                open = new List<Pathnode>();
            }
            _eval = customEval != null ? customEval : defaultManhattanEval;
            _to = to;
            path.Clear();
            Pathnode closest;
            bool reached = false;

            from.FromStart = 0;
            from.ToGoalEval = _eval(from, to);
            open.Add(from);
            from.inOpen = true;
            while (open.Count > 0) {
                closest = getClosest();
                // The goal is tested when it is taken from the open list, not when it is added, so
                // a cheaper route found later can still replace its parent.
                if (closest == to) {
                    walkPath(closest, ref path);
                    reached = true;
                    break;
                }

                open.Remove(closest);
                closed.Add(closest);
                closest.inClosed = true;
                closest.inOpen = false;

                foreach (var conn in closest.Connections) {
                    add(conn.Other(closest), closest, closest.FromStart + conn.Distance);
                }
            }

            // If the goal was not reached, the path leads to the explored node with the lowest
            // heuristic estimate. closed[0] is the start node, because it is always the first node
            // closed.
            if (path.Count == 0) {
                Pathnode nearest = closed[0];
                foreach (Pathnode cl in closed) {
                    if (cl.ToGoalEval < nearest.ToGoalEval) nearest = cl;
                }
                walkPath(nearest, ref path);
            }

            // Clearing the flags and parents lets the next search start fresh. The stale cost
            // fields are harmless, because add only reads TotalEval while inOpen is set.
            foreach (Pathnode closedNode in closed) {
                closedNode.inClosed = false;
                closedNode.parent = null;
            }
            closed.Clear();

            foreach (Pathnode openNode in open) {
                openNode.inOpen = false;
                openNode.parent = null;
            }
            open.Clear();
            return reached;
        }

        /// <summary>
        /// Inserting at the front while following parents yields the path in order from the start
        /// node to the given node.
        /// </summary>
        static void walkPath(Pathnode from, ref List<Pathnode> path) {
            Pathnode p = from;
            while (p != null) {
                path.Insert(0, p);
                p = p.parent;
            }
        }

        /// <summary>
        /// A linear scan of the open list. On equal totals the earliest entry wins.
        /// </summary>
        static Pathnode getClosest() {
            Pathnode closest = open[0];
            Pathnode node;
            for (int i = 1; i < open.Count; i++) {
                if ((node = open[i]).TotalEval < closest.TotalEval) closest = node;
            }
            return closest;
        }

        static void add(Pathnode node, Pathnode parent, float dist) {
            if (node.inClosed) return;
            float evalToGoal = _eval(node, _to);
            float evalTotal = dist + evalToGoal;
            // For example, a node already open with a total of 10 keeps its route if the new total
            // is 12, and takes the new parent if the new total is 8 or 10.
            if (node.inOpen && node.TotalEval < evalTotal) return;
            node.ToGoalEval = evalToGoal;
            node.FromStart = dist;
            node.TotalEval = evalTotal;
            node.parent = parent;
            if (!node.inOpen) {
                open.Add(node);
                node.inOpen = true;
            }
        }

        static float defaultManhattanEval(Pathnode a, Pathnode b) {
            return Vectors.Manhattan(a.Position, b.Position);
        }

        #endregion
    }

    public class PathnodeConnection {
        internal PathnodeConnection(Pathnode one, Pathnode two, float dist) {
            One = one;
            Two = two;
            Distance = dist;
        }

        public Pathnode One { get; private set; }
        public Pathnode Two { get; private set; }
        public float Distance { get; private set; }

        /// <summary>
        /// A node that belongs to neither end gets One.
        /// </summary>
        public Pathnode Other(Pathnode This) {
            return One == This ? Two : One;
        }
    }
    //Does not recalucate the path every frame
    public class PathnodeWalker {
        public Pathnode Start { get; private set; }
        public Pathnode Goal { get; private set; }

        /// <summary>
        /// Path is never empty: the constructor seeds it, and each path search writes at least one
        /// node.
        /// </summary>
        public Pathnode Current { get => Path[0]; }
        public PathnodeConnection CurrentConnection { get; private set; }
        public Pathnode Next { get => Path.Count > 1 ? Path[1] : null; }

        private List<Pathnode> path = new List<Pathnode>();
        public List<Pathnode> Path { get => path; }

        public float PhasePosition { get; set; }

        public PathnodeWalker(Pathnode startingPosition) {
            Path.Add(startingPosition);
        }

        public void Walk(float distance) {
            PhasePosition += distance;
            // Leftover distance carries into the next connection, so a distance spanning several
            // connections passes several nodes.
            while (CurrentConnection != null && PhasePosition >= CurrentConnection.Distance) {
                // For example, with connection lengths 2 and 3, Walk(4) passes the first node and
                // leaves PhasePosition at 2, which is two thirds of the way along the second
                // connection.
                PhasePosition -= CurrentConnection.Distance;
                // At the final node the single entry stays, CurrentConnection becomes null, and
                // the loop stops.
                if (Path.Count > 1) Path.RemoveAt(0);
                CurrentConnection = Next != null ? Current.FindConnection(Next) : null;
            }
        }

        public Vector3 GetCurrentPosition() {
            if (Next == null) return Current.Position;
            // After Walk the fraction lies in [0, 1) while a connection remains.
            return Maths.LerpV3(Current.Position, Next.Position, PhasePosition / CurrentConnection.Distance);
        }

        public void CalculatePath(Pathnode goal, PathnodeEval customEval = null) {
            // The search restarts from the last node passed, so any progress along the current
            // connection is discarded by the reset below.
            Start = Current;
            Goal = goal;
            // The path field is passed by ref, so the list that Path exposes is refilled in place.
            Pathnode.CalculatePath(Start, Goal, ref path, customEval);

            if (Next != null) {
                CurrentConnection = Current.FindConnection(Next);
            }

            PhasePosition = 0;
        }
    }
}
