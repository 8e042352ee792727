using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace prirotra.Game2D
{
    // emitter types supported
    // emitters determine X, Y placements
    public class Emitter2D
    {
        public enum EmitterType
        {
            Rectangle,
            Point,
            Circle,
            Line
        }
        public Rectangle? TexSource;
        public WeightedList<Rectangle> TexSources = null;
        public Vector2 Position;
        public Vector2 EmitterArgs;
        public Vector2 BoundsOffset { get; set; }
        public Vector2 BoundsSize { get; set; }
        /// <summary>
        /// Bounds is separate from the spawn shape. It is only drawn, in pink, by DrawDebug.
        /// </summary>
        public AABB Bounds { get { return new AABB(Position + BoundsOffset, BoundsSize); } }
        public object Tag;
        public object ParticleSpawnTag; //This is a tag that the emitter will attach to particles as they spawn, allowing them to differ
        public float EnableTime; // tracks the total duration this emitter has been "Enabled" (going for something and not SpawnEnable)
        public float DisableTime;
        public float SpawnPerSecond = 10f;
        public bool SpawnEnable = true; // default to True, you can change this at any time to control if the emitter spawns.
        public float LifeTimeMin = 1f, LifeTimeMax = 2f;
        public Color Color = Color.White;
        public EmitterType Type { get; private set; } = EmitterType.Point;
        public Particle2DSystem System { get; private set; } // all needed info is there for an operating part of the emitter

        /// <summary>
        /// Creates a new emitter in the given system
        /// </summary>
        /// <param name="system"> The particle system this emitter spawns into.</param>
        public Emitter2D(Particle2DSystem system)
        {
            // Constructing the emitter registers it with the system, so the system's Update drives
            // it from then on.
            System = system;
            System.Emitters.Add(this);
        }

        /// <summary>
        /// Sets an emitter to be a rectangular area.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void Define(float x, float y, float width, float height)
        {
            Position = new Vector2(x, y);
            EmitterArgs = new Vector2(width, height);
            Type = EmitterType.Rectangle;
        }
        public void Define(Vector2 point)
        {
            Position = point;
            Type = EmitterType.Point;
        }

        public void Define(Vector2 circle, float radius)
        {
            Position = circle;
            // The radius is stored in both components. GetSpawnPosition scales X and Y separately
            // and places spawns on the rim, not inside it.
            EmitterArgs = new Vector2(radius, radius);
            Type = EmitterType.Circle;
        }
        /// <summary>
        /// Sets an emitter to be a direct line, up to the user @ runtime in terms of x,y being set somewhere along this line (simulating between start, end)
        /// </summary>
        /// <param name="lineA"></param>
        /// <param name="lineB"></param>
        public void Define(Vector2 lineA, Vector2 lineB)
        {
            Position = lineA;
            // This stores an offset, not an end point: (10,0) to (50,20) stores (40,20).
            EmitterArgs = lineB - lineA; // store the direction
            Type = EmitterType.Line;
        }

        public Vector2 GetSpawnPosition()
        {
            switch (Type)
            {
                // Position is the top-left corner, and EmitterArgs holds the width and height.
                case EmitterType.Rectangle: return new Vector2(Position.X + (Rnd.Float(EmitterArgs.X)), Position.Y + (Rnd.Float(EmitterArgs.Y)));
                case EmitterType.Circle:
                    float angle = Rnd.Float((float)Math.PI * 2);
                    return new Vector2(Position.X + (float)Math.Sin(angle) * EmitterArgs.X, Position.Y + (float)Math.Cos(angle) * (EmitterArgs.Y));
                case EmitterType.Line:
                    float scale = Rnd.Float();
                    return new Vector2(Position.X + scale * EmitterArgs.X, Position.Y + scale * EmitterArgs.Y); // a range 0-1 will be used to randomize along the EmitterArgs (direction of line)
            }
            // Point lands here, and so does any other type. EmitterArgs is ignored.
            return Position; // point/default
        }

        // overriding how the base class updates will supercede very much, this is an important method
        public void Update(GTime gt)
        {
            if (SpawnEnable)
            {
                EnableTime += gt.ElapsedSec;
                DisableTime = 0;
                // fractionals can be left over -- store them as debt until we can spawn a full particle (precision)
                spawnDebt += SpawnPerSecond * gt.ElapsedSec;
                // Spawn attempts count against the debt even when culling rejects them.
                int amount = (int)spawnDebt;
                if (amount > 0)
                {
                    spawnDebt -= amount;
                    for (int i = 0; i < amount; i++) System.TrySpawnParticle(this, GetSpawnPosition());
                }
            }
            else
            {
                // Turning spawning off resets EnableTime, while DisableTime counts up from zero.
                EnableTime = 0;
                DisableTime += gt.ElapsedSec;
            }
            
        }
        float spawnDebt = 0;
        /// <summary>
        /// A random head start keeps emitters created together from firing on the same frames.
        /// </summary>
        public void RandomizeStartDebt()
        {
            spawnDebt = Rnd.Float(0f, 1f);
        }
        /// <summary>
        /// "Privately" used to configure a particle from the provided emitter state (attempts to read the configs from each Emitter)
        /// </summary>
        public void InitializeParticle(Particle2D p, Vector2 position)
        {
            // emitters can initialize their default properties into the particles in a very opaque way
            p.Position = position;
            p.Life = 0;
            // The upper bound is raised to LifeTimeMin, so an inverted range never passes a
            // maximum below the minimum.
            p.LifeTime = Rnd.Float(LifeTimeMin, Math.Max(LifeTimeMin, LifeTimeMax));
            p.Rotation = 0;
            p.Velocity = Vector2.Zero;
            p.Scale = Vector2.One;
            p.Origin = null;
            p.Color = Color;
            // When TexSources is set it takes priority over TexSource.
            if (TexSources == null) p.TexSource = TexSource;
            else p.TexSource = TexSources.RandomElement();
        }

        /// <summary>
        /// High level method that controls whether or not the emitter actually performs spawning, uses "Real World" calculations and a high resolution to calculate exact spawns by default.
        /// </summary>
        /// <returns> The total number of particles spawned </returns>
        public int Trigger(GTime gt = null)
        {
            if (gt == null) gt = GTime.StaticFrame;
            // testing a hi-res, this needs to be good as it's the main fuel of the system for "real world" spawning
            int amount = Math.Max(1, (int)(SpawnPerSecond * gt.ElapsedSec * (1f / 30f)));
            // this REAL world acceptance fixes fps blend ins and its nice and smooth, and does not require your to normalize the rates...
            for (int j = 0; j < amount; j++)
                System.TrySpawnParticle(this, GetSpawnPosition());
            return amount;
        }
        /// <summary>
        /// The Position parameter hides the field. Spawns go to this point and the emitter's shape
        /// is ignored.
        /// </summary>
        public int Trigger(Vector2 Position, GTime gt = null)
        {
            if (gt == null) gt = GTime.StaticFrame;
            // testing a hi-res, this needs to be good as it's the main fuel of the system for "real world" spawning
            int amount = Math.Max(1, (int)(SpawnPerSecond * gt.ElapsedSec * (1f / 30f)));
            // this REAL world acceptance fixes fps blend ins and its nice and smooth, and does not require your to normalize the rates...
            for (int j = 0; j < amount; j++)
                System.TrySpawnParticle(this, Position);
            return amount;
        }

        public void DrawDebug(SpriteBatch sb)
        {
            // bounds
            Draw2D.DrawRectangle(sb, (Rectangle)Bounds, Color.Pink, Globals.DebugLineThickness);
            // shape
            Color col = Color.Yellow;
            switch (Type)
            {
                case EmitterType.Rectangle:
                    Draw2D.DrawRectangle(sb, new Rectangle((int)Position.X, (int)Position.Y, (int)EmitterArgs.X, (int)EmitterArgs.Y), col, Globals.DebugLineThickness);
                    break;
                case EmitterType.Point:
                    Draw2D.DrawCross(sb, Position, col, Globals.DebugLineThickness);
                    break;  
                case EmitterType.Circle:
                    Draw2D.DrawCircle(sb, Position, EmitterArgs.X, col, Globals.DebugLineThickness);
                    break;
                case EmitterType.Line:
                    Draw2D.DrawLine(sb, Position, Position + EmitterArgs, col, Globals.DebugLineThickness);
                    break;
            }
        }
    }
}
