/*
 * Holds a spritesheet texture and named SpriteAnimations, plays one at a time and draws its
 * current frame. LoadContent loads the texture, parses the XML and starts the first animation if
 * none is active. Update and Draw work on Active, so they need an animation started. LoadXML sets
 * defaults and hands each anim element to SpriteAnimation.Load, which reads those defaults while
 * parsing.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Game2D
{
	public class SpritesheetAnimationSet
	{
		public delegate void AnimCompleteEvent(string name);

		/// <summary>
		/// Keyed by name; Play(int) indexes the dictionary's enumeration order.
		/// </summary>
		public Dictionary<string, SpriteAnimation> Animations { get; set; } = new Dictionary<string, SpriteAnimation>();
        public int DefaultWidth { get; set; }
        public int DefaultHeight { get; set; }
        public int DefaultFPS { get; set; }
        public Color Color { get; set; } = Color.White;
        public Vector2 Scale { get; set; } = Vector2.One;
        public Vector2 Offset { get; set; }
        public Vector2 DefaultOffset { get; set; }
        public Vector2 DefaultCenter { get; set; }
        public Vector2 DefaultBodySize { get; set; }
        /// <summary>
        /// An animation's own offset or center from its XML replaces the set default.
        /// </summary>
        public Vector2 CurrentOffset { get { return Active.OffsetOverride ?? DefaultOffset; } }
        public Vector2 CurrentCenter { get { return Active.CenterOverride ?? DefaultCenter; } }
        public int Count { get { return Animations.Count; } }

        public SpriteAnimation Active { get; private set; }

        public Texture2D Texture { get; set; }

		public float Rotation { get; set; }
		public SpriteEffects Effects { get; set; }
		public float Depth { get; set; }

        public string TexturePath { get; set; }
        public string AnimationsPath { get; set; }

		public SpritesheetAnimationSet()
		{
        }

        public void LoadContent(ContentManager content)
        {
            if (TexturePath != null)
                Texture = content.Load<Texture2D>(TexturePath);
            if (AnimationsPath != null)
                LoadXML(content, AnimationsPath);

            if (Active == null)
                Play(0, 1);
        }

		public virtual void Update(GTime gt)
		{
            Active.Update(gt);
        }

        public virtual void Draw(SpriteBatch sb, Vector2 position)
        {
            Vector2 offset = CurrentOffset;
            Vector2 center = CurrentCenter;

            // center is also the SpriteBatch origin, so the frame's top-left lands at position +
            // Offset - offset * Scale, and rotation pivots on center. For example, position (100,
            // 50), offset (8, 16), center (16, 32) and Scale 2 give finalPosition (116, 82) and
            // top-left (84, 18).
            Vector2 finalPosition = new Vector2(position.X + Offset.X + (center.X - offset.X) * Scale.X, position.Y + Offset.Y + (center.Y - offset.Y) * Scale.Y);

            sb.Draw(Texture, finalPosition, Active.Active, Color, Rotation, center, Scale, Effects, Depth);
        }

        public void SetOnAnimationComplete(string animName, EventVoid function)
        {
            SpriteAnimation anim;
            if (Animations.TryGetValue(animName, out anim))
            {
                // Handlers accumulate, so adding one twice runs it twice per completion.
                anim.OnCompleted += function;
            }
            else Logger.Event(string.Format("Selected animation '{0}' does not exist in the current {1}", animName, nameof(SpritesheetAnimationSet)), this);
        }

        public virtual void Play(string name, float speed = 1f, int startingFrame = 0)
        {
            SpriteAnimation anim;
            if (Animations.TryGetValue(name, out anim))
            {
                setAndPlay(anim, speed, startingFrame);
            }
            else Logger.Event(string.Format("Selected animation '{0}' does not exist in the current {1}", name, nameof(SpritesheetAnimationSet)), this);
        }
        public virtual void Play(int index, float speed = 1f, int startingFrame = 0)
        {
            if (index >= 0 && index < Animations.Count)
            {
                setAndPlay(Animations.ElementAt(index).Value, speed, startingFrame);
            }
            else Logger.Event(string.Format("Selected animation index'{0}' does not exist in the current {1}", index, nameof(SpritesheetAnimationSet)), this);
        }

        /// <summary>
        /// Restarts the animation even if it is already active.
        /// </summary>
        protected void setAndPlay(SpriteAnimation anim, float speed, int startingFrame)
        {
            Active = anim;
            Active.Play(speed, startingFrame);
        }

        public void LoadXML(ContentManager content, string path)
        {
            XmlDocument doc = new XmlDocument(); // Load the xml docment and select the spritesheet root node
            // A null resolver stops the parser fetching external resources such as referenced
            // DTDs.
            doc.XmlResolver = null;
            // Read from disk under the content root, not through the content pipeline.
            doc.Load(Path.Combine(content.RootDirectory, path));
            // The XPath match is case-sensitive, so the root must be exactly SpriteSheetAnimation,
            // while child names below are compared lower-cased.
            XmlNode root = doc.SelectSingleNode("SpriteSheetAnimation");

            for (int i = 0; i < root.Attributes.Count; i++) // Attributes on the spritesheet node are reported as unknown
            {
                XmlAttribute attr = root.Attributes[i];
                Logger.Event(string.Format("Unknown attribute '{0}'in {1} XML file: {2}", attr.Name, nameof(SpritesheetAnimationSet), path), this);
            }

            for (int i = 0; i < root.ChildNodes.Count; i++)  // Load the child nodes on the spritsheet - Multiple Anims and Frames possible 
            {
                XmlNode node = root.ChildNodes[i];
                string nameL = node.Name.ToLower();

                // defaultwidth, defaultheight and defaultfps must precede the anim elements that
                // use them, since each anim is parsed when reached.
                if (nameL == "defaultwidth")
                {
                    DefaultWidth = Convert.ToInt32(node.InnerText);
                }
                else if (nameL == "defaultheight")
                {
                    DefaultHeight = Convert.ToInt32(node.InnerText);
                }
                else if (nameL == "defaultfps")
                {
                    DefaultFPS = Convert.ToInt32(node.InnerText);
                }
                else if (nameL == "defaultoffsetx")
                {
                    // Each axis element rebuilds the vector from its value and the other axis
                    // already read.
                    DefaultOffset = new Vector2(Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture), DefaultOffset.Y);
                }
                else if (nameL == "defaultoffsety")
                {
                    DefaultOffset = new Vector2(DefaultOffset.X, Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture));
                }
                else if (nameL == "defaultcenterx")
                {
                    DefaultCenter = new Vector2(Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture), DefaultCenter.Y);
                }
                else if (nameL == "defaultcentery")
                {
                    DefaultCenter = new Vector2(DefaultCenter.X, Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture));
                }
                else if (nameL == "defaultbodywidth")
                {
                    DefaultBodySize = new Vector2(Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture), DefaultBodySize.Y);
                }
                else if (nameL == "defaultbodyheight")
                {
                    DefaultBodySize = new Vector2(DefaultBodySize.X, Convert.ToSingle(node.InnerText, CultureInfo.InvariantCulture));
                }
                else if (nameL == "anim")
                {
                    SpriteAnimation.Load(this, node);
                }
                else
                {
                    Logger.Event(string.Format("Unknown child element type '{0}'in {1} XML file: {2}", node.Name, nameof(SpritesheetAnimationSet), path), this);
                }
            }
        }
    }
}
