/*
 * Colour picker built from six 0..1 sliders, three for RGB and three for HSL, plus a preview
 * swatch. A slider drag only records which group changed. The next update rebuilds Value from that
 * group, rewrites all six sliders and their tints from the new colour, and fires OnValueChanged.
 * Setting Value directly also refreshes the sliders but fires no event.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;

namespace prirotra.InterfaceOld
{
	internal class SliderRGB : JElement, IValue
	{
		public SliderRGBEvent OnValueChanged; //Called if the value changed

		//Some accessor methods for the rgb/hsl color picker
		public Color Value
		{
			get { return color; }
			set
			{
				if (value != color)
				{
					color = value;
					updColors();
				}
			}
		}
		public Color MarkerColor
		{
			get { return markerColor; }
			set
			{
				if (value != markerColor)
				{
					markerColor = value;
					foreach (var s in sliders)
						s.MarkerColor = value;
				}
			}
		}

		public Color BackColor = new Color(59, 59, 59);

		private Color color;
		private Color dragColor;
		private Color markerColor = new Color(218, 218, 218);
		private Slider[] sliders = new Slider[6];
		private ColoredElement preview;
		private int changed; //Used to prevent assignment loopback [0=none, 1=updRGB, 2=updHSL]

		public SliderRGB()
		{
			IsClickstopper = true;
			Add(preview = new ColoredElement());
			for (var i = 0; i < sliders.Length; i++)
			{
				sliders[i] = new Slider { Min = 0, Max = 1, Decimals = 10 };
				Add(sliders[i]);
			}
			// The sliders must exist before updColors and the layout methods index into the array.
			updColors();
			updPos();
			updSize();

			sliders[0].OnValueChanged = sliders[1].OnValueChanged = sliders[2].OnValueChanged =
				s => { changed = 1; };
			sliders[3].OnValueChanged = sliders[4].OnValueChanged = sliders[5].OnValueChanged =
				s => { changed = 2; };
		}

		private void buildColor(bool fromRGB)
		{
			if (fromRGB)
				Value = new Color(sliders[0].Value, sliders[1].Value, sliders[2].Value);
			else
				Value = Colors.FromHSL(sliders[3].Value, sliders[4].Value, sliders[5].Value);
			updColors();
			if (OnValueChanged != null) OnValueChanged(this);
			// Clearing the flag after the sliders are rewritten stops the colour from being
			// rebuilt on every later update.
			changed = 0;
		}

		protected override void update(JPointer pointer)
		{
			if (changed == 1) buildColor(true);
			else if (changed == 2) buildColor(false);
			base.update(pointer);
		}

		protected override void updPos()
		{
			base.updPos();
			var tl = Point2.Zero;
			var i = 0;
			var w = Width / 4f;
			var h = Height / 2;
			// HSL sliders sit on the top row and RGB sliders on the bottom, each in one of the
			// first three quarter-width columns; with Width 400 they start at x 0, 100 and 200,
			// and the preview at 300.
			sliders[i++].TopLeftRel = new Point2(tl.X, tl.Y + h);
			sliders[i++].TopLeftRel = new Point2((int)(tl.X + w), tl.Y + h);
			sliders[i++].TopLeftRel = new Point2((int)(tl.X + w * 2), tl.Y + h);
			sliders[i++].TopLeftRel = new Point2(tl.X, tl.Y);
			sliders[i++].TopLeftRel = new Point2((int)(tl.X + w), tl.Y);
			sliders[i++].TopLeftRel = new Point2((int)(tl.X + w * 2), tl.Y);
			preview.TopLeftRel = new Point2((int)(tl.X + w * 3), tl.Y);
		}

		protected override void updSize()
		{
			base.updSize();
			var i = 0;
			var w = (int)(Width / 4f);
			var h = Height / 2;
			for (i = 0; i < sliders.Length; i++)
			{
				sliders[i].Width = w;
				sliders[i].Height = h;
			}
			preview.Width = w;
			// The preview spans both rows in the fourth column.
			preview.Height = Height;
		}

		private void updColors()
		{
			int i = 0;

			//RGB colors
			sliders[i].Value = (float)Value.R / 255;
			// Each RGB slider shows its channel as a 0..1 fraction, so R 255 gives 1, and is
			// tinted with that channel alone.
			sliders[i++].Color = new Color((int)Value.R, 0, 0);
			sliders[i].Value = (float)Value.G / 255;
			sliders[i++].Color = new Color(0, (int)Value.G, 0);
			sliders[i].Value = (float)Value.B / 255;
			sliders[i++].Color = new Color(0, 0, (int)Value.B);

			//HSL 
			var h1 = Colors.GetHue(Value);
			var s1 = Colors.GetSaturation(Value);
			var l1 = Colors.GetBrightness(Value);

			sliders[i].Value = h1;
			// The hue slider is tinted with the pure hue at full saturation and lightness 0.5, the
			// saturation slider with the current hue and saturation, and the lightness slider with
			// saturation 0 at the current lightness.
			sliders[i++].Color = Colors.FromHSL(h1, 1, 0.5f);
			sliders[i].Value = Colors.GetSaturation(Value);
			sliders[i++].Color = Colors.FromHSL(h1, s1, 0.5f);
			sliders[i].Value = Colors.GetBrightness(Value);
			sliders[i++].Color = Colors.FromHSL(1, 0, l1);

			preview.Color = Value;
		}

		public object GetValue()
		{
			return Value;
		}

		public void SetValue(object Value)
		{
			if (Value is Color)
			{
				this.Value = (Color)Value;
			}
		}
	}
}
