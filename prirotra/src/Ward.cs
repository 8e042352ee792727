using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Globalization;
#pragma warning disable 1591

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using prirotra.Tools;
using System.Diagnostics;
namespace prirotra
{
    /// <summary>
    /// Debug class for watching variables, tracking counts, and drawing objects.
    /// </summary>
    public static class Ward
    {
        /// <summary>
        /// Follows the Items enum; it sizes ItemVisible and bounds the loop over ItemKeys.
        /// </summary>
        public static int ItemCount = Enum.GetValues(typeof(Items)).Length;
        /// <summary>
        /// The global input text
        /// </summary>
        public static string InputText{get; private set;} = "";
        public static float PointSize = 3;
        public static string FontPath{get; set;} = "Fonts/default";
        const Keys FunctionKey = Keys.F12;
        /// <summary>
        /// Indexed by Items value: F1 is the overlay itself, F2 is Watches, and so on. Items must
        /// not have more members than this array has keys.
        /// </summary>
        private static Keys[] ItemKeys = new Keys[]{Keys.F1, Keys.F2, Keys.F3, Keys.F4, Keys.F5, Keys.F6, Keys.F7, Keys.F8, Keys.F9, Keys.F10};
        private static Keys editUp = Keys.Up, editDown = Keys.Down, editIncr = Keys.Right, editDecr = Keys.Left;
        //index 0 is whether or not the Ward is visible
        private static bool[] ItemVisible = new bool[ItemCount];
        private static List<string> watchHides = new List<string>(), watchShows = new List<string>();
        private static RegistryKey regKey, regKeyWatches;
        private static float fontHeight = 15;
        private const int LineSpacing = 4;
        private const string Indent = "    ";
        private const int ItemSpacing = 20;
        private static int sliderWidth = 200;
        static Dictionary<string, bool> logDupes = new Dictionary<string, bool>();
        static StringBuilder strb = new StringBuilder();
        static Vector2 interfacePos = new Vector2(5, 5);

        static Dictionary<string, xWatch> Watches = new Dictionary<string, xWatch>();
        static Dictionary<string, Counter> Counters = new Dictionary<string, Counter>();
        static List<xWatch> WatchesSorted = new List<xWatch>();
        static List<string> CountersSorted = new List<string>();
        static Dictionary<string, Obj> obj2D = new Dictionary<string, Obj>();
        static Dictionary<string, Obj> obj3D = new Dictionary<string, Obj>();
        static Dictionary<string, TimerGraph> Timers = new Dictionary<string, TimerGraph>();

        private static int fpsCounter;
        private static int fpsCounterD;
        private static DateTime fpsLastUpdate;
        static Microsoft.Xna.Framework.Graphics.BasicEffect basicEffect;
        private static SpriteBatch sb;
        private static Ward.Timer wtUpd, wtDraw;
        private static Point mouseStart;
        private static float watchDrawStart;
        private static int selWatch;
        private static VertexPositionColor[] lineVerts;
        private static RasterizerState wireRaster;

        public static bool Visible
        {
            get { return ItemVisible[0]; }
            set { ItemVisible[0] = value; }
        }
        /// <summary>
        /// Tries the current culture first, then again with '.' replaced by ',' if that fails. Text
        /// that parses neither way gives 0.
        /// </summary>
        public static float InputNumeric
        {
            get
            {
                float result;
                if (float.TryParse(InputText, out result) || float.TryParse(InputText.Replace('.', ','), out result))
                    return result;
                return 0;
            }
        }
        public static SpriteFont Font { get; set; }
        public static int FPSUpdate { get; private set; }
        public static int FPSDraw { get; private set; }
        public static Ward.Component Instance { get; private set; }

        private class Counter
        {
            public int Total, Frame = 0;
            public Counter(int one, int two)
            { 
                Total = one;
                Frame = two;
            }
        }

        public class Component : GComponent
        {
            /// <summary>
            /// Instance is published here. SetGraph, DrawLine and the 3D debug objects reach the
            /// graphics device through it, so they need this component to exist first.
            /// </summary>
            public Component(GameBase game) : base(game)
            {
                Instance = this;
                sb = new SpriteBatch(game.gd);
            }
            /// <summary>
            /// Offset below interfacePos where the next text line is drawn.
            /// </summary>
            static float drawHeight;//used for spreading out text drawing
            public override void Initialize()
            {
                // Watch values go in the Watch subkey; section visibility and name patterns go in
                // the Ward key. CreateSubKey opens a key that already exists.
                var path = System.IO.Path.Combine(Game.RegKey.Name, "Ward\\Watch\\");
                regKeyWatches = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(path);
                regKey =   Microsoft.Win32.Registry.CurrentUser.CreateSubKey(System.IO.Path.Combine(Game.RegKey.Name, "Ward\\"));
                for (int i=0;i<ItemCount;i++)
                {
                    // Registry value names are the Items member names. When nothing is stored, the
                    // overlay itself (index 0) starts hidden and every other section starts shown.
                    ItemVisible[i] = Convert.ToBoolean(regKey.GetValue(((Items)i).ToString(), i == 0 ? false : true));
                }

                //load watchHides
                var obj = regKey.GetValue("watchHides");
                if (obj != null)
                {
                    // Patterns are stored as one space-separated string. Empty pieces from
                    // repeated spaces are skipped, so a reloaded pattern never contains a space.
                    var strings = obj.ToString().Split(' ');
                    for (int i = 0; i < strings.Length; i++)
                    {
                        if(strings[i].Length > 0)
                            watchHides.Add(strings[i]);
                    }
                }

                //load watchShows
                obj = regKey.GetValue("watchShows");
                if (obj != null)
                {
                    var strings = obj.ToString().Split(' ');
                    for (int i = 0; i < strings.Length; i++)
                    {
                        if(strings[i].Length > 0)
                            watchShows.Add(strings[i]);
                    }
                }

                // This must come after regKeyWatches is created. Watches declared earlier could
                // not load at construction and get their stored values here.
                foreach (var watch in Watches)
                    watch.Value.TryLoadReg();
                basicEffect = new BasicEffect(Game.GraphicsDevice);
                // The graphs must exist before the timers, because CreateTimer throws for an
                // unknown graph name. Both graphs map 16 ms to full height and use 150 columns of
                // history, 80 pixels tall.
                SetGraph("Component Update", 16, 150, 80, false, Color.Transparent);
                SetGraph("Component Draw", 16, 150, 80, false, Color.Transparent);
                wtUpd = CreateTimer("Component Update", "Ward", 0);
                wtDraw = CreateTimer("Component Draw", "Ward", 0);
                
                base.Initialize();
            }
            public override void LoadContent()
            {
                // An empty FontPath skips loading, so a Font assigned beforehand is kept. With
                // neither, loading stops with an exception.
                if (!String.IsNullOrEmpty(FontPath))
                    Ward.Font = Game.Content.Load<SpriteFont>(Ward.FontPath);
                if (Font == null)
                    throw new ArgumentNullException("font");
                // Line advance is the height of two lines minus the height of one, which includes
                // the font's line spacing: 33 and 16 give 17. The result is truncated to whole
                // pixels.
                fontHeight = (int)(Font.MeasureString("Ij\nIj").Y - Font.MeasureString("Ij").Y);
                base.LoadContent();
            }
            public override void Update(GTime gt)
            {
                wtUpd.Start();
                fpsCounter++;
                if ((DateTime.Now - fpsLastUpdate).TotalSeconds >= 1)
                {
                    FPSUpdate = fpsCounter;
                    FPSDraw = fpsCounterD;
                    fpsCounter = fpsCounterD = 0;
                    fpsLastUpdate = DateTime.Now;
                }
                foreach (var t in Timers.Values)
                    t.Update();
                foreach (var w in Watches.Values)
                    w.UpdateValue();
                sortWatches();
                sortCounters();
                if (Ward.Visible && Input.LastTextInput.Length > 0)
                    InputText = Input.TextInputEdit(InputText, false, Font, null);
                handleInput();
                wtUpd.Stop();
                base.Update(gt);
            }
            void handleInput()
            {
                // F1 alone toggles the overlay. F12+F1 does nothing, and Shift+F1 clears every
                // watch instead.
                if(Input.KeyPressed(ItemKeys[0]) && !Input.KeyDown(Keys.F12) && !Input.KeyDown(Keys.LeftShift))
                    setVisible(Items.Ward, !ItemVisible[0]);
                if(Visible)
                {
                    if(Input.KeyPressed(ItemKeys[0]) && Input.KeyDown(Keys.LeftShift))
                        Watches.Clear();
                    if (Input.KeyDown(FunctionKey))
                    {
                        // With F12 held, F2 onward toggle the sections in Items order.
                        for (int i=1; i<ItemCount; i++)
                        {
                            if(Input.KeyPressed(ItemKeys[i]))
                                setVisible((Items)i, !ItemVisible[i]);
                        }
                        if (Input.KeyPressed(editDown) || Input.KeyPressed(editUp) || xWatch.editIndex < 0 || xWatch.editIndex >= WatchesSorted.Count || WatchesSorted.Count <= xWatch.editIndex && WatchesSorted[xWatch.editIndex].Editable)
                        {
                            // Starting at i = 0 tries the current row first, which the SortedIndex
                            // check rejects. The search then walks down (or up with editUp),
                            // wrapping around, and stops at the first other editable watch.
                            for(int i = 0; i < WatchesSorted.Count; i++)
                            {
                                int newIndex = xWatch.editIndex + (Input.KeyPressed(editUp) ? i * -1 : i);
                                // A negative index wraps to the end: with 5 rows, moving up from 0
                                // tries -1, which becomes 4.
                                if (newIndex < 0) newIndex += WatchesSorted.Count;
                                newIndex %= WatchesSorted.Count;

                                var w = WatchesSorted[newIndex];
                                if (w != null && w.Editable && w.SortedIndex != xWatch.editIndex)
                                {
                                    xWatch.editIndex = newIndex;
                                    break;
                                }
                            }
                        }
                        if (xWatch.editIndex >= 0 && xWatch.editIndex < WatchesSorted.Count)
                        {
                            xWatch watch = WatchesSorted[xWatch.editIndex];
                            if (Input.KeyDown(editIncr))
                                watch.EditAdd();
                            if (Input.KeyDown(editDecr))
                                watch.EditSubtract();
                        }
                    }
                    // A press left of x = 400 starts a drag; anywhere else, the start resets to
                    // the origin.
                    if (Input.KeyPressed(MouseKeys.Left))
                    {
                        if (Input.MousePos.X < 400)
                            mouseStart = Input.MousePos;
                        else
                            mouseStart = Point.Zero;
                    }
                    else if(Input.KeyDown(MouseKeys.Left))
                    {
                        // The drag's starting height picks the row. Rows are fontHeight tall and
                        // begin at watchDrawStart.
                        int watchIndex = (int)((mouseStart.Y - watchDrawStart) / fontHeight);
                        if (watchIndex >= 0 && watchIndex < WatchesSorted.Count)
                        {
                            var watch = WatchesSorted.ElementAt(watchIndex);
                            if (watch.Editable)
                            {
                                // One step is applied per pixel of horizontal motion. Dragging 3
                                // pixels right on a float watch multiplies it by 1.01 three times,
                                // about 1.0303.
                                int move = Input.MousePos.X - mouseStart.X;
                                if(move > 0)
                                    for (int i = 0; i < move; i++)
                                        watch.EditAdd();
                                else
                                    for (int i = 0; i < -move; i++)
                                        watch.EditSubtract();
                                // Resetting the start X means each frame applies only the motion
                                // since the previous frame.
                                mouseStart.X = Input.MousePos.X;
                            }
                        }
                        
                    }
                    // Delete empties the global input text that string watches take when stepped
                    // up.
                    if (Input.KeyPressed(Keys.Delete))
                        InputText = "";
                }
            }
            public override void DrawFinal()
            {
                fpsCounterD++;
                wtDraw.Start();
                if (Ward.Visible)
                {
                    sb.Begin();
                    drawHeight = 0;
                    drawStr("Ward (" + ItemKeys[0] + ") FPS " + FPSUpdate + "/" + FPSDraw + " " + InputText);
                    if (drawObj(Items.Watches, "Watches (" + funcKey(Items.Watches) + ")"))
                    {
                        watchDrawStart = interfacePos.Y + drawHeight;
                        foreach (var w in WatchesSorted)
                        {
                            if (w.DrawsSlider)
                                sb.Draw(Globals.Pixel, new Rectangle((int)interfacePos.X, (int)(interfacePos.Y + drawHeight), (int)(sliderWidth * MathHelper.Clamp(w.SliderValue, 0, 1)), (int)fontHeight), new Color(40, 80, 160, 160));
                            drawStr(Indent + w);
                        }
                    }
                    if (drawObj(Items.Counters, "Counters (" + funcKey(Items.Counters) + ")"))
                        foreach (var name in CountersSorted)
                            drawStr(Indent + name + " : " + Counters[name].Frame + " (" + Counters[name].Total + ")");
                    drawObj(Items.Memory, "Memory (" + funcKey(Items.Memory) + ") " + (GC.GetTotalMemory(false) / 1048576f).ToString("0.0") + " MB");
                    if (drawObj(Items.Timers, "Timers (" + funcKey(Items.Timers) + ", graphs " + funcKey(Items.Threads) + ")"))
                        foreach (var t in Timers.Values)
                        {
                            t.Position = new Vector2(interfacePos.X, interfacePos.Y + drawHeight);
                            drawHeight += Math.Max(t.Draw(sb, Font).Y, 7 * fontHeight) + LineSpacing;
                        }
                    drawObj(Items.Obj2D, "Objects 2D (" + funcKey(Items.Obj2D) + ") " + obj2D.Count);
                    drawObj(Items.Obj3D, "Objects 3D (" + funcKey(Items.Obj3D) + ") " + obj3D.Count);
                    sb.End();
                }
                foreach (var c in Counters.Values)
                    c.Frame = 0;
                wtDraw.Stop();
                base.DrawFinal();
            }
            public override void Draw2D(Frame frame, SpriteBatch sb)
            {
                if(visible(Items.Obj2D))
                foreach(var obj in obj2D)
                {
                    obj.Value.Draw2D(frame, sb);
                }
                base.Draw2D(frame, sb);
            }
            public override void Draw3D(Frame frame)
            {
                if (visible(Items.Obj3D))
                {
                    frame.Camera3D.GetView();
                    frame.Camera3D.GetProjection();
                    Ward.sb.Begin();
                    foreach (var obj in obj3D)
                    {
                        obj.Value.Draw3D(frame);
                    }
                    Ward.sb.End();
                }
                base.Draw3D(frame);
            }
            private static void sortCounters()
            {
                CountersSorted.Sort((a, b) =>
                {
                    return a.CompareTo(b);
                });
            }
            private static void sortWatches()
            {
                WatchesSorted = Watches.Values.ToList();
                // Removes from back to front, so the remaining indexes stay valid while hidden
                // watches are dropped. Dropped watches get SortedIndex -1.
                for(int i = WatchesSorted.Count - 1; i >= 0; i--)
                {
                    if(WatchesSorted[i].Visible == false)
                    {
                        WatchesSorted[i].SortedIndex = -1;
                        WatchesSorted.RemoveAt(i);
                    }
                }
                // Name order, which both arrow-key selection and the mouse row follow.
                WatchesSorted.Sort((a,b)=>
                {
                    return a.Name.CompareTo(b.Name);
                });
                // SortedIndex must equal the list position, because editIndex is compared with it.
                for (int i = 0; i < WatchesSorted.Count; i++)
                {
                    WatchesSorted[i].SortedIndex = i;
                }
            }
            private static bool visible(Items item)
            {
                return ItemVisible[(int)item];
            }
            private static bool drawObj(Items item, string str)
            {
                if (visible(item))
                {
                    drawStr(str);
                    return true;
                }
				return false;
            }
            /// <summary>
            /// The builder is cleared after copying, so the same builder can be refilled for the
            /// next line.
            /// </summary>
            private static void drawStr(StringBuilder sb)
            {
                string temp = sb.ToString();
                sb.Clear();
                drawStr(temp);
            }
            /// <summary>
            /// Each call draws below the previous one. drawHeight grows by fontHeight per line, so
            /// "a\nb" advances by 2 * fontHeight.
            /// </summary>
            private static void drawStr(string str)
            {
                int lines = 1;
                for (int i = 0; i < str.Length; i++)
                {
                    if(str[i] == '\n')
                        lines++;
                }
                float height = fontHeight * lines;
                // Without a SpriteBatch nothing is drawn, but the height still advances.
                if (sb != null)
                {
                    // A black copy one pixel down and right acts as a shadow, with white on top,
                    // so the text reads over any background.
                    sb.DrawString(Font, str, new Vector2(interfacePos.X + 1, interfacePos.Y + drawHeight+ 1), Color.Black);
                    sb.DrawString(Font, str, new Vector2(interfacePos.X, interfacePos.Y + drawHeight), Color.White);
                }
                drawHeight += height;
            }
        }
        /// <summary>
        /// Every toggle is written straight back under the member name, so it survives a restart.
        /// </summary>
        static void setVisible(Items item, bool visible)
        {
            ItemVisible[(int)item] = visible;
            regKey.SetValue(item.ToString(), visible);
        }
        /// <summary>
        /// Joins the Keys names, e.g. "F12+F3" for Counters.
        /// </summary>
        static string funcKey(Items item)
        {
            return Ward.FunctionKey + "+" + ItemKeys[(int)item];
        }
        public static void Log(string Msg, bool ignoreDuplicates = false)
        {
        }
        /// <summary>
        /// Show patterns win over hide patterns: a name that matches any show pattern stays visible
        /// even if a hide pattern matches too. Matching is a substring test on the lower-cased
        /// name, so "pos" matches "Player.Position".
        /// </summary>
        static void checkWatchVisible(xWatch watch)
        {
            watch.Visible = true;
            string lower = watch.Name.ToLower();
            foreach (var str in watchShows)
            {
                if(lower.Contains(str)){
                    return;
                }
            }
            foreach (var str in watchHides)
            {
                if(lower.Contains(str)){
                    watch.Visible = false;
                    return;
                }
            }
        }
        /// <summary>
        /// Prevent watches from displaying.
        /// </summary>
        /// <param name="match">Part of the name, not case-sensitive.</param>
        public static void HideWatch(string match)
        {
            // If the pattern was forced shown, hiding it only withdraws that show entry; no hide
            // entry is added.
            match = match.ToLower();
            if (watchHides.Contains(match) || String.IsNullOrEmpty(match))
                return;
            if(watchShows.Contains(match))
            {
                watchShows.Remove(match);
                strb.Clear();
                // Each list is saved as one space-joined string, e.g. "enemy pos", which
                // Initialize reads back.
                for (int i = 0; i < watchShows.Count; i++)
                {
                    strb.Append(watchShows[i]);
                    if (i + 1 < watchShows.Count)
                        strb.Append(" ");
                }
                regKey.SetValue("watchShows", strb.ToString());
            }
            else{
                watchHides.Add(match);
                strb.Clear();
                for (int i = 0; i < watchHides.Count; i++)
                {
                    strb.Append(watchHides[i]);
                    if (i + 1 < watchHides.Count)
                        strb.Append(" ");
                }
                regKey.SetValue("watchHides", strb.ToString());
                // Re-checks every existing watch so the new pattern applies at once.
                foreach(var watch in Watches)
                    checkWatchVisible(watch.Value);
            }
        }
        /// <summary>
        /// Force watch to display.
        /// </summary>
        /// <param name="match">Part of the name, not case-sensitive.</param>
        public static void ShowWatch(string match)
        {
            if (String.IsNullOrEmpty(match))
                return;
            match = match.ToLower();
            // If the pattern was hidden, showing it only withdraws that hide entry; no show entry
            // is added.
            if (watchHides.Contains(match))
            {
                watchHides.Remove(match);
                strb.Clear();
                for (int i = 0; i < watchHides.Count; i++)
                {
                    strb.Append(watchHides[i]);
                    if (i + 1 < watchHides.Count)
                        strb.Append(" ");
                }
                regKey.SetValue("watchHides", strb.ToString());
            }
            else
            {
                if (watchShows.Contains(match))
                    return;
                watchShows.Add(match);
                strb.Clear();
                for (int i = 0; i < watchShows.Count; i++)
                {
                    strb.Append(watchShows[i]);
                    if (i + 1 < watchShows.Count)
                        strb.Append(" ");
                }
                regKey.SetValue("watchShows", strb.ToString());
                // Re-checks every existing watch so the new pattern applies at once.
                foreach (var watch in Watches)
                    checkWatchVisible(watch.Value);
            }
        }

        #region Watches
        /// <summary>
        /// Finds the watch of this name when it has the same type T; it takes the new events, and
        /// the new value unless a getter supplies it. Returns null when there is none, or when the
        /// name holds a watch of another type (the caller then replaces it).
        /// </summary>
        /// <typeparam name="T">Type of watch, for example <see cref="xWatchFloat"/></typeparam>
        /// <param name="name">Name of watch to find</param>
        /// <param name="value">Default value</param>
        /// <param name="Get">Get event if created with this variable</param>
        /// <param name="Set">Set event if created with this variable</param>
        /// <returns>Existing xWatch, cast with <see cref="xWatch.xWatchT"/>[0]</returns>
        static xWatch tryWatch<T>(string name, T defaultValue, xWatchT<T>.TReturnEvent Get = null, xWatchT<T>.TEvent Set = null)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            xWatch watch;
            if (Watches.TryGetValue(name, out watch) && (typeof(T) != watch.Type))
                watch = null;
            if (watch != null)
            {
                (watch as xWatchT<T>).SetEvents(Get, Set);
                if (Get == null)
                    (watch as xWatchT<T>).Value = defaultValue;
            }
            return watch;
        }
        /// <summary>
        /// Float variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="get">If no watch exists with the name, this is used to get its value.</param>
        /// <param name="set">Called immediately after value updates in debug menu.</param>
        /// <param name="valueFormat">How to display the value.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchFloat WatchDynamic(string name, xWatchT<float>.TReturnEvent Get, xWatchT<float>.TEvent Set = null, float min = 0, float max = 1, string valueFormat = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<float>(name, 0, Get, Set);
            if (watch == null)
                watch = Watches[name] = new xWatchFloat(name, Get, min, max, valueFormat, Set, saveLoadToRegistry);
            else
            {
                (watch as xWatchFloat).min = min;
                (watch as xWatchFloat).max = max;
                (watch as xWatchFloat).valueFormat = valueFormat;
            }
            return watch as xWatchFloat;
        }
        /// <summary>
        /// Float variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="value">The default value of the variable, and field used to show the variable.</param>
        /// <param name="valueFormat">How to display the value.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchFloat Watch(string name, float value, float min = 0, float max = 1, string valueFormat = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<float>(name, value, null, null);
            // When a watch is returned for this name, it takes the range and format passed in this
            // call.
            if (watch == null)
                watch = Watches[name] = new xWatchFloat(name, value, min, max, valueFormat, saveLoadToRegistry);
            else
            {
                (watch as xWatchFloat).min = min;
                (watch as xWatchFloat).max = max;
                (watch as xWatchFloat).valueFormat = valueFormat;
            }
            return watch as xWatchFloat;
        }
        /// <summary>
        /// string variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="get">If no watch exists with the name, this is used to get its value.</param>
        /// <param name="set">Called immediately after value updates in debug menu.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchString WatchDynamic(string name, xWatchT<string>.TReturnEvent Get, xWatchT<string>.TEvent Set = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<string>(name, null, Get, Set);
            if (watch == null)
                watch = Watches[name] = new xWatchString(name, Get, Set, saveLoadToRegistry);
            return watch as xWatchString;
        }
        /// <summary>
        /// string variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="value">The default value of the variable, and field used to show the variable.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchString Watch(string name, string value, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<string>(name, value, null,null);
            if (watch == null)
                watch = Watches[name] = new xWatchString(name, value, saveLoadToRegistry);
            return watch as xWatchString;
        }
        /// <summary>
        /// 0-255 byte variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="get">If no watch exists with the name, this is used to get its value.</param>
        /// <param name="set">Called immediately after value updates in debug menu.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchByte WatchDynamic(string name, xWatchT<byte>.TReturnEvent Get, xWatchT<byte>.TEvent Set = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<byte>(name, 0, Get, Set);
            if (watch == null)
                watch = Watches[name] = new xWatchByte(name, Get, Set, saveLoadToRegistry);
            return watch as xWatchByte;
        }
        /// <summary>
        /// 0-255 byte variable watching.
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="value">The default value of the variable, and field used to show the variable.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchByte Watch(string name, byte value, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<byte>(name, value,null,null);
            if (watch == null)
                watch = Watches[name] = new xWatchByte(name, value, saveLoadToRegistry);
            return watch as xWatchByte;
        }
        /// <summary>
        /// integer variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="get">If no watch exists with the name, this is used to get its value.</param>
        /// <param name="set">Called immediately after value updates in debug menu.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchInt WatchDynamic(string name, xWatchT<int>.TReturnEvent Get, xWatchT<int>.TEvent Set = null, int min = 0, int max = 1, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<int>(name, 0, Get, Set);
            if (watch == null)
                watch = Watches[name] = new xWatchInt(name, Get, min, max, Set, saveLoadToRegistry);
            else
            {
                (watch as xWatchInt).min = min;
                (watch as xWatchInt).max = max;
            }
            return watch as xWatchInt;
        }
        /// <summary>
        /// integer variable watching.
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="value">The default value of the variable, and field used to show the variable.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchInt Watch(string name, int value, int min = 0, int max = 1, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<int>(name, value,null,null);
            if (watch == null)
                watch = Watches[name] = new xWatchInt(name, value, min, max, saveLoadToRegistry);
            else
            {
                (watch as xWatchInt).min = min;
                (watch as xWatchInt).max = max;
            }
            return watch as xWatchInt;
        }
        /// <summary>
        /// boolean variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="get">If no watch exists with the name, this is used to get its value.</param>
        /// <param name="set">Called immediately after value updates in debug menu.</param>
        /// <returns>Returns a xWatch that. allows you to manually get the value as well.</returns>
        public static xWatchBool WatchDynamic(string name, xWatchT<bool>.TReturnEvent Get, xWatchT<bool>.TEvent Set = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<bool>(name, false, Get, Set);
            if (watch == null)
                watch = Watches[name] = new xWatchBool(name, Get, Set, saveLoadToRegistry);
            return watch as xWatchBool;
        }
        /// <summary>
        /// boolean variable watching.
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="value">The default value of the variable, and field used to show the variable.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchBool Watch(string name, bool value, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<bool>(name, value,null,null);
            if (watch == null)
                watch = Watches[name] = new xWatchBool(name, value, saveLoadToRegistry);
            return watch as xWatchBool;
        }
        /// <summary>
        /// Vector2 variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="get">If no watch exists with the name, this is used to get its value.</param>
        /// <param name="set">Called immediately after value updates in debug menu.</param>
        /// <param name="valueFormat">How to display the value.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchVector2 WatchDynamic(string name, xWatchT<Vector2>.TReturnEvent Get, xWatchT<Vector2>.TEvent Set = null, string valueFormat = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<Vector2>(name, Vector2.Zero, Get, Set);
            if (watch == null)
                watch = Watches[name] = new xWatchVector2(name, Get, valueFormat, Set, saveLoadToRegistry);
            else
            {
                (watch as xWatchVector2).valueFormat = valueFormat;
            }
            return watch as xWatchVector2;
        }
        /// <summary>
        /// Vector2 variable watching.
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="value">The default value of the variable, and field used to show the variable.</param>
        /// <param name="valueFormat">How to display the value.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchVector2 Watch(string name, Vector2 value, string valueFormat = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<Vector2>(name, value, null,null);
            if (watch == null)
                watch = Watches[name] = new xWatchVector2(name, value, valueFormat, saveLoadToRegistry);
            else
            {
                (watch as xWatchVector2).valueFormat = valueFormat;
            }
            return watch as xWatchVector2;
        }
        /// <summary>
        /// Vector3 variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="get">If no watch exists with the name, this is used to get its value.</param>
        /// <param name="set">Called immediately after value updates in debug menu.</param>
        /// <param name="valueFormat">How to display the value.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchVector3 WatchDynamic(string name, xWatchT<Vector3>.TReturnEvent Get, xWatchT<Vector3>.TEvent Set = null, string valueFormat = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<Vector3>(name, Vector3.Zero, Get, Set);
            if (watch == null)
                watch = Watches[name] = new xWatchVector3(name, Get, valueFormat, Set, saveLoadToRegistry);
            else
            {
                (watch as xWatchVector3).valueFormat = valueFormat;
            }
            return watch as xWatchVector3;
        }
        /// <summary>
        /// Vector3 variable watching.
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="value">The default value of the variable, and field used to show the variable.</param>
        /// <param name="valueFormat">How to display the value.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchVector3 Watch(string name, Vector3 value, string valueFormat = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<Vector3>(name, value, null, null);
            if (watch == null)
                watch = Watches[name] = new xWatchVector3(name, value, valueFormat, saveLoadToRegistry);
            else
            {
                (watch as xWatchVector3).valueFormat = valueFormat;
            }
            return watch as xWatchVector3;
        }
        /// <summary>
        /// Point (x, y) variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="get">If no watch exists with the name, this is used to get its value.</param>
        /// <param name="set">Called immediately after value updates in debug menu.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchPoint WatchDynamic(string name, xWatchT<Point>.TReturnEvent Get, xWatchT<Point>.TEvent Set = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<Point>(name, Point.Zero, Get, Set);
            if (watch == null)
                watch = Watches[name] = new xWatchPoint(name, Get, Set, saveLoadToRegistry);
            return watch as xWatchPoint;
        }
        /// <summary>
        /// Point (x, y) variable watching.
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="value">The default value of the variable, and field used to show the variable.</param>
        /// <param name="valueFormat">How to display the value.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchPoint Watch(string name, Point value, string valueFormat = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<Point>(name, value, null, null);
            if (watch == null)
                watch = Watches[name] = new xWatchPoint(name, value, saveLoadToRegistry);
            return watch as xWatchPoint;
        }
        /// <summary>
        /// Point2 (x, y) variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="get">If no watch exists with the name, this is used to get its value.</param>
        /// <param name="set">Called immediately after value updates in debug menu.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchPoint2 WatchDynamic(string name, xWatchT<Point2>.TReturnEvent Get, xWatchT<Point2>.TEvent Set = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<Point2>(name, Point2.Zero, Get, Set);
            if (watch == null)
                watch = Watches[name] = new xWatchPoint2(name, Get, Set, saveLoadToRegistry);
            return watch as xWatchPoint2;
        }
        /// <summary>
        /// Point2 (x, y) variable watching.
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="value">The default value of the variable, and field used to show the variable.</param>
        /// <param name="valueFormat">How to display the value.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchPoint2 Watch(string name, Point2 value, bool saveLoadToRegistry = false, string valueFormat = null)
        {
            var watch = tryWatch<Point2>(name, value, null,null);
            if (watch == null)
                watch = Watches[name] = new xWatchPoint2(name, value, saveLoadToRegistry);
            return watch as xWatchPoint2;
        }
        /// <summary>
        /// Matrix variable watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="get">If no watch exists with the name, this is used to get its value.</param>
        /// <param name="set">Called immediately after value updates in debug menu.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchMatrix WatchDynamic(string name, xWatchT<Matrix>.TReturnEvent Get, xWatchT<Matrix>.TEvent Set = null, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<Matrix>(name, Matrix.Identity, Get, Set);
            if (watch == null)
                watch = Watches[name] = new xWatchMatrix(name, Get, Set, saveLoadToRegistry);
            return watch as xWatchMatrix;
        }
        /// <summary>
        /// Matrix variable watching.
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="value">The default value of the variable, and field used to show the variable.</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatchMatrix Watch(string name, Matrix value, bool saveLoadToRegistry = false)
        {
            var watch = tryWatch<Matrix>(name, value, null, null);
            if (watch == null)
                watch = Watches[name] = new xWatchMatrix(name, value, saveLoadToRegistry);
            return watch as xWatchMatrix;
        }
        /// <summary>
        /// Field or property watching.
        /// When the watch is drawn, calls the get (and possibly the set).
        /// </summary>
        /// <param name="name">Unique name of this watch variable.  Shared amongst different watches.</param>
        /// <param name="obj">The object referring to the member variable.  Can't pass a '1' or '2' limited value, for example.</param>
        /// <param name="fieldOrPropertyName">The field or property name found from obj.  For example, 'State' (if property) or 'state' (if field)</param>
        /// <returns>Returns a xWatch that allows you to manually get the value as well.</returns>
        public static xWatch WatchVariable(string name, object obj, string fieldOrPropertyName, float min = 0, float max = 0, string valueFormat = null, bool saveLoadToRegistry = false)
        {
            Type type;
			// Looks for a public property first and falls back to a public field of the same name.
			// If neither exists, this throws.
			var member = (MemberInfo)(obj.GetType().GetProperty(fieldOrPropertyName));
            if (member == null)
            {
                member = obj.GetType().GetField(fieldOrPropertyName);
                type = member == null ? null : (member as FieldInfo).FieldType;
            }
            else
                type = (member as PropertyInfo).PropertyType;
            if (member == null)
                throw new Exception("No property or field found with name '" + name + "' in object '"+obj+".");
            return watchFromType(type, member, name, obj, fieldOrPropertyName, min, max, valueFormat, saveLoadToRegistry);
        }
        static void memberType(MemberInfo member)
        {
        }
        /// <summary>
        /// A value whose runtime type differs from the member's type is dropped without error; no
        /// conversion is attempted.
        /// </summary>
        static void memberSet(MemberInfo member, object obj, object value)
        {
            if(member is PropertyInfo)
            {
                if ((member as PropertyInfo).PropertyType != value.GetType())
                    return;
                (member as PropertyInfo).SetValue(obj, value, null);
            }
            else{
                if ((member as FieldInfo).FieldType != value.GetType())
                    return;
                (member as FieldInfo).SetValue(obj, value);
            }
        }
        static object memberGet(MemberInfo member, object obj)
        {
            if (member is PropertyInfo)
                return (member as PropertyInfo).GetValue(obj, null);
            else
                return (member as FieldInfo).GetValue(obj);
        }
        static xWatch watchFromType(Type type, MemberInfo member, string name, object obj, string fieldOrPropertyName, float min = 0, float max = 0, string valueFormat = null, bool saveLoadToRegistry = false)
        {
            // The watch is named "name.member", so FriendlyName shows just the member.
            name = name + "." + fieldOrPropertyName;
            // With no range given, a float or int member's current value becomes the max. A member
            // holding 5 gets a 0..5 slider.
            if(min == 0 && max == 0)
            {
                if(type == typeof(float))
                    max = (float)memberGet(member, obj);
                else if(type == typeof(int))
                    max = (int)memberGet(member, obj);
            }
            if (type == typeof(float))
            {
                return WatchDynamic(name, () =>
                {
                    return (float)memberGet(member, obj);
                }, (float f) =>
                {
                    memberSet(member, obj, f);
                }, min, max, valueFormat, saveLoadToRegistry);
            }
            if (type == typeof(int))
            {
                return WatchDynamic(name, () =>
                {
                    return (int)memberGet(member, obj);
                }, (int f) =>
                {
                    memberSet(member, obj, f);
                }, (int)min, (int)max, saveLoadToRegistry);
            }
            if (type == typeof(byte))
            {
                return WatchDynamic(name, () =>
                {
                    return (byte)memberGet(member, obj);
                }, (byte f) =>
                {
                    memberSet(member, obj, f);
                }, saveLoadToRegistry);
            }
            if (type == typeof(bool))
            {
                return WatchDynamic(name, () =>
                {
                    return (bool)memberGet(member, obj);
                }, (bool f) =>
                {
                    memberSet(member, obj, f);
                }, saveLoadToRegistry);
            }
            if (type == typeof(Point))
            {
                return WatchDynamic(name, () =>
                {
                    return (Point)memberGet(member, obj);
                }, (Point f) =>
                {
                    memberSet(member, obj, f);
                }, saveLoadToRegistry);
            }
            if (type == typeof(Point2))
            {
                return WatchDynamic(name, () =>
                {
                    return (Point2)memberGet(member, obj);
                }, (Point2 f) =>
                {
                    memberSet(member, obj, f);
                }, saveLoadToRegistry);
            }
            if (type == typeof(Vector2))
            {
                return WatchDynamic(name, () =>
                {
                    return (Vector2)memberGet(member, obj);
                }, (Vector2 f) =>
                {
                    memberSet(member, obj, f);
                }, valueFormat, saveLoadToRegistry);
            }
            if (type == typeof(Vector3))
            {
                return WatchDynamic(name, () =>
                {
                    return (Vector3)memberGet(member, obj);
                }, (Vector3 f) =>
                {
                    memberSet(member, obj, f);
                }, valueFormat, saveLoadToRegistry);
            }
            // Any other type is shown through ToString. A text edit reaches the member only when
            // the member is itself a string, because memberSet drops values of another type.
            return WatchDynamic(name, () =>
            {
                return (memberGet(member, obj) ?? "").ToString();
            }, (string f) =>
            {
                memberSet(member, obj, f);
            }, saveLoadToRegistry);
        }

        /// <summary>
        /// Watches everything set by the xWatch class.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static xWatchObject Watch(string name, object obj)
        {
            var watch = tryWatch<object>(name, obj, null, null);
            if (watch == null)
                watch = Watches[name] = new xWatchObject(name, obj);
            return watch as xWatchObject;
        }
        /// <summary>
        /// Watches everything set by the xWatch class.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="obj"></param>
        public static void WatchObject(string name, object obj, bool saveLoadToRegistry = false)
        {
            // Watches every public property and field, each with an automatic range and named
            // "name.member".
            var properties = obj.GetType().GetProperties();
            var fields = obj.GetType().GetFields();
            foreach(var p in properties)
                watchFromType(p.PropertyType, p, name, obj, p.Name, 0, 0, null, saveLoadToRegistry);
            foreach(var f in fields)
                watchFromType(f.FieldType, f, name, obj, f.Name, 0, 0, null, saveLoadToRegistry);
        }
        /// <summary>
        /// Removing a name that is not present does nothing; a null or empty name throws.
        /// </summary>
        public static void RemoveWatch(string name)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            Watches.Remove(name);
        }
        #endregion
        /// <summary>
        /// Counts one occurrence this frame. The overlay shows the frame's count and the total.
        /// </summary>
        public static void Count(string name)
        {
            Count(name, 1);
        }
        public static void Count(string name, int value)
        {
            Counter c;
            if (Counters.TryGetValue(name, out c))
            {
                c.Total += value;
                c.Frame += value;
            }
            else
            {
                Counters.Add(name, new Counter(value, value));
                CountersSorted.Add(name);
            }
        }
        /// <summary>
        /// A negative CoolColorID is replaced by a random id from Rnd.Int(21).
        /// </summary>
        public static Ward.Timer CreateTimer(string GraphName, string TimerName, int CoolColorID = -1)
        {
            //in hindsight there is shouldn't ever be a default value, if the
            //user wants alot of colors, they should set a different coolColorId
            //per timer, instead of keeping it default.
            if(CoolColorID < 0)
                CoolColorID = Rnd.Int(21);
            return CreateTimer(GraphName, TimerName, Colors.Cool(CoolColorID));
        }
        public static Ward.Timer CreateTimer(string GraphName, string TimerName, Color color)
        {
            if(String.IsNullOrEmpty(TimerName))
                throw new ArgumentNullException("TimerName");
            // A null graph name gives a detached timer. Its Stop records nothing, because only
            // timers with a graph record.
            if(GraphName == null)
                return new Ward.Timer(null, TimerName, color);
            Ward.TimerGraph g;
            // The graph must already exist; SetGraph creates it.
            if(!Timers.TryGetValue(GraphName, out g))
                throw new Exception("You need to create a graph named '"+GraphName+"' first, or specify GraphName as null");
            return g.CreateTimer(TimerName, color);
        }
        public static void SetGraph(string GraphName, float HeightMs, int Width, int Height, bool Addative, Color bgColor)
        {
            if(String.IsNullOrEmpty(GraphName))
                throw new ArgumentNullException("GraphName");
            // HeightMs divides every timer value, and Width and Height size the texture, so all
            // three must be positive.
            if(HeightMs <= 0)
                throw new Exception("HeightMs must be above 0");
            if(Width <= 0)
                throw new Exception("Width must be above 0");
            if(Height <= 0)
                throw new Exception("Height must be above 0");
            // An existing graph keeps its first settings; calling again with other sizes or
            // colours changes nothing.
            Ward.TimerGraph t;
            if(!Timers.TryGetValue(GraphName, out t))
                Timers.Add(GraphName, new Ward.TimerGraph(GraphName, HeightMs, Width, Height, bgColor, Addative, Ward.Instance.Game.GraphicsDevice));
        }
        
        public static void SetGraph(string GraphName, float HeightMs, int Width, int Height, bool Addative, byte ColorR, byte ColorG, byte ColorB, byte ColorA)
        {
            Ward.SetGraph(GraphName, HeightMs, Width, Height, Addative, new Color(ColorR, ColorG, ColorB, ColorA));
        }
        /// <summary>
        /// Specify a special timer to be used for 'missing time'. (Drawn with its own percentage).
        /// </summary>
        /// <param name="GraphName">Graph to be affected.</param>
        /// <param name="timer">Timer to be used as a def of total time of execution</param>
        public static void SetGraphTotal(string GraphName, Ward.Timer timer)
        {
            if(String.IsNullOrEmpty(GraphName))
                throw new ArgumentNullException("GraphName");
            Ward.TimerGraph t;
            if(!Timers.TryGetValue(GraphName, out t))
                throw new Exception("You need to create a graph named '"+GraphName+"' first");
            // The graph then adds an entry labelled "Missing" based on this timer's time and the
            // sum of its own timers.
            t.ActualTotal = timer;
        }
        /// <summary>
        /// Draw a line in 3D to test it is in the correct place
        /// </summary>
        /// <param name="name">Lines and points have different names (for lets me know which has more spaces).</param>
        /// <param name="lineStart">the 'start' line of the debug line</param>
        /// <param name="lineEnd">the 'end' line of the debug line (direction * length)</param>
        /// <param name="color">the color of the debug object</param>
        public static void Object(string name, Vector2 lineStart, Vector2 lineEnd, Color color)
        {
            obj2D[name] = new Line2D(lineStart, lineEnd, color, name);
        }
        /// <summary>
        /// Draw a rectangle (or rotated light) to test it is in the correct place
        /// </summary>
        /// <param name="name">Lines and points have different names (for lets me know which has more spaces).</param>
        /// <param name="boxPos">Position of the box</param>
        /// <param name="width">width of the box</param>
        /// <param name="height">height of the box</param>
        /// <param name="color">the color of the debug object</param>
        public static void Object(string name, Vector2 boxPos, float width, float height, Color color, float rotation)
        {
            obj2D[name] = new Box2D(boxPos, new Vector2(width, height), color, rotation, name);
        }
        /// <summary>
        /// Draw a point to test it is in the correct place
        /// </summary>
        /// <param name="name">Lines and points have different names (for lets me know which has more spaces).</param>
        /// <param name="pointPos">Position of the dot</param>
        /// <param name="color">the color of the debug object</param>
        public static void Object(string name, Vector2 pointPos, Color color)
        {
            obj2D[name] = new Point2D(pointPos, color, name);
        }
        /// <summary>
        /// Draw a point in 3D to test it is in the correct place
        /// </summary>
        /// <param name="name">Lines and points have different names (for lets me know which has more spaces).</param>
        /// <param name="pointPos">Position of the dot</param>
        /// <param name="color">the color of the debug object</param>
        public static void Object(string name, Vector3 pointPos, Color color)
        {
            obj3D[name] = new Point3D(pointPos, color, name);
        }
        /// <summary>
        /// Draw a line in 3D to test it is in the correct place
        /// </summary>
        /// <param name="name">Lines and points have different names (for lets me know which has more spaces).</param>
        /// <param name="lineStart">the 'start' line of the debug line</param>
        /// <param name="lineEnd">the 'end' line of the debug line (direction * length)</param>
        /// <param name="color">the color of the debug object</param>
        public static void Object(string name, Vector3 lineStart, Vector3 lineEnd, Color color)
        {
            obj3D[name] = new Line3D(lineStart, lineEnd, color, name);
        }
        /// <summary>
        /// Remove an (existing) bounding shape
        /// </summary>
        /// <param name="name">Lines and points have different names (for lets me know which has more spaces).</param>
        public static void RemoveObject(string name)
        {
            obj2D.Remove(name);
            obj3D.Remove(name);
        }
        /// <summary>
        /// Needs basicEffect from Initialize and Instance from the component constructor.
        /// </summary>
        public static void DrawLine(Vector3 Start, Vector3 End, Color color, Matrix world, Matrix view, Matrix projection)
        {
            
            var gd = Ward.Instance.Game.GraphicsDevice;
            // The vertex pair and a no-cull rasterizer are created on first use and then reused,
            // so each call draws exactly one line.
            if (lineVerts == null)
            {
                lineVerts = new VertexPositionColor[2];
                wireRaster = new RasterizerState() { CullMode = CullMode.None };
            }
            lineVerts[0].Position = Start;
            lineVerts[1].Position = End;
            basicEffect.World = world;
            basicEffect.View = view;
            basicEffect.Projection = projection;
            // Vertex colours are off, so the line's colour comes from DiffuseColor.
            basicEffect.VertexColorEnabled = false;
            basicEffect.DiffuseColor = color.ToVector3();

            // set render states
            var prev = gd.RasterizerState;
            // The previous rasterizer state is restored afterwards, so later drawing is
            // unaffected.
            gd.RasterizerState = wireRaster;

            // draw lines
            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The two vertices form the single line drawn.
                gd.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, lineVerts, 0, lineVerts.Length - 1);
            }
            gd.RasterizerState = prev;
        }
        public static void DrawString(SpriteBatch sb, SpriteFont font, string text, Vector3 pos, Color color)
        {
            var width = font.MeasureString(text);
            // Places a black rectangle one pixel larger than the measured text on every side
            // behind it.
            sb.Draw(Globals.Pixel, new Rectangle((int)pos.X - 1, (int)pos.Y - 1, (int)width.X + 2, (int)width.Y + 2), Color.Black);
            // Truncated to whole pixels to line up with the backing rectangle, which uses
            // truncated coordinates too. pos.Z is ignored.
            pos.X = (int)pos.X;
            pos.Y = (int)pos.Y;
            sb.DrawString(font, text, new Vector2(pos.X, pos.Y), color);
        }
        /// <summary>
        /// A class to parent different types, as well as call its specific watcher.
        /// </summary>
        public abstract class xWatch
        {
            /// <summary>
            /// tryWatch compares this with the requested type when a name is reused.
            /// </summary>
            public abstract System.Type Type { get; }
            public string Name { get; private set; }
            protected bool wantsToloadFromReg;
            public virtual bool DrawsSlider { get { return false; } }
            public virtual float SliderValue { get { return 0; } }
            public bool LoadedFromRegistry { get; protected set; }
            /// <summary>
            /// Returns the text after the first '.', so "Player.speed" gives "speed". A name
            /// without '.' is returned whole, because IndexOf gives -1 and the substring starts at
            /// 0.
            /// </summary>
            public string FriendlyName { get { return Name.Substring(Name.IndexOf('.')+1); } }
            protected abstract string valueString();
            public abstract void UpdateValue();
            public abstract void TryLoadReg();
            protected abstract void loadFromReg(object obj);
            public bool Visible = true;
            /// <summary>
            /// Set by sortWatches to the watch's position in WatchesSorted, or -1 while the watch
            /// is hidden.
            /// </summary>
            public int SortedIndex;
            public bool Editable = true;
            /// <summary>
            /// Hide and show patterns are applied at construction, so a new watch already follows
            /// the stored patterns.
            /// </summary>
            public xWatch(string Name, bool loadRegistry)
            {
                wantsToloadFromReg = loadRegistry;
                this.Name = Name;
                Ward.checkWatchVisible(this);
            }
            public override string ToString()
            {
                // The selected watch is drawn in upper case. SortedIndex is its row in the sorted
                // list of visible watches.
                if (editIndex == SortedIndex)
                    return Name.ToUpper() + " : " + valueString();
                return Name + " : " + valueString();
            }
            public abstract void EditAdd();
            public abstract void EditSubtract();
            public virtual void EditChar(char c)
            {
            }
            /// <summary>
            /// Shared by every watch. It is an index into WatchesSorted, and -1 means nothing is
            /// selected.
            /// </summary>
            public static int editIndex = -1;
        }
        /// <summary>
        /// Different xWatch types.
        /// </summary>
        /// <typeparam name="T">The type of variable to watch.</typeparam>
        public abstract class xWatchT<T> : xWatch
        {
            /// <summary>
            /// Get supplies the live value on every read. Set receives every value assigned through
            /// Value, including edits.
            /// </summary>
            public delegate T TReturnEvent();
            public delegate void TEvent(T value);
            TEvent Set;
            TReturnEvent Get;
            protected T val;
            /// <summary>
            /// A getter, when present, always wins over the stored field, so a dynamic watch shows
            /// the live value.
            /// </summary>
            public T Value
            {
                get
                {
                    if (Get != null)
                        return Get();
                    else
                        return val;
                }
                // The value is stored locally and also forwarded to the setter, so an edit reaches
                // the watched variable.
                set
                {
                    val = value;
                    if (Set != null)
                        Set(value);
                    // Writing back only after the one-time registry load means neither the load
                    // itself nor the constructor's first assignment can overwrite what is stored.
                    // Every later change, whether from an edit or from the setter, is saved
                    // immediately.
                    if (wantsToloadFromReg && LoadedFromRegistry)
                        saveToReg(Ward.regKeyWatches);
                }
            }
            public T Default { get; private set; }
            public override System.Type Type { get { return typeof(T); } }
            /// <summary>
            /// Default keeps the value given in code, taken before any stored registry value
            /// replaces it.
            /// </summary>
            protected xWatchT(string name, T Value, bool saveLoadToRegistry = false)
                : base(name, saveLoadToRegistry)
            {
                this.Value = Value;
                this.Default = Value;
                TryLoadReg();
            }
            public xWatchT(string name, TReturnEvent Get, TEvent Set = null, bool saveLoadToRegistry = false)
                : base(name, saveLoadToRegistry)
            {
                UpdateValue();
                Default = Value;
                SetEvents(Get, Set);
                TryLoadReg();
            }
            public void SetEvents(TReturnEvent Get, TEvent Set)
            {
                this.Get = Get;
                this.Set = Set;
            }
            /// <summary>
            /// A watch loads from the registry at most once. A watch created before
            /// Component.Initialize finds regKeyWatches still null, so it is retried from
            /// Initialize. LoadedFromRegistry becomes true even when nothing was stored, and from
            /// then on every change is saved.
            /// </summary>
            public override void TryLoadReg()
            {
                if (wantsToloadFromReg && !LoadedFromRegistry && Ward.regKeyWatches != null)
                {
                    loadFromReg(Ward.regKeyWatches.GetValue(Name));
                    LoadedFromRegistry = true;
                }
            }
            protected override string valueString()
            {
                if (Value == null)
                    return "NULL";
                else
                    return Value.ToString();
            }
            public override void UpdateValue()
            {
                if (Get != null)
                {
                    T value = Get();
                    // object.Equals compares null and boxed value types without throwing. An
                    // unchanged value causes no assignment and no registry write.
                    if (!object.Equals(Value, value))
                    {
                        Value = value;
                        if(LoadedFromRegistry)
                            saveToReg(Ward.regKeyWatches);
                    }
                }
            }
            /// <summary>
            /// Base form uses plain ToString. Types that need a culture-independent or multi-part
            /// form override this. A null value writes nothing.
            /// </summary>
            protected virtual void saveToReg(RegistryKey key)
            {
                if(!object.Equals(Value, null))
                    key.SetValue(Name, Value.ToString());
            }
            /// <summary>
            /// Edits go through the Value setter, so the watched variable's setter and the registry
            /// save both run.
            /// </summary>
            public override void EditAdd()
            {
                var val = editAdd();
                Value = val;
            }
            public override void EditSubtract()
            {
                var val = editSubtract();
                Value = val;
            }
            protected abstract T editAdd();
			protected abstract T editSubtract();
        }
        #region Watch types
        /// <summary>
        /// Watch a string variable, and edit it in-game with the keyboard.
        /// </summary>
        public class xWatchString : xWatchT<string>
        {
            internal xWatchString(string name, string Value, bool saveLoadToRegistry = false)
                : base(name, Value, saveLoadToRegistry)
            { }
            internal xWatchString(string name, TReturnEvent Get, TEvent Set = null, bool saveLoadToRegistry = false)
                : base(name, Get, Set, saveLoadToRegistry){
            }
            public override void EditChar(char c)
            {
                var val = Value;
                // Character 8 is backspace. It removes the last character and does nothing on an
                // empty string. Other control characters are ignored; printable ones are appended.
                if (c == (char)8)
                {
                    if(val.Length > 0)
                        val = val.Substring(0, val.Length-1);
                }
                else if(!Char.IsControl(c))
                    val += c.ToString();
                Value = val;
            }
            /// <summary>
            /// Stepping up replaces the string with the global InputText; stepping down empties it.
            /// </summary>
            protected override string editAdd()
            {
                return InputText;
            }
            protected override string editSubtract()
            {
                return "";
            }
            protected override void loadFromReg(object obj)
            {
                if(obj == null)
                    return;
                Value = obj.ToString();
            }
            public static implicit operator string (xWatchString Var)
            {
                return Var.Value;
            }
        }
        /// <summary>
        /// Watch a float variable, and edit it in-game with the keyboard.
        /// </summary>
        public class xWatchFloat : xWatchT<float>
        {
            public static float IncreasePerFrame = 0.002f;
            public float min, max;
            public string valueFormat;
            /// <summary>
            /// A slider is drawn only when a range was given; equal min and max means none.
            /// </summary>
            public override bool DrawsSlider{get{return min != max;}}
            public override float SliderValue{get{return ((Value - min) / (max - min));}}
            public xWatchFloat(string name, float Value, float min = 0, float max = 1, string valueFormat = "0.000", bool saveLoadToRegistry = false)
                : base(name, Value, saveLoadToRegistry)
            {
                this.min = min;
                this.max = max;
                this.valueFormat = valueFormat;
            }
            public xWatchFloat(string name, TReturnEvent Get, float min = 0, float max = 1, string valueFormat = "0.000", TEvent Set = null, bool saveLoadToRegistry = false)
                : base(name, Get, Set, saveLoadToRegistry)
            {
                this.min = min;
                this.max = max;
                this.valueFormat = valueFormat;
            }
            protected override string valueString()
            {
                return Value.ToString(valueFormat);
            }
            /// <summary>
            /// Steps are proportional to the current value. 2.0 becomes 2.02 up and 1.98 down,
            /// repeated on each call, and 0 stays at 0.
            /// </summary>
            protected override float editAdd()
            {
                return Value * 1.01f;
            }
            protected override float editSubtract()
            {
                return Value * 0.99f;
            }
            /// <summary>
            /// The value is read and written with the invariant culture, so text such as "0.5"
            /// reads back the same whatever the user's decimal separator.
            /// </summary>
            protected override void loadFromReg(object obj)
            {
                if(obj == null)
                    return;
                Value = Convert.ToSingle(obj, System.Globalization.CultureInfo.InvariantCulture);
            }
            protected override void saveToReg(RegistryKey key)
            {
                key.SetValue(Name, Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            public static implicit operator float (xWatchFloat Var)
            {
                return Var.Value;
            }
        }
        /// <summary>
        /// Watch an int variable, and edit it in-game with the keyboard.
        /// </summary>
        public class xWatchInt : xWatchT<int>
        {
            public static float IncreasePerFrame = 0.003f;
            public int min, max;
            public override bool DrawsSlider { get { return min != max; } }
            public override float SliderValue{ get{ return (float)Value / (max - min); } }
            public xWatchInt(string name, int Value, int min = 0, int max = 1, bool saveLoadToRegistry = false)
                : base(name, Value, saveLoadToRegistry)
            {
                this.min = min;
                this.max = max;
            }
            public xWatchInt(string name, TReturnEvent Get, int min = 0, int max = 1, TEvent Set = null, bool saveLoadToRegistry = false)
                : base(name, Get, Set, saveLoadToRegistry)
            {
                this.min = min;
                this.max = max;
            }

            /// <summary>
            /// The step is 0.3% of the range, truncated, but never less than 1. A range of 0..1000
            /// steps by 3; a range of 0..100 steps by 1.
            /// </summary>
            protected override int editAdd()
            {
                return Value + Math.Max(1, (int)((max-min) * IncreasePerFrame));
            }
            protected override int editSubtract()
            {
                return Value - Math.Max(1, (int)((max - min) * IncreasePerFrame));
            }
            protected override void loadFromReg(object obj)
            {
                if(obj == null)
                    return;
                Value = Convert.ToInt32(obj);
            }
            public static implicit operator int (xWatchInt Var)
            {
                return Var.Value;
            }
        }
        /// <summary>
        /// Watch a byte variable, and edit it in-game with the keyboard.
        /// </summary>
        public class xWatchByte : xWatchT<byte>
        {
            public override bool DrawsSlider { get { return true; } }
            /// <summary>
            /// The full byte range maps onto 0..1 of the slider; 128 sits at about 0.5.
            /// </summary>
            public override float SliderValue{ get{ return Value / 255f; } }
            public xWatchByte(string name, byte Value, bool saveLoadToRegistry = false)
                : base(name, Value, saveLoadToRegistry)
            { }
            public xWatchByte(string name, TReturnEvent Get, TEvent Set = null, bool saveLoadToRegistry = false)
                : base(name, Get, Set, saveLoadToRegistry)
            {
            }
            /// <summary>
            /// Outside a checked context the cast wraps, so 255 steps up to 0 and 0 steps down to
            /// 255.
            /// </summary>
            protected override byte editAdd()
            {
                return (byte)(Value + 1);
            }
            protected override byte editSubtract()
            {
                return (byte)(Value - 1);
            }
            protected override void loadFromReg(object obj)
            {
                if(obj == null)
                    return;
                int temp = Convert.ToInt32(obj);
                // A stored number outside 0..255 is clamped, so 300 loads as 255.
                Value = (byte)MathHelper.Clamp(temp, 0, 255);
            }
        }
        /// <summary>
        /// Watch a boolean variable, and edit it in-game with the keyboard.
        /// </summary>
        public class xWatchBool : xWatchT<bool>{
            public xWatchBool(string name, bool Value, bool saveLoadToRegistry = false)
                : base(name, Value, saveLoadToRegistry)
            {
            }
            public xWatchBool(string name, TReturnEvent Get, TEvent Set = null, bool saveLoadToRegistry = false)
                : base(name, Get, Set, saveLoadToRegistry)
            {
            }
            /// <summary>
            /// Stepping up always gives true and stepping down always gives false, so holding a key
            /// settles on one value instead of flickering.
            /// </summary>
            protected override bool editAdd()
            {
                return true;
            }
            protected override bool editSubtract()
            {
                return false;
            }
            protected override void loadFromReg(object obj)
            {
                if(obj == null)
                    return;
                Value = Convert.ToInt16(obj) != 0;
            }
            /// <summary>
            /// Stored as 1 or 0. On loading, any non-zero number counts as true.
            /// </summary>
            protected override void saveToReg(RegistryKey key)
            {
                key.SetValue(Name, Value ? 1 : 0);
            }
            public static implicit operator bool (xWatchBool Var)
            {
                return Var.Value;
            }
        }
        /// <summary>
        /// Watch a point (x,y) variable, and edit it in-game with the keyboard.
        /// </summary>
        public class xWatchPoint : xWatchT<Point>
        {
			public xWatchPoint(string name, Point Value, bool saveLoadToRegistry = false)
                : base(name, Value, saveLoadToRegistry)
            {
            }
			public xWatchPoint(string name, TReturnEvent Get, TEvent Set = null, bool saveLoadToRegistry = false)
                : base(name, Get, Set, saveLoadToRegistry)
            {
            }
            /// <summary>
            /// Both coordinates move together by one per step.
            /// </summary>
            protected override Point editAdd()
            {
                var t = Value;
                t.X++;
                t.Y++;
                return t;
            }
            protected override Point editSubtract()
            {
                var t = Value;
                t.X--;
                t.Y--;
                return t;
            }
            protected override void loadFromReg(object obj)
            {
                if(obj == null)
                    return;
                // Stored as "X Y". Text that does not split into exactly two parts is ignored, and
                // a non-numeric part makes Convert.ToInt32 throw.
                var str = obj.ToString().Split(' ');
                if (str.Length != 2)
                    return;
                Value = new Point(Convert.ToInt32(str[0], System.Globalization.CultureInfo.InvariantCulture), Convert.ToInt32(str[1], System.Globalization.CultureInfo.InvariantCulture));
            }
            protected override void saveToReg(RegistryKey key)
            {
                if(!object.Equals(Value, null))
                    key.SetValue(Name, Value.X + " " + Value.Y);
            }
            public static implicit operator Point (xWatchPoint Var)
            {
                return Var.Value;
            }
        }
        /// <summary>
        /// Watch a Point2 (x,y) variable, and edit it in-game with the keyboard.
        /// </summary>
        public class xWatchPoint2 : xWatchT<Point2>
        {
			public xWatchPoint2(string name, Point2 Value, bool saveLoadToRegistry = false)
                : base(name, Value, saveLoadToRegistry)
            {
            }
			public xWatchPoint2(string name, TReturnEvent Get, TEvent Set = null, bool saveLoadToRegistry = false)
                : base(name, Get, Set, saveLoadToRegistry)
            {
            }
            protected override Point2 editAdd()
            {
                var t = Value;
                t.X++;
                t.Y++;
                return t;
            }
            protected override Point2 editSubtract()
            {
                var t = Value;
                t.X--;
                t.Y--;
                return t;
            }
            protected override void loadFromReg(object obj)
            {
                if(obj == null)
                    return;
                // Uses the same "X Y" text as xWatchPoint, with the same two-part rule.
                var str = obj.ToString().Split(' ');
                if (str.Length != 2)
                    return;
                Value = new Point2(Convert.ToInt32(str[0],System.Globalization.CultureInfo.InvariantCulture), Convert.ToInt32(str[1],System.Globalization.CultureInfo.InvariantCulture));
            }
            protected override void saveToReg(RegistryKey key)
            {
                if(!object.Equals(Value, null))
                    key.SetValue(Name, Value.X + " " + Value.Y);
            }
            public static implicit operator Point2 (xWatchPoint2 Var)
            {
              return Var.Value;
            }
        }
        /// <summary>
        /// Watch a Vector2 variable, and edit it in-game with the keyboard.
        /// </summary>
        public class xWatchVector2 : xWatchT<Vector2>
        {
            public static float IncreasePerFrame = 0.003f;
            public string valueFormat;
            public xWatchVector2(string name, Vector2 Value, string valueFormat = "0.00", bool saveLoadToRegistry = false)
                : base(name, Value, saveLoadToRegistry)
            {
                this.valueFormat = valueFormat;
            }
            public xWatchVector2(string name, TReturnEvent Get, string valueFormat = "0.00", TEvent Set = null, bool saveLoadToRegistry = false)
                : base(name, Get, Set, saveLoadToRegistry){
                this.valueFormat = valueFormat;
            }
            protected override string valueString()
            {
                return Vectors.ToString(Value, valueFormat);
            }
            /// <summary>
            /// Both components move by IncreasePerFrame per step, which is 0.003 unless changed.
            /// </summary>
            protected override Vector2 editAdd()
            {
                return Value + new Vector2(IncreasePerFrame);
            }
            protected override Vector2 editSubtract()
            {
                return Value - new Vector2(IncreasePerFrame);
            }
            protected override void loadFromReg(object obj)
            {
                if(obj == null)
                    return;
                // Expects invariant-culture "x y" text such as "1.5 -2". Any other number of parts
                // leaves the value as it is.
                var str = obj.ToString().Split(' ');
                if (str.Length != 2)
                    return;
                Value = new Vector2(Convert.ToSingle(str[0], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(str[1], System.Globalization.CultureInfo.InvariantCulture));
            }
            protected override void saveToReg(RegistryKey key)
            {
                key.SetValue(Name, Value.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + Value.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            public static implicit operator Vector2 (xWatchVector2 Var)
            {
                return Var.Value;
            }
        }
        /// <summary>
        /// Watch a Vector3 variable, and edit it in-game with the keyboard.
        /// </summary>
        public class xWatchVector3 : xWatchT<Vector3>
        {
            public static float IncreasePerFrame = 0.003f;
            public string valueFormat;
            public xWatchVector3(string name, Vector3 Value, string valueFormat = "0.00", bool saveLoadToRegistry = false)
                : base(name, Value, saveLoadToRegistry)
            {
                this.valueFormat = valueFormat;
            }
            public xWatchVector3(string name, TReturnEvent Get, string valueFormat = "0.00", TEvent Set = null, bool saveLoadToRegistry = false)
                : base(name, Get, Set, saveLoadToRegistry)
            {
                this.valueFormat = valueFormat;
            }
            protected override string valueString()
            {
                return Vectors.ToString(Value, valueFormat);
            }
            protected override Vector3 editAdd()
            {
                return Value + new Vector3(IncreasePerFrame);
            }
            protected override Vector3 editSubtract()
            {
                return Value - new Vector3(IncreasePerFrame);
            }
            protected override void loadFromReg(object obj)
            {
                if(obj == null)
                    return;
                // Expects three invariant-culture parts, "x y z"; any other count leaves the value
                // as it is.
                var str = obj.ToString().Split(' ');
                if (str.Length != 3)
                    return;
                Value = new Vector3(Convert.ToSingle(str[0], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(str[1], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(str[2], System.Globalization.CultureInfo.InvariantCulture));
            }
            protected override void saveToReg(RegistryKey key)
            {
                key.SetValue(Name, Value.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + Value.Y.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + Value.Z.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            public static implicit operator Vector3 (xWatchVector3 Var)
            {
                return Var.Value;
            }
        }
        /// <summary>
        /// Watch a Matrix variable, and edit it in-game with the keyboard.
        /// </summary>
        public class xWatchMatrix : xWatchT<Matrix>
        {
            public static string ValueFormat = "0.00";
            internal xWatchMatrix(string name, Matrix Value, bool saveLoadToRegistry = false)
                : base(name, Value, saveLoadToRegistry)
            { }
            internal xWatchMatrix(string name, TReturnEvent Get, TEvent Set = null, bool saveLoadToRegistry = false)
                : base(name, Get, Set, saveLoadToRegistry){
            }
            /// <summary>
            /// Matrices cannot be stepped; edits leave the value unchanged.
            /// </summary>
            protected override Matrix editAdd()
            {
                return Value;
            }
            protected override Matrix editSubtract()
            {
                return Value;
            }
            public override string ToString()
            {
                return Matrices.ToString(Value, ValueFormat);
            }
            protected override void loadFromReg(object obj)
            {
                if(obj == null)
                    return;
                // saveToReg ends every element with a space, so the last one is trimmed first.
                var str = obj.ToString().Trim().Split(' ');
                if (str.Length != 16)
                    return;
                float[] arr = new float[16];
                for (int i = 0; i < arr.Length; i++)
                {
                    arr[i] = Convert.ToSingle(str[i]);
                }
                Value = Matrices.FromArray(Value, arr);
            }
            /// <summary>
            /// Writes all 16 elements, each followed by a space.
            /// </summary>
            protected override void saveToReg(RegistryKey key)
            {
                string output = "";
                float[] arr = Matrices.ToArray(Value);
                for (int i = 0; i < arr.Length; i++)
                {
                    output += arr[i]+" ";
                }
                key.SetValue(Name, output);
            }
            public static implicit operator Matrix (xWatchMatrix Var)
            {
                return Var.Value;
            }
        }
        /// <summary>
        /// Watch everything set by the xWatch class.
        /// </summary>
        public class xWatchObject : xWatchT<object>
        {
			/// <summary>
			/// Never touches the registry, because the base constructor is called without
			/// saveLoadToRegistry. Edits return the value unchanged.
			/// </summary>
			public xWatchObject(string name, object Value)
                : base(name, Value)
            {
            }
            protected override object editAdd()
            {
                return Value;
            }
            protected override object editSubtract()
            {
                return Value;
            }
            protected override void loadFromReg(object obj)
            {
            }
        }
        #endregion
        /// <summary>
        /// Times one section of work. LatestTime is what its graph reads on each update.
        /// </summary>
        public class Timer
        {
            public string Name { get; set; }
            public Color Color { get; private set; }
            public float LatestTime { get; set; }
            public TextColorValue SlowList;
            private TimerGraph Graph;
            private int index;
            /// <summary>
            /// graph is typed object. Anything other than a TimerGraph or null throws. With null
            /// the timer is detached, and Stop never records a time.
            /// </summary>
            public Timer(object graph, string Name, Color color)
            {
                if (graph != null)
                {
                    if (graph is TimerGraph)
                        Graph = (graph as TimerGraph);
                    else
                        throw new Exception("Type must be Ward.TimerGraph! ie. Use Ward.CreateGraph(), and then Ward.Timer() instead of creating this class.");
                }
                this.Name = Name;
                Color = color;
            }
            public Timer(object graph, string Name, Color color, float InitialTime)
                : this(graph, Name, color)
            {
                LatestTime = InitialTime;
            }
            private DateTime start;
            public void Start()
            {
                start = DateTime.Now;
            }
            public void Stop()
            {
                if (Graph == null)
                    return;
                LatestTime = (float)(DateTime.Now - start).TotalMilliseconds;
            }
            /// <summary>
            /// With Append, this interval is added to LatestTime, so several Start/Stop pairs in
            /// one frame sum into one figure. Stop() or Stop(false) replaces the sum instead.
            /// </summary>
            public void Stop(bool Append)
            {
                if (Graph == null)
                    return;
                if (Append)
                    LatestTime += (float)(DateTime.Now - start).TotalMilliseconds;
                else
                    LatestTime = (float)(DateTime.Now - start).TotalMilliseconds;
            }
        }
        /// <summary>
        /// Turns the latest times of its timers into columns of a Graph texture. It also keeps an
        /// eased, slowly sorted list of the slowest timers for text.
        /// </summary>
        private class TimerGraph
        {
            public string Name { get; private set; }
            public bool Addative { get; private set; }
            public Vector2 Position { get; set; }
            private GraphTex2D graph;
            private List<Timer> Timers = new List<Timer>();
            private float DrawMultiplier = 1f;
            private float FullHeight;
            private List<TextColorValue> SlowList = new List<TextColorValue>();
            private StringBuilder Sb = new StringBuilder();
            public Timer ActualTotal;
            private TextColorValue ActualSlow;
            /// <summary>
            /// Sum of every timer's latest time in this update, used for the header. This is
            /// separate from the lower-case total below.
            /// </summary>
            private float Total;
            private float TotalInnertia;
            /// <summary>
            /// GraphHistoryCount becomes the texture width, one column per graph update.
            /// fullHeightMs is the time that fills the whole height on a non-additive graph and is
            /// the divisor for every percentage shown.
            /// </summary>
            public TimerGraph(string Name, float fullHeightMs, int GraphHistoryCount, int graphHeight, Color bgColor, bool addative, GraphicsDevice gd)
            {
                this.Name = Name;
                graph = new GraphTex2D(GraphHistoryCount, graphHeight, gd, bgColor);
                FullHeight = fullHeightMs;
                // Additive graphs halve every written height. The full height then stands for
                // twice fullHeightMs, leaving headroom for stacked bars. Update also writes a
                // white marker at the half-height line, which marks fullHeightMs.
                if (addative)
                {
                    DrawMultiplier = 2;
                    Addative = true;
                }
            }
            /// <summary>
            /// Timer names are unique per graph. An existing timer with the same name is returned,
            /// and the colour argument is then ignored.
            /// </summary>
            public Timer CreateTimer(string TimerName, Color color)
            {
                Timer t;
                foreach (var timer in Timers)
                {
                    if (timer.Name == TimerName)
                        return timer;
                }
                Timers.Add(t = new Timer(this, TimerName, color));
                return t;
            }
            /// <summary>
            /// Running sum of the written fractions during one Update. It is reset before the
            /// timers are written, so stacking starts from the bottom every update.
            /// </summary>
            float total;
            public void Update()
            {
                //update slowLists
                Total = 0;
                foreach (var timer in Timers)
                {
                    Total += timer.LatestTime;
                }
                if (ActualTotal != null)
                {
                    // The "Missing" entry is created once, the first time a total timer has been
                    // set, and stays in the list afterwards.
                    if (ActualSlow == null)
                        SlowList.Add(ActualSlow = new TextColorValue("Missing", new Color(100, 100, 100), ActualTotal.LatestTime, 0, 0));
                    // The entry eases toward the total's time less the sum of the graph's timers.
                    if (ActualTotal.LatestTime > 0)
                        RateSlow(new Timer(null, ActualSlow.Text, ActualTotal.Color, ActualTotal.LatestTime - Total), ActualSlow);
                    else
                    {
                        // With no measured total time, the Missing entry reads 0.
                        ActualSlow.Value = 0;
                    }
                }
                foreach (var timer in Timers)
                {
                    if (timer.SlowList == null)
                        SlowList.Add(timer.SlowList = new TextColorValue(timer.Name, timer.Color, timer.LatestTime, 0, timer.LatestTime / FullHeight > .2f ? 30 : -10));
                    RateSlow(timer, timer.SlowList);
                }
                //order slowList
                SortList();

                total = 0;
                foreach (var timer in Timers)
                {
                    writeTimer(timer.LatestTime, timer.Color);
                }
                if (ActualTotal != null)
                    writeTimer(ActualSlow.Value, ActualTotal.Color);

                // TotalInnertia is the smoothed total shown in the header. A change of more than
                // 80% relative to the new total jumps straight to it; otherwise it closes 2% of
                // the gap per update. Going from 10 to 12 gives 10.04, while going from 10 to 60
                // (83%) snaps to 60.
                if(Math.Abs((Total - TotalInnertia) / Total) > .8f)
                    TotalInnertia = Total;
                TotalInnertia += (Total-TotalInnertia) * .02f;

                // While the Threads section is hidden, the column index does not advance. This
                // update's writes then land in the same column as the previous ones.
                if(ItemVisible[(int)Items.Threads])
                    graph.Update();
                if(DrawMultiplier > 1)
                    graph.Write(1/DrawMultiplier, Color.White);
            }
            /// <summary>
            /// TimerGraph keeps a visibility score in Value3. It falls by 2 per update while the
            /// value is under 0.01 ms, until it sits around -8 where it hovers. Otherwise it rises
            /// by 1, up to 100. Draw lists only entries with Value3 at or above 0. Value2 counts
            /// updates since the entry last moved in the list, capped at 200.
            /// </summary>
            private void RateSlow(Timer timer, TextColorValue text)
            {
                #region text
                if (text.Value < 0.01f && text.Value3 > -8)
                    text.Value3 -= 2;
                else if (text.Value3 < 100)
                    text.Value3++;
                #endregion
                // A swing of more than 80% of the new time snaps the displayed value. Smaller
                // changes ease in at 1.6% of the gap per update.
                if (Math.Abs((timer.LatestTime - text.Value) / timer.LatestTime) > .8f)
                    text.Value = timer.LatestTime;
                text.ChangeValue(timer.LatestTime, .016f);
                if (text.Value2 < 200)
                    text.Value2++;
            }
            /// <summary>
            /// Converts milliseconds to a fraction of fullHeightMs. With 16 ms, timers of 4 and 8
            /// ms give 0.25 and 0.5. An additive graph writes the running sums 0.25 and 0.75
            /// halved, giving 0.125 and 0.375. A plain graph writes 0.25 and 0.5.
            /// </summary>
            private void writeTimer(float value, Color color)
            {
                float hp = (float)(value / FullHeight);
                total += hp;
                if (Addative)
                    graph.Write(total/DrawMultiplier, color);
                else
                    graph.Write(hp/DrawMultiplier, color);
            }
            /// <summary>
            /// Makes one adjacent-swap pass per update, so the list only drifts toward descending
            /// order over several frames. An entry must go 60 updates without moving before it may
            /// pass the one above it, which stops close values from swapping every frame. Both
            /// swapped entries restart that count.
            /// </summary>
            private void SortList()
            {
                for (int i = 1; i < SlowList.Count; i++)
                {
                    if (SlowList[i].Value2 > 60 && SlowList[i].Value > SlowList[i - 1].Value)
                    {
                        var temp = SlowList[i];
                        SlowList[i] = SlowList[i - 1];
                        SlowList[i - 1] = temp;
                        SlowList[i].Value2 = 0;
                        SlowList[i - 1].Value2 = 0;
                    }
                }
                // Additive graphs order their timers by ascending time, so the shortest sits at
                // the bottom of the stack.
                if (Addative)
                    Timers.Sort((a, b) =>
                    {
                        return a.LatestTime.CompareTo(b.LatestTime);
                    });
            }
            public Point2 Draw(SpriteBatch sb, SpriteFont font)
            {
                int yamt = 0;

                string percent = Math.Round((TotalInnertia / FullHeight), 5).ToString("00.0%");
                string ms_value = Math.Round(TotalInnertia,1).ToString("0.0");
                Sb.Clear();
                Sb.Append(String.Format("Name {0} ({1}ms)", percent, ms_value));
                // Text lines go right of the graph, one per font line.
                var textPos = Position + new Vector2(graph.Width + 5, 0);
                sb.DrawString(font, Sb, textPos, Color.White);
                int slowed = 0;
                foreach (var slow in SlowList)
                {
                    // slowed is compared before it is incremented, so at most six entries are
                    // considered. The seventh pass sees 6 > 5 and stops.
                    if (slowed++ > 5)
                        break;
                    if (slow.Value3 >= 0)
                    {
                        double per = (slow.Value / FullHeight);
                        Sb.Clear();
                        Sb.Append(String.Format("{0} {1}% ({2}ms)", slow.Text, per.ToString("00.0%"), slow.Value.ToString("0.0")));
                        yamt++;
                        sb.DrawString(font, Sb, textPos + new Vector2(0, yamt * font.LineSpacing), slow.Color);
                    }
                }

                if (ItemVisible[(int)Items.Threads])
                    graph.Draw(sb, Position);
                // The returned size is the graph texture in pixels, independent of how many text
                // lines were built.
                return new Point2(graph.Width, graph.Height);
            }
        }
        /// <summary>
        /// Helper class for users of Ward.Timer to draw per-second numbers.
        /// </summary>
        public class TextColorValue
        {
            /// <summary>
            /// TimerGraph keeps the eased time in Value, the updates since the last reorder in
            /// Value2, and the visibility score in Value3.
            /// </summary>
            public String Text;
            public Color Color;
            public float Value;
            public float Value2;
            public float Value3;
            public TextColorValue(string text, Color color, float value, float value2, float value3)
            {
                Text = text;
                Color = color;
                Value = value;
                Value2 = value2;
                Value3 = value3;
            }
            public void ChangeValue(float Target, float innertia)
            {
                // Moves the fraction innertia of the remaining gap each call: 10 eased toward 20
                // with 0.016 becomes 10.16.
                Value += (Target - Value) * innertia;
            }
        }
        #region Reflection objects
        /// <summary>
        /// Specific types read from the watchers.
        /// </summary>
        enum Items
        {
            /// <summary>
            /// Order matters: each value indexes ItemVisible and ItemKeys, and each member name is
            /// a registry value name. Renaming or reordering changes which saved setting and which
            /// key apply.
            /// </summary>
            Ward,
            Watches,
            Counters,
            Timers,
            Memory,
            Threads,
            Obj2D,
            Obj3D
        }
        /// <summary>
        /// The base draws nothing; each subclass overrides the draw for its own space.
        /// </summary>
        class Obj
        {
            public String Label{get; set;}
            public virtual void Draw2D(Frame frame, SpriteBatch sb)
            {
            }
            public virtual void Draw3D(Frame frame)
            {
            }
            public virtual String GetInfo(Frame frame)
            {
                return "";
            }
        }
        class Line3D : Obj
        {
            public Vector3 Start{get; set;}
            public Vector3 End{get; set;}
            public Color Color{get; set;}
            public Line3D(Vector3 start, Vector3 end, Color color)
                :this(start,end,color,null)
            {
            }
            public Line3D(Vector3 start, Vector3 end, Color color, String label)
            {
                Start = start;
                End = end;
                Label = label;
                Color = color;
            }
            public override void Draw3D(Frame frame)
            {
                var mat = frame.Camera3D.GetView();
                var proj = frame.Camera3D.GetProjection();
                DrawLine(Start, End, Color, Matrix.Identity, mat, proj);
                // The label goes at the projected Start point.
                var mid = Ward.Instance.Game.GraphicsDevice.Viewport.Project(Start, proj, mat, Matrix.Identity);
                // Viewport.Project puts depths between the near and far planes in 0..1; labels at
                // greater depth are skipped.
                if (mid.Z <= 1)
                {
                    if(!String.IsNullOrEmpty(Label))
                        DrawString(sb, Font, Label, mid, Color);
                }
            }
            public override String GetInfo(Frame frame)
            {
                return "Dist: "+Vector3.Distance(frame.Camera3D.Position, Start);
            }
        }
        class Point3D : Obj
        {
            public Vector3 Position{get; set;}
            public Color Color{get; set;}
            public Point3D(Vector3 position, Color color)
                :this(position, color,null)
            {
            }
            public Point3D(Vector3 position, Color color, String label)
            {
                Position = position;
                Color = color;
                Label = label;
            }
            public override void Draw3D(Frame frame)
            {
                var v = Ward.Instance.Game.GraphicsDevice.Viewport.Project(Position, frame.Camera3D.GetProjection(), frame.Camera3D.GetView(), Matrix.Identity);
                if (v.Z <= 1)
                {
                    if(!String.IsNullOrEmpty(Label))
                        DrawString(sb, Font, Label, v, Color);
                }
            }
            public override String GetInfo(Frame frame)
            {
                return "Dist: "+Vector3.Distance(frame.Camera3D.Position, Position);
            }
        }
        class Line2D : Obj
        {
            public Vector2 Start{get; set;}
            public Vector2 End{get; set;}
            public float Rotation{get; set;}
            public float Length{get; set;}
            public Color Color{get; set;}
            public Line2D(Vector2 start, Vector2 end, Color color)
            : this(start, end, color, null)
            {
            }
            public Line2D(Vector2 start, Vector2 end, Color color, String label)
            {
                Start = start;
                End = end;
                // Rotation and Length are fixed here; changing Start or End later does not update
                // them.
                var difference = new Vector2(end.X - start.X, end.Y - start.Y);
                Rotation = (float)Math.Atan2(difference.Y, difference.X);
                Length = Vector2.Distance(start, end);
                Color = color;
                Label = label;
            }
            public override void Draw2D(Frame frame, SpriteBatch sb)
            {
                // Thickness is divided by the camera zoom: 2 at zoom 4 gives 0.5.
                float zoomedLine = Globals.DebugLineThickness / frame.Camera2D.Zoom;
                // The one-pixel texture is scaled to Length by the thickness and rotated about
                // Start.
                sb.Draw(Globals.Pixel, Start, null, Color, Rotation, Vector2.Zero, new Vector2(Length, zoomedLine), SpriteEffects.None, 0f);
                if(!String.IsNullOrEmpty(Label))
                    sb.DrawString(Font, Label, Start, Color, 0, Vector2.Zero, zoomedLine, SpriteEffects.None, 0f);
            }
        }
        class Box2D : Obj
        {
            public Vector2 Position{get; set;}
            public Vector2 Size{get; set;}
            public float Rotation{get; set;}
            public Color Color{get; set;}
            public Box2D(Vector2 pos, Vector2 size, Color color)
            : this(pos, size, color, 0,null)
            {
            }
            public Box2D(Vector2 pos, Vector2 size, Color color, float rotation, String label)
            {
                Position = pos;
                Size = size;
                Rotation = rotation;
                Color = color;
                Label = label;
            }
            public override void Draw2D(Frame frame, SpriteBatch sb)
            {
                float zoomedLine = Globals.DebugLineThickness / frame.Camera2D.Zoom;
                // Size scales the one-pixel texture into a filled box, rotated about its top-left
                // Position.
                sb.Draw(Globals.Pixel, Position, null, Color, Rotation, Vector2.Zero, Size, SpriteEffects.None, 1f);
                if(!String.IsNullOrEmpty(Label))
                    sb.DrawString(Font, Label, Position, Color, 0, Vector2.Zero, zoomedLine, SpriteEffects.None, 0f);
            }
        }
        class Point2D : Obj
        {
            public Vector2 Position{get; set;}
            public float Rotation{get; set;}
            public Color Color{get; set;}
            public Point2D(Vector2 pos, Color color, string label)
                : this(pos, color, label, 0)
            {
            }
            public Point2D(Vector2 pos, Color color, string label, float rotation)
            {
                Position = pos;
                Rotation = rotation;
                Color = color;
                Label = label;
            }
            public override void Draw2D(Frame frame, SpriteBatch sb)
            {
                float zoomedLine = Globals.DebugLineThickness / frame.Camera2D.Zoom;
                // Draws a square of side zoomedLine.
                sb.Draw(Globals.Pixel, Position, null, Color, Rotation, Vector2.Zero, zoomedLine, SpriteEffects.None, 1f);
                if(!String.IsNullOrEmpty(Label))
                    sb.DrawString(Font, Label, Position, Color, 0, Vector2.Zero, zoomedLine, SpriteEffects.None, 0f);
            }
        }
        #endregion
    }
}
