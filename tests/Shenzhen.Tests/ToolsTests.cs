/*
 * Unit tests for the prirotra.Tools helpers, each checking results worked out from its inputs. A
 * savable type registered under a character ID round-trips through a stream. The debounced
 * scheduler fires after a quiet gap, or at its maximum when calls keep coming. Colour, maths,
 * direction, looping, reflection, random, text, enum and collection helpers are also covered.
 * ToolsDeviceTests shares the DeviceFixture through the "Device" collection: it draws on its
 * graphics device, reads the pixels back and measures text with a loaded font.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class ToolsTests
	{
		/// <summary>
		/// Save writes the type's ID with WriteID and then V, and GetConstructor's reader reads one
		/// Int32, so the fields must be written and read in the same order.
		/// </summary>
		class Saved : ISavable
		{
			public int V;
			public static ISavableCtor GetConstructor() => r => new Saved { V = r.ReadInt32() };
			public void Save(BinaryWriter w) { this.WriteID(w); w.Write(V); }
		}

		[Fact]
		public void SavableRoundTripsRegisteredTypes()
		{
			// Registers Saved under '§' so that Load can turn the ID back into Saved's
			// constructor; both loads below depend on this.
			Savable.AddSavable('§', typeof(Saved));
			var ms = new MemoryStream();
			new Saved { V = 42 }.Save(new BinaryWriter(ms));
			ms.Position = 0;
			Assert.Equal(42, ((Saved)Savable.Load(new BinaryReader(ms))).V);
			// '?' is never registered, so a stream holding only that ID fails with the
			// missing-constructor message.
			Assert.Contains("No constructor with ID", Assert.ThrowsAny<Exception>(() => Savable.Load(new BinaryReader(new MemoryStream(new byte[] { (byte)'?' })))).Message);
		}

		[Fact]
		public void EventSchedulerWaitsForQuietButNotPastItsMaximum()
		{
			int runs = 0;
			// A maximum of 0 means no maximum.
			var quiet = new EventScheduler(() => runs++, TimeSpan.FromMilliseconds(100), TimeSpan.Zero);
			quiet.Call();
			// The 100 ms quiet period has not passed yet, so this Update does not fire.
			Assert.False(quiet.Update());
			var ev = new EventScheduler(() => runs++, TimeSpan.FromMilliseconds(100), TimeSpan.FromMilliseconds(300));
			ev.Call();
			Assert.False(ev.Update());
			// 150 ms without a Call is longer than the 100 ms quiet period, so the next Update
			// fires once.
			Thread.Sleep(150);
			Assert.True(ev.Update());
			Assert.Equal(1, runs);

			// A Call every 30 ms never leaves 100 ms of quiet, so only the 300 ms maximum can fire
			// it; the 290–1000 ms window allows for sleep jitter.
			var sw = Stopwatch.StartNew();
			bool fired = false;
			while (!fired && sw.ElapsedMilliseconds < 1500)
			{
				ev.Call();
				Thread.Sleep(30);
				fired = ev.Update();
			}
			Assert.True(fired && sw.ElapsedMilliseconds >= 290 && sw.ElapsedMilliseconds < 1000, sw.ElapsedMilliseconds + " ms");
			Assert.Equal(2, runs);
		}

		[Fact]
		public void ColorTools()
		{
			Assert.Equal(new Color(255, 0, 0), Colors.FromHSL(0, 1, 0.5f));
			// Three-digit hex doubles each digit: F gives 0xFF = 255, 8 gives 0x88 = 136 and 0
			// gives 0.
			Assert.Equal(new Color(255, 136, 0), Colors.FromHex("#F80"));
			Assert.Equal(new Color(255, 128, 0), Colors.FromHex("FF8000"));
			Assert.Equal("#F80", new Color(255, 128, 0).ToHex16());
			// The text colour code read by the glyph text engine: "&RRGGBB".
			Assert.Equal("&FF8000", new Color(255, 128, 0).ToHex32());
			// 4294967295 is 0xFFFFFFFF, with all four channels at 255.
			Assert.Equal(4294967295L, Color.White.GetArgb());
			// 0x80FF0000 gives alpha 0x80 = 128 and red 0xFF, with green and blue at 0.
			Assert.Equal(new Color(255, 0, 0, 128), Colors.FromARGB(0x80FF0000));
			// Hue 60 × (G − B) / (max − min) = 60 × 128/255 ≈ 30.1, compared at zero decimal
			// places.
			Assert.Equal(30f, new Color(255, 128, 0).GetHue(), 0);
			// Each RGB channel is clamped to [50,150]: 10 becomes 50, 200 becomes 150 and 150 is
			// unchanged, while alpha 128 is left alone.
			Assert.Equal(new Color(50, 150, 150, 128), Colors.Clamp(new Color(10, 200, 150, 128), 50, 150));

			var c = new Color(255, 128, 0);
			c.SetHue(120);
			Assert.Equal(new Color(0, 255, 0), c);
			c.SetBrightness(0.25f);
			Assert.Equal(new Color(0, 127, 0), c);
			c.SetARGB(0x80FF0000);
			Assert.Equal(new Color(255, 0, 0, 128), c);

			// ColorX keeps straight channels and premultiplies them all by alpha.
			var x = new ColorX(200, 100, 50, 128);
			x.G = 200;
			// The straight channels (200,200,50) times 128/255 give about (100.4, 100.4, 25.1), so
			// R and G match once G is set.
			Assert.Equal(new Color(100, 100, 25, 128), (Color)x);
			Assert.Equal((Color)x, (Color)(x * 1));
		}

		[Fact]
		public void MathsAndDirections()
		{
			// The result stays in [0,5) for a negative input, where C#'s % would give -1.
			Assert.Equal(4, Maths.Mod(-1, 5));
			// 3π wraps to either π or -π, so only the magnitude is checked.
			Assert.Equal(Math.PI, Math.Abs(Maths.WrapAngle(3 * MathF.PI)), 4);
			int[] f = { 4, 6 };
			// 4/6 is reduced in place to 2/3, both parts divided by 2.
			Maths.LowestFraction(ref f);
			Assert.Equal(new[] { 2, 3 }, f);
			// Shooter at the origin with speed 5, target at (10,0) moving (0,3): 25t² = 100 + 9t²
			// gives t = 2.5 and a meeting point of (10,7.5), whose direction is (0.8,0.6).
			var aim = Maths.AimMovingTarget(Vector2.Zero, 5, new Vector2(10, 0), new Vector2(0, 3));
			Assert.True(Vector2.Distance(new Vector2(0.8f, 0.6f), aim) < 1e-4f);
			// A step longer than the distance lands on the target.
			Assert.Equal(new Vector2(0, 3), Maths.Follow(Vector2.Zero, new Vector2(0, 3), 5));
			Assert.Equal(new Vector3(0, 0, 3), Maths.Follow3D(Vector3.Zero, new Vector3(0, 0, 3), 5));
			Assert.Equal(MathF.PI / 2, (float)Line.RotationRadians(Vector2.Zero, new Vector2(0, 4)), 4);
			Assert.Equal(MathF.PI, (float)Line.RotationRadians(Vector2.Zero, new Vector2(-4, 0)), 4);
			Assert.Equal(new Vector2(2, 1), new SimpleLine(Vector2.Zero, new Vector2(4, 2), false, true).CenterPoint);
			var spline = new float[3];
			// The control points lie on a line, so the curve runs from (0 + 4·6 + 12)/6 = 6 to (6
			// + 4·12 + 18)/6 = 12, with 9 halfway.
			Maths.CalculateCubicBSpline(0, 6, 12, 18, 2, ref spline);
			Assert.Equal(new[] { 6f, 9f, 12f }, spline);

			Assert.Equal(Direction.NorthWest, Directions.Rotate(Direction.East, -135));
			// Positive y counts as south here, so (1,0.5) gives SouthEast.
			Assert.Equal(Direction.SouthEast, Directions.FromVector(new Vector2(1, 0.5f)));
			Assert.Equal(Direction.West, Directions.Invert(Direction.East));
			// |4 − 1| + |−3 − 1| = 3 + 4 = 7.
			Assert.Equal(7f, Vectors.Manhattan(new Vector2(1, 1), new Vector2(4, -3)));
			// The expected step is 0.15 of the 10-unit gap.
			Assert.Equal(new Vector2(1.5f, 0), Vectors.Inertia(Vector2.Zero, new Vector2(10, 0)));
			Assert.Equal(new Vector2(2, -3), new Vector2(2, 3).InvertY());
		}

		[Fact]
		public void LoopingOrders()
		{
			var cells = new List<(int, int)>();
			Looping.Diagonal(2, 2, (x, y, i) => { cells.Add((x, y)); return false; });
			// In the 2×2 grid each row is walked right to left, starting with row 0.
			Assert.Equal(new[] { (1, 0), (0, 0), (1, 1), (0, 1) }, cells);
			cells.Clear();
			// Offset form: x from 5 and y from 1, two of each, visited in the same right-to-left
			// order.
			Looping.Diagonal(5, 7, 1, 3, (x, y, i) => { cells.Add((x, y)); return false; });
			Assert.Equal(new[] { (6, 1), (5, 1), (6, 2), (5, 2) }, cells);

			var order = new List<int>();
			Looping.forMid(0, 4, order.Add);
			// The middle index 2 comes first, then alternately one below and one above: 1, 3, then
			// 0.
			Assert.Equal(new[] { 2, 1, 3, 0 }, order);
			order.Clear();
			Looping.forMid(2, 7, order.Add);
			// For 2..6 (7 excluded) the middle is 4, followed by 3, 5, 2 and 6.
			Assert.Equal(new[] { 4, 3, 5, 2, 6 }, order);

			var flood = new List<Point2>();
			Looping.forMidD(new Point2(0, 0), new Point2(3, 3), (p, i) => { flood.Add(p); return false; });
			Assert.Equal(new Point2(1, 1), flood[0]);
			// Starting at the centre (1,1), the nine cells each appear once: the set and the list
			// have equal counts.
			Assert.Equal(9, new HashSet<Point2>(flood).Count);
			Assert.Equal(9, flood.Count);
			var shells = new List<Point3>();
			Looping.forMidC(new Point3(4, 4, 4), new Point3(5, 5, 6), (p, i) => { shells.Add(p); return false; });
			Looping.forMidS(new Point3(4, 4, 4), new Point3(5, 5, 5), (p, i) => { shells.Add(p); return false; });
			// The cube's z runs 4..5 and yields (4,4,5) before (4,4,4); the single-cell shell then
			// adds (4,4,4).
			Assert.Equal(new[] { new Point3(4, 4, 5), new Point3(4, 4, 4), new Point3(4, 4, 4) }, shells);

			var step = new Looping.Stepper3(new Point3(1, 1, 0), new Point3(3, 3, 1));
			step.Step();
			step.Step();
			// With x spanning 1..2, the two steps from (1,1,0) reach (2,1,0) and then wrap x onto
			// the next y, giving (1,2,0).
			Assert.Equal(new Point3(1, 2, 0), step.Value);
		}

		[Fact]
		public void ReflectionAndDelegateHelpers()
		{
			Func<int, int> same = x => x;
			Assert.Equal(typeof(int), same.GetReturnType());
			Assert.Single(same.GetParameters());
			Assert.True(typeof(float).IsNumericType());
			Assert.False(typeof(string).IsNumericType());
			Assert.True(same.Matches(typeof(Math)));
			Assert.Equal(7, same.Cast<Converter<int, int>>()(7));
			Assert.Equal(typeof(int), typeof(List<int>).GetProperty("Count").GetUnderlyingType());
			Assert.Equal("Int32 Count { get; }", typeof(List<int>).GetProperty("Count").GetDeclerationName());
		}

		[Fact]
		public void RandomSourcesStayInRangeAndRepeatFromTheirSeed()
		{
			var a = new RandomFlux(7);
			var b = new RandomFlux(7);
			float last = a.NextFloat(0, 100, 5);
			// a and b share seed 7, so b must return every value a does.
			b.NextFloat(0, 100, 5);
			for (int i = 0; i < 2000; i++)
			{
				float v = a.NextFloat(0, 100, 5);
				Assert.Equal(v, b.NextFloat(0, 100, 5));
				Assert.InRange(v, 0, 100);
				// Neighbouring values may differ by at most 20, with 0.001 allowed for float
				// error.
				Assert.True(Math.Abs(v - last) <= 20.001f);
				last = v;
			}
			// Flux ints include their maximum.
			var hits = new HashSet<int>();
			for (int i = 0; i < 200; i++)
				hits.Add(a.Next(1, 4, 1));
			// Draws from 1 to 4 include the maximum, and 200 of them must hit all four values.
			Assert.Equal(new HashSet<int> { 1, 2, 3, 4 }, hits);

			var weighted = new WeightedList<string> { { "never", 0 }, { "often", 3 }, { "rare", 1 } };
			var counts = new Dictionary<string, int> { { "never", 0 }, { "often", 0 }, { "rare", 0 } };
			for (int i = 0; i < 4000; i++)
				counts[weighted.RandomElement()]++;
			Assert.Equal(0, counts["never"]);
			// Weights 0, 3 and 1: "often" should take 3/4 of 4000 draws, 3000 ± 300, and the
			// zero-weight item none.
			Assert.InRange(counts["often"], 2700, 3300);

			for (int i = 0; i < 200; i++)
			{
				// Int excludes its upper bound, so only 3 or 4; Float is checked inclusively.
				Assert.InRange(Rnd.Int(3, 5), 3, 4);
				Assert.InRange(Rnd.Float(2, 3), 2, 3);
			}
		}

		[Fact]
		public void TextEnumAndCollectionHelpers()
		{
			// Only the last two rows are kept; a text with fewer rows comes back whole.
			Assert.Equal("c\nd", Strings.CutRows("a\nb\nc\nd", 2));
			Assert.Equal("a", Strings.CutRows("a", 2));
			Assert.Equal("1280x720", Strings.ScreenResolution(1280, 720));
			Assert.Matches("^[A-Z][a-z]+$", Strings.RandomName());

			Assert.Equal("Borderless Window", WindowMode.BorderlessWindow.GetDescription());
			Assert.Equal("Scale", Enums.GetDescription(ScalingMode.Scale));
			Enums.GetCleanFlagInfo(typeof(Direction), out int[] values, out object[] names);
			Assert.Equal(new[] { 1, 2, 4, 8 }, values);
			// Only the single-bit values 1, 2, 4 and 8 are returned; combinations such as
			// NorthWest are left out.
			Assert.Equal(new object[] { "North", "South", "East", "West" }, names);

			float[] arr = { 1, 2 };
			Collections.ResizeSet(ref arr, 4, 9);
			// Growing pads the new slots with 9; shrinking keeps only the first items.
			Assert.Equal(new float[] { 1, 2, 9, 9 }, arr);
			Collections.ResizeSet(ref arr, 1, 9);
			Assert.Equal(new float[] { 1 }, arr);
			Assert.False(Collections.HasItems(new int[0]));
			Assert.True(Collections.HasItems(arr));

			var ms = new MemoryStream();
			// -3 and 70000 check that a signed value and one beyond 16 bits both survive the round
			// trip.
			new BinaryWriter(ms).Write(new Point2(-3, 70000));
			ms.Position = 0;
			Assert.Equal(new Point2(-3, 70000), new BinaryReader(ms).ReadPoint2());
		}
	}

	[Collection("Device")]
	public class ToolsDeviceTests
	{
		readonly DeviceFixture f;

		public ToolsDeviceTests(DeviceFixture fixture)
		{
			f = fixture;
		}

		[Fact]
		public void VertexPosition2FeedsThePositionOnly()
		{
			var effect = new BasicEffect(f.Device) { DiffuseColor = Vector3.One };
			// The quad covers clip-space x from -1 to 0 over the full height: the left half of the
			// 8×8 target.
			var quad = new[] { new VertexPosition2(new Vector2(-1, -1)), new VertexPosition2(new Vector2(0, -1)), new VertexPosition2(new Vector2(-1, 1)), new VertexPosition2(new Vector2(0, 1)) };
			var px = f.Draw(8, 8, () =>
			{
				// CullNone keeps the strip's winding from dropping either triangle.
				f.Device.RasterizerState = RasterizerState.CullNone;
				effect.CurrentTechnique.Passes[0].Apply();
				f.Device.DrawUserPrimitives(PrimitiveType.TriangleStrip, quad, 0, 2);
			});
			// Row 4, column 1 lies in the drawn half and is white from DiffuseColor; column 6 lies
			// outside it and is expected black.
			Assert.Equal(Color.White, px[4 * 8 + 1]);
			Assert.Equal(Color.Black, px[4 * 8 + 6]);
		}

		[Fact]
		public void TextIsWrappedAndHitByTheFontsMeasures()
		{
			var font = f.Game.Content.Load<SpriteFont>("Fonts/default");
			var sb = new StringBuilder();
			// The box is one pixel narrower than "one two three", so "three" wraps to the next
			// line; the newline before "five" is kept.
			Strings.WrapWord("one two three four\nfive", sb, font, new Rectangle(0, 0, (int)font.MeasureString("one two three").X - 1, 100), 1f);
			Assert.Equal("one two\nthree four\nfive", sb.ToString());

			float c = font.MeasureString("c").X, h = font.LineSpacing;
			// The point lies 0.9 character widths across and 1.5 line heights down, inside row 1
			// ("cd") at column 1; with true the index is 4, while with false the same point gives
			// 3.
			Assert.Equal(4, Strings.CursorIndex("ab\ncd", font, new Vector2(c * 0.9f, h * 1.5f), h, c, true, out int row, out int col, out string line));
			Assert.Equal((1, 1, "cd"), (row, col, line));
			Assert.Equal(3, Strings.CursorIndex("ab\ncd", font, new Vector2(c * 0.9f, h * 1.5f), h, c, false, out row, out col, out line));
			// A point above and to the right of the text maps to index 2, the end of the first
			// row.
			Assert.Equal(2, Strings.CursorIndex("ab\ncd", font, new Vector2(500, -5), h, c, true, out row, out col, out line));
		}
	}
}
