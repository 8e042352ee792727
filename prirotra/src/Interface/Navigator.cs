/*
 * Base for input sources that drive the menu: it holds the MenuKey set, refreshes the keys each
 * frame and rebuilds their bindings from the player index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SDL2;
using System;

namespace prirotra.Interface
{
    public abstract class Navigator 
    {
        public PlayerIndexExt Index
        {
            get { return index; }
            set
            {
                // Setting the same index does nothing, so bindings are not cleared and rebuilt
                // needlessly.
                if (index != value)
                {
                    index = value;
                    setIndex();
                }
            }
        }
        public RootControl Root { get; private set; }

        protected MenuKey[] keys;
        PlayerIndexExt index = PlayerIndexExt.None;

        public Navigator(RootControl root, PlayerIndexExt index, params MenuKey[] keys)
        {
            this.Root = root;
            // Assigns the field directly, bypassing the setter, so no bindings exist until
            // Initialize is called.
            this.index = index;
            setKeys(keys);
        }

        public void Initialize()
        {
            setIndex();
        }

        public virtual void Update()
        {
            foreach (MenuKey k in keys)
                k.Update();
        }

        protected void clearKeyBindings()
        {
            foreach (MenuKey k in keys)
                k.Key.Clear();
        }

        protected void setKeys(params MenuKey[] keys)
        {
            this.keys = keys;
        }

        private void setIndex()
        {
            // Clearing first keeps old bindings from piling up when the index changes.
            clearKeyBindings();
            // A gamepad index gets only pad bindings.
            if (index == PlayerIndexExt.All || PlayerIndexExtended.IsGamepad(index))
                setGamepadKeys();

            // All gets both gamepad and keyboard bindings.
            if (index == PlayerIndexExt.All || index == PlayerIndexExt.Keyboard)
                setKeyboardKeys();
        }

        protected abstract void setGamepadKeys();
        protected abstract void setKeyboardKeys();
    }

}
