/*
 * Block of text word-wrapped to the element's width and drawn line by line over a translucent
 * background. Setting Text or Font rewraps the text and sets Height to 12 pixels per wrapped line.
 * When CanSelectText is set and the box is focused, mouse presses and drags map to indexes in the
 * wrapped text, and the cursor element moves to the press point.
 */
using System.Collections.Generic;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.InterfaceOld
{
	public class Textbox : JElement
	{
		public Color Color = Color.White;
		public string FontPath;
		public SpriteFont font { get; private set; }
		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				ReMeasure();
			}
		}
		public SpriteFont Font
		{
			get { return font; }
			set
			{
				font = value;
				ReMeasure();
				MeasureFont();
			}
		}

		private string text = "";
		private List<string> lines;
		private int lineHeight = 12;
		public Color BackgroundColor = new Color(50, 50, 50, 100);
		private float fontWidthAvg;
		protected TexElement cursorElement;
		public int SelStart;
		public int SelEnd;
		private int startRow;
		private int startNum;
		private int endRow;
		private int endNum;
		private string selLine;

		private const int cursorHeight = 16;

		public Textbox()
		{
			cursorElement = new TexElement
			{
				Width = 2,
				Height = cursorHeight,
				Color = new Color(1f, 1f, 1f),
				Visible = false
			};
			Add(cursorElement);
			// Both calls return early while font is null, so lines stays null until a font is set;
			// draw and update need lines, so LoadContent must run first.
			ReMeasure();
			MeasureFont();
		}

		public override void LoadContent(ContentManager content)
		{
			cursorElement.Texture = Globals.Pixel;
			if (string.IsNullOrEmpty(FontPath))
				Font = content.Load<SpriteFont>(DefaultFontPath);
			else
				Font = content.Load<SpriteFont>(FontPath);
			base.LoadContent(content);
		}

		protected override void draw(SpriteBatch sb)
		{
			// Line positions use the fixed lineHeight of 12, not a height measured from the font.
			sb.Draw(Globals.Pixel, RectAbs, BackgroundColor);
			for (int i = 0; i < lines.Count; i++)
				sb.DrawString(font, lines[i], (Vector2)TopLeftAbs + new Vector2(0, lineHeight * i), Color);
			base.draw(sb);
		}

		bool isSelecting;
		public bool CanSelectText;

		protected override void update(JPointer pointer)
		{
			if (Focused && CanSelectText)
			{
				if (Input.KeyPressed(MouseKeys.Left))
				{
					if (IsClickstopper) pointer.Eaten = true;
					isSelecting = true;
					// Indexes count characters of the wrapped lines joined by newlines, not
					// characters of Text.
					SelStart = Strings.CursorIndex(string.Join("\n", lines), font, (Vector2)(Input.MousePos - TopLeftAbs), lineHeight, fontWidthAvg, true, out startRow, out startNum, out selLine);
				}

				if (isSelecting && Input.KeyDown(MouseKeys.Left))
				{
					if (IsClickstopper) pointer.Eaten = true;
					SelEnd = Strings.CursorIndex(string.Join("\n", lines), font, (Vector2)(Input.MousePos - TopLeftAbs), lineHeight, fontWidthAvg, true, out endRow, out endNum, out selLine);
				}

				if (isSelecting && Input.KeyReleased(MouseKeys.Left))
				{
					if (IsClickstopper) pointer.Eaten = true;
					isSelecting = false;
				}

				// The cursor follows the press point, startRow and startNum, not the drag end.
				cursorElement.LeftRel = (int)font.MeasureString(lines[startRow].Substring(0, startNum)).X;
				cursorElement.TopRel = (lineHeight * startRow);
			}

			base.update(pointer);
		}

		private void ReMeasure()
		{
			if (font == null) return;

			var lines = new List<string>();
			var hardLines = text.Split('\n');
			var lineIndex = 0;
			foreach (var h in hardLines)
			{
				// A hard line wider than Width is rebuilt word by word, each word with a trailing
				// space; with Width 100 and words 40 wide, "a b c" becomes "a b " and "c ".
				if (font.MeasureString(h).X > Width) // If line(s) are too long
				{
					lines.Add("");
					var tempLines = h.Split(' ');
					var length = 0f;
					foreach (var c in tempLines)
					{
						var wordLength = font.MeasureString(c + " ").X;
						if (length + wordLength <= Width)
						{
							lines[lineIndex] += c + " ";
							length += wordLength;
						}
						else
						{
							// A word that does not fit starts a new line.
							lines.Add(c + " ");
							// Counts the extra line, so that the increment after each hard line
							// points at the next line to be added.
							lineIndex++;
							length = wordLength;
						}
					}
				}
				else
				{
					lines.Add(h);
				}
				lineIndex++;
			}

			this.lines = lines;
			Height = lineHeight * lines.Count;
		}

		private void MeasureFont()
		{
			if (font == null) return;
			// Average width of four sample letters, passed to Strings.CursorIndex as the character
			// width.
			fontWidthAvg =
				(font.MeasureString("M").X + font.MeasureString("l").X + font.MeasureString("W").X +
				 font.MeasureString("i").X) / 4;
		}

		public override void Focus()
		{
			if (CanSelectText)
				cursorElement.Visible = true;
			base.Focus();
		}

		public override void Unfocus()
		{
			if (CanSelectText)
				cursorElement.Visible = false;
			base.Unfocus();
		}
	}
}
