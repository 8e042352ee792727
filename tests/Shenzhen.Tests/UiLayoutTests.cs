/*
 * Layout tests for prirotra.Interface controls. Add places each child against the panel's edges or
 * beside the last child, with 4 pixels of padding and gap. Anchors move or resize children when
 * the panel grows, and AutoSize fits all pages' children. Focus moves into nested panels and
 * leaves cleared or hidden ones. Named submenu pages change which children the panel enumerates,
 * and drop-down items stack in the menu's direction.
 */
using prirotra.Interface;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class UiLayoutTests
	{
		[Fact]
		public void AddPlacesControlsByLayoutMode()
		{
			// Default buttons measure 150×30, as the TopRight and BottomRight positions below
			// show.
			var p = Control.CreatePanel(400, 300);
			var a = Control.CreateButton("A");
			p.Add(a, LayoutPositioning.TopLeft);
			var b = Control.CreateButton("B");
			p.Add(b, LayoutPositioning.RightOfLast);
			Assert.Equal(new Point2(4, 4), a.Position);
			Assert.Equal(a.Right + 4, b.Left);
			Assert.Equal(a.Top, b.Top);

			var c = Control.CreateButton("C", null, 60);
			p.Add(c, LayoutPositioning.LeftOfLast);
			Assert.Equal(b.Left - 4, c.Right);
			var d = Control.CreateButton("D");
			p.Add(d, LayoutPositioning.NewRowBelowLastLeft, 10, 5);
			// The 10 and 5 offsets add to the left padding and to c.Bottom plus the gap.
			Assert.Equal(new Point2(4 + 10, c.Bottom + 4 + 5), d.Position);
			var e = Control.CreateButton("E");
			p.Add(e, LayoutPositioning.BelowLast);
			Assert.Equal(new Point2(d.Left, d.Bottom + 4), e.Position);

			var tr = Control.CreateButton("TR");
			p.Add(tr, LayoutPositioning.TopRight);
			Assert.Equal(new Point2(400 - 4 - 150, 4), tr.Position);
			var br = Control.CreateButton("BR");
			p.Add(br, LayoutPositioning.BottomRight);
			// 400 − 4 padding − 150 width = 246, and 300 − 4 − 30 = 266.
			Assert.Equal(new Point2(246, 300 - 4 - 30), br.Position);
			var mid = Control.CreatePanel(100, 50);
			p.Add(mid, LayoutPositioning.Center);
			// Centred: (400 − 100)/2 = 150 and (300 − 50)/2 = 125.
			Assert.Equal(new Point2(150, 125), mid.Position);
			var label = Control.CreateButton("L");
			p.Add(label, LayoutPositioning.Center);

			// Anchors: NE follows the right edge, SE both edges, a centred panel (resizes) grows,
			// a centred button (AnchorResizes false) stays centred, NW stays put.
			p.Size = new Point2(500, 340);
			// Right-anchored x: 500 − 4 − 150 = 346; bottom-anchored y: 340 − 4 − 30 = 306.
			Assert.Equal(new Point2(346, 4), tr.Position);
			Assert.Equal(new Point2(346, 306), br.Position);
			Assert.Equal(new Point2(150, 125), mid.Position);
			// The panel's growth of 100×40 is added to the centred panel's size, while its
			// position stays.
			Assert.Equal(new Point2(200, 90), mid.Size);
			// The 150-wide button recentres at (500 − 150)/2 = 175, 50 to the right of its earlier
			// 125.
			Assert.Equal(125 + 50, label.Left);
			Assert.Equal(new Point2(4, 4), a.Position);
		}

		[Fact]
		public void AutoSizeFitsChildrenWithPadding()
		{
			var p = Control.CreatePanel(10, 10);
			p.Add(Control.CreateButton("A"), LayoutPositioning.TopLeft);
			p.Add(Control.CreateButton("B"), LayoutPositioning.RightOfLast);
			p.Add(Control.CreateButton("C", null, 40, 60), LayoutPositioning.NewRowBelowLastLeft);
			p.AutoSize();
			// Two 150-wide buttons side by side and C's 60-pixel row below, with 4 pixels at every
			// edge and between them.
			Assert.Equal(new Point2(4 + 150 + 4 + 150 + 4, 4 + 30 + 4 + 60 + 4), p.Size);
			// A keyed page's controls count too, its first one included.
			p.Add("more", Control.CreateButton("D", null, 400, 20), LayoutPositioning.TopLeft);
			p.AutoSize();
			// D is 400 wide, so the width becomes 4 + 400 + 4 = 408.
			Assert.Equal(4 + 400 + 4, p.Width);
			// The default page still counts, past its first control.
			Assert.Equal(4 + 30 + 4 + 60 + 4, p.Height);
		}

		[Fact]
		public void FocusReachesIntoAddedPanelsAndLeavesClearedOnes()
		{
			var p = Control.CreatePanel();
			var inner = Control.CreatePanel(200, 100);
			var b = Control.CreateButton("B", (pt, s) => { });
			inner.Add(b, LayoutPositioning.TopLeft);
			p.Add(inner, LayoutPositioning.TopLeft);
			p.Focus();
			// Focusing the outer panel reaches b inside the nested panel.
			Assert.True(b.Focused);
			p.RemoveAllChildren();
			Assert.False(b.Focused);

			// Hiding the focused control's panel hands focus to a control still shown.
			var hidden = Control.CreatePanel(200, 100);
			var d = Control.CreateButton("D", (pt, s) => { });
			var shown = Control.CreateButton("C", (pt, s) => { });
			hidden.Add(d, LayoutPositioning.TopLeft);
			p.Add(hidden, LayoutPositioning.TopLeft);
			p.Add(shown, LayoutPositioning.RightOfLast);
			d.Focus();
			hidden.Visible = false;
			p.Update();
			// The Update after hiding moves focus from d to the still-shown button.
			Assert.True(shown.Focused);
		}

		[Fact]
		public void NamedSubmenusShowAndGoBack()
		{
			var p = Control.CreatePanel();
			var main = Control.CreateButton("Main", (pt, s) => { });
			var opt = Control.CreateButton("Option", (pt, s) => { });
			p.Add(main, LayoutPositioning.TopLeft);
			p.Add("options", opt, LayoutPositioning.TopLeft);
			// Enumerating the panel yields only the current page, so opt on "options" is absent.
			Assert.Equal(new Control[] { main }, p);
			// A clone shows its own copies and leaves the original's pages alone.
			var clone = p.Clone();
			Assert.Equal(new Control[] { main }, p);
			Assert.NotSame(main, Assert.Single(clone));

			p.MoveToMenu("options");
			Assert.Equal(new Control[] { opt }, p);
			Assert.Equal("options", p.CurrentSubmenu);
			Assert.True(opt.Focused);
			// Going back from opt returns the panel to its first page and focuses main.
			opt.MenuMoveBack();
			Assert.Equal(new Control[] { main }, p);
			Assert.True(main.Focused);

			// A page that is another control returns to its MenuParent's page.
			var page = Control.CreatePanel();
			page.MenuParent = p;
			page.MenuParentSubmenu = "options";
			Assert.True(page.MenuMoveBack());
			Assert.Equal(new Control[] { opt }, p);
			// An unknown page name throws, and so does a panel with no such page.
			Assert.ThrowsAny<System.Exception>(() => p.MoveToMenu("nothing"));
			Assert.ThrowsAny<System.Exception>(() => page.MoveToMenu("options"));
		}

		[Fact]
		public void DropDownItemsStackInTheMenuDirection()
		{
			foreach (var type in new[] { DropDownMenuType.Vertical, DropDownMenuType.Horizontal })
			{
				var menu = new DropDownMenuControl("File", null, type);
				var a = menu.AddMenu("Open");
				var b = menu.AddMenu("Save");
				// Vertical menus place each item below the previous one, horizontal ones to its
				// right, with the 4-pixel gap either way.
				if (type == DropDownMenuType.Vertical)
					Assert.Equal(new Point2(a.Left, a.Bottom + 4), b.Position);
				else
					Assert.Equal(new Point2(a.Right + 4, a.Top), b.Position);
			}
		}
	}
}
