/*
 * Draws a single string with a SpriteFont at the element's top-left plus an alignment offset.
 * Setting the font or the text remeasures the string, and remeasuring or resizing reapplies both
 * alignments, so the offset follows the current size and measure. LoadContent loads the font from
 * FontPath, or from DefaultFontPath when that is empty.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace prirotra.InterfaceOld
{
    public class TextElement : JElement
    {
        private SpriteFont font;
        public string FontPath;
        private Vector2 measures;
        private HAlignment alignH;
        private VAlignment alignV;
        private Vector2 offset;
        /// <summary>
        /// Starts empty and cannot be set to null, so measuring and drawing always get a string.
        /// </summary>
        private string text = "";


        /// <summary>
        /// Setting the font remeasures the current text and realigns it.
        /// </summary>
        public SpriteFont Font { get { return font;  } set { font = value; updTextMeasures(); } }
        public Vector2 Scale = Vector2.One;


        public TextElement()
            : base()
        {
        }


        protected override void draw(SpriteBatch sb)
        {
            // The text is drawn at TopLeftAbs plus the alignment offset, scaled by Scale about its
            // top-left.
            sb.DrawString(Font, Text, (Vector2)TopLeftAbs + offset, Color, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);

            base.draw(sb);
        }

        public override void LoadContent(ContentManager content)
        {
            if (String.IsNullOrEmpty(FontPath))
            {
                Font = content.Load<SpriteFont>(DefaultFontPath);
            }
            else
            {
                Font = content.Load<SpriteFont>(FontPath);
            }
            
            base.LoadContent(content);
        }


        public void CullText(Rectangle bounds)
        {
            
        }



        public bool ReadHexColors { get; set; }

        public bool IsValid
        {
            get { return true; }
        }

        public void ValidateBuild()
        {
            
        }


        /// <summary>
        /// The measured height scaled by Scale.Y; it stays 0 until a font has measured the text.
        /// </summary>
        public float ContentHeight
        {
            get { return measures.Y * Scale.Y; }
        }

        public void CullSpritesBefore(int y)
        {
            
        }

        public void CullSpritesAfter(int y)
        {
            
        }

        public int Length
        {
            get { return 1; }
        }

        public Point2 LabelOffset
        {
            get;
            set;
        }


        public void TextClear()
        {
            Text = "";
        }

        public virtual string Text
        {
            get
            {
                return text;
            }
            set
            {
                TextSet(value);
            }
        }

        /// <summary>
        /// Null is rejected with an exception, and an identical string returns early without
        /// remeasuring.
        /// </summary>
        public void TextSet(string str)
        {
                if (str == null)
                    throw new Exception("Text cannot be null!");

                if (str == text) return;
                text = str;
                updTextMeasures();
            
        }

        /// <summary>
        /// Setting this recomputes offset.Y even when the value is unchanged, which is how
        /// remeasuring and resizing realign. With Height 40 and a measured height of 16, Bottom
        /// gives 24 and Centre gives 12; any other value throws NotImplementedException.
        /// </summary>
        public VAlignment AlignV
        {
            get
            {
                return alignV;
            }
            set
            {
                    alignV = value;
                    if (alignV == VAlignment.Top)
                    {
                        offset.Y = 0;
                    }
                    else if (alignV == VAlignment.Bottom)
                    {
                        offset.Y = (int)(Height - measures.Y);
                    }
                    else if (alignV == VAlignment.Centre)
                    {
                        offset.Y = (int)(((float)Height / 2) - (measures.Y / 2));
                    }
                    else
                        throw new NotImplementedException();
                
            }
        }


        /// <summary>
        /// Works like AlignV for the horizontal offset, using Width and the measured width,
        /// truncated to whole pixels.
        /// </summary>
        public HAlignment AlignH
        {
            get
            {
                return alignH;
            }
            set
            {
                    alignH = value;
                    if (alignH == HAlignment.Left)
                    {
                        offset.X = 0;
                    }
                    else if (alignH == HAlignment.Right)
                    {
                        offset.X = (int)(Width - measures.X);
                    }
                    else if (alignH == HAlignment.Centre)
                    {
                        offset.X = (int)(((float)Width / 2) - (measures.X / 2));
                    }
                    else
                        throw new NotImplementedException();
                
            }
        }

        /// <summary>
        /// Without a font, the measures keep their previous values and nothing is realigned.
        /// </summary>
        private void updTextMeasures()
        {
                if (font != null)
                {
                    measures = font.MeasureString(text);

                    // you gotta re-align yourself if it has changed
                    AlignV = AlignV;
                    AlignH = AlignH;
                }
        }


        /// <summary>
        /// The base size update runs first, so realignment uses the new Width and Height.
        /// </summary>
        protected override void updSize()
        {
            base.updSize();
            AlignH = AlignH;
            AlignV = AlignV;
        }
    }
}
