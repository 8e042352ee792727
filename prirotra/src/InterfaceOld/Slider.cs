using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.InterfaceOld
{
	public class Slider : ColoredElement, IValue
	{
		public SliderEvent OnValueChanged; //Called if the value changed
		/// <summary>
		/// Round only applies when this is 0 or more.
		/// </summary>
		public int Decimals = -1; //How many decimals we use. If -1, infinite
		public float Max = 100; //The max value
		public float Min; //The min value
		public bool ShowValueText = true;
		public int RightClickRound; // If above 0 it will round the value to the nearest of this number
		public bool AllowOutOfBounds;

		private float val;
		private bool drag;
		private Color color = new Color(218, 218, 218);
		private ColoredElement marker;
		private TextElement label;

		public float Value
		{
			get { return val; }
			set
			{
				if (value != val)
				{
					val = value;
					// The marker position divides by zero if Max equals Min.
					marker.LeftRel = (int)(2 + (Value - Min) / (Max - Min) * Width);
				}
			}
		}

		//Some accessor methods for the rgb/hsl color picker
		public Color MarkerColor 
		{ 
			get { return color; } 
			set 
			{ 
				if (value != color)
				{
					color = value;
					marker.Color = value;
				}
			} 
		}

		public override int Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				base.Height = value;
				marker.Height = Height;
				label.Height = Height;
			}
		}

		public override int Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				base.Width = value;
				label.Width = Width;

			}
		}

		public Slider()
		{
			IsClickstopper = true;

			marker = new ColoredElement();
			marker.Color = MarkerColor;
			marker.Width = 4;
			marker.Height = Height;
			Add(marker);

			label = new TextElement();
			label.Width = Width;
			label.Height = Height;
			label.TextSet(Value.ToString());
			Add(label);
		}

		public override void LoadContent(ContentManager content)
		{
			label.Font = content.Load<SpriteFont>(DefaultFontPath);
			base.LoadContent(content);
		}

		protected override void update(JPointer pointer)
		{
			// The drag ends once both buttons are up, even if the mouse left the slider, so it
			// keeps following the mouse outside the bounds.
			if (!Input.KeyDown(MouseKeys.Left) && !Input.KeyDown(MouseKeys.Right)) drag = false;
			if (MouseOver)
			{
				if (Input.KeyPressed(MouseKeys.Left) || Input.KeyPressed(MouseKeys.Right))
					drag = true;
			}

			if (drag)
			{
				float beforeval = Value;
				// Min plus the mouse's fraction of the width times the range, e.g. 50 of a 200 wide
				// slider with range 0..100 gives 25.
				Value = Min + (float)(Input.MousePos.X - TopLeftAbs.X) / (float)Width * (Max - Min);
				if (Decimals >= 0) Value = (float)System.Math.Round(Value, Decimals);
				if (!AllowOutOfBounds) Value = MathHelper.Clamp(Value, Min, Max);

				// A right drag snaps to the nearest multiple: with 10, 37.6 becomes 40.
				if (Input.KeyDown(MouseKeys.Right) && RightClickRound > 0)
					Value = (float)System.Math.Round(Value / RightClickRound) * RightClickRound;

				// Compared against the value before this frame, so handlers run only when the
				// dragged value really changes.
				if (beforeval != Value && OnValueChanged != null)
					OnValueChanged.Invoke(this);
			}

			base.update(pointer);
		}

		public object GetValue()
		{
			return Value;
		}

		public void SetValue(object Value)
		{
			if (Value is float)
			{
				this.Value = (float)Value;
			}
		}
	}
}
