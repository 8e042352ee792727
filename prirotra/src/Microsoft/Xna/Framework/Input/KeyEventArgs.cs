/*
 * Event data carrying a single key value, fixed at construction and exposed read-only.
 */
using System;

namespace Microsoft.Xna.Framework.Input
{
    public class KeyEventArgs : EventArgs
    {
        private Keys keyCode;

        public KeyEventArgs(Keys keyCode)
        {
            this.keyCode = keyCode;
        }

        public Keys KeyCode
        {
            get { return keyCode; }
        }
    }
}
