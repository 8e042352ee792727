/*
 * Compiles C# at run time with Compiler and checks what comes back. CreateFunction builds a static
 * method from a body and a parameter list, and throws on compile errors. ExecuteCode compiles a
 * whole type and calls the named method with the given arguments; on failure it returns null and
 * puts the errors in the out string. A second test plots three columns in a GraphBitmap and reads
 * back pixels.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class PlatformTests
	{
		[Fact]
		public void CompilerRunsCSharpGivenAtRunTime()
		{
			MethodInfo sum = Compiler.CreateFunction("return a + b;", "int a, int b");
			// Called with a null target, so the method built is static.
			Assert.Equal(5, sum.Invoke(null, new object[] { 2, 3 }));

			string errors;
			var code = "using System.Collections.Generic; namespace N { public class C { public int Count(int n) { var l = new Stack<int>(); for (int i = 0; i < n; i++) l.Push(i); return l.Count; } } }";
			// The trailing 4 is passed to Count as n.
			Assert.Equal(4, Compiler.ExecuteCode(code, "N", "C", "Count", false, false, out errors, 4));
			Assert.Null(errors);

			// The undeclared x gives a null result and an errors string that names the line and
			// the symbol.
			Assert.Null(Compiler.ExecuteCode("namespace N { class C { int F() { return x; } } }", "N", "C", "F", false, false, out errors));
			Assert.Contains("Line 1,", errors);
			Assert.Contains("'x'", errors);
			var thrown = Assert.Throws<Exception>(() => Compiler.CreateFunction("return a +;", "int a"));
			Assert.StartsWith("Compiler Errors", thrown.Message);
		}

		[Fact]
		public void GraphBitmapHoldsThePlottedColumns()
		{
			var graph = new GraphBitmap(3, 10);
			graph.Write(0.5f, Color.Red);
			graph.Update();
			graph.Write(2, Color.Lime);
			graph.Write(8, Color.White);
			graph.Update();

			Func<int, int, int> px = (x, y) => graph.Bitmap.GetPixel(x, y).ToArgb();
			// Column 0: black above the marker, the marker averaged with the carried black, red bar below.
			Assert.Equal(Color.Black.ToSystemColor().ToArgb(), px(0, 4));
			Assert.Equal(new Color(127, 0, 0).ToSystemColor().ToArgb(), px(0, 5));
			Assert.Equal(Color.Red.ToSystemColor().ToArgb(), px(0, 9));
			// Column 1: the white marker stays, the green bar starts under its marker.
			Assert.Equal(Color.White.ToSystemColor().ToArgb(), px(1, 2));
			Assert.Equal(Color.Black.ToSystemColor().ToArgb(), px(1, 7));
			Assert.Equal(Color.Lime.ToSystemColor().ToArgb(), px(1, 9));
			// Column 2 was never written, so its pixels stay at ARGB 0.
			Assert.Equal(0, px(2, 9));
		}
	}
}
