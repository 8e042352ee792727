/*
 * A timed order for one item type that records when it began, how long it lasts and what it pays.
 * It draws itself as an item icon with a price and a countdown. The icon shows the content type
 * that Master derives from the requested type, and its sprite is loaded in the constructor through
 * the world's game content manager, so the order can only be built once that manager is available.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Interface;
using prirotra.Game2D;
using prirotra.Tools;

namespace Shenzhen
{
    class Order
    {
        public DateTime Start { get; set; }
        public TimeSpan Length { get; private set; }
        /// <summary>
        /// The value is computed from the wall clock on each read and goes negative once the order
        /// has run out. Setting Start again restarts the countdown.
        /// </summary>
        public TimeSpan TimeLeft { get { return Start - DateTime.Now + Length; } }
        public int Score { get; private set; }
        public World World { get; private set; }
        public IType Type { get; private set; }
        public IType ContentType { get; private set; }

        SpritesheetSelector sprite;

        public Order(World world, IType type, int seconds, int score)
        {
            this.ContentType = Master.GetContentType(type);
            this.World = world;
            this.Start = DateTime.Now;
            this.Length = TimeSpan.FromSeconds(seconds);
            this.Score = score;

            sprite = new SpritesheetSelector()
            {
                TexturePath = "Textures/objects",
                AnimationsPath = "Textures/objectAnims.xml"
            };

            sprite.LoadContent(world.Game.Content);
            sprite.Play(this.ContentType.ToString(), 1, 0);

            this.Type = type;
        }

        public void Draw(SpriteBatch sb, Vector2 pos)
        {
            sprite.Scale = new Vector2(2);
            sprite.Draw(sb, pos + new Vector2(70, 0));
            // Score is shown in hundredths, so a score of 250 prints as $2.50.
            Draw2D.DrawStringWithBorder(sb, World.Game.DefaultFont,
                string.Format("${0} ", (Score/100f).ToString("0.00")), pos + new Vector2(54, 40), Color.White, Color.Black, Vector2.Zero, 2);
            // Below 30 seconds the number blinks: it is red during the first half of each second,
            // judged by the millisecond part of TimeLeft.
            Draw2D.DrawStringWithBorder(sb, World.Game.DefaultFont,
                string.Format("{0}", TimeLeft.TotalSeconds.ToString("0")), pos+new Vector2(16, 6), (TimeLeft.TotalSeconds < 30 && TimeLeft.Milliseconds < 500) ? Color.Red : Color.White, Color.Black, Vector2.Zero, 2);
        }
    }
}
