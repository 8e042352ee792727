/*
 * Text box that accepts only text that parses as a float, with up and down buttons on its right. A
 * button press steps the value by Increment and starts a drag. While the left button stays down,
 * moving the mouse up adds Increment per 10 pixels to the value at the press.
 */
using prirotra.Tools;
using System;
using Microsoft.Xna.Framework;

namespace prirotra.InterfaceOld
{
	public class NumericUpDown : TextInputBox
	{
		Button up, down;

		float dragVal = float.PositiveInfinity;
		float dragY;

		public float Value
		{
			get
			{
				float r;
				
				// Falls back to the last text that parsed, so the conversion below gets valid
				// text.
				if (float.TryParse(Text, out r)) lastValid = Text;
				else Text = lastValid;
				
				return Convert.ToSingle(Text);
			}
			set { Text = Math.Round(value, Decimals).ToString(); }
		}

		public float Increment = 1;
		public int Decimals = 4;

		string lastValid;

		public NumericUpDown()
		{
			Add(up = new Button() { OnUse = pressUp, Width = 18 });
			Add(down = new Button() { OnUse = pressDown, Width = 18 });
			
			Value = 0;
			lastValid = "0";

			updSize();
			
			OnTextChanged += delegate(TextInputBox s)
			{
				float r;
				
				if (float.TryParse(Text, out r)) lastValid = Text;
				else Text = lastValid;
			};
		}

		private void pressUp()
		{
			dragVal = Value;
			dragY = Input.MousePos.Y;
			Value += Increment;
		}

		private void pressDown()
		{
			dragVal = Value;
			dragY = Input.MousePos.Y;
			Value -= Increment;
		}

		protected override void update(JPointer pointer)
		{
			if (!Input.KeyDown(MouseKeys.Left)) dragVal = float.PositiveInfinity;

			if (dragVal != float.PositiveInfinity && Input.MousePos.Y != dragY)
				Value = dragVal + (dragY - Input.MousePos.Y) / 10f * Increment;

			base.update(pointer);
		}

		protected override void updSize()
		{
			// Guards against size updates that run before the constructor assigns the buttons.
			if (up != null)
			{
				up.Height = down.Height = Height / 2;

				up.RightRel = down.RightRel = RightSelf;
				down.BottomRel = BottomSelf;

				background.Width = Width - up.Width;
			}

			base.updSize();
		}

		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				// Empty text becomes "0"; other text that does not parse is ignored and the old
				// text stays.
				if (value.Length == 0)
				{
					base.Text = "0";
					return;
				}
				
				float r;

				if (float.TryParse(value, out r)) base.Text = value;
			}
		}
	}

}
