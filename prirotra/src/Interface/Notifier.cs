/*
 * Shows queued text messages one at a time in the bottom-right corner, each fading in, holding and
 * fading out within MessageTime. Notify adds to the queue, Update derives the fade from wall-clock
 * time and calls Next when a message expires, and DrawMenu draws the current message with that
 * fade applied.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace prirotra.Interface
{
    public class Notifier : GComponent
    {
        public bool DisplayingMessage { get; private set; }
        public TimeSpan MessageTime { get; set; } = TimeSpan.FromMilliseconds(3000);
        public TimeSpan FadeTime { get; set; } = TimeSpan.FromMilliseconds(280);

        DateTime msgStart;
        string currentMsg;
        Vector2 msgOffset;
        float fade;
        Vector2 pos;
        Color color;
        Color bgColor;
        List<string> msgQue = new List<string>();

        public Notifier(GameBase game) : base(game) { }

        public override void Update(GTime gt)
        {
            if (DisplayingMessage)
            {
                TimeSpan dif = DateTime.Now - msgStart;

                // With the defaults, at 140 ms fade is 140/280 = 0.5; between the two ramps fade
                // keeps the value it last had.
                if (dif < FadeTime)
                    fade = (float)(dif.TotalSeconds / FadeTime.TotalSeconds);
                else if (dif > MessageTime - FadeTime)
                    fade = (float)((MessageTime - dif).TotalSeconds / FadeTime.TotalSeconds);

                // As the text fades it slides up to 15 pixels downward, and every color channel is
                // scaled so the text fades toward transparent black.
                pos = new Vector2(0, (1 - fade) * 15);
                color = new Color(fade, fade, fade, fade);
                bgColor = new Color(0, 0, 0, fade);

                if (dif > MessageTime) Next();
            }

            base.Update(gt);
        }

        public override void DrawMenu()
        {
            if (DisplayingMessage)
            {
                Game.sb.Begin();
                prirotra.Draw2D.DrawStringWithBorder(Game.sb, Game.DefaultFont, currentMsg, (Vector2)Screen.GameSize - new Vector2(10, 10) + pos, color, bgColor, msgOffset);
                Game.sb.End();
            }

            base.DrawMenu();
        }

        public void Notify(string str, bool jumpFirst = false)
        {
            if (jumpFirst)
                msgQue.Insert(0, str);
            else
                msgQue.Add(str);

            // When the current message has not yet started fading out, its start time is moved
            // back so its fade-out begins now and the urgent message follows straight after.
            if (jumpFirst && DisplayingMessage && msgStart + MessageTime - FadeTime > DateTime.Now)
                msgStart = DateTime.Now - MessageTime + FadeTime;
            if (!DisplayingMessage) Next();
        }

        /// <summary>
        /// Takes messages first-in first-out and stops displaying once the queue is empty.
        /// </summary>
        public void Next()
        {
            if (msgQue.Count == 0)
            {
                DisplayingMessage = false;
                return;
            }
            msgStart = DateTime.Now;
            DisplayingMessage = true;
            currentMsg = msgQue[0];
            msgQue.RemoveAt(0);
            msgOffset = Game.DefaultFont.MeasureString(currentMsg);
            // The measured text size is truncated to whole pixels before it is passed to the draw
            // call as the offset.
            msgOffset = new Vector2((int)msgOffset.X, (int)msgOffset.Y);
        }
    }
}
