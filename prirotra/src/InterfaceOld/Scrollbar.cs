/*
 * Vertical scrollbar whose Value runs from 0 to 1 and places a draggable bar inside the track.
 * Pressing the bar starts a drag, which the bar's own update handler follows until the left button
 * is released. Clicking the track jumps Value to the click's fraction of the height and then
 * starts the same drag. The mouse wheel steps Value while the pointer is over the scrollbar or its
 * parent, and every real change moves the bar and fires OnValueChanged.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;

namespace prirotra.InterfaceOld
{
	public class Scrollbar : TexElement
	{
		public static string DefaultBarPath = "Common/Interface/scrollbar1";
		public static string DefaultBGPath = "Common/Interface/scrollbg1";
		private const float maxBarHeight = 0.4f;

		public bool HoverMouseScroll { get; set; }
		public float MouseScrollValue { get; set; }

		public override int Width
		{
			get { return base.Width; }
			set
			{
				base.Width = value;
				bar.Width = value;
			}
		}

		public override int Height
		{
			get { return base.Height; }
			set
			{
				base.Height = value;
				// The bar takes 40% of the track, capped at barHOrg: a 300 high track gives a 120
				// bar, a 600 high one 186.
				bar.Height = (int)System.Math.Min(Height * maxBarHeight, barHOrg);
				bar.TopRel = (int)(val * (Height - bar.Height));
			}
		}

		private TexElement bar;
		public ElementEvent OnValueChanged; //Called if the value changed
		private bool scrolling;
		private int scrollStart = -1;
		private int lastY = -1;
		private int barHOrg = 186;

		private float val;

		public float Value
		{
			get { return val; }
			set
			{
				var v = MathHelper.Clamp(value, 0, 1);
				if (val != v)
				{
					val = v;
					bar.TopRel = (int)(val * (Height - bar.Height));
					if (OnValueChanged != null) OnValueChanged(this);
				}
			}
		}

		public Scrollbar()
		{
			TexturePath = DefaultBarPath;

			bar = new TexElement();
			bar.TexturePath = DefaultBGPath;
			Add(bar);
			bar.OnLeftClickHandler += onBarClick;
			bar.OnUpdate += onBarUpd;
			bar.IsClickstopper = true;

			bar.Height = barHOrg;
			bar.Width = 31;
			Width = 31;
			Height = 300;

			IsClickstopper = true;
			OnLeftClickHandler += onClick;

			HoverMouseScroll = true;
			MouseScrollValue = 0.25f;
		}

		protected override void update(JPointer pointer)
		{
			if (HoverMouseScroll && Input.GameIsActive)
			{
				if ((Parent != null && Parent.MouseOver) || MouseOver)
				{
					if (Input.KeyPressed(MouseKeys.ScrollUp)) Value -= MouseScrollValue;
					else if (Input.KeyPressed(MouseKeys.ScrollDown)) Value += MouseScrollValue;
				}
			}
			base.update(pointer);
		}

		private void onBarClick(JElement e, JPointer pointer)
		{
			scrolling = true;
			// The grab offset within the bar is kept so the bar does not jump to the pointer while
			// dragging.
			scrollStart = Input.MousePos.Y - bar.TopLeftRel.Y;
			lastY = Input.MousePos.Y;
			pointer.Eaten = true;
		}

		private void onBarUpd(JElement e, JPointer pointer)
		{
			if (scrolling)
			{
				if (Input.KeyReleased(MouseKeys.Left))
				{
					scrolling = false;
					return;
				}
				if (Input.MousePos.Y != lastY)
				{
					lastY = Input.MousePos.Y;
					// Maps the bar's new top onto its free travel: track 300, bar 120, top 90
					// gives 90/180 = 0.5.
					Value = (float)(lastY - scrollStart) / (float)(Height - bar.Height);
				}
			}
		}

		private void onClick(JElement e, JPointer pointer)
		{
			Value = (float)(Input.MousePos.Y - TopLeftAbs.Y) / (float)Height;
			onBarClick(bar, pointer);
		}
	}
}
