using System;
using System.Linq;
using Microsoft.Xna.Framework;
using prirotra;
using prirotra.InterfaceOld;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class LegacyWidgetTests
	{
		static JElement box(int w, int h) { return new ColoredElement { Width = w, Height = h }; }

		[Fact]
		public void ArrangedBoxStacksItsChildren()
		{
			var b = new ArrangedBox { Arrangement = JElement.ArrangementType.SimpleVertical, Padding = 2, BorderPadding = 5, TopLeftRel = new Point2(100, 50) };
			b.Add(box(30, 10));
			b.Add(box(40, 20));
			Assert.Equal(new Point2(105, 67), b.Children[1].TopLeftAbs);
			Assert.Equal(new Point2(40, 37), new Point2(b.Width, b.Height));
		}

		[Fact]
		public void AmountBarFillsAndLabelsItsAmount()
		{
			var bar = new AmountBar { Width = 200, Height = 20, Labeling = AmountBar.LabelType.Fraction, TextMid = "HP" };
			bar.Full = 120;
			bar.Amount = 30;
			Assert.Equal(50, bar.Children[0].Width);
			Assert.Equal("HP 30 / 120", ((TextElement)bar.Children[1]).Text);
		}

		[Fact]
		public void ButtonToggleFlipsItsWatch()
		{
			Button.Initialize("Software/prirotra-tests/Buttons");
			var watch = Ward.Watch("Options.Sound", true);
			var toggle = new ButtonToggle(watch);
			Assert.Equal("Sound: true", toggle.Children.OfType<Label>().Last().Text);
			toggle.OnUse();
			Assert.False(watch.Value);
			Assert.Equal("Sound: false", toggle.Children.OfType<Label>().Last().Text);
		}

		[Fact]
		public void SliderRGBSetsItsSixSliders()
		{
			var type = typeof(JElement).Assembly.GetType("prirotra.InterfaceOld.SliderRGB");
			var picker = (JElement)Activator.CreateInstance(type, true);
			type.GetProperty("Value").SetValue(picker, new Color(255, 0, 0));
			var values = picker.Children.OfType<Slider>().Select(s => Math.Round(s.Value, 3)).ToArray();
			Assert.Equal(new[] { 1d, 0, 0, 0, 1, 0.5 }, values);
		}
	}
}
