/*
 * Controls for showing and editing text. TextControl keeps the raw Text and a drawn copy, wrapped
 * to its bounds when WordWrap is set. It measures that copy with its font and turns the alignment
 * settings into a padded draw offset, and changes to text, font, wrap or size rerun this chain.
 * Drawing clips to the inner bounds less scrollbar room and shifts the text by the scroll
 * fractions times the overflow. TextBox adds editing while focused, using the shared Input state:
 * typed text, clipboard copy and paste, and clearing with Delete.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using System.Text;

namespace prirotra.Interface
{
    public class TextControl : Control
    {
        /// <summary>
        /// Shared by all instances, this holds the first ContentManager passed to LoadContent and
        /// is later used to load fonts that are not among the style's three paths.
        /// </summary>
        private static ContentManager scontent;

        private string fontpath;
        private string drawtext = "";
        private HAlign hAlign;
        private VAlign vAlign;
        private prirotra.Tools.Point2 drawOffset;
        private bool wrap;
        private ScrollComponent scroll;

        private System.Text.StringBuilder sb;
        private SpriteFont font;

        /// <summary>
        /// The bounds shrink by ScrollbarWidth on each axis that shows a bar, and ScrollComponent
        /// draws its bars just outside the resulting rectangle.
        /// </summary>
        public override Rectangle AbsBoundsInternal
        {
            get
            {
                Rectangle r = base.AbsBoundsInternal;
                if (scroll.Mode == ScrollBarMode.None)
                    return r;
                if (scroll.Mode == ScrollBarMode.Horizontal || scroll.Mode == ScrollBarMode.Both)
                    r.Height -= Parent.Style.ScrollbarWidth;
                if (scroll.Mode == ScrollBarMode.Vertical || scroll.Mode == ScrollBarMode.Both)
                    r.Width -= Parent.Style.ScrollbarWidth;
                return r;
            }
        }

        public string Text { get; private set; } = "";
        public Color? TextForeColor { get; set; }

		public HAlign HAlign
        {
            get
            {
                return hAlign;
            }

            set
            {
                hAlign = value;
                calcAlign();
            }
        }
        public VAlign VAlign
        {
            get
            {
                return vAlign;
            }

            set
            {
                vAlign = value;
                calcAlign();
            }
        }
        public Vector2 Measures { get; private set; }
        public bool WordWrap
        {
            get
            {
                return wrap;
            }

            set
            {
                if (value != wrap)
                {
                    wrap = value;
                    calcText();
                }
            }
        }
        public ScrollBarMode Scrollbars
        {
            get
            {
                return scroll.Mode;
            }
            set
            {
                scroll.Mode = value;
            }
        }
        public bool Multiline { get; set; }
        public string FontPath
        {
            get
            {
                return fontpath;
            }

            set
            {
                if (value != fontpath)
                {
                    fontpath = value;
                    tryLoadFontPath();
                    calcText();
                }
            }
        }
        public SpriteFont Font
        {
            get
            {
                return font;
            }

            set
            {
                if (value != font)
                {
                    if (value == null)
                        throw new Exception(String.Format("Cannot set font to null! If setting before load, try set {0} instead", FontPath));
                    font = value;
                    calcText();
                }
            }
        }

        /// <summary>
        /// The font is taken from the style only if the style has already loaded; otherwise
        /// LoadContent supplies it.
        /// </summary>
        public TextControl()
        {
            if (Style.Loaded)
                font = Style.FontDefault;
            scroll = new ScrollComponent(this);
        }

        /// <summary>
        /// When the style is loaded, this() has already set the font, so SetText measures the text
        /// at once; otherwise measuring waits for LoadContent.
        /// </summary>
        public TextControl(string text):this()
        {
            SetText(text);
            if (Style.Loaded)
                font = Style.FontDefault;
        }
        
        /// <summary>
        /// The font is resolved from FontPath first and falls back to the style default if still
        /// missing, after which the text is measured and aligned.
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            if (scontent == null)
                scontent = content;
            base.LoadContent(content);
            tryLoadFontPath();
            if (font == null)
                font = Style.FontDefault;
            calcText();
        }

        protected override void draw(SpriteBatch sb)
        {
            base.draw(sb);
            scroll.Draw(sb);

            // The clip is the inner bounds cut down to the viewport.
            Rectangle scissor = AbsBoundsInternal.Overlap(sb.GraphicsDevice.Viewport.ToRectangle());
            sb.GraphicsDevice.ScissorRectangle = scissor;

            prirotra.Tools.Point2 pos = AbsPosition + drawOffset;

            // Overflow is how far the measured text exceeds the clip on each axis, never below
            // zero, and the scroll fraction picks how much of it to shift. For example, text 300
            // tall in a 100-tall clip with Y 0.5 moves up by 100.
            prirotra.Tools.Point2 diff = new prirotra.Tools.Point2((int)Measures.X - scissor.Width, (int)Measures.Y - scissor.Height);
            if (diff.X < 0)
                diff.X = 0;
            if (diff.Y < 0)
                diff.Y = 0;

            pos += new prirotra.Tools.Point2((int)(-diff.X * scroll.X), (int)(-diff.Y * scroll.Y));

            sb.DrawString(font, drawtext, (Vector2)pos, TextForeColor ?? Style.ForeColor);
        }

        protected override bool takeMouseInput(Pointer pointer)
        {
            // Because of ||, scroll input is consulted only when the base did not take the
            // pointer.
            return base.takeMouseInput(pointer) || scroll.UpdatePointer(pointer);
        }
        protected override void takeNavigator(KeyNavigator nav)
        {
            base.takeNavigator(nav);
            scroll.UpdateNav(nav);
        }

        /// <summary>
        /// The style's three known paths reuse fonts the style has already loaded. Any other path
        /// is loaded through the shared content manager once one has been stored. Nothing changes
        /// before the style is loaded.
        /// </summary>
        private void tryLoadFontPath()
        {
            if (FontPath != null && Style.Loaded)
            {
                if (FontPath == Style.FontDefaultPath)
                   font = Style.FontDefault;
                else if (FontPath == Style.FontSmallPath)
                    font = Style.FontSmall;
                else if (FontPath == Style.FontBigPath)
                    font = Style.FontBig;
                else
                {
                    if (scontent != null)
                        font = scontent.Load<SpriteFont>(FontPath);
                }
            }
        }
        /// <summary>
        /// Setting the same text again skips remeasuring.
        /// </summary>
        public void SetText(string text)
        {
            if (text == Text)
                return;
            Text = text;
            calcText();
        }
        public void AppendText(string text)
        {
            if (String.IsNullOrEmpty(text))
                return;
            Text += text;
            calcText();
        }

        /// <summary>
        /// Without a font, the drawn text and Measures keep their previous values, yet alignment is
        /// still recomputed from them.
        /// </summary>
        private void calcText()
        {
            if (font != null)
            {
                if (wrap)
                {
                    if (sb == null)
                        sb = new System.Text.StringBuilder(Text.Length);
                    else
                        sb.Clear();
                    // Text is wrapped against the control's Bounds at scale 1.
                    prirotra.Tools.Strings.WrapWord(Text, sb, font, Bounds, 1f);
                    drawtext = sb.ToString();
                }
                else
                    drawtext = Text;
                Measures = font.MeasureString(drawtext);
            }

            calcAlign();
        }
        /// <summary>
        /// Offsets are relative to the control's position, inside a padding band on every side. For
        /// example, width 100, padding 4 and centered text 40 wide give 4 + (92/2 - 20) = 30.
        /// </summary>
        private void calcAlign()
        {
            int w = Width - Style.Padding * 2;
            int h = Height - Style.Padding * 2;

            switch (hAlign)
            {
                case HAlign.Left:
                    drawOffset.X = Style.Padding;
                    break;
                case HAlign.Center:
                    drawOffset.X = Style.Padding + (int)(w / 2 - Measures.X / 2);
                    break;
                case HAlign.Right:
                    drawOffset.X = Style.Padding + (int)(w - Measures.X);
                    break;
            }
            switch (vAlign)
            {
                case VAlign.Top:
                    drawOffset.Y = Style.Padding;
                    break;
                case VAlign.Center:
                    drawOffset.Y = Style.Padding + (int)(h / 2 - Measures.Y / 2);
                    break;
                case VAlign.Bottom:
                    drawOffset.Y = Style.Padding + (int)(h - Measures.Y);
                    break;
            }

        }

        /// <summary>
        /// A resize rewraps wrapped text, which also realigns it; otherwise only the alignment is
        /// recomputed.
        /// </summary>
        protected override void sizeChanged(int deltaWidth, int deltaHeight)
        {
            base.sizeChanged(deltaWidth, deltaHeight);

            if (wrap)
                calcText();
            else
                calcAlign();
        }

        public void AutoSizeFromText()
        {
            // Size covers the measured text plus its offset and the trailing padding.
            Size = (prirotra.Tools.Point2)Measures + drawOffset + new prirotra.Tools.Point2(Style.Padding, Style.Padding);
        }

        public override string ToString()
        {
            return String.Format("{0} {{ Size: {1}, {2}, Text: {3} }}", GetType().Name, Width, Height, Text);
        }
    }

    public class TextBox : TextControl
    {
        /// <summary>
        /// A single scratch builder for filtering pasted text, shared by every TextBox.
        /// </summary>
        private static System.Text.StringBuilder sb;

        public TextBox()
        {
            OnUse += onUse;
        }
        public TextBox(string text) : base(text)
        {
            OnUse += onUse;
        }

        private void onUse(prirotra.Tools.Point2 p, object sender)
        {
        }

        /// <summary>
        /// Editing happens only while the box is focused and before the base update. Ctrl+V appends
        /// clipboard text filtered to valid characters, Ctrl+C copies the whole text, and Delete
        /// clears it.
        /// </summary>
        protected override void update()
        {
            if (Focused)
            {
                if (Input.KeyDown(Keys.LeftControl))
                {
                    if (Input.KeyPressed(Keys.V))
                    {
                        string cText = SDL2.SDL.SDL_GetClipboardText();
                        SetText(Text + filterValidChars(cText));
                    }
                    if (Input.KeyPressed(Keys.C))
                    {
                        SDL2.SDL.SDL_SetClipboardText(Text);
                    }
                }

                // Pending typed input goes through Input.TextInputEdit, which returns the new
                // text; Multiline is passed through to it.
                if (Input.LastTextInput.Length > 0)
                    SetText(Input.TextInputEdit(Text, Multiline, Style.FontDefault, null));
                if (Input.KeyPressed(Keys.Delete))
                    SetText("");
            }

            base.update();
        }

        /// <summary>
        /// Keeps only the characters found in the default font's Characters list, in their original
        /// order.
        /// </summary>
        private string filterValidChars(string text)
        {
            if (sb == null)
                sb = new StringBuilder();
            else
                sb.Clear();
            foreach (char c in text)
            {
                if (Style.FontDefault.Characters.Contains(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }
        
    }
}
