/*
 * Builds clickable textured buttons that run their OnUse handlers when left-clicked or when a
 * bound key is pressed. A static dictionary maps each key to at most one button. Each button holds
 * at most one key, and AssignKeyToggle keeps the two sides consistent. Initialize must open the
 * registry key before any RegistryName is set, because bindings are loaded from it there and each
 * change is written back by SaveShortcut. Hovering a button with left Ctrl held rebinds it to the
 * next pressed key.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using prirotra.Tools;

namespace prirotra.InterfaceOld
{
    public class Button : TexElement
    {

        public static string DefaultTexturePath = "Interface/button1";
        /// <summary>
        /// The Texture setter treats a Width still equal to this default as unset and replaces it
        /// with the texture's width. The default height works the same way.
        /// </summary>
        public static int DefaultWidth = 186;
        public static int DefaultHeight = 31;
        public static string DefaultUseSound = null;
        public static string DefaultHoverSound = null;

        private static string ShortcutFont = "Fonts/KeyboardShortcut";

        /// <summary>
        /// A dictionary associating keyboard shortcuts with buttons.
        /// </summary>
        private static Dictionary<Keys, Button> KeyboardShortcuts = new Dictionary<Keys, Button>();

        /// <summary>
        /// When set and returning true, HandleKeyboardShortcuts ignores every key that frame.
        /// </summary>
        public static EventBool IgnoreKeyboardShortcutsCheck;

        /// <summary>
        /// Opened by Initialize. RegistryName throws while this is null.
        /// </summary>
        public static RegistryKey Reg;

        private string name;
        protected EventVoid onUse;
        /// <summary>
        /// SaveShortcut removes the stored value when the shortcut equals this, so only non-default
        /// bindings persist.
        /// </summary>
        private Keys defaultShortcut = Keys.None;
        private bool shortcutLocked = false;
        private Keys keyboardShortcut = Keys.None;

        private TextElement shortcutLabel;
        /// <summary>
        /// Static, so it is loaded once and shared by every button's shortcut label.
        /// </summary>
        private static SpriteFont shortcutFont;

        public static bool Active = false;
        public static RegBool I_DrawKeyShortcuts = new RegBool("I_DrawKeyShortcuts", false);

        /// <summary>
        /// Toggles a binding. Keys.None clears the button's key. A free key moves the button onto
        /// it and releases its old key. The button's own key unbinds it unless the button is
        /// locked. A key held by another unlocked button is taken from it. For example, if A holds
        /// F1 and B holds F2, assigning F1 to B leaves A unbound, removes F2 and maps F1 to B. The
        /// method returns false only for a button without a name or a locked holder.
        /// </summary>
        public static bool AssignKeyToggle(Keys key, Button button)
        {
            // Without a registry name the binding could not be saved, so it is refused.
            if (button.name == null)
            {
                Logger.Event("Shortcutable button missing reg name!", button, Logger.EventType.Default);
                return false;
            }

            Button occupant = null;
            KeyboardShortcuts.TryGetValue(key, out occupant);
            
            //Clear key
            if (key == Keys.None)
            {
                if (button.KeyboardShortcut != Keys.None)
                {
                    KeyboardShortcuts.Remove(button.KeyboardShortcut);
                    button.KeyboardShortcut = Keys.None;
                    SaveShortcut(button);
                }
            }

            //Occupant is empty
            else if (occupant == null)
            {
                // Removing the old key keeps each button mapped from a single key.
                if (button.KeyboardShortcut != Keys.None)
                {
                    KeyboardShortcuts.Remove(button.KeyboardShortcut);
                }
                KeyboardShortcuts.Add(key, button);
                button.KeyboardShortcut = key;
                SaveShortcut(button);
                
            }

            //Occupant is same as button
            else if (occupant == button)
            {
                if (!button.ShortcutLocked)
                {
                    KeyboardShortcuts.Remove(key);
                    button.KeyboardShortcut = Keys.None;
                    SaveShortcut(button);
                }
                else
                {
                    return false;
                }
            }

            //Occupant is different than button... switch it
            else if (!occupant.ShortcutLocked)
            {
                occupant.KeyboardShortcut = Keys.None;
                SaveShortcut(occupant);
                if (button.KeyboardShortcut != Keys.None)
                {
                    KeyboardShortcuts.Remove(button.KeyboardShortcut);
                }
                button.KeyboardShortcut = key;
                // Overwriting through the indexer replaces the occupant's entry without a separate
                // Remove.
                KeyboardShortcuts[key] = button;
                SaveShortcut(button);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Call during normal updates to use buttons
        /// </summary>
        public static void HandleKeyboardShortcuts()
        {
            if (IgnoreKeyboardShortcutsCheck == null || !IgnoreKeyboardShortcutsCheck())
            {
                foreach (KeyValuePair<Keys, Button> shortcut in KeyboardShortcuts)
                {
                    // Every bound key pressed this frame fires its button, along with the button's
                    // click sound if one is set.
                    if (Input.KeyPressed(shortcut.Key))
                    {
                        //Use button
                        if (shortcut.Value.onUse != null)
                        {
                            shortcut.Value.onUse();
                        }
                        //And its sounds
                        if (!string.IsNullOrEmpty(shortcut.Value.OnLeftClickSound))
                        {
                            Audio.Play(shortcut.Value.OnLeftClickSound, 5, false);
                        }
                    }
                }
            }
        }

        public static void Initialize(string RegistryPath)
        {
            // CreateSubKey opens the key under the current user, or creates it if it is absent.
            Reg = Registry.CurrentUser.CreateSubKey(RegistryPath);
            Active = true;
        }

        protected static void SaveShortcut(Button button)
        {
            if (button.KeyboardShortcut == button.DefaultShortcut)
            {
                // Passing false means no exception is thrown when no value was stored.
                Reg.DeleteValue(button.name, false);
            }
            else
            {
                // Stored as the integer value of the Keys enum, which is read back by the cast in
                // RegistryName.
                Reg.SetValue(button.name, (int)button.KeyboardShortcut);
            }
        }

        public string RegistryName
        {
            get { return name; }
            set {
                if(name != null)
                {
                    throw new Exception("This can only be set once per button!");
                }
                if(Reg == null)
                {
                    throw new Exception("You must first initialize static button");
                }
                name = value;
                // The shortcut label is created only here. ShortcutLocked and KeyboardShortcut
                // write to it, so both need RegistryName to be set first.
                Add(shortcutLabel = new TextElement { Width = Width, Height = Height }, -1);
                if (shortcutFont != null)
                {
                    shortcutLabel.Font = shortcutFont;
                }
                ShortcutLocked = false;
                // A missing value reads as 0, which is Keys.None and takes the clear branch. A
                // stored key is bound as if the user had pressed it.
                AssignKeyToggle((Keys)Reg.GetValue(name, 0), this);
                
            }
        }

        public EventVoid OnUse
        {
            get { return onUse; }
            // Setting adds a handler rather than replacing the existing ones, so handlers
            // accumulate.
            set { onUse += value; }
        }
        public Keys DefaultShortcut
        {
            get { return defaultShortcut; }
            set
            {
                // The button moves to the new default only while it still holds the old one, so a
                // key the user chose is kept. A fresh button with no key that gets default F5 is
                // bound to F5.
                if (KeyboardShortcut == defaultShortcut)
                {
                    AssignKeyToggle(value, this);
                }
                defaultShortcut = value;
            }
        }
        public bool ShortcutLocked
        {
            get { return shortcutLocked; }
            set 
            {
                shortcutLocked = value;
                // Locked buttons show their shortcut text with a slightly redder tint: red 120
                // instead of 100.
                shortcutLabel.Color = new Microsoft.Xna.Framework.Color(shortcutLocked?120:100, 100, 100);
            }
        }
        public Keys KeyboardShortcut
        {
            get
            {
                return keyboardShortcut;
            }
            set
            {
                keyboardShortcut = value;
                if (keyboardShortcut != Keys.None)
                {
                    // The label shows the enum name, for example "F5".
                    shortcutLabel.TextSet(keyboardShortcut.ToString());
                }
                else
                {
                    shortcutLabel.TextSet("");
                }
            }
        }

        public override Texture2D Texture
        {
            get
            {
                return base.Texture;
            }
            set
            {
                // Sizes below 1 or still at the defaults are taken from the texture. Explicitly
                // chosen sizes are kept.
                if (Width < 1 || Width == DefaultWidth)
                {
                    Width = value.Width;
                }
                if (Height < 1 || Height == DefaultHeight)
                {
                    Height = value.Height;
                }
                base.Texture = value;
            }
        }

        public Button() 
            : base()
        {
            TexturePath = DefaultTexturePath;
            width = DefaultWidth;
            Height = DefaultHeight;
            IsClickstopper = true;

            // Clicks and shortcut presses both run the same onUse delegate.
            OnLeftClickHandler += (e, p) =>
            {
                if (onUse != null)
                {
                    onUse();
                }
            };

            OnLeftClickSound = DefaultUseSound;
            OnHoverSound = DefaultHoverSound;
            
        }

        public override void LoadContent(ContentManager content)
        {
            if (shortcutFont == null)
            {
                // Loaded from the general default font path, once for all buttons.
                shortcutFont = content.Load<SpriteFont>(DefaultFontPath);
            }
            if (shortcutLabel != null)
            {
                shortcutLabel.Font = shortcutFont;
            }

            base.LoadContent(content);
        }


        protected override void update(JPointer pointer)
        {
            if (MouseOver)
            {
                // Additive blending brightens the button while the pointer is over it.
                AlphaMode = AlphaBlendMode.Addative;
                
                //Detect keydown for keyboard shortcuts
                if (!ShortcutLocked && Input.KeyDown(Keys.LeftControl))
                {
                    // A first pressed key matching the button's current key unbinds it, through
                    // the same-occupant branch of AssignKeyToggle.
                    Keys key = Input.FirstPressedKey(true);
                    if (key != Keys.None)
                    {
                        AssignKeyToggle(key, this);
                    }
                }
            }
            else
            {
                AlphaMode = AlphaBlendMode.Alpha;
            }
            base.update(pointer);
        }
    }
}
