using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace prirotra.Game2D
{
    // a particle system allows you to configure a lot of pretty little particles in ways that would normally
    // be tricky to manage by yourself (system will handle it all for you)

    public class Particle2DSystem
    {
        // a string name can be used to load the texture in the Content.Manager pattern
        public string TexturePath { get; private set; }
        public Texture2D Texture { get; private set; }
        public Vector2 TextureOrigin { get; private set; }

        public FrameCollection CullingBounds;

        /// <summary>
        /// Counts only live particles, not the pooled ones.
        /// </summary>
        public int ActiveParticles { get { return particles.Count; } }
        public float DrawDepth { get; set; }

        // set a handler to manage the behavior of the particles individually
        public Particle2DUpdate OnUpdateParticle; // how to handle each particle
        public Particle2DInit OnInitializeParticle; // how to initialize this type of particle. use Emitters to setup spawns of specific particles
        public Emitter2DEvent OnUpdateEmitter; // how to modify all emitters at once

        public bool PixelClampPosition;

        // Emitters are the spawn points that particles are are emitted from, particles will handle their own data and update thereafter
        public List<Emitter2D> Emitters = new List<Emitter2D>();
        /// <summary>
        /// Finished particles move into the pool and are reused by TrySpawnParticle.
        /// </summary>
        List<Particle2D> particles = new List<Particle2D>(); // active particles
        Stack<Particle2D> pool = new Stack<Particle2D>(); // placeholder particles

        // create a particle system that will load from the default Content Directory Texture Library
        public Particle2DSystem(string textureName)
        {
            TexturePath = textureName;
            DrawDepth = 0.5f;
        }
        public void LoadContent(ContentManager content)
        {
            Texture = content.Load<Texture2D>(TexturePath);
            // This is integer division, so an odd size rounds down: a width of 33 gives an origin
            // of 16.
            TextureOrigin = new Vector2(Texture.Width / 2, Texture.Height / 2);
        }

        public void Update(GTime gt)
        {
            // Update the emitters
            foreach (var em in Emitters)
            {
                if(OnUpdateEmitter != null) OnUpdateEmitter(em);
                em.Update(gt);
            }
            // update and remove the particles
            for(int i=particles.Count-1;i>=0;i--) // need them reverse bc removals
            {
                var p = particles[i];
                p.Update(gt, this);
                // The check runs after Update, so every particle gets one update in the frame it
                // expires.
                if(p.Life >= p.LifeTime) // time to remove 
                {
                    pool.Push(p); // place it back into the lobby to reanimate again 
                        particles.RemoveAt(i);
                }
            }

        }
        public void Draw(SpriteBatch sb)
        {
            // Debug render emitters
            float tdraw;
            if (Globals.Ds2)
            {
                foreach (var em in Emitters) em.DrawDebug(sb);
            }
            // Each particle draw adds 0.000001 to DrawDepth. Restoring the value afterwards stops
            // it drifting upward across frames. For example, 1000 particles end 0.001 above the
            // base before the reset.
            tdraw = DrawDepth; // for the particles it gets messy trying to calculate them individually, we will just assume the same value for all particle to mimic an emitter if no custom per particle is set (ex. sprite.drawdepth + < .01f could be enough to update as needed
            if (PixelClampPosition)
            {
                foreach (var p in particles) p.DrawPixelClamp(sb, this);
            }
            else
            {
                foreach (var p in particles) p.Draw(sb, this);
            }
            
            DrawDepth = tdraw;

        }
        // low level "raw" spawn, this actually takes an emitter (no types here, as you just manage spawning using your emitters you build)
        public virtual Particle2D TrySpawnParticle(Emitter2D emitter, Vector2 pos)
        {
            // check culling bounds
            if (CullingBounds != null)
            {
                // A rejected spawn returns null before the pool is touched. Callers must handle
                // null.
                if (!CullingBounds.CullCheck(pos, 0)) return null;
            }

            // grab from Stack pool if available 
            Particle2D P;
            if (pool.Count > 0) P = pool.Pop();
            else P = new Particle2D(); // else just allocate
            // OnInitializeParticle runs last, so it can override the emitter defaults and the tag.
            particles.Add(P);
            // Initialize using this emitter...
            emitter.InitializeParticle(P, pos);
            P.Emitter = emitter;
            P.Tag = emitter.ParticleSpawnTag;
            if (OnInitializeParticle != null) OnInitializeParticle(P);
            return P;
        }

        /// <summary>
        /// Simulate particles updating 1/60s, X amount of times in total, not as smooth but runs to update time=0
        /// </summary>
        public void PreRun(float seconds)
        {
            float timestep = 1f / 60f;
            // steps stays a float, so the loop rounds up: 0.5 s gives 30 updates and 0.51 s gives
            // 31. Every update uses GTime.StaticFrame, whatever timestep is.
            float steps = seconds / timestep;
            for (int i = 0; i < steps; i++) this.Update( GTime.StaticFrame );
        }
    }

    // individual particle, all state is managed in this here
    public class Particle2D
    {
        public Emitter2D Emitter;
        public Rectangle? TexSource;
        public Vector2 Position, Velocity;
        public float Rotation;
        public Vector2 Scale = Vector2.One;
        public Color Color = Color.White;
        public Vector2? Origin;
        public float Life;
        public float LifeTime;
        public object Tag;
        /// <summary>
        /// This is static, so one value applies to every particle in every system.
        /// </summary>
        public static SpriteEffects Effects;

        public virtual void Update(GTime gt, Particle2DSystem sys)
        {
            // simple mover update (you can use Update overrides to extend particles with whatever you want)
            Position += Velocity;
            Life += gt.ElapsedSec;
            if(sys.OnUpdateParticle != null) sys.OnUpdateParticle(this, gt);
        }
        public virtual void Draw(SpriteBatch sb, Particle2DSystem sys)
        { // draws raw, unclamped to pixel position
            // Origin precedence: an explicit Origin first, then zero when a source rectangle is
            // set, otherwise the texture centre.
            sb.Draw(sys.Texture, new Vector2(Position.X, Position.Y), TexSource, Color, Rotation, Origin != null ? Origin.Value
                : TexSource != null ? Vector2.Zero : sys.TextureOrigin, Scale, Effects, sys.DrawDepth += 0.000001f);
        }
        public virtual void DrawPixelClamp(SpriteBatch sb, Particle2DSystem sys)
        { // draws "nicer", converted x,y to int, for a nice little stream
            // The int cast truncates toward zero, so -0.7 and 0.7 both draw at 0.
            sb.Draw(sys.Texture, new Vector2((int)Position.X, (int)Position.Y), TexSource, Color, Rotation, Origin != null ? Origin.Value
                : TexSource != null ? Vector2.Zero : sys.TextureOrigin, Scale, Effects, sys.DrawDepth += 0.000001f);
        }
    }
}
