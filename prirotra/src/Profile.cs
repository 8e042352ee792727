/*
 * Keeps the local player names, lets players rename them from the keyboard, and builds the text of
 * an on-screen name overlay. Names live in a static array and are saved to and read from the
 * game's registry key as PlayerName1, PlayerName2 and so on. The nested Component must be
 * constructed before most static members are used, since it sets Instance, through which the
 * registry access and the editing state go. Its Update drives the edit: a key press starts
 * editing, typed text collects in CurrentEdit, and Enter or Escape ends it. Each state change
 * calls updLabels to rebuild DrawString, which DrawNameOverlay renders.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace prirotra
{
    public static class Profile
    {
        #region classes and types
        public class Component : GComponent
        {
            #region properties and events
            /// <summary>
            /// Cursor blink state for the overlay; underscoreTime counts updates since the last
            /// toggle.
            /// </summary>
            bool drawUnderscore;
            int underscoreTime;

            #region instance
            public Microsoft.Xna.Framework.Graphics.SpriteFont DefaultFont
            {
                get;
                set;
            }

            /// <summary>
            /// CurrentEdit being non-null is the editing flag. Setting true keeps any text already
            /// typed, setting false discards it, and either way the overlay text is rebuilt.
            /// </summary>
            public bool EditingName
            {
                get
                {
                    return CurrentEdit != null;
                }
                set
                {
                    if(value)
                    {
                        if(CurrentEdit == null)
                        {
                            CurrentEdit = "";
                        }
                    }
                    else
                    {
                        CurrentEdit = null;
                    }
                    updLabels();
                }
            }
            #endregion

            public string DefaultFontPath
            {
                get;
                set;
            } = "Fonts/default";
            #endregion
            #region methods
            #region instance
            public Component(GameBase game) : base(game)
            {
                // Instance is set before updLabels, which reads EditingName through it. The first
                // name is reloaded here because the static initializer ran without Instance and so
                // could only use the machine name, not the saved registry value.
                Instance = this;
                playerNames[0] = getDefaultName(0);
                updLabels();
            }

            public override void LoadContent()
            {
                if(!string.IsNullOrEmpty(DefaultFontPath))
                {
                    DefaultFont = Game.Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>(DefaultFontPath);
                }
                base.LoadContent();
            }

            public override void Update(GTime gt)
            {
                // fin stays true only when name editing is disabled; it then lets a pending edit
                // be committed further down.
                bool fin = true;
                if(CanEditName)
                {
                    fin = false;
                    #region start typing
                    if(Input.KeyPressed(DefaultEditNameKey))
                    {
                        // With one player the name is typed straight away; with several, editIndex
                        // -1 first asks for a player number.
                        if(MaxPlayerCount == 1)
                        {
                            editIndex = 0;
                        }
                        else
                        {
                            editIndex = -1;
                        }
                        EditingName = true;
                    }
                    #endregion
                    #region typing
                    if(EditingName)
                    {
                        if(Input.LastTextInput.Length > 0)
                        {
                            CurrentEdit = Input.TextInputEdit(CurrentEdit, false, DefaultFont, CleanName);
                            updLabels();
                        }
                    }
                    if(editIndex == -1)
                    {
                        #region starting the typing process
                        if(Input.KeyPressed(Keys.Enter))
                        {
                            int num;
                            // Non-numeric text or a number outside 1 to MaxPlayerCount leaves
                            // editIndex at -1, so the prompt repeats; with 3 players, typing 2
                            // selects index 1. The text is cleared either way, so the name starts
                            // empty.
                            if(int.TryParse(CurrentEdit, out num) && num >= 1 && num <= MaxPlayerCount)
                            {
                                editIndex = num - 1;
                            }
                            CurrentEdit = "";
                            updLabels();
                        }
                        #endregion
                    }
                    else
                    {
                        #region finishing
                        // Enter with empty text does nothing, so a blank name can't be committed;
                        // Escape drops the typed text without saving it.
                        if(Input.KeyPressed(Keys.Enter) && !string.IsNullOrEmpty(CurrentEdit))
                        {
                            finishEdit();
                        }
                        else if(Input.KeyPressed(Keys.Escape))
                        {
                            EditingName = false;
                        }
                        #endregion
                    }
                    #endregion
                }
                // If editing is switched off while a slot is being named, the typed text is saved;
                // finishEdit skips empty text, and setting EditingName false then discards it.
                if(editIndex >= 0)
                {
                    if(CurrentEdit != null)
                    {
                        if(fin || !EditingName)
                        {
                            finishEdit();
                            EditingName = false;
                        }
                    }
                }
                if(DrawDefaultOverlay)
                {
                    if(EditingName)
                    {
                        // The underscore flips every UnderscoreBlinkTime updates: with 5, the
                        // counter climbs back to 5 after each toggle and the next update flips it
                        // again.
                        if(underscoreTime >= UnderscoreBlinkTime)
                        {
                            underscoreTime = 0;
                            drawUnderscore = !drawUnderscore;
                        }
                        underscoreTime++;
                    }
                    else
                    {
                        // Leaving edit mode hides the underscore at once, but the counter keeps
                        // its value.
                        drawUnderscore = false;
                    }
                }
                base.Update(gt);
            }

            public override void DrawMenu()
            {
                if(DrawDefaultOverlay)
                {
                    DrawNameOverlay(new Vector2(10, 10), Color.White, Color.Black);
                }
                base.DrawMenu();
            }

            public void DrawNameOverlay(Vector2 position, Color textColor, Color borderColor, Microsoft.Xna.Framework.Graphics.SpriteFont font = null)
            {
                // Begins and ends Game.sb itself, so it has to be called outside any other
                // Begin/End pair on that batch.
                Game.sb.Begin();
                if(font == null)
                {
                    font = DefaultFont;
                }
                string str = DrawString;
                if(drawUnderscore)
                {
                    str += "_";
                }
                prirotra.Draw2D.DrawStringWithBorder(Game.sb, font, str, position, textColor, borderColor);
                Game.sb.End();
            }

            void finishEdit()
            {
                if(!string.IsNullOrEmpty(CurrentEdit))
                {
                    SetName(CurrentEdit, editIndex);
                    EditingName = false;
                }
            }
            #endregion
            #endregion
        }
        #endregion
        #region properties, events, delegates
        /// <summary>
        /// -1 while waiting for a player number, otherwise the zero-based slot being named.
        /// </summary>
        static int editIndex;
        public static Component Instance;

        public static int MaxPlayerCount
        {
            get
            {
                return playerNames.Length;
            }
            set
            {
                // Changing the count rebuilds the array, so every name is reloaded from its
                // registry value or the machine name; setting the same count changes nothing.
                if(value != playerNames.Length)
                {
                    playerNames = new string[value];
                    for(int i = 0; i < playerNames.Length; i++)
                    {
                        playerNames[i] = getDefaultName(i);
                    }
                    updLabels();
                }
            }
        }

        /// <summary>
        /// Forwards to the Component, so it needs Instance; updLabels reads it, which is why
        /// changing MaxPlayerCount or CanEditName also needs a constructed Component.
        /// </summary>
        public static bool EditingName
        {
            get
            {
                return Instance.EditingName;
            }
            set
            {
                Instance.EditingName = value;
            }
        }

        public static bool CanEditName
        {
            get
            {
                return canEdit;
            }
            set
            {
                if(value != canEdit)
                {
                    canEdit = value;
                    updLabels();
                }
            }
        }

        public static string CurrentEdit
        {
            get;
            private set;
        }

        public static string DrawString
        {
            get;
            private set;
        }

        public static bool DrawDefaultOverlay
        {
            get;
            set;
        } = false;

        public static Keys DefaultEditNameKey
		{
			get;
			set;
		} = Keys.F2;

        public static int UnderscoreBlinkTime = 5;
        #endregion
        #region internal
        /// <summary>
        /// Matches each character other than ASCII letters, digits, space and hyphen, so replacing
        /// matches with empty text turns "ab_1!" into "ab1". It is declared before playerNames
        /// because static initializers run in order and getDefaultName uses it.
        /// </summary>
        public static Regex CleanName = new Regex("[^a-zA-Z0-9 -]");

        static string[] playerNames = new string[] { getDefaultName(0) };
        static bool canEdit = true;
        #endregion
        #region methods
        /// <summary>
        /// Only indices below MaxPlayerCount are accepted; text that cleans to nothing falls back
        /// to the default name. The name is also written to the registry, which needs Instance.
        /// Returns true only when characters were removed, and that case is logged.
        /// </summary>
        public static bool SetName(string name, int index = 0)
        {
            bool ret = false;
            if(index < playerNames.Length)
            {
                string newString = CleanName.Replace(name, "");
                if(string.IsNullOrEmpty(newString))
                {
                    newString = getDefaultName(index);
                }
                playerNames[index] = newString;
                Instance.Game.RegKey.SetValue(string.Format("PlayerName{0}", index + 1), newString);
                if(CleanName.IsMatch(name))
                {
                    Logger.Event(string.Format("Name '{0}' was cleaned to '{1}'.", name, newString), typeof(Profile));
                    ret = true;
                }
            }
            else
            {
                throw new Exception(string.Format("You must increase the {0} to be able to set that name", nameof(MaxPlayerCount)));
            }
            return ret;
        }

        public static string GetName(int index = 0)
        {
            if(index < playerNames.Length)
            {
                return playerNames[index];
            }
            throw new Exception(string.Format("You must increase the {0} to be able to set that name", nameof(MaxPlayerCount)));
        }

        static void updLabels()
        {
            // With two players, not editing and editing allowed, this gives "Players (F2)"
            // followed by one "Player N: name" line per player.
            if(MaxPlayerCount > 1)
            {
                if(EditingName)
                {
                    if(editIndex == -1)
                    {
                        DrawString = string.Format("Enter player number 1-{0} (enter/esc): {1}", MaxPlayerCount, CurrentEdit);
                    }
                    else
                    {
                        DrawString = string.Format("Player {0} name (enter/esc): {1}", editIndex + 1, CurrentEdit);
                    }
                }
                else
                {
                    if(CanEditName)
                    {
                        DrawString = "Players (F2)";
                    }
                    else
                    {
                        DrawString = "Players";
                    }
                    for(int i = 0; i < playerNames.Length; i++)
                    {
                        DrawString += string.Format("\nPlayer {0}: {1}", i + 1, playerNames[i]);
                    }
                }
            }
            else
            {
                if(EditingName)
                {
                    DrawString = string.Format("Name (enter/esc): {0}", CurrentEdit);
                }
                else
                {
                    if(CanEditName)
                    {
                        DrawString = string.Format("Name (F2): {0}", playerNames[0]);
                    }
                    else
                    {
                        DrawString = string.Format("Name: {0}", playerNames[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Without Instance there is no registry key, so the machine name cleaned by CleanName is
        /// used; with it, a stored non-empty PlayerNameN, where N is index + 1, takes precedence.
        /// </summary>
        static string getDefaultName(int index)
        {
            if(Instance == null)
            {
                return CleanName.Replace(Environment.MachineName, "");
            }
            string regStr = (string)Instance.Game.RegKey.GetValue(string.Format("PlayerName{0}", index + 1));
            if(regStr != null && regStr.Length > 0)
            {
                return regStr;
            }
            return CleanName.Replace(Environment.MachineName, "");
        }
        #endregion
        #region picker
        public static void ShowPicker(int index = 0, PlayerIndexExt control = PlayerIndexExt.All, Tools.EventVoid onComplete = null)
        {
        }
        #endregion
    }
}
