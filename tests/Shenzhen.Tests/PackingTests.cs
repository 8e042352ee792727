/*
 * BoolPack puts bits 0 and 33 into ints 1 and 2; BytePack packs 1,0,0,0 and 0,1,0,0 into 1 and
 * 256, and throws on three bytes.
 */
using prirotra.Tools;
using Xunit;

namespace Shenzhen.Tests
{
	public class PackingTests
	{
		[Fact]
		public void BoolsAndBytesRoundTripThroughInts()
		{
			var bits = new bool[64];
			bits[0] = true;
			bits[33] = true;
			int[] packed = Packing.BoolPack(bits);
			Assert.Equal(new[] { 1, 2 }, packed);
			Assert.Equal(bits, Packing.BoolUnpack(packed));

			var bytes = new byte[] { 1, 0, 0, 0, 0, 1, 0, 0 };
			Assert.Equal(new[] { 1, 256 }, Packing.BytePack(bytes));
			Assert.Equal(bytes, Packing.ByteUnpack(Packing.BytePack(bytes)));
			Assert.ThrowsAny<System.Exception>(() => Packing.BytePack(new byte[3]));
		}
	}
}
