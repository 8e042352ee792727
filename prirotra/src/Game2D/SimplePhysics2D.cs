using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using prirotra.Tools;

namespace prirotra.Game2D
{
    internal class SimplePhysics2D
    {
    }

    /// <summary>
    /// Order each frame: collide, apply gravity, remove disposed objects, then run each remaining
    /// object's Update.
    /// </summary>
    public class physSystem
    {
        // Static Physics Settings -----
        public Vector2 Gravity { get; set; } = new Vector2(0, 0.3f);

        public List<physObj> Objects = new List<physObj>();
        public bool DisableOffScreenObjects;
        // [physics] -------------
        List<physObj> disposeList = new List<physObj>();

        public physObj Add(physObj obj)
        {
            Objects.Add(obj);
            return obj;
        }
        public bool Remove(physObj obj)
        {
            return Objects.Remove(obj);
        }

        public void LoadContent(ContentManager content)
        {
            // run content init on all objects
            foreach (physObj obj in Objects) obj.LoadContent(content);
        }
        public void Update(GTime gt)
        {
            // While paused there is no collision, gravity, removal or object Update.
            if (gt.Paused) return; // should we push a frame even if paused?... set delayedTracking, something (this jumpstarts player fly pls and is very wierd source of bugs)
  
            // check collisions for all objects
            physObj.Collide(Objects, gt);

            // update objects motions
            for (int i = 0; i < Objects.Count; i++)
            {
                var o = Objects[i];
                // Gravity and Velocity
                if (!o.IsStatic && !o.IgnoreGravity) o.Velocity += Gravity; // add gravity

                // Disposed objects are collected first and removed after the loop, so indices stay
                // valid. They miss this frame's Update.
                if (o.Disposed) disposeList.Add(o);
            }

            // remove disposed objects after everything is the simulation frame
            if (disposeList.Count > 0)
            {
                for (int i = 0; i < disposeList.Count; i++) Remove(disposeList[i]);
                disposeList.Clear();
            }

            // update objects states now
            foreach (var o in Objects) o.Update(gt);
        }
        public void DrawDebug(SpriteBatch sb, float thickness = 1, AABB? camCull = null)
        {
            for(int i=0;i<Objects.Count;i++)
            {
                Objects[i].DrawDebug(sb, thickness, camCull);
            }
        }
        public void Draw(SpriteBatch sb, AABB? camCull = null)
        {
            foreach (var obj in Objects) obj.Draw(sb, camCull);
            if (Globals.Ds2) DrawDebug(sb, Globals.DebugLineThickness, camCull);
        }
    }
}
