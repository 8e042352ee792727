/*
 * Steps through an array of source rectangles over time and builds such animations from XML.
 * FrameTime holds the milliseconds spent in the current frame and also encodes the play state,
 * with -1 meaning stopped. Update advances one frame once a frame's time is used up, then loops or
 * stops at the end and raises OnCompleted. Load parses one anim element using the parent set's
 * defaults and stores the result in the parent's Animations.
 */
using System;
using System.Globalization;
using System.Xml;
using Microsoft.Xna.Framework;
using prirotra.Tools;

namespace prirotra.Game2D
{
    public class SpriteAnimation
    {
        /// <summary>
        /// Raised on every pass through the last frame, whether the animation loops or stops.
        /// </summary>
        public EventVoid OnCompleted;

        private float fps = 30;
        /// <summary>
        /// Milliseconds per frame, kept in step by the FPS setter: 30 fps gives 33.3 ms.
        /// </summary>
        private float timePerFrame = 1000f / 30;

        private float speed = 1f; // used to apply the speed modifier 

        public string Name { get; private set; }
        public Rectangle[] Frames { get; private set; }

        public bool Loop { get; set; }
        public float FPS { get { return fps; } set { fps = value; timePerFrame = 1000f / fps; } }
        /// <summary>
        /// Setting true restarts timing at 0, and false stores -1; setting the current state
        /// changes nothing.
        /// </summary>
        public bool Playing { get { return FrameTime >= 0; } set { if (value != Playing) FrameTime = value ? 0 : -1; } }
        public int Width { get { return Frames[0].Width; } }
        public int Height { get { return Frames[0].Height; } }

        public object Tag { get; set; }
        public Vector2? OffsetOverride { get; set; }
        public Vector2? CenterOverride { get; set; }

        public Rectangle Active { get { return Frames[ActiveIndex]; } }
        public int ActiveIndex { get; set; }
        public float FrameTime { get; private set; }

        /// <summary>
        /// Set at the first completion and cleared only by Play, so StoppedOrEndedLastFrame stays
        /// true through later loop passes.
        /// </summary>
        private bool ended = false;
        public bool StoppedOrEndedLastFrame
        {
            get
            {
                return !Playing || ended;
            }
        }

        public SpriteAnimation(string name, Rectangle[] frames)
        {
            Name = name;
            this.Frames = frames;
        }

        public void Update(GTime gt)
        {
            if (Playing)
            {
                FrameTime += ((float)gt.ElapsedSec * 1000 * speed);
                if (FrameTime >= timePerFrame)
                {
                    // Only the remainder carries over and the index moves by one, so frames are
                    // never skipped. At 33.3 ms per frame, with 30 ms stored and 100 ms elapsed,
                    // FrameTime becomes 130 % 33.3 ≈ 30.
                    FrameTime = FrameTime % timePerFrame;

                    if (ActiveIndex + 1 >= Frames.Length)
                    {
                        Logger.Event(DateTime.Now.Millisecond.ToString(), this);
                        if (Loop)
                        {
                            ActiveIndex = 0;
                        }
                        else
                        {
                            // ActiveIndex stays on the last frame, so Active keeps showing it.
                            Playing = false;
                        }
                        OnCompleted?.Invoke();
                        ended = true;
                    }
                    else ActiveIndex++;
                }
            }

            Ward.Watch("Anim State", ToString());
        }

        public void Play(float speed = 1, int startOnFrame = 0)
        {
            this.speed = speed;
            ActiveIndex = startOnFrame;
            // A FrameTime of 0 also turns Playing on; startOnFrame is used unchecked.
            FrameTime = 0;
            ended = false;
        }

        public static void Load(SpritesheetAnimationSet parent, XmlNode node)
        {
            // Load the main animcation
            XmlAttribute nameAttr = node.Attributes["Name"];
            if (nameAttr == null) throw new Exception("Anim must have a name");
            object tag = null;
            if (node.Attributes["Tag"] != null)
            {
                tag = node.Attributes["Tag"].InnerText;
            }

            string name = nameAttr.InnerText;

            Rectangle[] frames = null;
            Vector2? center = null;
            Vector2? offset = null;
            bool loop = false;
            float fps = parent.DefaultFPS;

            for (int j = 0; j < node.ChildNodes.Count; j++) // holds all of the frames in the animation
            {
                XmlNode childNode = node.ChildNodes[j];
                string childNodeNameL = childNode.Name.ToLower();
                if (childNodeNameL == "frames") // Check if the child node is a set of frames 
                {
                    // Set the default height and width
                    Rectangle thisRect = new Rectangle();
                    thisRect.Width = parent.DefaultWidth;
                    thisRect.Height = parent.DefaultHeight;
                    int frameCount = 1;

                    // Load all of the attributes
                    for (int k = 0; k < childNode.Attributes.Count; k++)
                    {
                        XmlAttribute attr = childNode.Attributes[k];
                        string attrValue = attr.InnerText;

                        string attrName = attr.Name.ToLower();
                        switch (attrName)
                        {
                            // gridx and gridy count in default-sized cells: gridx 2 with
                            // DefaultWidth 32 starts at x 64. Attributes apply in document order,
                            // so a later position attribute overwrites an earlier one.
                            case "gridx": thisRect.X = Convert.ToInt32(attrValue) * parent.DefaultWidth; break;
                            case "gridy": thisRect.Y = Convert.ToInt32(attrValue) * parent.DefaultHeight; break;
                            case "x": thisRect.X = Convert.ToInt32(attrValue); break;
                            case "y": thisRect.Y = Convert.ToInt32(attrValue); break;
                            // Offset, center, loop and speed belong to the whole animation, so the
                            // last frames element that sets one wins. Each axis keeps the other
                            // axis already read.
                            case "offsetx": offset = new Vector2(Convert.ToSingle(attrValue, CultureInfo.InvariantCulture), offset?.Y ?? 0); break;
                            case "offsety": offset = new Vector2(offset?.X ?? 0, Convert.ToSingle(attrValue, CultureInfo.InvariantCulture)); break;
                            case "centerx": center = new Vector2(Convert.ToSingle(attrValue, CultureInfo.InvariantCulture), center?.Y ?? 0); break;
                            case "centery": center = new Vector2(center?.X ?? 0, Convert.ToSingle(attrValue, CultureInfo.InvariantCulture)); break;
                            case "width": thisRect.Width = Convert.ToInt32(attrValue); break;
                            case "height": thisRect.Height = Convert.ToInt32(attrValue); break;
                            case "count": frameCount = Convert.ToInt32(attrValue); break;
                            case "loop": loop = Convert.ToBoolean(attrValue); break;
                            // Relative to the set: speed 2 with DefaultFPS 12 gives 24 fps.
                            case "speed": fps = Convert.ToSingle(attrValue, CultureInfo.InvariantCulture) * parent.DefaultFPS; break;
                            default: Logger.Event(string.Format("Unknown attribute '{0}'in {1} XML file", attr.Name, nameof(SpritesheetAnimationSet)), typeof(SpriteAnimation)); break;
                        }
                    }
                    int lenOld = 0;
                    if (frames == null)
                    {
                        frames = new Rectangle[frameCount];
                    }
                    else
                    {
                        lenOld = frames.Length;
                        // Copy the frames over to the new Frames list
                        Rectangle[] oldFrames = frames;
                        frames = new Rectangle[oldFrames.Length + frameCount];
                        Array.Copy(oldFrames, frames, lenOld);
                    }
                    frames[lenOld] = thisRect;
                    // Frames run rightward one frame width apart: start (64, 48) with width 32 and
                    // count 3 gives x 64, 96 and 128. Each further frames element appends after
                    // the existing frames.
                    for (int i = 1; i < frameCount; i++)
                    {
                        frames[lenOld + i] = new Rectangle(thisRect.X + i * thisRect.Width, thisRect.Y, thisRect.Width, thisRect.Height);
                    }
                }
                else
                {
                    // Any other child node, including an XML comment (named #comment), is only
                    // logged.
                    Logger.Event(string.Format("Unknown child element type '{0}'in {1} XML file", childNode.Name, nameof(SpriteAnimation)), typeof(SpriteAnimation));
                }
            }

            // Storing by name replaces an earlier animation of the same name; without a frames
            // child, frames is null here.
            parent.Animations[name] = new SpriteAnimation(name, frames) { FPS = fps, Loop = loop, Tag = tag, OffsetOverride = offset, CenterOverride = center };
        }

        public override string ToString()
        {
            return string.Format("Anim {{ {0}, Frame: {1}, FPS: {2}, FrameTime: {3} }}", Playing ? " Playing " : " Stopped ", ActiveIndex, FPS, FrameTime.ToString("00.00"));
        }
    }
}
