/*
 * Holds a control's scroll position as X and Y fractions from 0 to 1 and draws the bars just
 * outside the right and bottom edges of the parent's inner bounds. The wheel, navigator keys,
 * clicks on a track and thumb drags all move these fractions, and the owning control reads them to
 * offset its content. Bar geometry is recomputed from the parent's bounds on each call. bar() also
 * stores the thumb length that the drag and click math divides by.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace prirotra.Interface
{
    internal class ScrollComponent
    {
        /// <summary>
        /// drag marks a thumb drag in progress and dragX selects its axis. dragStart and
        /// dragStartVal hold the pointer position and the fraction at the moment the drag began.
        /// </summary>
        private bool drag, dragX;
        private Point2 dragStart;
        private float dragStartVal;

        public ScrollBarMode Mode { set; get; }
        public float X { set; get; }
        public float Y { set; get; }
        public Control Parent { get; private set; }
        public int HorizontalBarWidth { get; private set; }
        public int VerticalBarHeight { get; private set; }

        public ScrollComponent(Control parent)
        {
            Parent = parent;
            Parent.OnDrag += onDrag;
            Parent.OnDragEnd += onDragEnd;
        }

        /// <summary>
        /// Both bar() calls run first, which sets the thumb sizes that the divisions below depend
        /// on. With no drag active, a press on either thumb starts one and returns true. During a
        /// drag the fraction moves by the pointer's travel divided by the track length minus the
        /// thumb: with width 100 and barsize 8 that length is 100-24-8 = 68, so a 34-pixel move
        /// adds 0.5.
        /// </summary>
        private bool onDrag(Pointer pointer)
        {
            Rectangle r = Parent.AbsBoundsInternal;
            Rectangle bar = this.bar(true, ref r), vbar = this.bar(false, ref r);

            if (drag)
            {
                Point2 diff = pointer.Position - dragStart;
                if (dragX)
                    X = MathHelper.Clamp(dragStartVal + (float)diff.X / bgBarWidth(ref r), 0f, 1f);
                else
                    Y = MathHelper.Clamp(dragStartVal + (float)diff.Y / bgBarHeight(ref r), 0f, 1f);
            }
            else
            {
                bool containsH = bar.Contains((Point)pointer.Position), containsV = vbar.Contains((Point)pointer.Position);
                if (containsH || containsV)
                {
                    drag = true;
                    dragStart = pointer.Position;
                    dragX = containsH;
                    dragStartVal = containsH ? X : Y;
                    return true;
                }
            }
            return false;
        }
        private bool onDragEnd(Pointer pointer)
        {
            // Clears any drag and reports the event as handled every time.
            if (drag)
                drag = false;
            return true;
        }

        /// <summary>
        /// Each held scroll direction moves its fraction by 0.05 per call, clamped to 0..1. A click
        /// on a track while no drag is active jumps the fraction to the pointer's offset from the
        /// bounds origin divided by the free track length. The method returns false on every path.
        /// </summary>
        public bool UpdatePointer(Pointer pointer)
        {
            float scrollSpeed = 0.05f;
            if (pointer.ScrollUp.Down)
                Y = Math.Max(0, Y - scrollSpeed);
            if (pointer.ScrollDown.Down)
                Y = Math.Min(1, Y + scrollSpeed);
            if (pointer.ScrollLeft.Down)
                X = Math.Max(0, X - scrollSpeed);
            if (pointer.ScrollRight.Down)
                X = Math.Min(1, X + scrollSpeed);

            if (!drag && pointer.Left.Down)
            {
                Rectangle r = Parent.AbsBoundsInternal;
                Rectangle bar = this.bgBar(true, ref r), vbar = this.bgBar(false, ref r);

                if (bar.Contains((Point)pointer.Position))
                {
                    X = MathHelper.Clamp((float)(pointer.Position.X - r.X) / (bgBarWidth(ref r)), 0, 1);
                }
                else if (vbar.Contains((Point)pointer.Position))
                {
                    Y = MathHelper.Clamp((float)(pointer.Position.Y - r.Y) / (bgBarHeight(ref r)), 0, 1);
                }
            }

            return false;
        }
        public void UpdateNav(KeyNavigator nav)
        {
            // Keyboard scrolling moves 0.01 per call, a fifth of the wheel step.
            float scrollSpeed = 0.01f;
            if (nav.ScrollUp.Down)
                Y = Math.Max(0, Y - scrollSpeed);
            if (nav.ScrollDown.Down)
                Y = Math.Min(1, Y + scrollSpeed);
            if (nav.ScrollLeft.Down)
                X = Math.Max(0, X - scrollSpeed);
            if (nav.ScrollRight.Down)
                X = Math.Min(1, X + scrollSpeed);
        }

        public void Draw(SpriteBatch sb)
        {
            if (Mode != ScrollBarMode.None)
            {
                Rectangle r = Parent.AbsBoundsInternal;

                if (Mode == ScrollBarMode.Horizontal || Mode == ScrollBarMode.Both)
                {
                    // The track is drawn in the foreground color, then the thumb in the background
                    // color on top of it.
                    Parent.Style.DrawFilledBox(sb, bgBar(true, ref r), Parent.Style.ForeColor);
                    Parent.Style.DrawFilledBox(sb, bar(true, ref r), Parent.Style.BackColor);
                }
                if (Mode == ScrollBarMode.Vertical || Mode == ScrollBarMode.Both)
                {
                    Parent.Style.DrawFilledBox(sb, bgBar(false, ref r), Parent.Style.ForeColor);
                    Parent.Style.DrawFilledBox(sb, bar(false, ref r), Parent.Style.BackColor);
                }
            }
        }
        /// <summary>
        /// The horizontal track sits directly below the bounds and stops one bar width short of the
        /// right edge, leaving the corner free; the vertical track mirrors this beside the right
        /// edge.
        /// </summary>
        private Rectangle bgBar(bool horizontal, ref Rectangle bounds)
        {
            int barsize = Parent.Style.ScrollbarWidth;
            if (horizontal)
                return new Rectangle(bounds.X, bounds.Bottom, bounds.Width - barsize, barsize);
            else
                return new Rectangle(bounds.Right, bounds.Y, barsize, bounds.Height - barsize);
        }
        /// <summary>
        /// The thumb is three bar widths long and sits at the fraction times the free track length.
        /// For example, X 0.5 with width 100 and barsize 8 gives an offset of 0.5*(100-24-8) = 34.
        /// </summary>
        private Rectangle bar(bool horizontal, ref Rectangle bounds)
        {
            int barsize = Parent.Style.ScrollbarWidth;
            if (horizontal)
            {
                HorizontalBarWidth = barsize * 3;
                float offset = X * ((float)(bounds.Width - HorizontalBarWidth - barsize));
                return new Rectangle(bounds.X + (int)offset, bounds.Bottom, HorizontalBarWidth, barsize);
            }
            else
            {
                VerticalBarHeight = barsize * 3;
                float offset = Y * ((float)(bounds.Height - VerticalBarHeight - barsize));
                return new Rectangle(bounds.Right, bounds.Y + (int)offset, barsize, VerticalBarHeight);
            }
        }

        private int bgBarWidth(ref Rectangle bounds)
        {
            return bounds.Width - HorizontalBarWidth - Parent.Style.ScrollbarWidth;
        }
        private int bgBarHeight(ref Rectangle bounds)
        {
            return bounds.Height - VerticalBarHeight - Parent.Style.ScrollbarWidth;
        }
    }
}
