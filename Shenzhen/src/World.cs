/*
 * Runs one playable level. It loads an Ogmo level into a zero-gravity physics system plus a list
 * of non-physics entities, steps and draws them each frame, and draws either the HUD or the
 * game-over screen. Start places one player per player-start index and resets the stations; End
 * removes the players and the ingredients and stacks made during play, so the same level can be
 * played again. Start and End must alternate, and LoadContent must run first because it fills
 * PlayerStarts. Players act on the level through TryPickup, TryPlace, TryUse and TryUseHold, each
 * of which searches the entity list for whatever overlaps a given box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using prirotra;
using prirotra.Interface;
using prirotra.Game2D;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shenzhen
{
    class World : GComponent
    {
        public string Path { get; private set; }
        /// <summary>
        /// Shifted forward by each paused frame in Update, so the HUD clock measures only unpaused
        /// time.
        /// </summary>
        public DateTime StartTime { get; private set; }
        OgmoLevel oLevel;
        /// <summary>
        /// Holds the collision grids, the boundary boxes, every Actor and, while a round runs, the
        /// players; entities that are not Actors live in the entities list instead.
        /// </summary>
        physSystem phys;
        
        public List<Player> Players { get; private set; } = new List<Player>();
        /// <summary>
        /// Keyed by each PlayerStart's Index. A later start with the same index replaces the
        /// earlier one, and Start reads keys 0 up to the player count minus one.
        /// </summary>
        public Dictionary<int, PlayerStart> PlayerStarts { get; private set; } = new Dictionary<int, PlayerStart>();

        /// <summary>
        /// Non-physics level objects such as stations, belts, ingredients, stacks and player
        /// starts, updated and drawn in list order.
        /// </summary>
        List<Entity> entities = new List<Entity>();
        Texture2D tutorial;

        public World(GameBase game, string levelPath) : base(game)
        {
            Path = levelPath;
            // A new world is inactive until Start is called.
            Enabled = Visible = false;

            // Zero gravity, so nothing falls unless the code moves it.
            phys = new physSystem() { Gravity = Vector2.Zero };
        }

        public override void LoadContent()
        {
            tutorial = Game.Content.Load<Texture2D>("Textures/tutorial");

            oLevel = new OgmoLevel(Master.OgmoProject, Path);
            oLevel.LoadContent(Game.Content);
            
            // Only grid layers with collision enabled become physics; other layers are only drawn.
            foreach (var kv in oLevel.Layers)
            {
                // Load tile grid
                if (kv.Value is GridLayer && ((GridLayer)kv.Value).EnableCollision)
                {
                    // Sized from the layer's cell size and its width and height; the Foreach
                    // callback below then marks each reported cell as solid.
                    physGrid grid = new physGrid(
                        ((GridLayer)kv.Value).Definition.Grid.X, ((GridLayer)kv.Value).Definition.Grid.Y,
                        ((GridLayer)kv.Value).Width, ((GridLayer)kv.Value).Height);
                    ((GridLayer)kv.Value).Foreach(
                        delegate (float x, float y, float w, float h)
                        {
                            grid.Set((int)x, (int)y, true);
                        });
                    phys.Add(grid);
                }
            }
            // Adds boundary boxes around the level, with 32 as the size argument, to keep bodies
            // inside it.
            oLevel.AddBoundaryBoxes(phys, 32);

            // Routes each level object through Add, which also fills PlayerStarts.
            foreach (IOgmoEntity e in oLevel.AllEntities) Add(e);
            
            base.LoadContent();
        }

        public override void Update(GTime gt)
        {
            // While paused, the clock's start moves forward by the elapsed time, so DateTime.Now
            // minus StartTime stays frozen.
            if (gt.Paused) StartTime += gt.ElapsedGameTime;

            // Orders advance before physics and entities are updated in the same frame.
            Master.UpdateOrders(gt);

            phys.Update(gt);
            if (camFollow) calcCamera(false, inertia: 0.02f);

            // An index loop that rereads Count on every pass, so an entity appended during this
            // loop is also updated in the same frame.
            for (int i = 0; i < entities.Count; i++) entities[i].Update(gt);

            base.Update(gt);
        }

        public override void Draw2D(Frame frame, SpriteBatch sb)
        {
            // If any player has help turned on, the tutorial image covers the camera's visible
            // area and the level is not drawn at all.
            foreach (var pl in Players) if (pl.Help)
            {
                AABB b = frame.Camera2D.GetBoundingFrame();
                sb.Draw(tutorial, b, Color.White);
                return;
            }
            oLevel.DrawTiles(sb, 0.998f);
            phys.Draw(sb);
            foreach (var ent in entities)
            {
                ent.Draw(frame, sb);
            }
            base.Draw2D(frame, sb);

            // A 100-pixel black strip just left of x = 0, as tall as the level, covers anything
            // drawn past the left edge.
            sb.Draw(Globals.Pixel, new Rectangle(-100, 0, 100, oLevel.Height), Color.Black);
        }

        public override void DrawInterface(Frame frame)
        {
            // Returns before Begin, so no sprite batch is left open while the tutorial shows.
            foreach (var pl in Players) if (pl.Help) return;
            Game.sb.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);
            // The game-over screen is chosen by the interface's current submenu name and not by
            // any state kept here.
            if (Game.Frames.Default.Interface.CurrentSubmenu == "gameover")
            {
                Game.sb.Draw(Globals.Pixel, new Rectangle(0, 0, Screen.GameWidth, Screen.GameHeight), new Color(0, 0, 0, 150));

                prirotra.Draw2D.DrawStringWithBorder(Game.sb, Game.DefaultFont, "YOU'RE FIRED!", new Vector2(Screen.GameWidth / 2, 120), Color.Red, Color.Black, true, 4);
                prirotra.Draw2D.DrawStringWithBorder(Game.sb, Game.DefaultFont, Master.GameOverText, new Vector2(450, 150), Color.White, Color.Black, Vector2.Zero, 2);

                ShenzhenGame game = Game as ShenzhenGame;
                Highscore highscore = game.Highscore;

                // Score is divided by 100 and printed with two decimals, so a score of 1234 shows
                // as $12.34.
                prirotra.Draw2D.DrawStringWithBorder(Game.sb, Game.DefaultFont, "Score $" + (Master.Score / 100f).ToString("0.00"), new Vector2(Screen.GameWidth / 2, 450), Color.Yellow, Color.Black, true, 4);
                // Personal Best
                string personalBestString = $"Personal record ${(highscore.StatPersonalBest.Score / 100d).ToString("0.00")} ({highscore.StatPersonalBest.Date.ToString("dd/MM/yy H:mm:ss")})";
                prirotra.Draw2D.DrawStringWithBorder(Game.sb, Game.DefaultFont, personalBestString, new Vector2(Screen.GameWidth / 2, 500), Color.Orange, Color.Black, true, 2);

                prirotra.Draw2D.DrawStringWithBorder(Game.sb, Game.DefaultFont, "Stats:", new Vector2(870, 180), Color.White, Color.Black, false, 2);
                highscore.DrawStatisticsOverlay(new Vector2(870, 220), Color.LightGray, Color.Black, 2);

                // The list is filtered by the number of players in the last game, so solo and
                // co-op scores are ranked apart.
                prirotra.Draw2D.DrawStringWithBorder(Game.sb, Game.DefaultFont, "Global highscores (" + Master.LastPlayers.Length + " players)", new Vector2(50, 180), Color.White, Color.Black, false, 2);
                drawHSList(Master.LastPlayers.Length, new Vector2(50, 220), 10, 2);
            }
            else
            {
                prirotra.Draw2D.DrawStringWithBorder(Game.sb, Game.DefaultFont, Master.InterfaceString, new Vector2(10, 10), Color.LightGreen, Color.Black, Vector2.Zero, 3);
                prirotra.Draw2D.DrawStringWithBorder(Game.sb, Game.DefaultFont, Master.InterfaceString2, new Vector2(Screen.GameWidth / 2, Screen.GameHeight - 40), Master.HP <= 1 ? Color.Red : Color.LightGreen, Color.Black, true, 3);

                // The HUD clock shows whole minutes and zero-padded seconds: 125 seconds gives
                // "2:05".
                var delta = DateTime.Now - StartTime;
                prirotra.Draw2D.DrawStringWithBorder(Game.sb, Game.DefaultFont, Math.Floor(delta.TotalMinutes).ToString("0") + ":" + (delta.Seconds.ToString("00")), new Vector2(40, Screen.GameHeight - 60), Color.LightGreen, Color.Black, Vector2.Zero, 4);
                var ordersPos = new Vector2(frame.Viewport.Width - 10 - 120, 10);
                prirotra.Draw2D.DrawStringWithBorder(Game.sb, Game.DefaultFont, "Orders", ordersPos, Color.LightGreen, Color.Black, Vector2.Zero, 3);
                // Each order card sits 78 pixels below the previous one, starting 50 below the
                // header: orders 0 and 1 are drawn at y 60 and 138.
                for (int i = 0; i < Master.Orders.Count; i++) Master.Orders[i].Draw(Game.sb, ordersPos + new Vector2(0, 50 + 78 * i));
            }
            Game.sb.End();
            base.DrawInterface(frame);
        }

        /// <summary>
        /// Builds one multi-line string of numbered entries whose Mode equals playerNum, walking
        /// the list in its stored order, and draws it in a single call.
        /// </summary>
        public static void drawHSList(int playerNum, Vector2 pos, int maxCount, float scale)
        {
            string hsList = "";
            int i = 1;
            Highscore highscore = Master.Game.Highscore;
            for (int j = 0; j < highscore.StatHighscoreList.Count; j++)
            {
                HighscoreEntry entry = highscore.StatHighscoreList[j];
                if (entry.Mode == playerNum)
                {
                    hsList += $"{i++}: ${(entry.Score / 100d).ToString("0.00")}: {entry.Name}\n";
                }
                // Stops once maxCount entries of this mode are listed.
                if (i > maxCount) break;
            }
            prirotra.Draw2D.DrawStringWithBorder(Master.Game.sb, Master.Game.DefaultFont, hsList, pos, Color.White, Color.Black, Vector2.Zero, scale);
        }
        


        /// <summary>
        /// Centers the default camera on the middle of the level at a fixed zoom of 1.65.
        /// </summary>
        void calcCamera(bool immediate, float inertia = 0)
        {
            Game.Frames.Default.Camera2D.Position = oLevel.Size / 2;
            Game.Frames.Default.Camera2D.Zoom = 1.65f;
        }

        bool camFollow;
        float levelZoom;

        public void Start(LocalLobbyControl<PlayerCmd>.PlayerInfo[] playerInfo)
        {
            // Calling Start twice without End throws.
            if (Enabled)
                throw new Exception();

            StartTime = DateTime.Now;
            Enabled = Visible = true;

            for (int i = 0; i < playerInfo.Length; i++)
            {
                // Player i spawns at start index i, so the level needs a PlayerStart for every
                // index below the player count, or the dictionary lookup throws.
                Players.Add(new Player(playerInfo[i])
                {
                    Position = PlayerStarts[i].Position,
                    World = this
                });
            }
            foreach (Player player in Players) phys.Add(player);
            foreach (Player player in Players) player.LoadContent(Game.Content);

            // Takes the larger of the zoom that fits the level's width and the zoom that fits its
            // height.
            levelZoom = Math.Max(Game.Frames.Default.Camera2D.GetFitZoom(oLevel.Size.X, 0), Game.Frames.Default.Camera2D.GetFitZoom(0, oLevel.Size.Y));

            foreach (Entity e in entities)
            {
                // Stations get a fresh state for each round.
                if (e is Station)
                    (e as Station).Reset();
            }
            calcCamera(true);
        }
        public void End()
        {
            // Calling End on a world that is not running throws.
            if (!Enabled)
                throw new Exception();

            Enabled = Visible = false;

            foreach (Player player in Players) phys.Remove(player);
            Players.Clear();
            // Iterating backwards lets RemoveAt run without skipping entries; only the ingredients
            // and stacks made during play are cleared (marked off their belts, taken off their
            // stations), and the level entities stay for the next round.
            for (int i = entities.Count - 1; i >= 0; i--)
            {
                if (entities[i] is Ingredient || entities[i] is Stack)
                {
                    (entities[i] as Ingredient).BeltIndex = -1;
                    entities.RemoveAt(i);
                }
                else if (entities[i] is Station)
                    (entities[i] as Station).RemoveItem();
            }
            
        }

        

        /// <summary>
        /// Actors are loaded and handed to physics, while other entities are loaded and kept in the
        /// entity list. An object that is neither is ignored, and World is set before the object is
        /// stored.
        /// </summary>
        public void Add(IOgmoEntity item)
        {
            if (item is Actor)
            {
                (item as Actor).LoadContent(Game.Content);
                (item as Actor).World = this;
                phys.Add(item as Actor);
            }
            else if (item is Entity)
            {
                (item as Entity).LoadContent(Game.Content);
                (item as Entity).World = this;
                entities.Add(item as Entity);
                if (item is PlayerStart) PlayerStarts[(item as PlayerStart).Index] = item as PlayerStart;
            }
        }
        /// <summary>
        /// Mirrors Add, taking the item out of physics or out of the entity list depending on its
        /// kind.
        /// </summary>
        public void Remove(IOgmoEntity item)
        {
            if (item is Actor) phys.Remove(item as Actor);
            else if (item is Entity) entities.Remove(item as Entity);
        }

        /// <summary>
        /// Returns the first ingredient in list order whose box overlaps pos, after taking it off
        /// its belt and its station, or null if none overlaps.
        /// </summary>
        public Ingredient TryPickup(AABB pos)
        {
            foreach (Entity e in entities)
            {
                if (e is Ingredient)
                {
                    if (e.BoundingBox.Intersects(pos))
                    {
                        Ingredient item = e as Ingredient;
                        item.BeltIndex = -1;
                        if (item.Station != null) item.Station.RemoveItem();
                        return e as Ingredient;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Decides where a carried ingredient lands and returns false when it cannot be put down
        /// there. A trash or finished station under the target takes priority; otherwise the target
        /// is checked for another ingredient.
        /// </summary>
        public bool TryPlace(Ingredient entity, AABB targPos)
        {
            Entity otherEnt = null;
            for (int i = 0; i < entities.Count; i++)
            {
                Entity e = entities[i];
                if (e is Ingredient && e != entity)
                {
                    // When several ingredients overlap the target, the last one in the list is
                    // kept.
                    if (e.BoundingBox.Intersects(targPos)) otherEnt = e;
                }
                else if (e is Station)
                {
                    if (e.BoundingBox.Intersects(targPos))
                    {
                        StationType st = (e as Station).Type;
                        // A trash station deletes the item whatever else overlaps the target.
                        if (st == StationType.Trash)
                        {
                            entity.World.Remove(entity);
                            Audio.Play("trash");
                            return true;
                        }
                        else if (st == StationType.Finished)
                        {
                            // Only types ordered at or after PackedCap in IType count as finished
                            // goods; anything lower is rejected with the error sound.
                            if (entity.Type >= IType.PackedCap)
                            {
                                Order targOrder = null;
                                for (int j = 0; j < Master.Orders.Count; j++)
                                {
                                    if (Master.Orders[j].Type == entity.Type)
                                    {
                                        // Among matching orders the one with the least time left
                                        // is filled: with TimeLeft values 5 and 12 the order with
                                        // 5 is chosen.
                                        if (targOrder == null || targOrder.TimeLeft > Master.Orders[j].TimeLeft)
                                            targOrder = Master.Orders[j];
                                    }
                                }
                                if (targOrder != null)
                                {
                                    entity.World.Remove(entity);
                                    Master.FinishOrder(targOrder);
                                    return true;
                                }
                            }
                            // Lower types, or finished goods with no matching order, are refused
                            // and the item stays in hand.
                            Audio.Play("error");
                            return false;
                        }
                    }
                }
            }
            if (otherEnt == null) // fell on nothing
            {
                // Belts are tried first, in list order. If no belt or overlapping station takes
                // the item, it still counts as placed and is left at the target center.
                entity.Center = targPos.Center; // use ontop of belt etc
                foreach (Entity e in entities)
                {
                    if (e is ConveyorBelt)
                    {
                        if ((e as ConveyorBelt).TryPlace(entity)) return true;
                    }
                    else if (e is Station)
                    {
                        if (e.BoundingBox.Intersects(entity.BoundingBox))
                        {
                            (e as Station).PlaceItem(entity);
                            return true;
                        }
                    }
                }
            }
            else // fell on another entity
            {
                if (otherEnt is Stack)
                {
                    if ((otherEnt as Stack).TryAdd(entity)) return true;
                }
                else if (otherEnt is Ingredient && entity.Type != (otherEnt as Ingredient).Type)
                {
                    // they might be from the same recipe!
                    foreach (KeyValuePair<IType, Recipe> recipe in Master.Recipes)
                    {
                        // Two different types that both appear in one recipe start a new stack at
                        // the other ingredient's position, which then takes in both items.
                        if (recipe.Value.Ingredients.Contains(entity.Type) && recipe.Value.Ingredients.Contains((otherEnt as Ingredient).Type))
                        {
                            World w = entity.World;
                            Stack stack = new Stack();
                            stack.World = w;
                            stack.Position = otherEnt.Position;
                            w.Add(stack);

                            stack.TryAdd(entity);
                            stack.TryAdd(otherEnt as Ingredient);
                            return true;
                        }
                    }
                }
                // but you can't place it down!
                return false;
            }
            // Reached only on the empty-target path when no belt or station took the item.
            return true;
        }
        /// <summary>
        /// Only the first station in list order that overlaps pos is asked, and its press result is
        /// returned; later overlapping stations are never tried.
        /// </summary>
        public bool TryUse(AABB pos)
        {
            foreach (Entity e in entities)
            {
                if (e is Station)
                {
                    if ((e as Station).BoundingBox.Intersects(pos))
                    {
                        return (e as Station).TryUsePress();
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same search as TryUse, but calls the station's hold action.
        /// </summary>
        public bool TryUseHold(AABB pos)
        {
            foreach (Entity e in entities)
            {
                if (e is Station)
                {
                    if ((e as Station).BoundingBox.Intersects(pos))
                    {
                        return (e as Station).TryUseHold();
                    }
                }
            }
            return false;
        }
    }
}
