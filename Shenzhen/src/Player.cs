/*
 * A player character driven by one lobby input slot. Each Update copies that slot into Commands,
 * turns the facing direction into a 32 pixel grid cell in front of the character, and uses that
 * cell's box to pick up, place or use items through the World. The carried item is moved along
 * just ahead of the character. A movement component and the sprite's animation conditions both
 * read Cmd.Move, so input read in Update drives walking and animation.
 */
using System;
using prirotra;
using prirotra.Tools;
using prirotra.Game2D;
using prirotra.Interface;
using prirotra.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Shenzhen
{
    class Player : Actor
    {
        public LocalLobbyControl<PlayerCmd>.PlayerInfo Info { get; private set; }
        public Commands Cmd { get; private set; }
        public Point2 SelectionPos { get; private set; }
        /// <summary>
        /// This is a 24 by 24 box set 4 pixels inside the selected 32 pixel cell. For cell (2,3) it
        /// covers x from 68 to 92 and y from 100 to 124.
        /// </summary>
        public AABB SelBox { get { return new Rectangle(SelectionPos.X * 32 + 4, SelectionPos.Y * 32 + 4, 24, 24); } }

        public Ingredient HeldItem { get; private set; }

        Vector2 lastMove;

        public bool Help { get; set; }

        public Player(LocalLobbyControl<PlayerCmd>.PlayerInfo info)
            : base("Textures/char" + index(info.Index), "Textures/charAnims.xml")
        {
            this.Info = info;
            this.Cmd = new Commands();

            AddComponent(new MoveXYComponent(this, () => { return Cmd.Move; }, 1.8f, 0.07f));
            
            // WalkE is tied to negative X and WalkW to positive X, and the Idle condition is
            // always true.
            Sprite.Conditions.Add(new Condition("WalkS", () => { return Cmd.Move.Y > 0; }, false, true));
            Sprite.Conditions.Add(new Condition("WalkN", () => { return Cmd.Move.Y < 0; }, false, true));
            Sprite.Conditions.Add(new Condition("WalkE", () => { return Cmd.Move.X < 0; }, false, true));
            Sprite.Conditions.Add(new Condition("WalkW", () => { return Cmd.Move.X > 0; }, false, true));
            Sprite.Conditions.Add(new Condition("Idle", () => { return true; }, false, true));

            // Mirroring reads lastMove rather than Cmd.Move, so the facing is kept after the stick
            // or keys are released.
            Sprite.MirrorHorizontal += () => { return lastMove.X > 0; };

        }
        /// <summary>
        /// This picks the sprite sheet per input slot: gamepads One to Four use char1 to char4, the
        /// keyboard uses char5, and any other index falls back to char1.
        /// </summary>
        static int index(PlayerIndexExt i)
        {
            switch (i)
            {
                case PlayerIndexExt.One:        return 1;
                case PlayerIndexExt.Two:        return 2;
                case PlayerIndexExt.Three:      return 3;
                case PlayerIndexExt.Four:       return 4;
                case PlayerIndexExt.Keyboard:   return 5;
                default: return 1;
            }
        }
        public override void  LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            Sprite.Play("WalkS", 1);
        }
        public override void  Update(GTime gt)
        {
            // For gamepads the Y axis of the move value is inverted before use, while keyboard
            // values are used as read.
            Cmd.Move    = PlayerIndexExtended.IsGamepad(Info.Input.Index) ? Vectors.InvertY(Info.Input [PlayerCmd.Move].KeyValue()) : Info.Input[PlayerCmd.Move].KeyValue();
            Cmd.Pickup  = Info.Input[PlayerCmd.Pickup].KeyPressed();
            Cmd.Use     = Info.Input[PlayerCmd.Use].KeyPressed();
            Cmd.UseHold = Info.Input[PlayerCmd.Use].KeyDown();
            Cmd.Pause   = Info.Input[PlayerCmd.Pause].KeyPressed();
            Cmd.Help    = Info.Input[PlayerCmd.Help].KeyDown();
            
            // lastMove is only updated on non-zero input, because normalizing a zero vector gives
            // NaN. It keeps the last direction and is zero before the first move.
            if (Cmd.Move != Vector2.Zero)
            {
                lastMove = Cmd.Move;
                lastMove.Normalize();
            }
            // The probe point is a fixed offset into the sprite plus 25 pixels along the facing.
            // For example, at Position (100,100) facing right the point is (135,112), which gives
            // cell (4,3).
            var point = (Position + new Vector2(10, 12)) + lastMove * 25;
            SelectionPos = new Point2((int)(point.X / 32), (int)(point.Y / 32));

            // One pickup press grabs from the selected box when the hands are empty, or else tries
            // to place the held item there. The item stays in hand when placing fails.
            if (Cmd.Pickup)
            {
                if (HeldItem == null)
                {
                    HeldItem = World.TryPickup(SelBox);
                    if (HeldItem != null)
                    {
                        Audio.Play("pickup");
                    }
                }
                else
                {
                    if (World.TryPlace(HeldItem, SelBox))
                    {
                        HeldItem = null;
                        Audio.Play("drop");
                    }
                    
                }
            }
            // Use actions are only tried with empty hands. Press and hold are passed on separately
            // so that stations can tell a tap from holding.
            if (HeldItem == null)
            {
                if (Cmd.Use)
                    World.TryUse(SelBox);
                if (Cmd.UseHold)
                    World.TryUseHold(SelBox);
            }
            this.Help =  Cmd.Help;
            
            if (Cmd.Pause)
                Master.Pause();

            // This runs every frame, so the carried item stays 10 pixels ahead in the facing
            // direction.
            if (HeldItem != null)
                HeldItem.Center = Center + lastMove * 10;

            base.Update(gt);
        }
        public override void Draw(SpriteBatch sb, AABB? camCull = null)
        {
            // The selected box is drawn as a faint translucent grey square before the character is
            // drawn over it.
            sb.Draw(Globals.Pixel, (Rectangle)SelBox, new Color(40, 40, 40, 40));
            base.Draw(sb, camCull);
        }
    }
    /// <summary>
    /// A snapshot of one player's input, rewritten at the start of each Player.Update.
    /// </summary>
    public class Commands
    {
        public Vector2 Move;
        public bool Pickup;
        public bool Use;
        public bool UseHold;
        public bool Help;
        public bool HelpReleased;
        public bool Pause;
    }
}
