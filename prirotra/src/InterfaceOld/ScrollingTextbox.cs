/*
 * Multi-line text view with a scrollbar on its right edge, where scroll Value 0 shows the top of
 * the text and 1 the bottom. Text is kept in a StringBuilder and pushed to the inner TextElement.
 * That element is then shifted up by the scrolled amount, and its sprites outside the visible band
 * are culled. Scrolling, resizing, moving and every text change all rerun this build.
 */
using System.Text;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.InterfaceOld
{
	public class ScrollingTextbox : JElement
	{
		public string FontPath { get; set; }
		public SpriteFont Font { get { return text.Font; } set { text.Font = value; } }

		private Scrollbar scrollBar;
		private TextElement text;
		private StringBuilder textVal;
		private int lastHeight;

		public ScrollingTextbox()
		{
			Add(text = new TextElement());
			text.Width = Width;
			text.Height = 10000;
			text.ReadHexColors = true;
			textVal = new StringBuilder();

			Add(scrollBar = new Scrollbar
					{ Height = Height, RightRel = RightSelf, Value = 1 }
				);
			scrollBar.OnValueChanged += e =>
				{
					setText();
					buildText();
				};
		}

		public override void LoadContent(ContentManager content)
		{
			base.LoadContent(content);
			if (!string.IsNullOrEmpty(FontPath))
				text.Font = content.Load<SpriteFont>(FontPath);
			else
				text.Font = content.Load<SpriteFont>(JElement.DefaultFontPath);
		}

		protected override void updSize()
		{
			base.updSize();

			if (Height > lastHeight) setText();

			text.Width = Width - scrollBar.Width;
			scrollBar.Height = Height;
			scrollBar.RightRel = RightSelf;
			buildText();

			lastHeight = Height;
		}

		protected override void updPos()
		{
			base.updPos();
			buildText();
		}

		public void AppendLine(string str)
		{
			textVal.AppendLine(str);
			// Past 30000 characters only the last 15000 are kept, which bounds the buffer's size.
			if (textVal.Length > 30000)
			{
				 str = textVal.ToString(textVal.Length - 15000, 15000);
				 textVal.Clear();
				 textVal.Append(str);
			}
			
			setText();
			buildText();
		}

		public void SetText(string str)
		{
			textVal.Clear();
			textVal.Append(str);
			setText();
			buildText();
		}

		private void setText()
		{
			if (!text.IsValid) return;
			text.TextSet(textVal.ToString());
		}

		private void buildText()
		{
			text.ValidateBuild();

			// Content 1000 high in a 200 high box at Value 1 gives TopRel -800, so the last 200
			// pixels show.
			text.TopRel = -(int)((text.ContentHeight - Height) * scrollBar.Value);
			text.CullSpritesBefore(XenTextPos.Y);
			text.CullSpritesAfter(XenTextPos.Y - Height);
			
		}
	}
}
