using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Shenzhen.Tests
{
	/// <summary>
	/// Tests in one xUnit collection run one at a time, which matters here because they share one
	/// device and its texture and sampler slots.
	/// </summary>
	[Collection("Device")]
	public class ContentTests
	{
		readonly DeviceFixture f;

		public ContentTests(DeviceFixture fixture)
		{
			f = fixture;
		}

		Effect Load(string name)
		{
			return f.Game.Content.Load<Effect>("Shaders/" + name);
		}

		/// <summary>
		/// Compares only R, G and B, so alpha may differ. The tolerance absorbs rounding to 8-bit
		/// channels.
		/// </summary>
		static void Near(Color expected, Color actual, int tolerance = 2)
		{
			Assert.True(Math.Abs(expected.R - actual.R) <= tolerance && Math.Abs(expected.G - actual.G) <= tolerance &&
				Math.Abs(expected.B - actual.B) <= tolerance, "expected " + expected + ", got " + actual);
		}

		[Fact]
		public void FontsLoadAndMeasureText()
		{
			var small = f.Game.Content.Load<SpriteFont>("Fonts/defaultsmall");
			var normal = f.Game.Content.Load<SpriteFont>("Fonts/default");
			var big = f.Game.Content.Load<SpriteFont>("Fonts/defaultbig");
			var size = normal.MeasureString("Order 12: 3x Phone");
			Assert.True(size.X > 50 && size.Y > 10, size.ToString());
			Assert.True(small.MeasureString("Order").X < normal.MeasureString("Order").X);
			Assert.True(normal.MeasureString("Order").X < big.MeasureString("Order").X);
			// Characters the font lacks are drawn as its default character instead of throwing.
			Assert.Equal(normal.MeasureString("?"), normal.MeasureString("\u20ac"));
		}

		[Fact]
		public void BloomExtractKeepsWhatIsAboveTheThreshold()
		{
			var effect = Load("BloomExtract");
			effect.Parameters["BloomThreshold"].SetValue(0.5f);
			// (0.75 - 0.5) / (1 - 0.5) = 0.5, so 191 becomes 127. 64 (0.25) is under the threshold
			// and goes black.
			var px = f.DrawSprite(f.Texture(2, 1, (x, y) => x == 0 ? new Color(191, 191, 191) : new Color(64, 64, 64)), effect, 2, 1);
			Near(new Color(127, 127, 127), px[0]);
			Near(Color.Black, px[1]);
		}

		[Fact]
		public void GaussianBlurSumsTheWeightedTaps()
		{
			var effect = Load("GaussianBlur");
			var weights = new float[effect.Parameters["SampleWeights"].Elements.Count];
			var offsets = new Vector2[weights.Length];
			// The engine fills a centre tap and pairs around it, so the tap count is odd.
			Assert.Equal(1, weights.Length % 2);
			// Only two taps carry weight: the centre, and one two texels (2/8 of the width) to the
			// right. The white texel at 4 therefore shows half in 4 and half in 2, and 3 stays
			// black. The other taps have weight 0.
			weights[0] = weights[1] = 0.5f;
			offsets[1] = new Vector2(2 / 8f, 0);
			effect.Parameters["SampleWeights"].SetValue(weights);
			effect.Parameters["SampleOffsets"].SetValue(offsets);
			var px = f.DrawSprite(f.Texture(8, 1, (x, y) => x == 4 ? Color.White : Color.Black), effect, 8, 1);
			Near(new Color(128, 128, 128), px[2]);
			Near(Color.Black, px[3]);
			Near(new Color(128, 128, 128), px[4]);
		}

		[Fact]
		public void BloomCombineAddsTheBloomToTheBaseImageInSlotOne()
		{
			var effect = Load("BloomCombine");
			var p = effect.Parameters;
			Func<Color, Color, Color> combine = (bloom, baseColor) =>
			{
				f.Device.SamplerStates[1] = SamplerState.LinearClamp;
				f.Device.Textures[1] = f.Texture(1, 1, (x, y) => baseColor);
				return f.DrawSprite(f.Texture(1, 1, (x, y) => bloom), effect, 1, 1)[0];
			};
			// With every factor at 1, a base of 0.5 and a bloom of 0.25 give 0.5 * 0.75 + 0.25 =
			// 0.625, which is 160.
			p["BloomIntensity"].SetValue(1f);
			p["BaseIntensity"].SetValue(1f);
			p["BloomSaturation"].SetValue(1f);
			p["BaseSaturation"].SetValue(1f);
			p["Contrast"].SetValue(1f);
			// base * (1 - bloom) + bloom
			Near(new Color(160, 160, 160), combine(new Color(64, 64, 64), new Color(128, 128, 128)));

			p["BloomIntensity"].SetValue(0f);
			p["BaseSaturation"].SetValue(0f);
			p["Contrast"].SetValue(2f);
			// Red turns to its grey (0.3), which contrast 2 pulls away from mid grey to 0.1.
			Near(new Color(26, 26, 26), combine(Color.White, Color.Red));
		}

		[Fact]
		public void RefractionShiftsTheImageByTheDisplacementInSlotOne()
		{
			var effect = Load("Refraction");
			var image = f.Texture(64, 1, (x, y) => new Color(x * 4, 0, 0));
			f.Device.SamplerStates[1] = SamplerState.LinearWrap;
			Func<float, Color> draw = amount =>
			{
				effect.Parameters["Scroll"].SetValue(new Vector2(0.3f, 0));
				effect.Parameters["Amount"].SetValue(amount);
				// Green 128 sits at the centre, so only red moves the image. On a 1x1 wrapped map
				// the scroll reads the same texel.
				f.Device.Textures[1] = f.Texture(1, 1, (x, y) => new Color(255, 128, 0));
				return f.DrawSprite(image, effect, 64, 1)[10];
			};
			// Texel x has red 4x, so with amount 0 pixel 10 reads 40.
			Near(new Color(40, 0, 0), draw(0));
			// Red 1.0 is half a unit off centre: 0.05 of the width, 3.2 texels to the right.
			Near(new Color(53, 0, 0), draw(1));
		}

		[Fact]
		public void ColorCorrectionAppliesHueSaturationContrastAndBrightness()
		{
			var effect = Load("ColorCorrection");
			var image = f.Texture(1, 1, (x, y) => new Color(200, 100, 50));
			Func<float, float, float, float, Color> draw = (brightness, contrast, saturation, hue) =>
			{
				effect.Parameters["Brightness"].SetValue(brightness);
				effect.Parameters["Contrast"].SetValue(contrast);
				effect.Parameters["Saturation"].SetValue(saturation);
				effect.Parameters["Hue"].SetValue(hue);
				return f.DrawSprite(image, effect, 1, 1)[0];
			};
			// The "Off" preset leaves the colour alone.
			Near(new Color(200, 100, 50), draw(0, 0, 1, 0));
			// Grey (124), inverted by contrast -2, raised by 0.1.
			Near(new Color(156, 156, 156), draw(0.1f, -2, 0, 0));
			// Half a turn around the grey axis: 2 * mean - colour.
			Near(new Color(33, 133, 183), draw(0, 0, 1, 180));
		}

		[Fact]
		public void ScanlinesDarkenRowsTintColumnsAndPinch()
		{
			var effect = Load("Scanlines");
			var p = effect.Parameters;
			var white = f.Texture(3, 3, (x, y) => Color.White);
			p["ScreenSize"].SetValue(new Vector2(6, 6));
			p["Brightness"].SetValue(0f);
			p["Contrast"].SetValue(1f);
			p["Strength"].SetValue(0f);
			p["ScanlineStrength"].SetValue(1f);
			p["Pinch"].SetValue(0f);
			var px = f.DrawSprite(white, effect, 6, 6);
			// Even rows of the 6-pixel screen are halved and odd rows are kept. Strength 0 leaves
			// the columns untinted.
			Near(new Color(128, 128, 128), px[0 * 6 + 2]);
			Near(Color.White, px[1 * 6 + 2]);
			Near(new Color(128, 128, 128), px[2 * 6 + 2]);
			Near(Color.White, px[4 * 6 + 2]);

			p["Strength"].SetValue(1f);
			p["ScanlineStrength"].SetValue(0f);
			p["Pinch"].SetValue(4f);
			px = f.DrawSprite(white, effect, 6, 6);
			// The column tint leaves only blue in column 2 and only red in column 3. Pinch 4 pulls
			// the corner outside the image, so it comes out black.
			Near(Color.Blue, px[2 * 6 + 2]);
			Near(Color.Red, px[3 * 6 + 3]);
			Near(Color.Black, px[0]);
		}

		[Fact]
		public void RippleDisplacesTheSceneInARing()
		{
			var effect = Load("Ripple");
			var p = effect.Parameters;
			// Bottom 64 and top 0 make y grow downwards in pixels, as in the texture.
			var projection = Matrix.CreateOrthographicOffCenter(0, 64, 64, 0, -1, 1);
			p["WVP"].SetValue(projection);
			p["World"].SetValue(Matrix.Identity);
			p["View"].SetValue(Matrix.Identity);
			p["Projection"].SetValue(projection);
			p["Position"].SetValue(new Vector2(32, 32));
			p["Width"].SetValue(8f);
			p["Strength"].SetValue(4f);
			p["Phase"].SetValue(16f);
			var scene = f.Texture(64, 64, (x, y) => new Color(x * 4, 0, 0));
			var quad = new[]
			{
				new VertexPositionColor(new Vector3(0, 64, 0), Color.White), new VertexPositionColor(new Vector3(64, 64, 0), Color.White),
				new VertexPositionColor(new Vector3(0, 0, 0), Color.White), new VertexPositionColor(new Vector3(64, 0, 0), Color.White),
			};
			Func<int, Color[]> draw = pass => f.Draw(64, 64, () =>
			{
				f.Device.RasterizerState = RasterizerState.CullNone;
				f.Device.Textures[0] = scene;
				effect.Techniques[0].Passes[pass].Apply();
				f.Device.DrawUserPrimitives(PrimitiveType.TriangleStrip, quad, 0, 2);
			});
			var copy = draw(0);
			// Pass 0 copies the scene unchanged: 10 * 4 = 40 and 44 * 4 = 176.
			Near(new Color(40, 0, 0), copy[32 * 64 + 10]);
			Near(new Color(176, 0, 0), copy[32 * 64 + 44]);

			var ripple = draw(1);
			// Outside the ring (radius 16 +- 8) nothing moves; inside it the scene is pushed outwards by about 4 px.
			Near(new Color(16, 0, 0), ripple[32 * 64 + 4]);
			Near(new Color(232, 0, 0), ripple[32 * 64 + 58]);
			Assert.True(ripple[32 * 64 + 44].R > 176 + 10, ripple[32 * 64 + 44].ToString());
			Assert.True(ripple[32 * 64 + 20].R < 80 - 10, ripple[32 * 64 + 20].ToString());
		}

		[Fact]
		public void SkyboxBlendsItsTexturesWithTheSunAndTheBackground()
		{
			var effect = Load("Skybox");
			var p = effect.Parameters;
			p["World"].SetValue(Matrix.Identity);
			p["View"].SetValue(Matrix.Identity);
			p["Projection"].SetValue(Matrix.Identity);
			p["Sky0"].SetValue(f.Texture(1, 1, (x, y) => Color.Red));
			p["Sky1"].SetValue(f.Texture(1, 1, (x, y) => Color.Blue));
			p["SkyFade"].SetValue(0.5f);
			p["SunDirection"].SetValue(new Vector3(0, 0, -1));
			p["SunColor"].SetValue(new Vector3(0, 1, 0));
			p["SunIntensity"].SetValue(1f);
			p["BGColor"].SetValue(Vector4.One);
			p["BGFade"].SetValue(0.5f);
			Func<float, float, VertexPositionNormalTexture> v = (x, y) =>
				new VertexPositionNormalTexture(new Vector3(x, y, 0.5f), Vector3.Zero, new Vector2(x, y));
			var quad = new[] { v(-1, -1), v(1, -1), v(-1, 1), v(1, 1) };
			// At z 0.5 under identity matrices the quad covers the whole target.
			var px = f.Draw(9, 9, () =>
			{
				f.Device.RasterizerState = RasterizerState.CullNone;
				effect.CurrentTechnique.Passes[0].Apply();
				f.Device.DrawUserPrimitives(PrimitiveType.TriangleStrip, quad, 0, 2);
			});
			// Half red, half blue, faded half-way to white; the sun straight ahead adds green.
			Near(new Color(191, 128, 191), px[0]);
			Near(new Color(191, 255, 191), px[4 * 9 + 4]);
		}

		[Fact]
		public void ColoredDrawsVertexColoursThroughItsMatrices()
		{
			var effect = Load("Colored");
			var color = new Color(68, 34, 136);
			effect.Parameters["World"].SetValue(Matrix.CreateTranslation(0.5f, 0, 0));
			effect.Parameters["View"].SetValue(Matrix.Identity);
			effect.Parameters["Projection"].SetValue(Matrix.Identity);
			var quad = new[]
			{
				new VertexPositionColor(new Vector3(-1, -1, 0.5f), color), new VertexPositionColor(new Vector3(0, -1, 0.5f), color),
				new VertexPositionColor(new Vector3(-1, 1, 0.5f), color), new VertexPositionColor(new Vector3(0, 1, 0.5f), color),
			};
			// World moves the quad from x -1..0 to -0.5..0.5, which covers columns 1 and 2 of the
			// four.
			var px = f.Draw(4, 4, () =>
			{
				f.Device.RasterizerState = RasterizerState.CullNone;
				effect.CurrentTechnique.Passes[0].Apply();
				f.Device.DrawUserPrimitives(PrimitiveType.TriangleStrip, quad, 0, 2);
			});
			// The left half moved right by a quarter of the width; the colour is exact (the gizmo picks by it).
			Assert.Equal(color, px[1 * 4 + 1]);
			Assert.Equal(color, px[2 * 4 + 2]);
			Assert.Equal(Color.Black, px[0]);
			Assert.Equal(Color.Black, px[3 * 4 + 3]);
		}
	}
}
