/*
 * Orders the cells of an integer range, rectangle or box for a callback, which receives each cell
 * with a running visit index; the orders are diagonal sweeps, outward from the middle by flood
 * fill or by sorted distance, and the surface only. Walks that return bool stop and return true as
 * soon as the callback returns true, and return false after the last cell. Upper bounds are
 * exclusive throughout. Stepper3 advances a single 3D position cell by cell and wraps around
 * instead of calling back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace prirotra.Tools
{
    public static class Looping
    {
        /// <summary>
        /// Receives x, y and the number of cells visited before this one; returning true stops the
        /// walk.
        /// </summary>
        public delegate bool forXY2(int x, int y, int i);

        public static bool Diagonal(int maxX, int maxY, forXY2 code, DiagonalLoopDirection direction = DiagonalLoopDirection.BottomLeftDown)
        {
            return Diagonal(0, maxX, 0, maxY, code, direction);
        }

        public enum DiagonalLoopDirection { BottomLeftDown, BottomLeftUp, TopRightDown, TopRightUp };

        /// <summary>
        /// Visits every cell of [minX, maxX) × [minY, maxY) once, grouped by diagonals of constant
        /// x - y. For a 3 × 3 box from zero, BottomLeftDown gives (2,0), (1,0), (2,1), (0,0),
        /// (1,1), (2,2), (0,1), (1,2), (0,2); the Up variants walk each diagonal from its far end,
        /// and the TopRight variants take the diagonals in reverse order.
        /// </summary>
        public static bool Diagonal(int minX, int maxX, int minY, int maxY, forXY2 code, DiagonalLoopDirection direction = DiagonalLoopDirection.BottomLeftDown)
        {
            // One counter runs across both loops, so the index keeps rising through the whole
            // walk.
            int i = 0;
            switch (direction)
            {
                case DiagonalLoopDirection.BottomLeftDown:
                    // Diagonals that start on row minY, from x = maxX - 1 leftwards; the Min bound
                    // ends each one where it leaves the box on x or y.
                    for (int i_2 = maxX - 1; i_2 >= minX; i_2--)
                        for (int i_3 = 0; i_3 < Math.Min(maxX - i_2, maxY - minY); i_3++)
                            if (code(i_2 + i_3, minY + i_3, i++)) return true;
                    // Diagonals that start on column minX, from row minY + 1 upwards, since the
                    // one starting at minY was walked by the first loop.
                    for (int i_3 = minY + 1; i_3 < maxY; i_3++)
                        for (int i_4 = 0; i_4 < Math.Min(maxY - i_3, maxX - minX); i_4++)
                            if (code(minX + i_4, i_3 + i_4, i++)) return true;
                    break;
                case DiagonalLoopDirection.BottomLeftUp:
                    for (int i_2 = maxX - 1; i_2 >= minX; i_2--)
                        for (int i_3 = Math.Min(maxX - i_2, maxY - minY) - 1; i_3 >= 0; i_3--)
                            if (code(i_2 + i_3, minY + i_3, i++)) return true;
                    for (int i_3 = minY + 1; i_3 < maxY; i_3++)
                        for (int i_4 = Math.Min(maxY - i_3, maxX - minX) - 1; i_4 >= 0; i_4--)
                            if (code(minX + i_4, i_3 + i_4, i++)) return true;
                    break;
                case DiagonalLoopDirection.TopRightDown:
                    // Column-start diagonals first, from row maxY - 1 down to minY + 1, then
                    // row-start ones from minX to the right.
                    for (int i_3 = maxY - 1; i_3 >= minY + 1; i_3--)
                        for (int i_4 = 0; i_4 < Math.Min(maxY - i_3, maxX - minX); i_4++)
                            if (code(minX + i_4, i_3 + i_4, i++)) return true;
                    for (int i_2 = minX; i_2 < maxX; i_2++)
                        for (int i_3 = 0; i_3 < Math.Min(maxX - i_2, maxY - minY); i_3++)
                            if (code(i_2 + i_3, minY + i_3, i++)) return true;
                    break;
                case DiagonalLoopDirection.TopRightUp:
                    for (int i_3 = maxY - 1; i_3 >= minY + 1; i_3--)
                        for (int i_4 = Math.Min(maxY - i_3, maxX - minX) - 1; i_4 >= 0; i_4--)
                            if (code(minX + i_4, i_3 + i_4, i++)) return true;
                    for (int i_2 = minX; i_2 < maxX; i_2++)
                        for (int i_3 = Math.Min(maxX - i_2, maxY - minY) - 1; i_3 >= 0; i_3--)
                            if (code(i_2 + i_3, minY + i_3, i++)) return true;
                    break;
                default: throw new ArgumentOutOfRangeException("direction");
            }
            return false;
        }

        public delegate void forX(int x);
        /// <summary>
        /// Calls code for each value of [x, X) starting at the middle and alternating below and
        /// above it: for x = 0, X = 5 the order is 2, 1, 3, 0, 4. The lower half is never longer
        /// than the upper one, so the loop over the upper half reaches every value, and the neg
        /// check only drops steps once the lower side is used up.
        /// </summary>
        public static void forMid(int x, int X, forX code)
        {
            int mid = x + (X - x) / 2;
            int neg = mid - 1;
            for (int i = mid; i < X; i++)
            {
                code(i);
                if (neg >= x)
                    code(neg);
                neg--;
            }
        }
        public delegate bool forXY(Point2 point, int index);
        private static Point2[] vectors2D = new[] { new Point2(1, 0), new Point2(-1, 0), new Point2(0, 1), new Point2(0, -1) };
        /// <summary>
        /// Breadth-first flood fill from the centre cell, so cells arrive in rings of growing
        /// Manhattan distance from it. Work is done in local coordinates from zero and min is added
        /// back only for the callback. max must exceed min on each axis, because the centre cell is
        /// marked in b before the loop.
        /// </summary>
        public static bool forMidD(Point2 min, Point2 max, forXY code)
        {

            int i = 0;
            Point2 size = max - min;
            Point2 mid = size / 2;
            Queue<Point2> q = new Queue<Point2>();
            // Marks cells already queued, so each cell is enqueued and visited once.
            bool[,] b = new bool[size.X, size.Y];
            // max now holds the local upper bound, equal to size.
            max -= min;
            q.Enqueue(new Point2(mid.X, mid.Y));
            b[mid.X, mid.Y] = true;
            while (q.Count > 0)
            {
                var p = q.Dequeue();
                if (code(p + min, i))
                {
                    return true;
                }
                i++;
                for (int ii = 0; ii < 4; ii++)
                {
                    var pp = p + vectors2D[ii];
                    if (pp.X < max.X && pp.Y < max.Y && pp.X >= 0 && pp.Y >= 0 && !b[pp.X, pp.Y])
                    {
                        q.Enqueue(pp);
                        b[pp.X, pp.Y] = true;
                    }
                }
            }
            return false;
        }

        public delegate bool forXYZ(Point3 point, int index);

        private static Point3[] vectors3D = new[] { new Point3(0, 0, 1), new Point3(0, 0, -1), new Point3(0, 1, 0), new Point3(0, -1, 0), new Point3(1, 0, 0), new Point3(-1, 0, 0) };
        /// <summary>
        /// The 3D form of the flood fill above, with the six face neighbours and the same local
        /// coordinates, bounds and stop rule.
        /// </summary>
        public static bool forMidD(Point3 min, Point3 max, forXYZ code)
        {
            int i = 0;
            Point3 size = max - min;
            Point3 mid = size / 2;
            Queue<Point3> q = new Queue<Point3>();
            bool[, ,] b = new bool[size.X, size.Y, size.Z];
            max -= min;
            q.Enqueue(new Point3(mid.X, mid.Y, mid.Z));
            b[mid.X, mid.Y, mid.Z] = true;
            while (q.Count > 0)
            {
                var p = q.Dequeue();
                if (code(p + min, i))
                {
                    return true;
                }
                i++;
                for (int ii = 0; ii < 6; ii++)
                {
                    var pp = p + vectors3D[ii];
                    if (pp.X < max.X && pp.Y < max.Y && pp.Z < max.Z && pp.X >= 0 && pp.Y >= 0 && pp.Z >= 0 && !b[pp.X, pp.Y, pp.Z])
                    {
                        q.Enqueue(pp);
                        b[pp.X, pp.Y, pp.Z] = true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Visits every cell sorted by squared distance from the centre, giving round shells. The
        /// callback gets cells of [min, max), and its return value is ignored.
        /// </summary>
        public static void forMidC(Point3 min, Point3 max, forXYZ code)
        {
            Point3 size = max - min;
            Point3 mid = size / 2;
            max -= min;
            // Every local cell is listed, then sorted; List.Sort is not stable, so cells at equal
            // distance come in no fixed order.
            var l = new List<Point3>(size.X * size.Y * size.Z);
            for (int x = 0; x < size.X; x++)
                for (int y = 0; y < size.Y; y++)
                    for (int z = 0; z < size.Z; z++)
                    {
                        l.Add(new Point3(x, y, z));
                    }
            l.Sort((a, b) =>
                (Math.Pow(a.X - mid.X, 2) + Math.Pow(a.Y - mid.Y, 2) + Math.Pow(a.Z - mid.Z, 2)).CompareTo(
                Math.Pow(b.X - mid.X, 2) + Math.Pow(b.Y - mid.Y, 2) + Math.Pow(b.Z - mid.Z, 2)
                    ));
            // i is the cell's rank in the sorted order, and min is added back to give real
            // coordinates.
            for (int i = 0; i < l.Count; i++)
                code(l[i] + min, i);

        }
        /// <summary>
        /// Like forMidC, but ordered by the largest single-axis distance from the centre, so cells
        /// come in cube-shaped shells: in a 3 × 3 × 3 box the centre comes first and the other 26
        /// cells, all at distance 1, follow in no fixed order. The callback's return value is
        /// ignored.
        /// </summary>
        public static void forMidS(Point3 min, Point3 max, forXYZ code)
        {
            Point3 size = max - min;
            Point3 mid = size / 2;
            max -= min;
            var l = new List<Point3>(size.X * size.Y * size.Z);
            for (int x = 0; x < size.X; x++)
                for (int y = 0; y < size.Y; y++)
                    for (int z = 0; z < size.Z; z++)
                    {
                        l.Add(new Point3(x, y, z));
                    }
            l.Sort((a, b) =>
                Math.Max(
                Math.Abs(a.X - mid.X),
                Math.Max(
                Math.Abs(a.Y - mid.Y),
                Math.Abs(a.Z - mid.Z))).CompareTo(
                    Math.Max(
                Math.Abs(b.X - mid.X),
                Math.Max(
                Math.Abs(b.Y - mid.Y),
                Math.Abs(b.Z - mid.Z))))
                    );
            for (int i = 0; i < l.Count; i++)
                code(l[i] + min, i);

        }

        /// <summary>
        /// Visits each surface cell of [min, max) exactly once: both z faces in full, then both y
        /// faces without the rows the z faces covered, then both x faces without anything covered.
        /// A 3 × 3 × 3 box gives 18 + 6 + 2 = 26 cells. When an axis is one cell thick its two
        /// faces coincide, so only the min face is walked and the method returns, since every later
        /// loop would have an empty range.
        /// </summary>
        public static bool forEdges(Point3 min, Point3 max, forXYZ code)
        {
            int i = 0;
            if (max.Z - min.Z <= 1)
            {
                for (int x = min.X; x < max.X; x++)
                {
                    for (int y = min.Y; y < max.Y; y++)
                    {
                        if (code(new Point3(x, y, (min.Z)), i++))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            for (int x = min.X; x < max.X; x++)
            {
                for (int y = min.Y; y < max.Y; y++)
                {
                    if (code(new Point3(x, y, (min.Z)), i++))
                    {
                        return true;
                    }
                    if (code(new Point3(x, y, (max.Z - 1)), i++))
                    {
                        return true;
                    }
                }
            }

            if (max.Y - min.Y <= 1)
            {
                for (int x = min.X; x < max.X; x++)
                {
                    for (int z = min.Z + 1; z < max.Z - 1; z++)
                    {
                        if (code(new Point3(x, min.Y, z), i++))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            for (int x = min.X; x < max.X; x++)
            {
                // z stops one short of each end because those rows belong to the z faces.
                for (int z = min.Z + 1; z < max.Z - 1; z++)
                {
                    if (code(new Point3(x, (min.Y), z), i++))
                    {
                        return true;
                    }
                    if (code(new Point3(x, (max.Y - 1), z), i++))
                    {
                        return true;
                    }
                }
            }

            if (max.X - min.X <= 1)
            {
                for (int y = min.Y + 1; y < max.Y - 1; y++)
                {
                    for (int z = min.Z + 1; z < max.Z - 1; z++)
                    {
                        if (code(new Point3(min.X, y, z), i++))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            // y and z both skip their end values, which the z and y faces already covered.
            for (int y = min.Y + 1; y < max.Y - 1; y++)
            {
                for (int z = min.Z + 1; z < max.Z - 1; z++)
                {
                    if (code(new Point3((min.X), y, z), i++))
                    {
                        return true;
                    }
                    if (code(new Point3((max.X - 1), y, z), i++))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Odometer-style position over [From, To): Step adds Increment to X and carries into Y and
        /// then Z. From (0,0,0) to (2,2,2) it goes (0,0,0), (1,0,0), (0,1,0), (1,1,0), (0,0,1), and
        /// after (1,1,1) back to (0,0,0). Being a struct, Step changes only the copy it is called
        /// on.
        /// </summary>
        public struct Stepper3
        {
            public Point3 From, To;

            public Point3 Value;
            public int Increment;
            public void Step()
            {
                Value.X += Increment;
                if (Value.X >= To.X)
                {
                    // Axes wrap to the starting value given in the constructor.
                    Value.X = From.X;
                    Value.Y += Increment;
                    if (Value.Y >= To.Y)
                    {
                        Value.Y = From.Y;
                        Value.Z += Increment;
                        if (Value.Z >= To.Z)
                        {
                            // Passing To on Z starts the whole sweep over at the start.
                            Value = From;
                        }
                    }
                }
            }

            public Stepper3(Point3 from, Point3 to)
            {
                Increment = 1;
                Value = From = from;
                To = to;
            }
            public Stepper3(Point3 to)
            {
                Increment = 1;
                Value = From = Point3.Zero;
                To = to;
            }
        }
    }
}
