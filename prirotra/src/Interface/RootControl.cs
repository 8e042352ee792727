/*
 * Sits at the top of a control tree bound to one game frame. It follows the frame's size, owns the
 * pointer, key navigator and sprite batch for the tree, and drives their work each frame.
 * Initialize must be called before the first update, which otherwise throws. Updates run only
 * while the game is active, and they poll the pointer and navigator before the children update.
 * Draw wraps the whole tree in one sprite batch with scissor testing enabled.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace prirotra.Interface
{
    public class RootControl : Control
    {
        private static readonly RasterizerState scissorTest = new RasterizerState { ScissorTestEnable = true };
        private PlayerIndexExt playerIndex;

        public Frame Frame { get; private set; }
        public Pointer Pointer { get; private set; }
        public KeyNavigator Navigator { get; private set; }
        public GameBase Game { get; private set; }
        public SpriteBatch Spritebatch { get; private set; }

        /// <summary>
        /// Setting the index also retargets an existing pointer and navigator. During construction
        /// both are still null, so they get the index through their own constructors instead.
        /// </summary>
        public PlayerIndexExt PlayerIndex
        {
            get
            {
                return playerIndex;
            }
            set
            {
                playerIndex = value;
                if (Pointer != null)
                    Pointer.Index = value;
                if (Navigator != null)
                    Navigator.Index = value;
            }
        }
        public bool Initialized { get; private set; }
        
        public RootControl(GameBase game, Frame frame, bool createPointer = true, bool createNav = true, PlayerIndexExt playerIndex = PlayerIndexExt.All)
        {
            Game = game;
            Frame = frame;
            PlayerIndex = playerIndex;

            DrawBGBox = false;

            Anchor = Direction.NSEW;
            Size = frame.Size;
            // Keeps the root the same size as the frame whenever the frame's viewport size
            // changes.
            frame.OnViewportSizeChanged += () =>
            {
                Size = frame.Size;
            };

            if (createPointer)
                Pointer = new Pointer(this, playerIndex);
            if (createNav)
                Navigator = new KeyNavigator(this, playerIndex);

            Spritebatch = new SpriteBatch(Game.GraphicsDevice);
        }

        public void Initialize()
        {
            Initialized = true;
            Pointer?.Initialize();
            Navigator?.Initialize();
        }

        protected override void update()
        {
            if (!Initialized)
                throw new Exception("RootElement isn't initialized!");
            if (Game.IsActive)
            {
                Pointer?.Update();
                Navigator?.Update();
                base.update();
            }
        }
        public void Draw()
        {
            // Immediate, so the scissor rectangle each control sets before it draws clips that
            // control alone.
            Spritebatch.Begin(SpriteSortMode.Immediate, null, null, null, scissorTest);
            Draw(Spritebatch);
            
            Spritebatch.End();
        }
    }
}
