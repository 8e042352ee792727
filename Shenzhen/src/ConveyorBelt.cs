/*
 * Moves ingredients along a path of points at a fixed pixel speed, spawns one every 2.8 seconds
 * and deletes those that reach the end. Spawned types are chosen against Master.SpawnDebt: the
 * belt raises the debt on each spawn and order creation lowers it, so spawns lean toward what open
 * orders still need. Other code hands ingredients back through TryPlace and detaches them by
 * setting BeltIndex to -1, which Update then drops. LoadContent must run before Update, because it
 * rebuilds the point list that Update indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Game2D;
using prirotra.Tools;

namespace Shenzhen
{
    class ConveyorBelt : Entity
    {
        /// <summary>
        /// After LoadContent, element 0 is the belt's own position, and every point is shifted by
        /// (16, 11).
        /// </summary>
        Point2[] points;

        /// <summary>
        /// Pixels moved per update; Update turns this into a fraction of the current segment.
        /// </summary>
        public float Speed { get; private set; } = 0.4f;

        List<Ingredient> items = new List<Ingredient>();

        static List<IType> orderTypes = new List<IType>();

        public ConveyorBelt(Point2[] points)
        {
            this.points = points;
            Visible = false;
        }

        public override void LoadContent(ContentManager content)
        {
            // Putting the belt's position first means n level nodes give n+1 points and n
            // segments.
            var newArr = new Point2[points.Length + 1];
            newArr[0] = (Point2)Position + new Point2(16, 11);
            for (int i = 1; i < newArr.Length; i++)
            {
                newArr[i] = points[i - 1] + new Point2(16, 11);
            }
            points = newArr;

            base.LoadContent(content);
        }

        DateTime lastSpawn;

        public override void Update(GTime gt)
        {
            // While paused, pushing lastSpawn forward by the elapsed time stops the wall-clock
            // spawn timer from firing as soon as play resumes.
            if (gt.Paused)
            {
                lastSpawn += gt.ElapsedGameTime;
                return;
            }
            if (lastSpawn + TimeSpan.FromSeconds(2.8f) < DateTime.Now)
                SpawnNext();

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                //Forget about beltindex being -1 - this way we mark it as deleted later, so items on deletion don't one-frame-hop back onto belt
                if (item.BeltIndex == -1)
                {
                    items.RemoveAt(i);
                    i--;
                    continue;
                }

                /*If the index is the last point (counts +1 because if index is last, it can be at last, last+1 position, which is out of bounds,
                 * so remove when exceedign or matching last)
                 */
                if (item.BeltIndex + 1 >= points.Length)
                {
                    World.Remove(item);
                    items.RemoveAt(i);
                    i--;
                    Audio.Play("trash", 50);
                    continue;
                }

                // Progress is a fraction of the segment, so the speed is divided by its length: on
                // a 100 px segment, 0.4 becomes 0.004 per update, and crossing it takes 250
                // updates.
                var point1 = points[item.BeltIndex];
                var point2 = points[item.BeltIndex + 1];
                var diff = point2 - point1;
                var len = diff.Length();

                var spd = Speed / len;

                var beltPos = item.BeltPos + spd;

                item.Position = Vector2.Lerp(point1, point2, beltPos) - new Vector2(10, 10);
                item.BeltPos = beltPos;
                // Reaching the end of a segment starts the next one at 0, and any overshoot is
                // dropped.
                if (beltPos >= 1)
                {
                    item.BeltIndex++;
                    item.BeltPos = 0;
                }
            }

            base.Update(gt);
        }

        public override void Draw(Frame frame, SpriteBatch sb)
        {
            base.Draw(frame, sb);
        }

        /// <summary>
        /// Picks the type in priority order: the first type whose debt is negative, then an entry
        /// drawn and removed from Master.First, then a 25% chance from AllBaseTypes, and otherwise
        /// the weighted Generated list.
        /// </summary>
        public void SpawnNext()
        {
            IType existing = IType.Fabric;
            bool dbt = false;
            foreach (var kvp in Master.SpawnDebt)
            {
                if (kvp.Value < 0)
                {
                    existing = kvp.Key;
                    dbt = true;
                    break;
                }
            }
            if (!dbt)
            {
                if (Master.First.Count > 0)
                {
                    int friendInd = Rnd.Int(Master.First.Count);
                    existing = Master.First[friendInd];
                    Master.First.RemoveAt(friendInd);
                }
                else if (Rnd.Float() < 0.25f)
                    existing = Rnd.FromList(Master.AllBaseTypes);
                else
                    existing = Rnd.FromList(Master.Generated);
            }
            var ing = new Ingredient(existing);
            items.Add(ing);
            World.Add(ing);

            // Each spawn pays back one unit of debt for its type.
            Master.SpawnDebt[existing]++;

            lastSpawn = DateTime.Now;
        }

        /// <summary>
        /// Attaches the ingredient to the first segment its bounding box crosses, and sets its
        /// progress from its distance to the segment start: 20 px along an 80 px segment gives
        /// 0.25. The ingredient joins only the belt's list here, not the world. The method returns
        /// false if no segment is touched.
        /// </summary>
        public bool TryPlace(Ingredient e)
        {
            for (int i = 0; i < points.Length - 1; i++)
            {
                if (e.BoundingBox.Intersects(points[i], points[i + 1]))
                {
                    e.BeltIndex = i;
                    float maxDist = Vector2.Distance(points[i], points[i + 1]);
                    float dist = Vector2.Distance(points[i], e.Position);
                    e.BeltPos = dist / maxDist;
                    items.Add(e);
                    return true;
                }
            }

            return false;
        }
    }
}
