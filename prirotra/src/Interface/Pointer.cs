/*
 * Drives a mouse-style pointer: each Update maps the mouse position into the main frame's viewport
 * and decides whether it is over the interface. Only then does it poll gamepads, refresh its click
 * and scroll keys and hand input first to the control holding the pointer, then to the root. The
 * left thumbstick of any pad moves the real mouse, so gamepad and mouse share one position.
 */
using System;
using prirotra.Tools;
using SDL2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace prirotra.Interface
{
    public class Pointer : Navigator
    {
        /// <summary>
        /// Pixels the mouse moves per Update while a left thumbstick is tilted, whatever the amount
        /// of tilt.
        /// </summary>
        public static float PadMoveSpeed = 3;

        public MenuKey Left = new MenuKey();
        public MenuKey Right = new MenuKey();
        public MenuKey Back = new MenuKey();
        public MenuKey ScrollUp = new MenuKey();
        public MenuKey ScrollDown = new MenuKey();
        public MenuKey ScrollLeft = new MenuKey();
        public MenuKey ScrollRight = new MenuKey();

        MouseState mouse, mouselast;
        GamePadState[] pad = new GamePadState[4];
        GamePadState[] padlast = new GamePadState[4];

        Control currentRoot;

        public int X { get; private set; }
        public int Y { get; private set; }
        public Point2 Position { get; private set; }
        public bool OnInterface { get; private set; }
        /// <summary>
        /// While set, this control keeps receiving input, and the pointer counts as on the
        /// interface even outside the root's bounds.
        /// </summary>
        public Control UsedBy { get; set; }
        public bool IsDefaultCursor { get; set; } = true;

        public Pointer(RootControl root, PlayerIndexExt index) : base(root, index)
        {
            mouse = Mouse.GetState();
            for (int i = 0; i < 4; i++)
                pad[i] = GamePad.GetState(PlayerIndex.One);
            setKeys(Left, Right, Back, ScrollUp, ScrollDown, ScrollLeft, ScrollRight);
        }

        public override void Update()
        {
            Vector2 vec;

            Ward.Watch("IsOnInterfce", OnInterface.ToString(), false);
            
            mouselast = mouse;
            mouse = Mouse.GetState();
            // VERY IMPORTANT, tie this mouse directly to root
            vec = Root.Game.Frames.Main.TransformScreenToViewport(new Vector2(mouse.X, mouse.Y));
            X = (int)vec.X;
            Y = (int)vec.Y;
            Position = new Point(X, Y);

            // SETS OnInterface
            if (OnInterface = (Screen.Game.IsActive && (UsedBy != null || Root.CheckCollision(Position))))
            {
                vec = Vector2.Zero;
                for (int i = 0; i < 4; i++)
                {
                    padlast[i] = pad[i];
                    pad[i] = GamePad.GetState((PlayerIndex)i);
                    vec += pad[i].ThumbSticks.Left;
                }
                // Sticks of all four pads are summed and then normalized; one pad at (0.5, 0.5)
                // becomes (0.71, 0.71), times 3 truncates to 2, so the mouse moves 2 right and 2
                // up because screen Y grows downward.
                if (vec != Vector2.Zero)
                {
                    vec.Normalize();
                    Mouse.SetPosition(mouse.X + (int)(vec.X * PadMoveSpeed), mouse.Y + (int)(-vec.Y * PadMoveSpeed));
                }

                base.Update();

                if (UsedBy != null)
                    UsedBy.CheckInput(this, null);

                // Restores the arrow cursor once no control holds the pointer; IsDefaultCursor
                // keeps this from running every frame.
                if (UsedBy == null && !IsDefaultCursor)
                {
                    SDL.SDL_SetCursor(SDL.SDL_CreateSystemCursor(SDL.SDL_SystemCursor.SDL_SYSTEM_CURSOR_ARROW));
                    IsDefaultCursor = true;
                    
                }

                Root.CheckInput(this, null);
                
                // reactivate on pinned target
                if (UsedBy != null )
                {
                    OnInterface = true;
                }
                currentRoot = null;

            }
        }

        public void Drop(Control control)
        {
            Root.Drop(this, control);
        }

        protected override void setGamepadKeys()
        {
            var index = Index;
            Left.Key.Add(Input.GetInputKey(PadKeys.A, index));
            Right.Key.Add(Input.GetInputKey(PadKeys.X, index));
            Back.Key.Add(Input.GetInputKey(PadKeys.B, index));
            ScrollUp.Key.Add(Input.GetInputKey(PadKeys.RightThumbstickUp, index));
            ScrollDown.Key.Add(Input.GetInputKey(PadKeys.RightThumbstickDown, index));
            ScrollLeft.Key.Add(Input.GetInputKey(PadKeys.RightThumbstickLeft, index));
            ScrollRight.Key.Add(Input.GetInputKey(PadKeys.RightThumbstickRight, index));
        }

        protected override void setKeyboardKeys()
        {
            // Mouse buttons map to Left, Right and Back; ScrollLeft and ScrollRight get no mouse
            // binding, only right-stick ones.
            Left.Key.Add(Input.GetInputKey(MouseKeys.Left));
            Right.Key.Add(Input.GetInputKey(MouseKeys.Right));
            Back.Key.Add(Input.GetInputKey(MouseKeys.Back));
            ScrollUp.Key.Add(Input.GetInputKey(MouseKeys.ScrollUp));
            ScrollDown.Key.Add(Input.GetInputKey(MouseKeys.ScrollDown));
        }
    }

}
