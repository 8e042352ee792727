/*
 * Holds the game's rules and round state as statics: score, seller rating, open orders, which item
 * types exist and how they combine, and the spawn balance shared with the conveyors. Start resets
 * this state for a round. UpdateOrders then runs each frame, creating orders on a shrinking
 * interval and failing expired ones, while FinishOrder and FailOrder adjust the score and rating.
 * New orders lower SpawnDebt for their raw ingredients and belt spawns raise it, which lets the
 * conveyors favour what orders still need. The constructor must run before Start, because it sets
 * Game, the level factories and the input maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using prirotra;
using prirotra.Interface;
using prirotra.Network;
using prirotra.Tools;

namespace Shenzhen
{
    class Master : GComponent
    {
        /// <summary>
        /// Counts orders created this round; NewOrder adds 10 per sent order to the last Order
        /// argument and unlocks products at set counts.
        /// </summary>
        public static int OrdersSent { get; private set; }

        /// <summary>
        /// Maps a packed product to the product inside it, whose recipe lists the needed parts; any
        /// other type throws.
        /// </summary>
        public static IType GetContentType(IType type)
        {
            switch (type)
            {
                case IType.PackedCap:
                    return IType.Cap;
                case IType.PackedShoes:
                    return IType.Shoes;
                case IType.PackedCamera:
                    return IType.Camera;
                case IType.PackedGameStation:
                    return IType.GameStation;
                case IType.PackedPhone:
                    return IType.Phone;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Reduces a processed part to the raw type the conveyor spawns, such as CameraBody to
        /// Metal, so debt is kept per spawnable type; unlisted types map to themselves.
        /// </summary>
        public static IType GetBaseType(IType type)
        {
            switch (type)
            {
                case IType.Fabric_:
                    return IType.Fabric;
                case IType.LED_:
                    return IType.LED;
                case IType.Chipset_:
                    return IType.Chipset;
                case IType.Metal_:
                    return IType.Metal;
                case IType.GameStationBody:
                    return IType.Plastic;
                case IType.CameraBody:
                    return IType.Metal;
                default:
                    return type;
            }
        }
        public static Color PaleRed { get; private set; } = new Color(122, 50, 50);
        public static Color DarkRed { get; private set; } = new Color(92, 0, 0);
        public static Color White { get; private set; } = new Color(255, 255, 255);
        public static Color OffWhite { get; private set; } = new Color(228, 230, 168);
        public static Color Gray { get; private set; } = new Color(100, 100, 100);
        public static Color Black { get; private set; } = new Color(0, 0, 0);
        public static Color Background { get; private set; } = new Color(16, 12, 12);

        /// <summary>
        /// Kept in cents: updLabels and EndGame divide it by 100 for display.
        /// </summary>
        public static int Score { get; private set; }
        /// <summary>
        /// Seller rating: Start sets it to 3, each failed order takes one, and reaching 0 ends the
        /// game.
        /// </summary>
        public static int HP { get; private set; }

        public static ShenzhenGame Game { get; private set; }

        /// <summary>
        /// Wall-clock time of the last new order; UpdateOrders moves it forward while paused.
        /// </summary>
        static DateTime LastOrder;

        /// <summary>
        /// HUD texts rebuilt by updLabels whenever the score or rating changes.
        /// </summary>
        public static string InterfaceString { get; set; } = "";
        public static string InterfaceString2 { get; set; } = "";

        public static InputScheme<PlayerCmd> GameScheme { get; private set; }
        public static InputScheme<PlayerCmd>.InputMap[] InputMaps { get; private set; }

        public static OgmoProject OgmoProject { get; private set; }
        public static Dictionary<string, OgmoEntityCreation> Constructors { get; private set; }

        /// <summary>
        /// Fabric, CapBrand and Box appear twice, so a random draw picks them twice as often and
        /// Start queues each of them twice in First.
        /// </summary>
        public static List<IType> AllBaseTypes = new List<IType>()
        {
            IType.Fabric,
            IType.CapBrand,
            IType.Box,
            IType.LED,
            IType.Chipset,
            IType.Plastic,
            IType.Metal,

            IType.Fabric,
            IType.CapBrand,
            IType.Box,
            IType.LCD,
            IType.ShoeBrand,
            IType.Battery,
            IType.Lens
        };

        /// <summary>
        /// Raw types waiting to be spawned at the start of a round; SpawnNext removes each entry as
        /// it draws it.
        /// </summary>
        public static List<IType> First = new List<IType>();

        /// <summary>
        /// The players of the current round; NewOrder uses their count to set the floor of the
        /// order interval.
        /// </summary>
        public static LocalLobbyControl<PlayerCmd>.PlayerInfo[] LastPlayers { get; private set; }

        /// <summary>
        /// Weighted pool for random spawns: each unlocked product adds its raw ingredients plus a
        /// Box, so repeated entries raise their odds.
        /// </summary>
        public static List<IType> Generated = new List<IType>();

        /// <summary>
        /// Conversions a station type performs on a single item, from one type to another.
        /// </summary>
        public static List<Transformation> Transforms = new List<Transformation>()
        {
            new Transformation(StationType.Packing, IType.BoxedCap, IType.PackedCap),            
            new Transformation(StationType.Packing, IType.BoxedShoes, IType.PackedShoes),            
            new Transformation(StationType.Packing, IType.BoxedCamera, IType.PackedCamera),            
            new Transformation(StationType.Packing, IType.BoxedGameStation, IType.PackedGameStation),            
            new Transformation(StationType.Packing, IType.BoxedPhone, IType.PackedPhone),            

            new Transformation(StationType.Sewing, IType.Fabric, IType.Fabric_),

            new Transformation(StationType.Solder, IType.LED, IType.LED_),
            new Transformation(StationType.Solder, IType.Chipset, IType.Chipset_),

            new Transformation(StationType.Printer, IType.Plastic, IType.GameStationBody),
            new Transformation(StationType.Printer, IType.Metal_, IType.CameraBody),

            new Transformation(StationType.Workbench, IType.Metal, IType.Metal_),
        };

        /// <summary>
        /// Keyed by output. Product recipes list parts in processed form, such as Fabric_ for Cap,
        /// and boxed products combine a Box with the finished product.
        /// </summary>
        public static Dictionary<IType, Recipe> Recipes = new Dictionary<IType, Recipe>
        {
            {IType.Cap, new Recipe(IType.Cap, IType.Fabric_, IType.CapBrand)},
            {IType.Shoes, new Recipe(IType.Shoes, IType.Fabric_, IType.ShoeBrand)},

            {IType.Phone, new Recipe(IType.Phone, IType.Chipset_, IType.LCD, IType.Battery)},
            {IType.Camera, new Recipe(IType.Camera, IType.Chipset_, IType.Lens, IType.CameraBody)},
            {IType.GameStation, new Recipe(IType.GameStation, IType.Chipset_, IType.LED_, IType.GameStationBody)},

            {IType.BoxedCamera, new Recipe(IType.BoxedCamera, IType.Box, IType.Camera)},
            {IType.BoxedCap, new Recipe(IType.BoxedCap, IType.Box, IType.Cap)},
            {IType.BoxedShoes, new Recipe(IType.BoxedShoes, IType.Box, IType.Shoes)},
            {IType.BoxedGameStation, new Recipe(IType.BoxedGameStation, IType.Box, IType.GameStation)},
            {IType.BoxedPhone, new Recipe(IType.BoxedPhone, IType.Box, IType.Phone)},
        };

        /// <summary>
        /// Packed products that orders are drawn from; duplicates weight the draw.
        /// </summary>
        public static List<IType> OrderPool = new List<IType>();

        public static List<Order> Orders = new List<Order>();

        static DateTime nextOrder;
        static float orderTime;

        /// <summary>
        /// For each type, spawns minus what orders have claimed: a positive value means spare items
        /// were spawned, and a negative one means open orders still need that type.
        /// </summary>
        public static Dictionary<IType, int> SpawnDebt = new Dictionary<IType, int>();

        string projPath;

        public Master(ShenzhenGame game, string ogmoProjectPath) : base(game)
        {
            projPath = ogmoProjectPath;

            Game = game;
            // Factories keyed by Ogmo entity name; the level loader calls them to build placed
            // entities from their node attributes.
            Constructors = new Dictionary<string, OgmoEntityCreation>
            {
                {
                    "Station", (d, n) =>
                    {
                        StationType type;
                        // An unknown Type value stops loading with an exception instead of placing
                        // some default station.
                        var typeString = n.Attributes["Type"].Value;
                        if (!Enum.TryParse(typeString, out type))
                            throw new Exception($"Type {typeString} not implemented yet");
                        return new Station(type, Convert.ToBoolean(n.Attributes["Flip"].Value));
                    }
                },
                {
                    "PlayerStart", (d, n) =>
                    {
                        return new PlayerStart(Convert.ToInt32(n.Attributes["Index"].Value));
                    }
                },
                {
                    "Spawner", (d, n) =>
                    {
                        return new Spawner();
                    }
                },
                {
                    "Conveyor", (d, n) =>
                    {
                        // The belt receives the level entity's node points as its path.
                        return new ConveyorBelt(d.Nodes);
                    }
                }
            };

            OgmoProject = new OgmoProject(projPath, "Textures/", Master.Constructors);
            OgmoProject.LoadContent(Game.Content);

            // Escape serves as both Pause and Back, and each command gets a keyboard and a gamepad
            // binding.
            GameScheme = new InputScheme<PlayerCmd>();
            GameScheme.AddMapping(PlayerCmd.Pause, Keys.Escape);
            GameScheme.AddMapping(PlayerCmd.Back, Keys.Escape);
            GameScheme.AddMapping(PlayerCmd.Move, InputVector.WASD);
            GameScheme.AddMapping(PlayerCmd.Pickup, Keys.Z);
            GameScheme.AddMapping(PlayerCmd.Use, Keys.X);
            GameScheme.AddMapping(PlayerCmd.Help, Keys.C);

            GameScheme.AddMapping(PlayerCmd.Pause, PadKeys.Start);
            GameScheme.AddMapping(PlayerCmd.Back, PadKeys.Back);
            GameScheme.AddMapping(PlayerCmd.Move, InputVector.DPad);
            GameScheme.AddMapping(PlayerCmd.Pickup, PadKeys.A);
            GameScheme.AddMapping(PlayerCmd.Use, PadKeys.X);
            GameScheme.AddMapping(PlayerCmd.Help, PadKeys.Y);

            // One input map for the keyboard and one for each of four gamepads.
            InputMaps = new InputScheme<PlayerCmd>.InputMap[]
            {
                GameScheme.CreateInput(PlayerIndexExt.Keyboard),
                GameScheme.CreateInput(PlayerIndexExt.One),
                GameScheme.CreateInput(PlayerIndexExt.Two),
                GameScheme.CreateInput(PlayerIndexExt.Three),
                GameScheme.CreateInput(PlayerIndexExt.Four)
            };
        }

        public static void Start(LocalLobbyControl<PlayerCmd>.PlayerInfo[] players)
        {
            Metrics.Call((StandardMetrics)(1 + players.Length), 1, Profile.GetName());

            // The rest of the round state is reset after the world starts and the menus close.
            LastPlayers = players;
            Game.DefaultMenu.Visible = false;
            foreach (var frame in Game.Frames)
            {
                frame.Interface.Visible = true;
                frame.Interface.MenuMoveBack();
            }

            Game.World.Start(players);

            Score = 0;
            HP = 3;
            OrdersSent = 0;

            // The order interval gets shorter with more players: 37 s for one, 28 s for four.
            orderTime = 40 - 3 * players.Length;

            LastOrder = DateTime.Now;

            updLabels();

            Game.GTime.Paused = false;

            // Each entry of AllBaseTypes is queued once, so every raw type shows up early, before
            // random spawning takes over.
            First.Clear();
            First.AddRange(AllBaseTypes);

            Orders.Clear();
            OrderPool.Clear();
            Generated.Clear();
            // A round opens with caps only: PackedCap twice in the order pool, and the cap
            // ingredients twice in the spawn pool.
            OrderPool.Add(IType.PackedCap);
            Generated.Add(IType.Box);
            Generated.Add(IType.Fabric);
            Generated.Add(IType.CapBrand);

            OrderPool.Add(IType.PackedCap);
            Generated.Add(IType.Box);
            Generated.Add(IType.Fabric);
            Generated.Add(IType.CapBrand);

            // Debt for every type is zeroed by casting 0 to n-1, which requires the IType values
            // to be numbered consecutively from 0.
            var c = Enum.GetNames(typeof(IType)).Length;
            for (int i = 0; i < c; i++)
            {
                SpawnDebt[(IType)i] = 0;
            }
        }

        static void addPool(params IType[] types)
        {
            for (int i = 0; i < types.Length; i++)
                OrderPool.Add(types[i]);
        }

        /// <summary>
        /// Runs each frame: handles pause time, creates new orders and fails the ones whose time
        /// has run out.
        /// </summary>
        public static void UpdateOrders(GTime gt)
        {
            // While paused, LastOrder and each order's start move forward by the elapsed time, so
            // paused time counts against neither the interval nor the deadlines; the pause ends
            // once no submenu is open.
            if (gt.Paused)
            {
                if (Game.Frames.Default.Interface.CurrentSubmenu == null)
                {
                    gt.Paused = false;
                }
                LastOrder += gt.ElapsedGameTime;
                foreach (var order in Orders)
                    order.Start += gt.ElapsedGameTime;
            }

            foreach (var player in Game.World.Players)
            {
                // A player in help mode holds the pause. Releasing the key clears the flag, but
                // this frame still pauses, so play resumes in the next frame's paused branch once
                // no submenu is open.
                if (player.Help)
                {
                    if (!player.Info.Input[PlayerCmd.Help].KeyDown())
                        player.Help = false;
                    gt.Paused = true;
                }
            }

            // An empty order list gets a new order at once, so at least one order is open after
            // this step.
            if (LastOrder + TimeSpan.FromSeconds(orderTime) < DateTime.Now || Orders.Count == 0)
                NewOrder();

            // Walks backwards so that RemoveAt does not skip the next order.
            for (int i = Orders.Count - 1; i >= 0; i--)
            {
                var o = Orders[i];
                if (o.TimeLeft.TotalSeconds < 0)
                {
                    Orders.RemoveAt(i);
                    FailOrder(o);
                }
            }
            foreach (var o in Orders)
            {
                if (o.TimeLeft.TotalSeconds < 3)
                    Audio.Play("warning", 300);
                if (o.TimeLeft.TotalSeconds < 10)
                    Audio.Play("warning", 500);
                else if (o.TimeLeft.TotalSeconds < 30)
                    Audio.Play("warning", 1000);
            }
        }

        /// <summary>
        /// Draws up to 30 random products from OrderPool and keeps the first whose raw ingredients
        /// all have SpawnDebt above 0. If no draw passes, the last one is used and the event is
        /// logged.
        /// </summary>
        public static void NewOrder()
        {
            IType order = IType.PackedCap;
            bool errorOrder = false;
            for (int i = 0; i < 30; i++)
            {
                order = Rnd.FromList(OrderPool);

                errorOrder = false;
                // For PackedCap the parts are Fabric_ and CapBrand, whose raw types are Fabric and
                // CapBrand; with Fabric debt 1 and CapBrand debt 0, the draw is rejected.
                foreach (var ing in Master.Recipes[Master.GetContentType(order)].Ingredients)
                {
                    if (Master.SpawnDebt[Master.GetBaseType(ing)] <= 0)
                    {
                        errorOrder = true;
                        break;
                    }
                }
                if (!errorOrder)
                    break;
            }
            if (errorOrder)
                Logger.Event("Order generated without matching debt");
            Orders.Add(new Order(Game.World, order, Rnd.Int(90, 140), Rnd.Int(75, 125) + OrdersSent * 10));

            LastOrder = DateTime.Now;

            OrdersSent++;
            Audio.Play("neworder");

            // The order claims one of each raw ingredient. The Box is charged separately, because
            // only the product's recipe is walked and not the boxed recipe.
            foreach (var ing in Master.Recipes[Master.GetContentType(order)].Ingredients)
            {
                Master.SpawnDebt[Master.GetBaseType(ing)]--;
            }
            Master.SpawnDebt[IType.Box]--;

            // The interval drops 0.5 s per order until it reaches a floor set by integer division:
            // 25 for one player, 12 for two, 6 for four.
            if (orderTime > 25 / LastPlayers.Length)
                orderTime -= 0.5f;

            // Products unlock at 2, 4, 8, 14 and 30 orders sent. Each unlock adds the packed
            // product to the order pool, plus its raw ingredients and a Box to the spawn pool; a
            // repeated unlock raises that product's weight.
            if (OrdersSent == 2)
            {
                OrderPool.Add(IType.PackedShoes);
                Generated.Add(IType.ShoeBrand);
                Generated.Add(IType.Fabric);
                Generated.Add(IType.Box);

                OrderPool.Add(IType.PackedShoes);
                Generated.Add(IType.ShoeBrand);
                Generated.Add(IType.Fabric);
                Generated.Add(IType.Box);
            }
            if (OrdersSent == 4)
            {
                OrderPool.Add(IType.PackedPhone);
                Generated.Add(IType.Box);
                Generated.Add(IType.Chipset);
                Generated.Add(IType.Battery);
                Generated.Add(IType.LCD);
            }
            if (OrdersSent == 8)
            {
                OrderPool.Add(IType.PackedPhone);
                Generated.Add(IType.Box);
                Generated.Add(IType.Chipset);
                Generated.Add(IType.Battery);
                Generated.Add(IType.LCD);

                OrderPool.Add(IType.PackedCamera);
                Generated.Add(IType.Box);
                Generated.Add(IType.Chipset);
                Generated.Add(IType.Metal);
                Generated.Add(IType.Lens);
            }
            if (OrdersSent == 14)
            {
                OrderPool.Add(IType.PackedCamera);
                Generated.Add(IType.Box);
                Generated.Add(IType.Chipset);
                Generated.Add(IType.Metal);
                Generated.Add(IType.Lens);

                OrderPool.Add(IType.PackedGameStation);
                Generated.Add(IType.Box);
                Generated.Add(IType.Chipset);
                Generated.Add(IType.Plastic);
                Generated.Add(IType.LED);
            }

            if (OrdersSent == 30)
            {
                OrderPool.Add(IType.PackedPhone);
                Generated.Add(IType.Box);
                Generated.Add(IType.Chipset);
                Generated.Add(IType.Battery);
                Generated.Add(IType.LCD);

                OrderPool.Add(IType.PackedCamera);
                Generated.Add(IType.Box);
                Generated.Add(IType.Chipset);
                Generated.Add(IType.Metal);
                Generated.Add(IType.Lens);

                OrderPool.Add(IType.PackedGameStation);
                Generated.Add(IType.Box);
                Generated.Add(IType.Chipset);
                Generated.Add(IType.Plastic);
                Generated.Add(IType.LED);
            }
        }

        /// <summary>
        /// Time the last round ended, set by EndGame.
        /// </summary>
        public static DateTime LastGameOver { get; private set; }

        public static string GameOverText { get; set; } = "";
        public static Control GameOverControl { get; set; }
    
        /// <summary>
        /// Freezes play, submits the score with the round's duration and player count, and shows
        /// the game-over menu in the default frame.
        /// </summary>
        public static void EndGame()
        {
            Game.GTime.Paused = true;

            LastGameOver = DateTime.Now;
            Metrics.Call(StandardMetrics.locked_in_room, 1, Profile.GetName());

            Game.Highscore.SubmitScore(Score, DateTime.Now - Game.World.StartTime, LastPlayers.Length);
            Game.Frames.Default.Interface.MoveToMenu("gameover");

            Audio.Play("gameover");

            // Splits the score into the summary lines: a Score of 10000 gives a total of 100.00,
            // taxes 50.00, insurance 25.00, tips 10.00, salary 10.00, family 6.67 and take 3.33.
            float total = Score / 100f;
            float taxes = total / 2;
            float insurance = taxes / 2;
            float tips = total / 10;
            float withHolding = total / 10;
            float familyCreds = withHolding / (1.5f);
            float travelExpenses = withHolding - familyCreds;

            GameOverText = $"${total.ToString("0.00")}  Company Earnings\n"
                + $"${taxes.ToString("0.00")}  Reported to government\n"
                + $"${insurance.ToString("0.00")}  Communist tax\n"
                + $"${tips.ToString("0.00")}  Branding fraud insurrance\n"
                + "_________________________\n"
                + $"${withHolding.ToString("0.00")}  Your salary\n"
                + $"${familyCreds.ToString("0.00")}  Sent to family\n"
                + $"{Rnd.Int(1, 100)}  Faceslaps on your way out\n"
                + "_________________________\n"
                + $"${travelExpenses.ToString("0.00")}  Your take";
            
        }

        /// <summary>
        /// Shows the main menu, hides every frame's interface and ends the world.
        /// </summary>
        public static void ExitToMenu()
        {
            Game.DefaultMenu.Visible = true;
            Game.DefaultMenu.MoveToMenu();
            foreach (var frame in Game.Frames)
                frame.Interface.Visible = false;
            Game.World.End();
        }

        /// <summary>
        /// Freezes play and opens the pause menu in every frame.
        /// </summary>
        public static void Pause()
        {
            Game.GTime.Paused = true;
            foreach (var frame in Game.Frames)
            {
                frame.Interface.MoveToMenu("pause");
                frame.Interface.Visible = true;
            }
        }

        /// <summary>
        /// Resumes play and returns each frame's interface to its previous menu.
        /// </summary>
        public static void Unpause()
        {
            Game.GTime.Paused = false;
            foreach (var frame in Game.Frames)
                frame.Interface.MenuMoveBack();
        }

        /// <summary>
        /// Completing the only open order pays a 50% bonus, because Count is checked before the
        /// order is removed: an order worth 200 adds 300.
        /// </summary>
        public static void FinishOrder(Order order)
        {
            Metrics.Call("OrderComplete", 1, Profile.GetName());
            Audio.Play("ordercomplete");
            Score += order.Score;
            if (Orders.Count == 1)
                Score += (int)(order.Score * 0.5f);
            Orders.Remove(order);
            updLabels();
        }

        /// <summary>
        /// The guard makes the game end only once: after the rating reaches 0, later failures are
        /// ignored.
        /// </summary>
        public static void FailOrder(Order order)
        {
            if (HP <= 0)
                return;
            Audio.Play("orderfail");
            Orders.Remove(order);
            HP--;
            updLabels();
            if (HP <= 0)
            {
                EndGame();
            }
        }

        /// <summary>
        /// Score 12345 shows as $123.45.
        /// </summary>
        private static void updLabels()
        {
            InterfaceString = $"Name: {Profile.GetName()}     Earnings: ${(Score / 100f).ToString("0.00")}";
            InterfaceString2 = $"Seller Rating: {HP}";
        }
    }
}
