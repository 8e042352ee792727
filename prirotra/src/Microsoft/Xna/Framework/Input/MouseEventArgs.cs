/*
 * Event data for a mouse event (button, click count, position and a delta), all set once in the
 * constructor and only read afterward.
 */
using System;
using Microsoft.Xna.Framework;


namespace Microsoft.Xna.Framework.Input
{
    public class MouseEventArgs : EventArgs
    {
        private MouseButton button;
        private int clicks;
        private int x;
        private int y;
        /// <summary>
        /// Passed through unchanged; this class does not scale or sign-check it.
        /// </summary>
        private int delta;

        public MouseEventArgs(MouseButton button, int clicks, int x, int y, int delta)
        {
            this.button = button;
            this.clicks = clicks;
            this.x = x;
            this.y = y;
            this.delta = delta;
        }

        public MouseButton Button
        {
            get { return button; }
        }

        public int Clicks
        {
            get { return clicks; }
        }

        public int X
        {
            get { return x; }
        }

        public int Y
        {
            get { return y; }
        }

        /// <summary>
        /// Builds a new Point from the stored X and Y on every read rather than keeping one.
        /// </summary>
        public Point Location
        {
            get { return new Point(x, y); }
        }

        public int Delta
        {
            get { return delta; }
        }
    }
}
