/*
 * Builds a settings screen with a column of tab buttons on the left and one sub panel on the
 * right; each button switches the panel to its own named menu ("game", "graphics" or "controls").
 * A constructor flag decides whether each tab is included. The graphics tab ties drop-down menus
 * to Screen properties and to the game frame size. The labels on those menus are refreshed by
 * assigning a value and reading it back, or through resolution and size events, and LoadContent
 * hooks the frame size event. A Back button steps back through the panel's menus.
 */
using System;
using prirotra.Tools;

namespace prirotra.Interface
{
    /// <summary> Default settings control for the settings screen. </summary>
    public class SettingsControl : Control
    {
        // Top level container
        private Control sub;

        /// <summary>
        /// Game resolution drop-down, whose text is updated by the handler added in LoadContent.
        /// </summary>
        private DropDownMenuControl greslist;

        /// <summary> Create the settings menu item </summary>
        /// <param name="includeGame"> Show tab for the game settings </param>
        /// <param name="includeGraphics"> Show tab for the graphic settings </param>
        /// <param name="includeControls"> Show tab for the controls settings </param>
        public SettingsControl(bool includeGame = true, bool includeGraphics = true, bool includeControls = true)
        {
            // The panel below is sized from this: its width is the total minus the 150 wide tab
            // column and three paddings, and its height is the total minus two paddings, so with
            // padding 5 the panel is 485 wide.
            Size = new Point2(650, Control.DefaultWidthL);
            /// The total width of this menu should not change
            this.AnchorResizes = false;

            // There will only ever be 1 subpanel open at once.
            this.sub = Control.CreatePanel(this.Width - 150 - Style.Padding * 3, this.Height - Style.Padding * 2, false, true, Direction.None, Direction.NW);

            // Each included tab adds one button to the left column and fills one named menu on
            // sub; the buttons stack in the order game, graphics, controls, and a tab left out
            // leaves no gap.
            if (includeGame)
            {
                // The button switches sub rather than this control, so the tab column stays
                // visible.
                this.Add(Control.CreateButton("Game", delegate(Point2 p, object s)
                    {
                        this.sub.MoveToMenu("game");
                    }, 150, 30), LayoutPositioning.NewRowBelowLastLeft);

                // Each row is a label with a Change button to its right.
                this.sub.Add("game", Control.CreateLabel("Some settings here", HAlign.Left, VAlign.Top, 150, 30, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
                this.sub.Add("game", Control.CreateButton("Change", delegate(Point2 p, object s) { }, 150, 30), LayoutPositioning.RightOfLast);
                this.sub.Add("game", Control.CreateLabel("Some settings here", HAlign.Left, VAlign.Top, 150, 30, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
                this.sub.Add("game", Control.CreateButton("Change", delegate(Point2 p, object s) { }, 150, 30), LayoutPositioning.RightOfLast);
                this.sub.Add("game", Control.CreateLabel("Some settings here", HAlign.Left, VAlign.Top, 150, 30, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
                this.sub.Add("game", Control.CreateButton("Change", delegate(Point2 p, object s) { }, 150, 30), LayoutPositioning.RightOfLast);
            }

            if (includeGraphics)
            {
                this.Add(Control.CreateButton("Graphics", delegate(Point2 p, object s)
                    {
                        this.sub.MoveToMenu("graphics");
                    }, 150, 30), LayoutPositioning.NewRowBelowLastLeft);

                #region Window Mode
                this.sub.Add("graphics", Control.CreateLabel("Window Mode", HAlign.Left, VAlign.Top, 150, 30, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
                DropDownMenuControl wm;
                // The drop-down starts with the description of the current mode.
                this.sub.Add("graphics", wm = new DropDownMenuControl(Enums.GetDescription(Screen.WindowMode), null) { Width = 200 }, LayoutPositioning.RightOfLast);

                // One item per WindowMode value; the foreach variable is captured fresh for each
                // iteration, so each item sets its own mode.
                foreach (WindowMode m in Enum.GetValues(typeof(WindowMode)))
                {
                    wm.AddMenu(Enums.GetDescription(m), delegate(Point2 p, object n)
                    {
                        Screen.WindowMode = m;
                        // The text is read back from Screen.WindowMode after the assignment, so it
                        // shows what Screen holds rather than the clicked item.
                        wm.SetText(Enums.GetDescription(Screen.WindowMode));
                    });
                }
                #endregion

                #region Window Resolution
                this.sub.Add("graphics", Control.CreateLabel("Window Resolution", HAlign.Left, VAlign.Top, 150, 30, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
                DropDownMenuControl wres;
                this.sub.Add("graphics", wres = new DropDownMenuControl(Strings.ScreenResolution(Screen.Width, Screen.Height), null) { Width = 200 }, LayoutPositioning.RightOfLast);

                // One item per display mode that the default adapter reports.
                foreach (var m in Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    wres.AddMenu(Strings.ScreenResolution(m.Width, m.Height), delegate(Point2 p, object n)
                    {
                        // This item does not set the label text itself; the OnResolutionChanged
                        // handler below does that.
                        Screen.SetResolution(m.Width, m.Height);
                    });
                }

                // Because the label is updated from the event, resolution changes made outside
                // this menu are shown here as well.
                Screen.OnResolutionChanged += delegate(Point2 r)
                {
                    wres.SetText(Strings.ScreenResolution(r.X, r.Y));
                };
                #endregion

                #region Sizing Mode
                this.sub.Add("graphics", Control.CreateLabel("Sizing Mode", HAlign.Left, VAlign.Top, 150, 30, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
                DropDownMenuControl ws;
                this.sub.Add("graphics", ws = new DropDownMenuControl(Enums.GetDescription(Screen.ScalingMode), null) { Width = 200 }, LayoutPositioning.RightOfLast);

                // Same pattern as the window mode list: assign the value, then show the value read
                // back.
                foreach (ScalingMode m in Enum.GetValues(typeof(ScalingMode)))
                {
                    ws.AddMenu(Enums.GetDescription(m), delegate(Point2 p, object n)
                    {
                        Screen.ScalingMode = m;
                        ws.SetText(Enums.GetDescription(Screen.ScalingMode));
                    });
                }
                #endregion

                #region Game Resolution
                #region In future update
                this.sub.Add("graphics", Control.CreateLabel("Seperate Game Resolution", HAlign.Left, VAlign.Top, 150, 30, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
                #endregion
                this.sub.Add("graphics", Control.CreateLabel("Game Resolution", HAlign.Left, VAlign.Top, 150, 30, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
                // The greslist field is kept so LoadContent can hook the frame size event to it;
                // the field stays null if graphics were excluded.
                this.sub.Add("graphics", this.greslist = new DropDownMenuControl(Strings.ScreenResolution(Screen.GameWidth, Screen.GameHeight), null) { Width = 200 }, LayoutPositioning.RightOfLast);

                #region Use standard resolution
                // These items reuse the adapter's display modes but set the game frame size
                // instead of the window resolution.
                foreach (var m in Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
                {
                    greslist.AddMenu(Strings.ScreenResolution(m.Width, m.Height), delegate(Point2 p, object n)
                    {
                        // The label text changes through the Frames.OnSizeChanged handler added in
                        // LoadContent, not here.
                        Root.Game.Frames.Size = new Point2(m.Width, m.Height);
                    });
                }
                #endregion

                #endregion
            }

            // Like the game tab, each row is a label with a Change button beside it.
            if (includeControls)
            {
                this.Add(Control.CreateButton("Controls", delegate(Point2 p, object s)
                    {
                        this.sub.MoveToMenu("controls");
                    }, 150, 30), LayoutPositioning.NewRowBelowLastLeft);

                this.sub.Add("controls", Control.CreateLabel("Some control settings here", HAlign.Left, VAlign.Top, 150, 30, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
                this.sub.Add("controls", Control.CreateButton("Change", delegate(Point2 p, object s) { }, 150, 30), LayoutPositioning.RightOfLast);
                this.sub.Add("controls", Control.CreateLabel("Some control settings here too", HAlign.Left, VAlign.Top, 150, 30, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
                this.sub.Add("controls", Control.CreateButton("Change", delegate(Point2 p, object s) { }, 150, 30), LayoutPositioning.RightOfLast);
            }

            // Back calls MenuMoveBack on sub, so it steps back through the panel's menus and not
            // this control's.
            this.Add(Control.CreateButton("Back", delegate(Point2 p, object s)
            {
                this.sub.MenuMoveBack();
            }, 150, 30), LayoutPositioning.BottomLeft); // Back button

            // sub is added last and placed by RightOfInternalBounds, to the right of the tab
            // column.
            this.Add(this.sub, LayoutPositioning.RightOfInternalBounds);
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            // The frame size handler is hooked here, and only then does base.LoadContent run for
            // the children.
            Root.Game.Frames.OnSizeChanged += delegate(Point2 r)
                {
                    this.greslist?.SetText(Strings.ScreenResolution(r.X, r.Y));
                };
            
            base.LoadContent(content);
        }
    }
}
