using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using prirotra.Tools;

namespace prirotra.InterfaceOld
{
    /// <summary>
    /// JPointer contains client mouse state data for one frame.
    /// This is passed through the hierarchy onto each element
    /// </summary>
    public class JPointer
    {
        MouseState state;
        MouseState last;

        public int X { get { return state.X; } }
        public int Y { get { return state.Y; } }
        public Point2 Position { get { return new Point2(state.X, state.Y); } }
        public bool LeftDown { get { return state.LeftButton == ButtonState.Pressed; } }
        public bool RightDown { get { return state.RightButton == ButtonState.Pressed; } }
        /// <summary>
        /// Pressed means down this frame and up the frame before, so a held button counts only
        /// once.
        /// </summary>
        public bool LeftPressed { get { return state.LeftButton == ButtonState.Pressed && last.LeftButton == ButtonState.Released; } }
        public bool RightPressed { get { return state.RightButton == ButtonState.Pressed && last.RightButton == ButtonState.Released; } }
        public bool LeftReleased { get { return last.LeftButton == ButtonState.Pressed && state.LeftButton == ButtonState.Released; } }
        public bool RightReleased { get { return last.RightButton == ButtonState.Pressed && state.RightButton == ButtonState.Released; } }
        
        /// <summary>
        /// When elements are drawn front to back, you can "Eat" the pointer to signal to elements behind not to treat the player's mouse as present
        /// </summary>
        public bool Eaten { get; set; }
        
        /// <summary>
        /// You need to update this once every xna frame.
        /// </summary>
        public void UpdateState()
        {
            // The current state has to move into last before polling; otherwise Pressed and
            // Released can never be seen.
            last = state;
            state = Mouse.GetState();
            // Reset every frame, so one frame's eating never carries into the next.
            Eaten = false;
        }
    }
}
