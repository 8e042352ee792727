/*
 * Defines the entities loaded from Ogmo files. The abstract Entity ties a 16x16 sheet sprite and
 * physics body to the position, size and ID Ogmo supplies, and routes each body collision to a
 * virtual OnCollision. A static table maps Ogmo entity names to factories that build each type
 * from XML node attributes. Powerup grants ability flags to a player on contact and counts
 * specimens in a static counter shared by all instances; Spawn is an invisible marker carrying a
 * number.
 */
using System;
using System.Collections.Generic;

using prirotra; using prirotra.Tools; using prirotra.Game2D; using prirotra.Graphics;
using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Audio; using Microsoft.Xna.Framework.Content; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.GamerServices; using Microsoft.Xna.Framework.Input;

#region Entites

namespace Ixnotor
{
    abstract class Entity : Actor, IOgmoEntity
    {
        public int ID { get; private set; }

        /// <summary>
        /// A false visible passes no texture; the sprite is the 16x16 cell at (sheetX, sheetY), and
        /// the collision handler returns true for every contact.
        /// </summary>
        public Entity(bool visible, int sheetX = 0, int sheetY = 0, bool collide = false, bool isstatic = true) : base(visible ? "Textures/sprites" : null, 16, 16, collide, isstatic, new Rectangle(sheetX, sheetY, 16, 16))
        {
            PhysBody.OnCollision += (physObj target, ref float velocity, Direction solveDirection) => { OnCollision(target); return true; };
        }
        
        /// <summary>
        /// Ogmo size in pixels resizes both the body and the sprite source from the same origin, so
        /// width 32 draws a 32-pixel-wide region.
        /// </summary>
        public virtual void SetOgmoProperties(int id, Vector2 position, int width, int height, float angle)
        {
            ID = id;
            PhysBody.Size = new Vector2(width, height);
            DefaultSourceRect = new Rectangle(DefaultSourceRect.X, DefaultSourceRect.Y, width, height);
            Position = position;
        }

        public virtual void OnCollision(physObj obj) { }

        #region Static stuff
        /// <summary>
        /// Keys are Ogmo entity names; a missing attribute makes the XML indexer return null so
        /// .Value throws, Convert throws on malformed values, and Enum.Parse throws on unknown
        /// names. Light is always built as Omni.
        /// </summary>
        public static Dictionary<string, OgmoEntityCreation> Constructors = new Dictionary<string, OgmoEntityCreation>()
        {
            { "Spawn", (d, n) => { return new Spawn(Convert.ToInt32(n.Attributes["Num"].Value)); } },
            { "Light", (d, n) => { return new Light(n.Attributes["Name"].Value, Convert.ToBoolean(n.Attributes["Enabled"].Value), Light2D.LightType.Omni, Convert.ToBoolean(n.Attributes["Shadows"].Value), Colors.FromHex(n.Attributes["Color"].Value), Convert.ToSingle(n.Attributes["Strength"].Value), Convert.ToSingle(n.Attributes["Falloff"].Value)); } },
            { "Trigger", (d, n) => { return new Trigger(n.Attributes["Name"].Value, n.Attributes["Command"].Value); } },
            { "InfoText", (d, n) => { return new InfoText(n.Attributes["Title"].Value, n.Attributes["Text"].Value); } },
            { "Powerup", (d, n) => {  return new Powerup((Powerups)Enum.Parse(typeof(Powerups), n.Attributes["Type"].Value)); } },
            { "NPC", (d, n) => {  return new NPC(n.Attributes["Name"].Value, n.Attributes["Dialog"].Value); } },
            { "Elevator", (d, n) => {  return new Elevator(n.Attributes["Name"].Value); } },
            { "Ladder", (d, n) => {  return new Ladder(); } },
            { "Zone", (d, n) => {  return new Zone(n.Attributes["Type"].Value); } },
            { "Door", (d, n) => { return new Door(n.Attributes["Name"].Value, Convert.ToBoolean(n.Attributes["Locked"].Value)); } }
        };
        #endregion
    }

    class Powerup : Entity
    {
        SpriteFont font1;
        
        public Powerups Type { get; private set; }

        public Powerup(Powerups type) : base(true, 144, 48, false, true)
        {
            Type = type;
        }

        public override void Load(ContentManager content)
        {
            font1 = content.Load<SpriteFont>("Fonts/font1");
            base.Load(content);
        }
        
        /// <summary>
        /// Samples use sprites 16, 32 or 48 pixels right of the base, e.g. Sample2 uses X 176.
        /// </summary>
        public override void SetOgmoProperties(int id, Vector2 position, int width, int height, float angle)
        {
            base.SetOgmoProperties(id, position, width, height, angle);
            Rectangle rect = DefaultSourceRect;
            if (Type == Powerups.Sample1) rect.X += 16;
            if (Type == Powerups.Sample2) rect.X += 32;
            if (Type == Powerups.Sample3) rect.X += 48;
            DefaultSourceRect = rect;
        }

        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);
        }

        /// <summary>
        /// Only a player lacking this flag gets the message and flag; each sample lowers the shared
        /// count, so the first of three reports "Just 2 specimens to go!". The sound and Dispose
        /// follow any contact.
        /// </summary>
        public override void OnCollision(physObj obj)
        {
            Player player = obj.Tag as Player;
            if (player != null && !player.Abilites.HasFlag(Type))
            {
                if (Type == Powerups.Doublejump) { player.MsgText = "Double jump obtained!"; player.MsgTime = 250; }
                else if (Type == Powerups.Walljump) { player.MsgText = "Wall jump obtained!"; player.MsgTime = 250; }
                else if (Type == Powerups.Swim) { player.MsgText = "Swim gear obtained!"; player.MsgTime = 250; }
                else if (Type == Powerups.Sample1 || Type == Powerups.Sample2 || Type == Powerups.Sample3)
                {
                    Powerup.specimensLeft--;
                    if (specimensLeft > 0) {player.MsgText = "Specimen found!\nJust " + specimensLeft + " specimens to go!"; player.MsgTime = 250; }
                    else { player.MsgText = "All specimen found!\nNow I just need to put them in the test chamber"; player.MsgTime = 250; }
                }
                player.Abilites |= Type;
            }

            Audio.Play("pickup1");
            Dispose();
            
            base.OnCollision(obj);
        }

        /// <summary>
        /// Static, so the count is shared by every Powerup and the constructor never resets it.
        /// </summary>
        public static int specimensLeft = 3;
    }

    /// <summary>
    /// A numbered marker constructed invisible.
    /// </summary>
    class Spawn : Entity
    {
        public int Num { get; set; }

        public Spawn(int num) : base(false)
        {
            Num = num;
        }
    }
}
#endregion
