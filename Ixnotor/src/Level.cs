/*
 * Builds a playable level from an Ogmo level file and runs it each frame. Load creates the
 * particle systems and the screen-sized lighting, turns every grid layer into a physics grid,
 * sorts entities into typed lists while adding them as actors, and places lights where certain
 * sprite tiles sit. Update rebuilds the lighting's occluder rectangles from visible solid cells
 * and colliding bodies, then steps actors and physics once the game has started. Draw and
 * DrawScreenspace pick what to render from the Master flags. Load must run before Update or Draw,
 * since it creates the lighting, emitters and level they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using prirotra; using prirotra.Tools; using prirotra.Game2D; using prirotra.Graphics;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Audio; using Microsoft.Xna.Framework.Content; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.GamerServices; using Microsoft.Xna.Framework.Input;

namespace Ixnotor
{
    class Level
    {
        /// <summary>
        /// phys holds the grids built from grid layers in Load plus the PhysBody of every actor
        /// registered through Add.
        /// </summary>
        physSystem phys; OgmoLevel level; string filePath;
        public Point2 Size { get { return (Point2)level.Size; } }
        public List<Actor> Actors = new List<Actor>();
        public List<Spawn> Spawns = new List<Spawn>();
        public List<NPC> NPCs = new List<NPC>();
        public List<Elevator> Elevators = new List<Elevator>();
        public Player Player;

        /// <summary>
        /// drawPhys switches debug drawing of physics in Draw; enableLightning gates both the
        /// occluder rebuild in Update and the lighting pass in DrawScreenspace.
        /// </summary>
        bool drawPhys = false;
        Lighting2D lighting; bool enableLightning = true;

        public Particle2DSystem pBubbles;
        public Particle2DSystem pDust;
        Emitter2D dustEmitter;

        SpriteFont font1;

        public Level(string filepath)
        {
            this.filePath = filepath;
            phys = new physSystem();
        }

        /// <summary>
        /// One random roll picks the sprite: 50% the 3x3 at (0,144), 15% the 4x4, 20% the 1x1, 15%
        /// the 5x5. Tag keeps a per-particle speed cap for updBubbles, and the starting Y velocity
        /// is always upward, between -2 and -0.5.
        /// </summary>
        void initBubble(Particle2D p)
        {
            float rand = Rnd.Float();
            if (rand >= 0.5f) p.TexSource = new Rectangle(0, 144, 3, 3);
            else if (rand >= 0.35f) p.TexSource = new Rectangle(3, 144, 4, 4);
            else if (rand >= 0.15f) p.TexSource = new Rectangle(12, 144, 1, 1);
            else p.TexSource = new Rectangle(0, 149, 5, 5);
            p.Tag = new Vector2(Rnd.Float(0.2f, 0.4f), Rnd.Float(0.2f, 0.4f));
            p.Velocity = Rnd.Vector2(-2f, 2f, -2f, -0.5f);
        }
        void updBubbles(Particle2D p)
        {
            // Bubbles above the water zone's top (offset by 112) or outside its horizontal span
            // (shifted by 125) get Life set to 999.
            if (Zone.Water != null)
                if (p.Position.Y < Zone.Water.Position.Y + 112 || p.Position.X < Zone.Water.Position.X + 125 || p.Position.X > Zone.Water.Position.X + Zone.Water.Size.X + 125) p.Life = 999;
            // X decays 0.8% and Y gains 0.01 upward each update; a component above its Tag cap
            // loses another 5%, e.g. cap 0.3 and X 1.0 gives 1.0*0.992*0.95 = 0.9424.
            p.Velocity.X *= 0.992f;
            p.Velocity.Y -= 0.01f;
            if (Math.Abs(p.Velocity.X) > ((Vector2)p.Tag).X) p.Velocity.X *= 0.95f;
            if (Math.Abs(p.Velocity.Y) > ((Vector2)p.Tag).Y) p.Velocity.Y *= 0.95f;
        }

        void initDust(Particle2D p)
        {
            p.TexSource = new Rectangle(14, 144, 1, 1);
            p.Color = Color.Black;
            p.Tag = Rnd.Int(20, 40);
            p.Velocity = Rnd.Vector2(-0.1f, 0.3f, -0.1f, 0.1f);
        }
        void updDust(Particle2D p)
        {
            // All channels move together, 5 per update: brightening while Life is more than 2
            // below LifeTime, so black reaches white in 51 updates (255/5), then darkening back
            // toward black at the end.
            if (p.Life + 2 < p.LifeTime) { if (p.Color.R < 255) p.Color = new Color(p.Color.R + 5, p.Color.G + 5, p.Color.B + 5, 255); }
            else { if (p.Color.R > 0) p.Color = new Color(p.Color.R - 5, p.Color.G - 5, p.Color.B - 5, 255); }

            // In monster mode dust turns red and each update takes 0.2 off a downward velocity,
            // which can flip it upward, e.g. 0.05 becomes -0.15.
            if (Master.IsMonster)
            {
                p.Color = Color.Red;
                if (p.Velocity.Y > 0) p.Velocity.Y -= 0.2f;
            }
        }

        public void Load(OgmoProject project, GameBase game)
        {
            font1 = game.Content.Load<SpriteFont>("fonts/font1");

            pBubbles = new Particle2DSystem("Textures/sprites");
            pBubbles.OnInitializeParticle += initBubble;
            pBubbles.OnUpdateParticle += updBubbles;
            pBubbles.LoadContent(game.Content);

            // Dust's LoadContent is held back until its emitter is attached and PreRun has filled
            // it, at the end of Load.
            pDust = new Particle2DSystem("Textures/sprites");
            pDust.OnInitializeParticle += initDust;
            pDust.OnUpdateParticle += updDust;

            dustEmitter = new Emitter2D();
            dustEmitter.SpawnEnable = true;
            dustEmitter.SpawnPerSecond = 250;
            dustEmitter.LifeTimeMin = 10;
            dustEmitter.LifeTimeMax = 15;

            lighting = new Lighting2D(Screen.Width, Screen.Height, game.GraphicsDevice);
            lighting.LoadContent(game.Content);

            // Without a project or path, no level data, physics grids, entities or tile lights are
            // created.
            if (project != null && filePath != null)
            {
                level = new OgmoLevel(project, filePath);
                level.LoadContent(game.Content);

                foreach (KeyValuePair<string, OgmoLayer> kv in level.Layers) //phys/tile stuff
                {
                    GridLayer gl = kv.Value as GridLayer;
                    if (gl == null) continue;
                    physGrid grid = new physGrid(gl.Definition.Grid.X, gl.Definition.Grid.Y, gl.Width, gl.Height);
                    // The callback receives blocks of solid cells in cell coordinates; every cell
                    // of each w by h block is marked solid in the physics grid.
                    gl.Foreach((float x, float y, float w, float h) =>
                    {
                        for (int bx = 0; bx < w; bx++) for (int by = 0; by < h; by++) grid.Set((int)x + bx, (int)y + by, true, 0f, 0.5f);
                    }, true);
                    phys.Add(grid);
                }

                // Spawns, NPCs and Elevators are listed and then still fall through to Add; Light
                // entities skip Add entirely; all other entities are only added as actors.
                foreach (IOgmoEntity ioEnt in level.AllEntities)
                {
                    if (ioEnt is Spawn) Spawns.Add(ioEnt as Spawn);
                    else if (ioEnt is NPC) NPCs.Add(ioEnt as NPC);
                    else if (ioEnt is Elevator) Elevators.Add(ioEnt as Elevator);
                    else if (ioEnt is Light) continue;
                    Add(ioEnt as Actor);
                }

                {
                    // Light sprites painted on the "Sprites16" layer become lights: the tile's
                    // tileset source position selects the preset (spots facing π, -π/2 or π/2, or
                    // an omni), and random size, falloff and some colors make each light differ
                    // slightly.
                    TileCSVLayer tlayer = level.Layers["Sprites16"] as TileCSVLayer;
                    TileLayer.TileRect[,] tiles = tlayer.Tiles;
                    for (int x = 0; x < tiles.GetLength(0); x++)
                    {
                        for (int y = 0; y < tiles.GetLength(1); y++)
                        {
                            Light2D l = null;
                            TileLayer.TileRect tile = tiles[x, y];
                            if (tile != null)
                            {
                                Rectangle rect = tile.Source;

                                if (rect.X == 64) //Ceiling checks
                                {
                                    if (rect.Y == 64)
                                        l = new Light2D() { Type = Light2D.LightType.Spot, Direction = (float)Math.PI, AngleInner = 25, AngleOuter = 60, Size = Rnd.Float(7f, 7.5f), Falloff = Rnd.Float(0.17f, 0.18f), Color = Rnd.Color(230, 255, 250).ToVector4() };
                                    else if (rect.Y == 80)
                                        l = new Light2D() { Type = Light2D.LightType.Omni, AngleInner = 8, AngleOuter = 12, Size = Rnd.Float(3f, 3.5f), Falloff = Rnd.Float(0.41f, 0.45f), Color = new Color(255, 243, 251).ToVector4() };
                                    else if (rect.Y == 96)
                                        l = new Light2D() { Type = Light2D.LightType.Spot, Direction = (float)-Math.PI * 0.5f, AngleInner = 60, AngleOuter = 90, Size = Rnd.Float(7f, 8f), Falloff = Rnd.Float(0.25f, 0.26f), Color = new Color(255, 243, 251).ToVector4() };
                                }
                                else if (rect.X == 80)
                                {
                                    if (rect.Y == 80)
                                        l = new Light2D() { Type = Light2D.LightType.Spot, Direction = (float)Math.PI, AngleInner = 35, AngleOuter = 80, Size = Rnd.Float(10f, 12f), Falloff = Rnd.Float(0.12f, 0.13f), Color = Rnd.Color(230, 255, 250).ToVector4() };
                                    else if (rect.Y == 96)
                                        l = new Light2D() { Type = Light2D.LightType.Spot, Direction = (float)Math.PI * 0.5f, AngleInner = 60, AngleOuter = 90, Size = Rnd.Float(7f, 8f), Falloff = Rnd.Float(0.25f, 0.26f), Color = new Color(255, 243, 251).ToVector4() };
                                }
                                if (l != null)
                                {
                                    // Lights sit at the tile's center: on a 16-pixel grid, tile
                                    // (3,5) gives (56,88).
                                    l.Position = new Vector2(x * tlayer.Definition.Grid.X + tlayer.Definition.Grid.X / 2, y * tlayer.Definition.Grid.Y + tlayer.Definition.Grid.Y / 2);
                                    lighting.Lights.Add(l);
                                }
                            }
                        }
                    }
                }
            }
            
            // Actor content loads only after all entities have been added, so entity actors load
            // here too.
            foreach (Actor a in Actors) //run entity loads
                a.Load(game.Content);

            // The emitter spans the whole level, and PreRun simulates 10 seconds so dust is
            // already spread when play begins.
            dustEmitter.Define(0, 0, level.Width, level.Height);
            pDust.Emitters.Add(dustEmitter);
            pDust.PreRun(10f);
            pDust.LoadContent(game.Content);
        }

        /// <summary>
        /// Reused across frames and grids; reallocated only when the visible cell window changes
        /// size.
        /// </summary>
        bool[,] tempArray = null;
        public void Update(GameBase game)
        {
            // Occluders and lights are refreshed only with lighting on and the camera zoomed past
            // 1.
            if (enableLightning && game.Camera.Zoom > 1f)
            {
                fRectangle frame = game.Camera.GetBoundingFrame();
                // Occluders use a 55-pixel margin and lights a 100-pixel one, so lights just
                // off-screen still shine on visible geometry.
                AABB onScreen = new AABB(frame.X - 55, frame.Y - 55, frame.Width + 110, frame.Height + 110);
                AABB lightFrame = new AABB(frame.X - 100, frame.Y - 100, frame.Width + 200, frame.Height + 200);
                int lightCounter = 0; foreach (Light2D l in lighting.Lights) { l.Enabled = lightFrame.Contains(l.Position); if (l.Enabled) lightCounter++; }
                lighting.VertexObjs.Clear();
                foreach (physObj physObj in phys.Objects)
                {
                    if (physObj is physGrid)
                    {
                        physGrid grid = physObj as physGrid;
                        // Turns the padded view into a clamped cell range; the +1 covers partly
                        // visible cells, making max exclusive.
                        Point2 min = new Point2((int)Math.Max(0, onScreen.Min.X / grid.TileWidth), (int)Math.Max(0, onScreen.Min.Y / grid.TileHeight));
                        Point2 max = new Point2((int)Math.Min(grid.GridWidth, onScreen.Max.X / grid.TileHeight + 1), (int)Math.Min(grid.GridHeight, onScreen.Max.Y / grid.TileHeight + 1));
                        int width = max.X - min.X, height = max.Y - min.Y;

                        if (tempArray == null || tempArray.GetLength(0) != width || tempArray.GetLength(1) != height) tempArray = new bool[width, height];
                        for (int x = 0; x < width; x++) for (int y = 0; y < height; y++) tempArray[x, y] = !(grid.Get(min.X + x, min.Y + y) == null);

                        // Greedy merge: each remaining solid cell starts a rectangle that grows
                        // right to the first empty cell, then down while every cell across that
                        // span is solid; covered cells are cleared so none is emitted twice, so a
                        // solid 3x2 block becomes one occluder instead of six.
                        for (int y = 0; y < height; y++)
                        {
                            for (int x = 0; x < width; x++)
                            {
                                if (tempArray[x, y])
                                {
                                    int minX = x, minY = y, maxX = width, maxY = height;
                                    for (int x1 = x + 1; x1 < width; x1++) if (!tempArray[x1, y]) { maxX = x1; break; }
                                    // Setting y1 to height after the break also ends the outer row
                                    // loop.
                                    for (int y1 = y + 1; y1 < height; y1++) for (int x1 = minX; x1 < maxX; x1++) if (!tempArray[x1, y1]) { maxY = y1; y1 = height; break; }

                                    float w = (maxX - minX) * grid.TileWidth, h = (maxY - minY) * grid.TileHeight;
                                    // Position is the rectangle's center: left edge plus half the
                                    // width, and bottom edge (row min.Y + maxY) minus half the
                                    // height.
                                    lighting.VertexObjs.Add(new VertexRectangle() { Position = new Vector2(grid.Position.X + (min.X + minX) * grid.TileWidth + w / 2, grid.Position.Y + (min.Y + maxY) * grid.TileHeight - h / 2), Size = new Vector2(w, h) });

                                    for (int y1 = minY; y1 < maxY; y1++) for (int x1 = minX; x1 < maxX; x1++) tempArray[x1, y1] = false;

                                }
                            }
                        }
                    }
                    else if (!(physObj.Tag is Player) && physObj.CollisionResponseEnabled && onScreen.Intersects(physObj.BoundingBox))
                    {
                        lighting.VertexObjs.Add(new VertexRectangle() { Position = physObj.Position + physObj.BoundingBox.Size / 2, Size = physObj.BoundingBox.Size });
                    }
                }
                Ward.Watch("Light.Count", lightCounter.ToString());
                Ward.Watch("Light.VertexObjs", lighting.VertexObjs.Count.ToString());
                lighting.RenderLights(game.Camera.GetView(), new fRectangle(game.Camera.Min.X, game.Camera.Min.Y, game.Camera.Width, game.Camera.Height));
            }

            // Gravity is reassigned on every update before the physics step.
            phys.Gravity = new Vector2(0, 0.55f);

            // UpdatePost runs after phys.Update, so it sees positions after that step.
            if (Master.GameStarted)
            {
                foreach (Actor actor in Actors) actor.Update();
                phys.Update();
                foreach (Actor actor in Actors) actor.UpdatePost();
            }
            
            // Particles advance a fixed 1/30 per call whatever the frame time, even before the
            // game starts.
            pBubbles.Update(1f / 30f);
            pDust.Update(1f / 30f);
        }

        public void Draw(SpriteBatch sb, Camera2D camera)
        {
            // After the game ends nothing is drawn in world space; before it starts only dust is
            // drawn.
            if (!Master.GameEnd)
            {
                if (Master.GameStarted)
                {
                    if (level != null) level.DrawTiles(sb, (Point2)camera.Min, (Point2)camera.Max, 0.998f);
                    foreach (Actor actor in Actors) actor.Draw(sb);
                    if (drawPhys) phys.DrawDebug(sb, camera.ZoomInverse, camera.Min.X, camera.Min.Y, camera.Max.X, camera.Max.Y);
                    pBubbles.DrawDepth = 0.1f;
                    pBubbles.Draw(sb);
                }
                pDust.DrawDepth = 0.1f;
                pDust.Draw(sb);
            }
        }

        public void DrawScreenspace(SpriteBatch sb)
        {
            // The end screen centers "THE END" at (400,225) at 10x scale, with the run time 50
            // pixels below as hours:minutes:seconds.milliseconds.
            if (Master.GameEnd)
            {
                string text = "THE END";
                Vector2 pos = new Vector2(400, 225);
                sb.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                sb.DrawString(font1, text, pos, Color.White, 0f, font1.MeasureString(text) / 2, 10f, SpriteEffects.None, 0f);
                text = "TIME: " + IxnotorGame.EndTime.ToString("hh\\:mm\\:ss\\.fff");
                sb.DrawString(font1, text, pos + new Vector2(0, 50), Color.Gray, 0f, font1.MeasureString(text) / 2, 2f, SpriteEffects.None, 0f);
                sb.End();
            }
            if (Master.GameStarted && !Master.GameEnd && enableLightning) lighting.Draw(sb);
        }

        public void Add(Actor actor)
        {
            // An actor leaves its previous level first, so it is only ever listed in one level.
            if (actor.CurrentLevel != null) actor.CurrentLevel.Remove(actor);
            Actors.Add(actor);
            phys.Add(actor.PhysBody);
            actor.CurrentLevel = this;
            actor.onAdded(this, phys, lighting);
        }
        public void Remove(Actor actor)
        {
            // Undoes Add's list and physics registration and clears CurrentLevel.
            Actors.Remove(actor);
            phys.Remove(actor.PhysBody);
            actor.CurrentLevel = null;
            actor.onAdded(this, phys, lighting);
        }
    }
}
