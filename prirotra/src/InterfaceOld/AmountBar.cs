/*
 * Draws a horizontal progress bar whose filled child, fullBar, is as wide as Amount's share of
 * Full, with an optional centred caption and optional left and right text. Changes to Amount, Full
 * or TextMid resize the fill and rebuild the centred caption through writeAmount. updSize keeps
 * every child matched to the bar's current size. The font is loaded in LoadContent and handed to
 * each text child that exists. Side labels created later take the font when they are created.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.InterfaceOld
{
    public class AmountBar : ColoredElement
    {
        /// <summary>
        /// Inset in pixels between the bar's edge and the side labels. The right label is inset on
        /// both sides, so a 200-wide bar gives it 192 pixels.
        /// </summary>
        private const int edgeTextIndent = 4;
        private int amount;
        private int max;
        /// <summary>
        /// A public field, so changing it alone leaves the caption stale until Amount, Full or
        /// TextMid next changes and writeAmount runs.
        /// </summary>
        public LabelType Labeling = LabelType.None;
        public int LabelYOffset = 0;
        private ColoredElement fullBar;
        private TextElement textL;
        private TextElement textM;
        private TextElement textR;

        public string FontPath;
        SpriteFont font;

        private string textMid;

        public int Amount
        {
            get
            {
                return amount;
            }
            set
            {
                if(value != amount)
                {
                    amount = value;
                    // Width scales with the fill ratio: Amount 30, Full 120 on a 200-wide bar
                    // gives 50. Clamped as in updSize, so an Amount above Full fills the bar.
                    fullBar.Width = (int)(Math.Min(1f, (float)Amount / (float)Full) * Width);
                    writeAmount();
                }
            }
        }
        public int Full
        {
            get
            {
                return max;
            }
            set
            {
                if(max != value)
                {
                    max = value;
                    // Same clamped ratio as in the Amount setter, so lowering Full below Amount
                    // leaves the bar full rather than overflowing.
                    fullBar.Width = (int)(Math.Min(1f, (float)Amount / (float)Full) * Width);
                    writeAmount();
                }
            }
        }
        public Color ColorFull
        {
            get
            {
                return fullBar.Color;
            }
            set
            {
                fullBar.Color = value;
            }
        }
        public string TextLeft
        {
            get
            {
                return getText(textL);
            }
            set
            {
                // The left label is created lazily on first assignment. If LoadContent has already
                // run, the font is copied here; otherwise LoadContent supplies it later.
                if (textL == null)
                {
                    Add(textL = new TextElement { Width = Width, Height = Height }, -1);
                    if(font != null)
                    {
                        textL.Font = font;
                    }
                    textL.AlignV = VAlignment.Centre;
                }
                textL.TextSet(value);
            }
        }
        public string TextMid
        {
            get
            {
                return textMid;
            }
            set
            {
                if(value != textMid)
                {
                    textMid = value;
                    writeAmount();
                }
            }
        }
        public string TextRight
        {
            get
            {
                return getText(textR);
            }
            set
            {
                if (textR == null)
                {
                    // Starts at LeftRel 4 and is 8 narrower than the bar, so right-aligned text
                    // ends 4 pixels short of the right edge.
                    Add(textR = new TextElement { Width = Width - edgeTextIndent - edgeTextIndent, Height = Height, LeftRel = edgeTextIndent }, -1);
                    if (font != null)
                    {
                        textR.Font = font;
                    }
                    textR.AlignH = HAlignment.Right;
                    textR.AlignV = VAlignment.Centre;
                }
                textR.TextSet(value);
            }
        }

        /// <summary>
        /// Returns null when the label was never created, so reading TextLeft or TextRight before
        /// assigning it gives null, not an empty string.
        /// </summary>
        private string getText(TextElement text)
        {
            if (text != null)
            {
                return text.Text.ToString();
            }
            return null;
        }

        public AmountBar()
        {
            // fullBar is added before textM, and the side labels are added after it.
            Add(fullBar = new ColoredElement(), -1);
            fullBar.Width = Width;
            fullBar.Height = Height;
            Add(textM = new TextElement { Width = Width, Height = Height }, -1);
            
            textM.AlignV = VAlignment.Centre;
            textM.AlignH = HAlignment.Centre;
            // With Labeling None and no TextMid, this sets the caption to an empty string.
            writeAmount();
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
            // A null or empty FontPath falls back to the shared default font path.
            if (string.IsNullOrEmpty(FontPath))
            {
                font = content.Load<SpriteFont>(JElement.DefaultFontPath);
                
            }
            else
            {
                font = content.Load<SpriteFont>(FontPath);
            }
            textM.Font = font;
            if(textL != null)
            {
                textL.Font = font;
            }
            if(textR != null)
            {
                textR.Font = font;
            }
        }

        protected override void updSize()
        {
            base.updSize();
            fullBar.Height = Height;
            // Recomputed here because the fill width depends on the bar width. Example: Amount 30
            // and Full 120 on a bar widened to 400 gives 100.
            fullBar.Width = (int)(Math.Min(1f, (float)Amount / (float)Full) * Width);
            textM.Width = Width;
            textM.Height = Height;
            if (textL != null)
            {
                textL.Width = Width - edgeTextIndent;
                textL.Height = Height;
            }
            if (textR != null)
            {
                textR.Width = Width - edgeTextIndent - edgeTextIndent;
                // RightRel is set to Width - 4 so that the right label keeps its 4-pixel margin
                // after a resize.
                textR.RightRel = Width - edgeTextIndent;
                textR.Height = Height;
            }
        }

        void writeAmount()
        {
            string code = "";
            // TextMid comes first, with a space added only when a value label follows. For
            // example, "HP" with Fraction, Amount 54 and Full 100 gives "HP 54 / 100".
            if (!string.IsNullOrEmpty(TextMid))
            {
                code += TextMid;
                if(Labeling != LabelType.None)
                {
                    code += " ";
                }
            }
            switch (Labeling)
            {
                case LabelType.None:
                    break;
                case LabelType.Percentage:
                    // Math.Round on the widened float rounds halves to even. Amount 1 and Full 8
                    // gives 12.5, which shows as "12%". Amount 54 and Full 120 gives "45%".
                    code += (Math.Round((float)Amount / (float)Full * 100)).ToString() + "%";
                    break;
                case LabelType.Fraction:
                    code += string.Format("{0} / {1}", Amount, Full);
                    break;
                case LabelType.ValueRounded:
                    code += Amount.ToString("0");
                    break;
                case LabelType.Value1Digit:
                    // Amount is an int, so this format always ends in ".0", for example 54 gives
                    // "54.0".
                    code += Amount.ToString("0.0");
                    break;
                default:
                    break;
            }
            textM.TextSet(code);
                


        }

        /// <summary>
        /// Picks which value text writeAmount appends after TextMid.
        /// </summary>
        public enum LabelType
        {
            None,           //No code
            Percentage,     //'54%'
            Fraction,       //'54 / 100'
            ValueRounded,   //'54'
            Value1Digit     //'54.0'
        }
    }
}
