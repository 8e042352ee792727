/*
 * A captioned menu item that can own a hidden container of further items, shown or hidden through
 * Open. AddMenu creates that container on first use, hooks ToggleOpen into OnUse and lays new
 * items out below or to the right of the previous one, and using any child closes this menu. When
 * an item loses focus and no sibling in its container keeps focus, the menu owning that container
 * closes and reports its own focus loss. While open, hit tests go to the container instead of the
 * caption.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace prirotra.Interface
{
    public class DropDownMenuControl : TextControl
    {
        private bool open;
        private bool alwaysOpen;
        private prirotra.Tools.Point2 dropdownPos;

        protected Control dropdown;

        public string Caption { get; set; }
        public DropDownMenuType Type { get; private set; }
        public bool HasMenu
        {
            get
            {
                return dropdown != null;
            }
        }
        /// <summary>
        /// While AlwaysOpen holds, readers of OnUse get null, so the item cannot be toggled, but
        /// the setter still passes handlers through to the base.
        /// </summary>
        public override UseEvent OnUse
        {
            get
            {
                // if AlwaysOpen, this doesn't make sense to do, so stop it at the root
                if (AlwaysOpen)
                    return null;
                else
                    return base.OnUse;
            }
            set
            {
                base.OnUse = value;
            }
        }
        /// <summary>
        /// The value is also kept in dropdownPos, so a container that AddMenu creates later starts
        /// at this position.
        /// </summary>
        public prirotra.Tools.Point2 DropDownPosition
        {
            get
            {
                if (HasMenu)
                    return dropdown.Position;
                else
                    return dropdownPos;
            }
            set
            {
                if (HasMenu)
                    dropdown.Position = value;
                dropdownPos = value;
            }
        }

        public bool AlwaysOpen
        {
            get
            {
                return alwaysOpen;
            }

            set
            {
                // Turning AlwaysOpen on forces Open to true, and the Open setter then refuses to
                // switch it back to false while the flag holds.
                alwaysOpen = value;
                if (AlwaysOpen)
                    Open = true;
            }
        }
        public bool Open
        {
            get
            {
                return open;
            }

            set
            {
                // Only a real change is applied, and the container's Visible always follows Open.
                if (value != open)
                {
                    if (AlwaysOpen && !value)
                        return;
                    open = value;
                    if (HasMenu)
                        dropdown.Visible = Open;
                }
            }
        }

        public DropDownMenuControl(string caption, UseEvent onUse = null, DropDownMenuType type = DropDownMenuType.Vertical) : base(caption)
        {
            Type = type;

            // The width is 85 pixels or the measured caption width, whichever is larger, and the
            // height is fixed at 30.
            Size = new prirotra.Tools.Point2(Math.Max(85, (int)Measures.X), 30);

            VAlign = VAlign.Center;

            if (onUse != null)
                OnUse += onUse;

            OnFocusLost += menuLostFocus;
        }

        public void ToggleOpen(prirotra.Tools.Point2 p, object sender)
        {
            Open = !Open;
        }

        /// <summary>
        /// Parent is the container holding this item and Parent.Parent is the menu that owns it;
        /// that menu closes only when none of its children keeps focus.
        /// </summary>
        private void menuLostFocus()
        {
            if (Parent != null && Parent.Parent != null && !Parent.Parent.HasFocusedChild())
            {
                DropDownMenuControl m = Parent.Parent as DropDownMenuControl;
                if (m != null)
                {
                    m.Open = false;
                    m.FocusLost();
                }
            }
        }
        /// <summary>
        /// The container losing focus counts as this menu losing focus only when no child of this
        /// menu is still focused.
        /// </summary>
        private void dropdownLostFocus()
        {
            if (!HasFocusedChild())
                FocusLost();
        }

        public DropDownMenuControl AddMenu(string caption, UseEvent onUse = null)
        {
            if (!HasMenu)
            {
                // The container is built here, hidden unless the menu is already open and placed
                // at the stored position, so ToggleOpen is hooked only once.
                dropdown = new Control { Visible = Open, Position = dropdownPos, DrawBGBox = false };
                Add(dropdown);
                dropdown.OnFocusLost += dropdownLostFocus;
                OnUse += ToggleOpen;
            }

            DropDownMenuControl m = new DropDownMenuControl(caption, onUse);
            m.OnUse += (p, s) =>
            {
                Open = false;
            };
            // setParent runs before the child is added, so the child's own submenu offset and
            // width come from this menu's current size.
            m.setParent(this);
            dropdown.Add(m, Type == DropDownMenuType.Vertical ? LayoutPositioning.BelowLast : LayoutPositioning.RightOfLast);
            dropdown.AutoSize(true);

            return m;
        }
        public void RemoveMenu(DropDownMenuControl c)
        {
            if (dropdown != null)
            {
                dropdown.Remove(c);
                dropdown.AutoSize(true);
            }
        }
        public void ClearMenu()
        {
            if (dropdown != null)
            {
                // Removes the container itself and its toggle, so the next AddMenu builds a new one
                // and adds ToggleOpen to OnUse again.
                dropdown.RemoveAllChildren();
                dropdown.AutoSize(true);
                Remove(dropdown);
                dropdown = null;
                OnUse -= ToggleOpen;
            }
        }

        /// <summary>
        /// A child of a horizontal menu opens its submenu below itself at the parent's height, and
        /// a child of a vertical menu opens to the right at the parent's width. Either way the
        /// child takes the parent's width.
        /// </summary>
        private void setParent(DropDownMenuControl parent)
        {
            if (AlwaysOpen)
            {
                DropDownPosition = prirotra.Tools.Point2.Zero;
            }
            else
            {
                if (parent.Type == DropDownMenuType.Horizontal)
                    DropDownPosition = new prirotra.Tools.Point2(0, parent.Height);
                else
                    DropDownPosition = new prirotra.Tools.Point2(parent.Width, 0);
            }
            Width = parent.Width;
        }
        
        protected override void draw(SpriteBatch sb)
        {
            base.draw(sb);

            if (HasMenu)
            {
                // A '>' drawn 15 pixels in from the right edge marks items that own a submenu.
                sb.DrawString(Style.FontDefault, ">", (Vector2)(AbsPosition + new prirotra.Tools.Point2(Width - 15, 6)), Color.White);
            }
        }

        /// <summary>
        /// When the menu is open and has a container, only the container's area counts for hits.
        /// When it is closed, the caption's own bounds are used.
        /// </summary>
        public override bool Contains(prirotra.Tools.Point2 point)
        {
            if (!Open || dropdown == null)
                return base.Contains(point);
            return dropdown.Contains(point);
        }

        public override bool Intersects(Control element)
        {
            if (!Open || dropdown == null)
                return base.Intersects(element);
            return dropdown.Intersects(element);
        }
    }
}
