/*
 * A work station that holds one ingredient and turns it into another through a timing minigame.
 * TryUsePress looks in Master.Transforms for a rule matching this station type and the item's
 * type. The first press starts a run with per-type speed, target window and points per hit, and
 * later presses score or fail depending on where the moving marker useSel is. Update advances the
 * marker each unpaused frame and decides whether a press counts now. usePoint raises useTotal
 * until it reaches 1 and the item becomes the rule's output, while useFail turns the item into
 * garbage.
 */
using System;
using prirotra;
using prirotra.Tools;
using prirotra.Game2D;
using prirotra.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Shenzhen
{
    class Station : Entity
    {
        public StationType Type { get; private set; }
        public Ingredient Item { get; private set; }

        /// <summary>
        /// All use positions are fractions of a bar drawn 128 pixels wide, with 0 at its left end
        /// and 1 at its right.
        /// </summary>
        float useLine = 1;
        float useTargetStart;
        float useTargetLen;
        float useSpecialStart;
        float useSpecialLen;

        /// <summary>
        /// useSel is the marker position and moves by useSpeed each Update. useTotal is the
        /// finishing progress and rises by useAdd for each point.
        /// </summary>
        float useSel;
        float useSpeed;
        float useTotal;
        float useAdd;

        /// <summary>
        /// canBeUsed is recomputed every Update and tells whether a press would land in the target
        /// window. thisCycleUsed blocks another scoring press until the marker wraps.
        /// </summary>
        bool canBeUsed;
        bool thisCycleUsed;

        /// <summary>
        /// useHeld is set by a press or a hold and cleared at the end of each Update. lastUseHeld
        /// keeps the value from the update before, which lets Solder notice a release.
        /// </summary>
        bool useHeld, lastUseHeld;

        /// <summary>
        /// This is the rule's output type, stored when a run starts and applied by usePoint when
        /// the run completes.
        /// </summary>
        IType usingOutput;

        public bool Using { get; private set; }

        public Station(StationType type, bool lookingLeft)
        {
            this.Type = type;
            Sprite.MirrorHorizontal += () => { return lookingLeft; };
        }
        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
            Sprite.Play(Type.ToString(), 1);
        }
        public override void Update(GTime gt)
        {
            // canBeUsed is cleared every frame, so a press only counts when the checks below find
            // the marker inside the window. Table, Trash, Finished and Printer never set it.
            canBeUsed = false;
            //  If i am being used:
            if (!gt.Paused && Using)
            {
                switch (Type)
                {
                    case StationType.Table:
                    case StationType.Trash:
                    case StationType.Finished:
                        break;

                    // The Solder marker loops, and at each wrap the window resets to 0.15 to 0.40
                    // and the special zone is cleared. A press in the window moves the special
                    // zone to 0.70 to 0.80. Releasing afterwards scores only inside that zone and
                    // fails anywhere else. At 0.007 per update a loop takes about 143 updates, and
                    // three points of 0.34 finish the item.
                    case StationType.Solder:
                        {
                               useSel += useSpeed;
                               if (useSel >= 1)
                               {
                                   useSel = 0;
                                   thisCycleUsed = false;
                                   useTargetStart = 0.15f;
                                   useTargetLen = 0.25f;
                                   useSpecialStart = useSpecialLen = 0;

                                   // Still holding when the marker wraps means the release was
                                   // missed, so the item is ruined.
                                   if (useHeld)
                                       useFail();
                               }
                              
                               //  Enter the target point
                               if (useSel >= useTargetStart && useSel <= useTargetStart + useTargetLen)
                               {
                                   canBeUsed = true;
                               }
                               //  Press use but don't hold
                               if (thisCycleUsed && !useHeld && !lastUseHeld)
                               {
                                   //  Hit the 'special' part
                                   if (useSel >= useSpecialStart && useSel <= useSpecialStart + useSpecialLen)
                                   {
                                       usePoint();
                                   }
                                   //  Otherwise reset and mark this cycle's completion
                                   else
                                   {
                                       useFail();
                                   }

                                   thisCycleUsed = false;
                               }
                           }
                           break;

                    // The Printer needs no presses. At 0.0005 per update the marker passes 1 after
                    // about 2000 updates, and its single point of 1 finishes the item.
                    case StationType.Printer:
                        {
                            useSel += useSpeed;

                            if (useSel > 1f)
                            {
                                usePoint();
                            }
                        }
                        break;

                    // The Workbench window spans the whole bar, so each press during a run scores
                    // 0.05 and about twenty presses finish it. If the marker reaches the end at
                    // 0.0025 per update, which is 400 updates, the item fails.
                    case StationType.Workbench:
                        {
                            useSel += useSpeed;

                            if (useSel >= 1)
                                useFail();

                            if (useSel >= useTargetStart && useSel <= useTargetStart + useTargetLen)
                            {
                                canBeUsed = true;
                            }
                        }
                        break;

                    // The Packing marker loops every 100 updates and canBeUsed stays true, so each
                    // press reaches onUse. Two scoring presses of 0.5 finish the item.
                    case StationType.Packing:
                        {
                            useSel += useSpeed;
                            if (useSel >= 1)
                            {
                                useSel = 0;
                                thisCycleUsed = false; 
                            }
                            canBeUsed = true;
                        }
                        break;

                    // The Sewing marker loops about every 67 updates with a window of 0.20 to
                    // 0.60. A press in the window scores 0.25 through the default case of onUse,
                    // while a press outside it or a second press in the same loop fails through
                    // TryUsePress.
                    case StationType.Sewing:
                        useSel += useSpeed;
                        if (useSel >= 1)
                        {
                            useSel = 0;
                            thisCycleUsed = false;
                        }
                        if (useSel >= useTargetStart && useSel <= useTargetStart + useTargetLen)
                        {
                            canBeUsed = true;
                        }
                        break;
                }
            }
            // The hold flag lasts for one update only, so a hold has to be registered again every
            // frame to keep counting.
            lastUseHeld = useHeld;
            useHeld = false;

            base.Update(gt);
        }
        
        
        /// <summary>
        /// This clears the run and its progress but leaves the item and the window settings as they
        /// are.
        /// </summary>
        public void Reset()
        {
            this.Using = false;
            this.useSel = 0;
            this.useTotal = 0;
        }

        //  Call the first time an item is 'used'
        void onUse()
        {
            // onUse is reached from TryUsePress only when canBeUsed is set and the loop is not yet
            // used. Every branch marks the press as held.
            switch (Type)
            {
                case StationType.Solder:
                    useHeld = true;
                    thisCycleUsed = true;
                    useSpecialStart = 0.7f;  useSpecialLen = 0.1f;
                    // With a start of 0.15 the window becomes 0.15 to 0.70, ending right where the
                    // special zone begins.
                    useTargetLen = useSpecialStart - useTargetStart;
                    break;

                case StationType.Workbench:
                    useHeld = true;
                    // thisCycleUsed is left false so that the next press in the same pass can
                    // score again.
                    thisCycleUsed = false; 
                    usePoint();

                    break;

                case StationType.Packing:
                    //  Add a point for pressing the button at the right time
                    if (!thisCycleUsed && useSel >= useTargetStart && useSel <= useTargetStart + useTargetLen)
                    {
                        usePoint();
                    }
                    // Any press, inside the window or not, uses up this loop, so a press before
                    // 0.80 gives up scoring until the marker wraps.
                    useHeld = true;
                    thisCycleUsed = true;
                    break;
                     

                case StationType.Table:
                case StationType.Finished:
                default:
                    useHeld = true;
                    thisCycleUsed = true;
                    usePoint();
                    break;
                   
            }
        }
        void usePoint()
        {
            // Points add up until the total reaches 1, and until then the item keeps its type.
            useTotal += useAdd;

            if (useTotal >= 1f)
            {
                //  Transform
        		Item.Type = usingOutput;

                //  End using
                Using = false;

                //  YAY
                Audio.Play("UseDone");
            }
            else
            {
                Audio.Play("Use");
            }
        }
        /// <summary>
        /// useFail ends the run at once and makes the item garbage whatever the progress was.
        /// useTotal itself is left unchanged.
        /// </summary>
        void useFail()
        {
            //  DERPED IT UP!!!
            Item.Type = IType.Garbage;

            //  End using
            Using = false;

            //  BOOOOOOOOOO
            Audio.Play("UseFail");


            // Each ruined item is reported to the metrics under the name of profile 0.
            Metrics.Call("Garbage", 1, Profile.GetName(0));
        }

        

        public override void Draw(Frame frame, SpriteBatch sb)
        {
            // The widget is 128 pixels wide, centred above the station and 20 pixels up, then kept
            // inside the camera view minus a 5 pixel margin. Fractions are scaled by 128, so a
            // window of 0.15 to 0.40 spans pixels 19 to 51.
            if (this.Using)
            {
                //  Position the draw
                int x = (int)Position.X + Size.X / 2 - 64;
                int y = (int)Position.Y - 20;

                //  Constrain it to the camera.
                var cam = frame.Camera2D.GetBoundingFrame();
                cam = cam.Expand(-5);
                // The right and bottom limits leave room for the 128 by 24 widget.
                x = (int)MathHelper.Clamp(x, cam.Left, cam.Right - 128);
                y = (int)MathHelper.Clamp(y, cam.Top, cam.Bottom - 24);
                
                
                //  The line
                sb.Draw(Globals.Pixel, new Rectangle(x, y+2, (int)(useLine * 128), 4), Color.Gray);

                //  Target area
                sb.Draw(Globals.Pixel, new Rectangle(x + (int)(useTargetStart * 128), y, (int)(useTargetLen * 128), 8), (canBeUsed && !thisCycleUsed) ? Color.LightBlue: Color.DarkBlue);

                //  Draw special area
                sb.Draw(Globals.Pixel, new Rectangle(x + (int)(useSpecialStart * 128), y, (int)(useSpecialLen * 128), 8), (useSel >= useSpecialStart && useSel <= useSpecialStart + useSpecialLen)? Color.LightYellow : Color.DarkOrange);

                //  Line selector
                sb.Draw(Globals.Pixel, new Rectangle(x + (int)(useSel * 128), y - 8, 1, 24), Color.Red);

                //  Total progress
                sb.Draw(Globals.Pixel, new Rectangle(x, y + 8 + 1, (int)(useTotal * 128), 8), Color.Purple);
                // Solder shows a Hold prompt, which becomes Release while the marker is inside the
                // special zone.
                if (this.Type == StationType.Solder)
                {
                    Draw2D.DrawStringWithBorder(sb, World.Game.DefaultFont,
                        useSel > useSpecialStart && useSel <= useSpecialStart + useSpecialLen ? "        Release" : "Hold", 
                        new Vector2(x+22, y-15), 
                        Color.White, Color.Black);
                }
            }
            base.Draw(frame, sb);
        }

        /// <summary>
        /// This links both ways: the station keeps the item and the item records the station.
        /// </summary>
        public void PlaceItem(Ingredient i)
        {
            Item = i;
            i.Station = this;
        }
        /// <summary>
        /// This clears the run state and both links, and does nothing when there is no item.
        /// </summary>
        public void RemoveItem()
        {
            if (Item == null) return;

            Item.Station = null;
            Item = null;
            useSel = 0;
            useTotal = 0;
            useSpecialLen = 0;
            useSpecialStart = 0;
            thisCycleUsed = false;
            Using = false;
        }

        /// <summary>
        /// Holding only sets the hold flag, and only when a transform exists for this station and
        /// the item's type. It returns true when the flag was set.
        /// </summary>
        public bool TryUseHold()
        {
            if (Item != null)
            {
                foreach (var i in Master.Transforms)
                {
                    if (i.By == Type && i.From == Item.Type)
                    {
                        useHeld = true;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// TryUsePress uses the first transform that matches this station and the item's type. A
        /// press in an open window goes to onUse, a mistimed press during a run fails it except on
        /// Packing and Workbench, and a press with no run starts one.
        /// </summary>
        public bool TryUsePress()
        {
            if (Item != null)
            {

                foreach (var i in Master.Transforms)
                {
                    if (i.By == this.Type && i.From == Item.Type)
                    {
                        //  If we are using, and the time is right
                        if (canBeUsed && !thisCycleUsed)
                        {
                            onUse();
                        }
                        //  If we are using and the time is wrong
                        else if (Using && Type != StationType.Packing && Type != StationType.Workbench)
                        {
                            /// Fail out
                            useFail();
                            // This leaves the loop, so the method returns false after a failure.
                            break;
                        }
                        //  If we are not using
                        else if (!Using)
                        {
                            //  Start this bitch
                            useSel = 0;
                            Audio.Play("UseStart");
                            Using = true;
                            usingOutput = i.To;

                            //  Set use properties blind
                            switch (Type)
                            {
                                case StationType.Table:
                                case StationType.Trash:
                                case StationType.Finished:
                                    break;

                                case StationType.Solder:
                                    useSpeed = 0.007f;
                                    useTargetStart = 0.15f;      useTargetLen = 0.25f;
                                    useAdd = 0.34f;
                                    break;

                                case StationType.Printer:
                                    useSpeed = 0.0005f;
                                    useAdd = 1;
                                    break;

                                case StationType.Packing:
                                    useSpeed = 0.01f;
                                    useAdd = 0.5f;
                                    useTargetStart = 0.8f;
                                    useTargetLen = 0.1f;

                                    break;

                                case StationType.Workbench:

                                    useSpeed = 0.0025f;
                                    useTargetLen = 1;
                                    useTargetStart = 0;
                                    useAdd = 0.05f;                                 

                                    break;

                                case StationType.Sewing:
                                    useSpeed = 0.015f;
                                    useTargetLen = 0.4f;
                                    useTargetStart = 0.2f;
                                    useAdd = 0.25f;
                                    break;
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
