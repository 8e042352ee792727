/*
 * Exercises the flow-graph editor. Preset boxes are made by type and wired port to port, and
 * asking an output for its value pulls values through the connected inputs. The tests cover type
 * checks on links, an input keeping a single link, a graph compiled into a delegate, and a browser
 * box that turns a source object's members into rows. They also cover saving and loading a view
 * with its links, and editing boxes with the mouse inside a UI page. The recursive all helper
 * flattens a control tree so that menu items nested at any depth can be found by their text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using prirotra.Interface;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class FlowTests
	{
		/// <summary>
		/// Gives the object browser one field, one property and one method with a parameter, the
		/// three member kinds whose menu texts are checked below.
		/// </summary>
		public class Target { public int Speed = 3; public string Name { get; set; } = "t"; public int Twice(int x) { return 2 * x; } }

		static FlowBox box(FlowBoxTypes t) { return FlowBox.CreatePreset(t); }

		/// <summary>
		/// Depth-first walk that yields each child before that child's own descendants, at every
		/// level, so items inside drop-down menus are reached too; the control passed in is not
		/// itself included.
		/// </summary>
		static IEnumerable<Control> all(Control c) { return c.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x))); }

		[Fact]
		public void PresetBoxesEvaluateThroughTheirPorts()
		{
			var a = box(FlowBoxTypes.VarInt) as MemberFlowBox;
			var b = box(FlowBoxTypes.VarDouble) as MemberFlowBox;
			var add = box(FlowBoxTypes.MathAdd);
			var gt = box(FlowBoxTypes.MathGreaterThan);
			var and = box(FlowBoxTypes.LogicalAnd);
			var not = box(FlowBoxTypes.LogicalNot);
			a.Value = 4;
			b.Value = 2.5;
			// The int variable refuses a double outright: setting 1.5 throws instead of storing 1.
			Assert.Throws<Exception>(() => a.Value = 1.5);
			var o = box(FlowBoxTypes.VarObject) as MemberFlowBox;
			o.Value = "any";
			Assert.Equal("any", o.Output.GetOutput());
			Assert.True(add.GetPort("A").Connect(a.Output));
			Assert.True(add.GetPort("B").Connect(b.Output));
			// The int 4 and the double 2.5 are added as doubles, giving 6.5.
			Assert.Equal(6.5, add.Output.GetOutput());

			// Only Greater is linked here, and the And already reads true with just A linked;
			// linking B to the Not, whose own input is unlinked, turns it false.
			Assert.True(gt.GetPort("Greater").Connect(add.Output));
			Assert.True(and.GetPort("A").Connect(gt.Output));
			Assert.Equal(true, and.Output.GetOutput());
			Assert.True(and.GetPort("B").Connect(not.Output));
			Assert.Equal(false, and.Output.GetOutput());

			// A bool output does not fit a number input; an input keeps one link, the newest.
			Assert.False(add.GetPort("A").Connect(gt.Output));
			Assert.True(gt.GetPort("Smaller").Connect(b.Output));
			Assert.True(gt.GetPort("Smaller").Connect(add.Output));
			Assert.Equal(1, gt.GetPort("Smaller").Connections);
			// b was linked into both the adder's B and Smaller; the replaced link is removed from
			// b's side as well, so only the adder link remains.
			Assert.Equal(1, b.Output.Connections);
			// The comparison is now 6.5 against 6.5, which is not greater.
			Assert.Equal(false, gt.Output.GetOutput());
		}

		[Fact]
		public void EventFlowBoxTurnsAGraphIntoADelegate()
		{
			// Port 0 stands for the delegate's double argument, and port 1 takes the graph result
			// that the delegate returns.
			var f = new EventFlowBox<Func<double, double>, double, double>("f", "", x => x);
			var mul = box(FlowBoxTypes.MathMultiply);
			var three = box(FlowBoxTypes.VarDouble) as MemberFlowBox;
			three.Value = 3d;
			Assert.True(mul.GetPort("A").Connect(f.GetPort(0)));
			Assert.True(mul.GetPort("B").Connect(three.Output));
			Assert.True(f.GetPort(1).Connect(mul.Output));
			// Each call feeds its argument through the multiply box: 7 * 3 = 21 and -2 * 3 = -6.
			Func<double, double> d = f.GenerateDelegate();
			Assert.Equal(21d, d(7));
			Assert.Equal(-6d, d(-2));
			// After a call the parameter port no longer holds the argument, so no value lingers in
			// the graph between calls.
			Assert.Null((f.GetPort(0) as ParameterFlowPort).ActiveObject);
		}

		[Fact]
		public void ObjectBrowserListsAndReadsMembers()
		{
			var target = new Target();
			// Its output hands back the same Target every time, which gives the browser an object
			// to list.
			var src = new FlowBox("Src", "", o => target, (FlowBox[])null, null);
			var browser = new ObjectBrowserFlowBox("");
			browser.ConnectInput(src.Output);
			Assert.True(browser.HasObject);
			// Items are keyed by their shown text: the member's type and name, with accessors or
			// parameters. ToDictionary would throw if two items shared a text.
			var items = all(browser).OfType<DropDownMenuControl>().ToDictionary(m => m.Text);
			Assert.Contains("Int32 Speed", items.Keys);
			Assert.Contains("String Name { get; set; }", items.Keys);
			Assert.Contains("Int32 Twice (Int32 x)", items.Keys);

			// Using an item adds a row for that member, and GetRow then finds the row by the bare
			// member name.
			items["Int32 Speed"].OnUse(Point2.Zero, null);
			items["Int32 Twice (Int32 x)"].OnUse(Point2.Zero, null);
			var speed = browser.GetRow("Speed") as MemberFlowBox;
			var twice = browser.GetRow("Twice") as MemberFlowBox;
			Assert.Equal(3, speed.Output.GetOutput());
			speed.Value = 8;
			// The Speed row writes through to the field of the live object.
			Assert.Equal(8, target.Speed);
			Assert.True(twice.GetPort("x").Connect(speed.Output));
			// Twice, called with the linked Speed of 8, returns 16.
			Assert.Equal(16, twice.Output.GetOutput());

			// Unlinked, the browser drops the rows of the object it had.
			browser.GetPort(0).BreakConnections();
			Assert.DoesNotContain(speed, browser);
			Assert.DoesNotContain(twice, browser);
		}

		[Fact]
		public void FlowViewSavesAndLoadsWithItsLinks()
		{
			// Each type the view holds is registered under a one-character key before anything is
			// saved or loaded.
			Savable.AddSavable('V', typeof(FlowView));
			Savable.AddSavable('B', typeof(FlowBox));
			Savable.AddSavable('M', typeof(MemberFlowBox));
			Savable.AddSavable('O', typeof(ObjectBrowserFlowBox));
			var view = new FlowView();
			// The view's alt menu, a child ahead of the boxes, is not saved.
			FlowBox.AddOperatorsToAltMenu(view);
			var v = box(FlowBoxTypes.VarInt);
			var add = box(FlowBoxTypes.MathAdd);
			var not = box(FlowBoxTypes.LogicalNot);
			view.Add(v, new Point2(10, 20));
			view.Add(add, new Point2(200, 40));
			view.Add(not);
			var vec = box(FlowBoxTypes.VarVector2) as MemberFlowBox;
			var browser = new ObjectBrowserFlowBox("");
			view.Add(vec);
			view.Add(browser);
			vec.Value = new Microsoft.Xna.Framework.Vector2(1.5f, 2);
			browser.ConnectInput(vec.Output);
			all(browser).OfType<DropDownMenuControl>().First(m => m.Text == "Single X").OnUse(Point2.Zero, null);
			// A Single output cannot feed the Not's bool input, so this link is refused; its
			// result is deliberately not asserted.
			browser.GetRow("X").Output.Connect(not.GetPort(0));
			Assert.Equal(0, not.GetPort(0).Connections);
			// X, which is 1.5 at this point, links into the adder's A.
			Assert.True(browser.GetRow("X").Output.Connect(add.GetPort("A")));
			add.CustomName = "sum";
			add.GetPort("B").Connect(v.Output);

			var stream = new MemoryStream();
			view.Save(new BinaryWriter(stream));
			stream.Position = 0;
			var loaded = Savable.Load(new BinaryReader(stream)) as FlowView;

			// The five boxes come back in the order they were added: variable, adder, Not, vector,
			// browser.
			Assert.Equal(5, loaded.ChildrenCount);
			var v2 = loaded[0] as MemberFlowBox;
			var add2 = loaded[1] as FlowBox;
			Assert.Equal(FlowBoxTypes.MathAdd, add2.PresetType);
			Assert.Equal("sum", add2.CustomName);
			Assert.Equal(new Point2(200, 40), add2.Position);
			var browser2 = loaded[4] as ObjectBrowserFlowBox;
			Assert.True(browser2.HasObject);
			// The browser comes back with its object and its X row, and the adder's links point at
			// the new instances rather than the saved ones.
			Assert.Same(browser2.GetRow("X").Output, add2.GetPort("A").GetConnectedPort(0));
			Assert.Same(v2.Output, add2.GetPort("B").GetConnectedPort(0));
			// The refused link to the Not is not recreated.
			Assert.Equal(0, (loaded[2] as FlowBox).GetPort(0).Connections);
			v2.Value = 5;
			(loaded[3] as MemberFlowBox).Value = new Microsoft.Xna.Framework.Vector2(4, 0);
			// 5 + 4 = 9: the reloaded browser reads X from the reloaded vector box, so the new
			// value 4 flows through to the sum.
			Assert.Equal(9d, add2.Output.GetOutput());
		}

		/// <summary>
		/// Presses the first button at from, moves toward to in four equal steps, and releases it
		/// there.
		/// </summary>
		static void drag(Point2 from, Point2 to)
		{
			Ui.Point(from);
			Ui.Button(1, true);
			for (int i = 1; i <= 4; i++)
				Ui.Point(from + (to - from) * i / 4);
			Ui.Button(1, false);
		}

		[Fact]
		public void FlowViewOpensInAGameAndEditsWithTheMouse()
		{
			using var page = new Ui.Page();
			var view = new FlowView { Size = new Point2(600, 400) };
			page.Add(view, new Point2(100, 50));
			var v = box(FlowBoxTypes.VarInt);
			var add = box(FlowBoxTypes.MathAdd);
			view.Add(v, new Point2(20, 20));
			view.Add(add, new Point2(300, 100));
			// The drags below read absolute positions, so frames run first to place the page and
			// its boxes.
			Ui.Step(2);
			drag(v.AbsPosition + new Point2(30, 5), v.AbsPosition + new Point2(80, 45));
			// Dragging the box body by (50, 40) moves it from (20, 20) to (70, 60).
			Assert.Equal(new Point2(70, 60), v.Position);
			// Dragging from the output's connection box onto an input's connection box makes the
			// link.
			drag(v.Output.ConnectionBox.AbsBounds.Center, add.GetPort("A").ConnectionBox.AbsBounds.Center);
			Assert.Same(v.Output, add.GetPort("A").GetConnectedPort(0));
			// Deleting the variable breaks its link into the adder.
			view.Remove(v);
			Assert.Equal(0, add.GetPort("A").Connections);
		}
	}
}
