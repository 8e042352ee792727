/*
 * Editable text field that collects typed characters from Input.OnTextInput into a buffer and
 * applies them once per update while focused. Each update first turns mouse drags, shift, arrows,
 * Home and End into the anchor start and the moving end, then orders these into SelStart and
 * SelEnd. It then applies Delete and the buffered input, which may replace the selection,
 * backspace, or fire OnEnter. The real content lives in text, while base.Text gets what is shown:
 * the text itself, a row of stars, or EmptyMessage in dark gray. Last, the cursor element is
 * placed, and widened over any selection.
 */
using System;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace prirotra.InterfaceOld
{
	public class TextInputBox : Label
	{
		public Color TextColor = Color.White;
		public Color BackgroundColor = new Color(70,70,70,255);
		public int SelStart;
		public int SelEnd;
		/// <summary>
		/// Raw selection anchor and moving end; arrows and dragging move end, and the two may be in
		/// either order.
		/// </summary>
		public int start;
		public int end;
		public int MaxLength = -1; //if not negative it limits the text length
		public InputBoxHandler OnEnter;
		public InputBoxHandler OnTextChanged;

		public override string Text
		{
			get
			{
				return text;
			}
			set
			{
				// Outside Multiline, newlines become spaces, so the field stays on one line.
				if (value == null) throw new System.Exception("Text cannot be null! Use TextClear() instead");
				if (text == value) return;
				if (!Multiline) value = value.Replace('\n', ' ');
				text = value;
				textChanged();
			}
		}
		private string text = "";
		private string passwordStr = "";
		public bool Multiline;
		private bool passStars;
		public bool PasswordStars
		{
			get
			{
				return passStars;
			}
			set
			{
				passStars = value;
				if (value)
					passwordStr = new String('*', text.Length);
			}
		}
		public string EmptyMessage = "";
		protected TexElement cursorElement;
		private const int cursorBlinkRate = 2;
		private const int cursorHeight = 16;
		private bool isSelecting;
		private Vector2 fontAvg;
		private string lastText;

		private string input;
		private int drawIndex;
		private int drawLen;

		private int selRow;
		private int selLineIndex;

		protected ColoredElement background;

		protected override void updSize()
		{
			base.updSize();
			if (background != null)
			{
				background.Width = Width;
				background.Height = Height;
			}
		}

		public TextInputBox()
		{
			background = new ColoredElement();
			background.Color = BackgroundColor;
			background.Width = Width;
			background.Height = Height;
			Add(background);
			background.Visible = false;

			cursorElement = new TexElement
			{
				Width = 2,
				Height = cursorHeight,
				Color = new Color(1f, 1f, 1f),
				Visible = false
			};
			Add(cursorElement);
			IsClickstopper = true;

			// Characters arrive between updates and are only buffered here; escape unfocuses, and
			// anything else must be a carriage return, a backspace or a glyph the font has.
			Input.OnTextInput += e =>
			{
				if (Focused)
				{
					if (e == '\u001b') //escape key
					{
						Unfocus();
					}
					else if (e == '\r' || e == '\b' || Font.Characters.Contains(e))
					{
						input += e;
					}
				}
			};
		}

		public override void LoadContent(ContentManager content)
		{
			cursorElement.Texture = Globals.Pixel;
			base.LoadContent(content);
			// MeasureFont does nothing while Font is null, so it runs after base.LoadContent.
			MeasureFont();
		}

		protected override void update(JPointer pointer)
		{
			if (Focused)
			{
				var input2Eaten = false;

				//we capture mouse selection here

				string selLine = null;

				if (Input.KeyPressed(MouseKeys.Left))
				{
					if (IsClickstopper) pointer.Eaten = true;
					isSelecting = true;
					start = Strings.CursorIndex(text, Font, (Vector2)(Input.MousePos - TopLeftAbs), fontAvg.Y, fontAvg.X,
						true, out selRow, out selLineIndex, out selLine);
					input2Eaten = true;
				}

				// Pressing shift starts a new selection from the end of the old one.
				if (Input.KeyPressed(Keys.LeftShift) || Input.KeyPressed(Keys.RightShift))
				{
					start = SelEnd;
					SelStart = SelEnd;
					input2Eaten = true;
				}

				if (isSelecting && Input.KeyDown(MouseKeys.Left))
				{
					if (IsClickstopper) pointer.Eaten = true;
					end = Strings.CursorIndex(text, Font, (Vector2)(Input.MousePos - TopLeftAbs), fontAvg.Y, fontAvg.X, true,
						out selRow, out selLineIndex, out selLine);
					input2Eaten = true;
				}

				if (isSelecting && Input.KeyReleased(MouseKeys.Left)) isSelecting = false;

				//right-arrow
				if (Input.KeyPressedRepeated(Keys.Right) && end < text.Length)
				{
					end++;
					// Without shift held the anchor follows, so the selection collapses to a
					// caret; with shift held it extends.
					if (!Input.KeyDown(Keys.LeftShift) && !Input.KeyDown(Keys.RightShift)) start = end;
					input2Eaten = true;
				}

				//left-arrow
				if (Input.KeyPressedRepeated(Keys.Left) && end > 0)
				{
					end--;
					if (!Input.KeyDown(Keys.LeftShift) && !Input.KeyDown(Keys.RightShift)) start = end;
					input2Eaten = true;
				}

				if (Input.KeyPressed(Keys.Home))
				{
					end = 0;
					if (!Input.KeyDown(Keys.LeftShift) && !Input.KeyDown(Keys.RightShift)) start = end;
					input2Eaten = true;
				}

				if (Input.KeyPressed(Keys.End))
				{
					end = text.Length;
					if (!Input.KeyDown(Keys.LeftShift) && !Input.KeyDown(Keys.RightShift)) start = end;
					input2Eaten = true;
				}

				if (input2Eaten)
				{
					// Orders the selection: start 5 and end 2 give SelStart 2 and SelEnd 5.
					start = (int)MathHelper.Clamp(start, 0, text.Length);
					end = (int)MathHelper.Clamp(end, 0, text.Length);
					SelStart = Math.Min(start, end);
					SelEnd = Math.Max(start, end);
				}

				// Tab key
				if (Multiline && Input.KeyPressed(Keys.Tab))
					input = "   ";

				//Delete key
				if (text.Length > 0 && SelStart < text.Length && Input.KeyPressedRepeated(Keys.Delete))
				{
					// Delete removes the selection if there is one, otherwise the character right
					// after the caret.
					if (SelEnd - SelStart > 0) // If something is selected
					{
						text = text.Remove(SelStart, SelEnd - SelStart);
						SelEnd = SelStart;
					}
					else if (SelStart >= 0) // If nothing is selected
					{
					  text = text.Remove(SelStart, 1);
						SelEnd = SelStart;
					}
				}

				if (!String.IsNullOrEmpty(input))
				{
					input2Eaten = true;

					var entered = input.Contains("\r");

					// In a single-line box, a buffer holding a carriage return only fires OnEnter,
					// and none of the buffered characters are inserted.
					if (!Multiline && entered)
					{
						if (OnEnter != null) OnEnter(this);
					}
					else if (input.Contains("\b")) //backspace
					{
						if (SelEnd - SelStart > 0) // If something is selected
						{
							text = text.Remove(SelStart, SelEnd - SelStart);
							SelEnd = SelStart;
						}
						else if (SelStart - 1 >= 0) // If nothing is selected
						{
							// With no selection, backspace removes the character before the caret
							// and moves the caret back one.
							text = text.Remove(SelStart - 1, 1);
							SelStart--;
							selLineIndex--;
							SelEnd = SelStart;
						}
					}
					else if ((MaxLength < 0) || (text.Length < MaxLength)) //any other key
					{
						// In multiline mode enter becomes a newline and the caret row advances.
						if (entered)
						{
							input = input.Replace('\r', '\n');
							selRow++;
						}

						if (SelEnd - SelStart > 0) // If something is selected
						{
							text = text.Remove(SelStart, SelEnd - SelStart);
							// removing the selectd text now so there is no need to remove it after creating the  new string from the insertion
							SelEnd = SelStart;
						}
						// The buffered characters go in at the caret, and the caret, anchor and
						// end all move to just after them.
						text = text.Insert(SelStart, input);
						SelStart += input.Length;
						selLineIndex += input.Length;
						SelEnd = SelStart;
						start = SelStart;
						end = SelEnd;
					}

					if (PasswordStars)
						passwordStr = new string('*', text.Length);

					if (OnTextChanged != null)
						OnTextChanged(this);
				}

				//Scrolling and visibility
				if (Font.MeasureString(text).X <= Width)
				{
					drawIndex = 0;
					drawLen = text.Length;
				}

				if (input2Eaten)
				{
					// If not calculated by the mouse select then the SelStart needs to be converted into Row and LineIndex
					if (selLine == null) // This means mouse select wasnt used
					{
						// Derives row and column from SelStart: in "ab\ncd" with SelStart 4, one
						// newline comes before it, giving row 1, and the last newline is at index
						// 2, giving column 4 - 3 = 1.
						var beforeSel = text.Substring(0, SelStart);
						selRow = beforeSel.Split('\n').Length - 1;
						selLineIndex = SelStart - (beforeSel.LastIndexOf('\n') + 1);
						if (text.Length == 0)
						{
							selLine = "";
						}
						else
						{
							var lines2 = text.Split('\n');
							selLine = lines2[Math.Min(selRow, lines2.Length - 1)];
						}
					}

					Ward.Watch("row", selRow.ToString(), false);
					Ward.Watch("linenum", selLineIndex.ToString(), false);
					Ward.Watch("line", selLine, false);

					if (text.Length == 0)
					{
						cursorElement.TopLeftRel = new Point2(0, cursorElement.TopLeftRel.Y);
					}
					else
					{
						// The caret sits at the measured width of its line up to the column, and
						// one average line height per row down.
						cursorElement.TopLeftRel =
							new Point2((int)Font.MeasureString(selLine.Substring(Math.Min(drawIndex, selLine.Length), Math.Min(selLineIndex, selLine.Length - drawIndex))).X, (int)(fontAvg.Y*selRow));
					}
					if (SelEnd - SelStart > 0)
					{
						// With a selection, the cursor becomes a translucent gray bar as wide as
						// the selected text.
						cursorElement.Width = (int)Font.MeasureString(text.Substring(SelStart, SelEnd - SelStart)).X;
						cursorElement.Color = new Color(100, 100, 100, 100);
					}
					else
					{
						cursorElement.Width = 2;
						cursorElement.Color = Color.White;
					}
				}

				// The buffer is used up once per update.
				input = "";
			}

			// Catches changes made straight to text, such as the insertions and deletions above,
			// and refreshes the displayed string.
			if (text != lastText) textChanged();
			lastText = text;

			base.update(pointer);
		}

		protected override void draw(SpriteBatch sb)
		{
			background.Draw(sb);
			base.draw(sb);
		}

		private void textChanged()
		{
			// Keeps the selection within the new text length.
			if (text.Length <= SelStart)
				SelStart = text.Length;
			if (text.Length <= SelEnd)
				SelEnd = text.Length;
			if (text.Length == 0)
			{
				base.Text = EmptyMessage;
				base.Color = Color.DarkGray;
			}
			else if (PasswordStars)
			{
				passwordStr = new String('*', text.Length);
				base.Text = passwordStr;
				base.Color = TextColor;
			}
			else
			{
				base.Text = text;
				base.Color = TextColor;
			}
			if (OnTextChanged != null) OnTextChanged(this);
		}

		public override void Focus()
		{
			cursorElement.Visible = true;
			base.Focus();
		}

		public override void Unfocus()
		{
			cursorElement.Visible = false;
			base.Unfocus();
		}

		private void MeasureFont()
		{
			if (Font == null) return;
			// Five lines of a five-letter sample divided by five give an average character width
			// and line height, so 60 by 100 gives 12 by 20; the height is truncated so rows land
			// on whole pixels.
			fontAvg = Font.MeasureString("MlWia\nMlWia\nMlWia\nMlWia\nMlWia") / 5;
			fontAvg.Y = (int)fontAvg.Y;
		}

		public delegate void InputBoxHandler(TextInputBox sender);
	}
}
