/*
 * Keyboard and gamepad menu navigation: eleven MenuKey actions are registered with the base class
 * and bound to arrow, enter, page and home/end keys or to d-pad, sticks and face buttons,
 * depending on the player index. Each Update refreshes them before the root control handles input
 * with this navigator as the key source. Bindings are only created when the base class rebinds, so
 * the keys stay empty until Initialize or an Index change.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

namespace prirotra.Interface
{
    public class KeyNavigator : Navigator
    {
        public MenuKey Left = new MenuKey();
        public MenuKey Right = new MenuKey();
        public MenuKey Up = new MenuKey();
        public MenuKey Down = new MenuKey();
        public MenuKey Enter = new MenuKey();
        public MenuKey AltEnter = new MenuKey();
        public MenuKey Back = new MenuKey();
        public MenuKey ScrollUp = new MenuKey();
        public MenuKey ScrollDown = new MenuKey();
        public MenuKey ScrollLeft = new MenuKey();
        public MenuKey ScrollRight = new MenuKey();

        public KeyNavigator(RootControl root, PlayerIndexExt index = PlayerIndexExt.All)
            : base(root, index)
        {

            // The base constructor received no keys, so this replaces its array; only the keys
            // listed here are refreshed by Update.
            setKeys(Left, Right, Up, Down, Enter, AltEnter, Back, ScrollUp, ScrollDown, ScrollLeft, ScrollRight);
        }

        public override void Update()
        {
            base.Update();
            // The navigator goes in the second argument and null in the first, the reverse of the
            // Pointer class's call.
            Root.CheckInput(null, this);
        }

        /// <summary>
        /// Anchors at the control's bottom-left corner in absolute coordinates; bounds X=10, Y=20,
        /// height 30 give (10, 50).
        /// </summary>
        public Tools.Point2 GetPointerPos(Control control)
        {
            Rectangle r;
            r = control.AbsBounds;
            return new Tools.Point2(r.X, r.Bottom);
        }


        protected override void setGamepadKeys()
        {
            var index = Index;

            Left.Key.AddMultiple(
                Input.GetInputKey(PadKeys.DPadLeft, index),
                Input.GetInputKey(PadKeys.LeftThumbstickLeft, index));

            Right.Key.AddMultiple(
                Input.GetInputKey(PadKeys.DPadRight, index),
                Input.GetInputKey(PadKeys.LeftThumbstickRight, index));

            Up.Key.AddMultiple(
                Input.GetInputKey(PadKeys.DPadUp, index),
                Input.GetInputKey(PadKeys.LeftThumbstickUp, index));

            // Down also takes the keyboard Tab key, whatever the gamepad index, so Tab works even
            // when only gamepad bindings are set.
            Down.Key.AddMultiple(
                Input.GetInputKey(Keys.Tab),
                Input.GetInputKey(PadKeys.DPadDown, index),
                Input.GetInputKey(PadKeys.LeftThumbstickDown, index));

            
            Enter.Key.Add(Input.GetInputKey(PadKeys.A, index));
            AltEnter.Key.Add(Input.GetInputKey(PadKeys.X, index));
            Back.Key.Add(Input.GetInputKey(PadKeys.B, index));
            ScrollUp.Key.Add(Input.GetInputKey(PadKeys.RightThumbstickUp, index));
            ScrollDown.Key.Add(Input.GetInputKey(PadKeys.RightThumbstickDown, index));
            ScrollLeft.Key.Add(Input.GetInputKey(PadKeys.RightThumbstickLeft, index));
            ScrollRight.Key.Add(Input.GetInputKey(PadKeys.RightThumbstickRight, index));
        }

        protected override void setKeyboardKeys()
        {
            // ARROW keys
            Left.Key.Add(Input.GetInputKey(Keys.Left));
            Right.Key.Add(Input.GetInputKey(Keys.Right));
            Up.Key.Add(Input.GetInputKey(Keys.Up));
            Down.Key.Add(Input.GetInputKey(Keys.Down));

            // enter, space
            Enter.Key.AddMultiple(
                Input.GetInputKey(Keys.Enter),
                Input.GetInputKey(Keys.Space));

            // Backspace, Escape
            AltEnter.Key.Add(Input.GetInputKey(Keys.Back));
            Back.Key.Add(Input.GetInputKey(Keys.Escape));

            ScrollUp.Key.Add(Input.GetInputKey(Keys.PageUp));
            ScrollDown.Key.Add(Input.GetInputKey(Keys.PageDown));
            ScrollLeft.Key.Add(Input.GetInputKey(Keys.Home));
            ScrollRight.Key.Add(Input.GetInputKey(Keys.End));
        }
    }
}
