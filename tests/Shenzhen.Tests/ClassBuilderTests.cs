using System;
using System.Reflection.Emit;
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public interface IHasX
	{
		int X { get; set; }
	}

	public class ClassBuilderTests
	{
		[Fact]
		public void BuildsATypeWithAPropertyAndARawILMethod()
		{
			var cb = new ClassBuilder { Name = "BuiltByTest", Properties = new[] { new PropertyDefinition("X", typeof(int)) }, Interfaces = new[] { typeof(IHasX) } };
			cb.Build();
			// int Abs(int a): ldarg.1; ldc.i4.0; bge.s +3; ldarg.1; neg; ret; ldarg.1; ret
			ClassBuilder.DefineMethod(cb.TypeBuilder, "Abs", new byte[] { 0x03, 0x16, 0x2F, 0x03, 0x03, 0x65, 0x2A, 0x03, 0x2A }, typeof(int), typeof(int));
			// int Cores(): 1 + Environment.ProcessorCount + 2 + 3, a call through a metadata token.
			byte[] t = BitConverter.GetBytes(((ModuleBuilder)cb.TypeBuilder.Module).GetMethodMetadataToken(typeof(Environment).GetProperty("ProcessorCount").GetMethod));
			// IL holds the token little-endian, which BitConverter gives on little-endian
			// machines. Adding 1, the count, 2 and 3 gives ProcessorCount + 6.
			ClassBuilder.DefineMethod(cb.TypeBuilder, "Cores", new byte[] { 0x17, 0x28, t[0], t[1], t[2], t[3], 0x18, 0x19, 0x58, 0x58, 0x58, 0x2A }, typeof(int));
			cb.Compile();

			object o = cb.CreateInstance();
			var x = o.GetType().GetProperty("X");
			x.SetValue(o, 5);
			Assert.Equal(5, x.GetValue(o));
			Assert.Equal(5, ((IHasX)o).X);
			var abs = o.GetType().GetMethod("Abs");
			// Abs reads ldarg.1 because argument 0 of an instance method is this. -4 falls through
			// to neg, while 3 takes the bge.s jump past it.
			Assert.Equal(4, abs.Invoke(o, new object[] { -4 }));
			Assert.Equal(3, abs.Invoke(o, new object[] { 3 }));
			Assert.Equal(Environment.ProcessorCount + 6, o.GetType().GetMethod("Cores").Invoke(o, null));
		}
	}
}
