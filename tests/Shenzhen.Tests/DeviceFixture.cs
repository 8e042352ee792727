using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Shenzhen.Tests
{
	/// <summary>
	/// The shared test game's GraphicsDevice (under Xvfb) for the tests that need one; content is
	/// read from the output's Data folder, as the game reads it.
	/// </summary>
	public sealed class DeviceFixture : IDisposable
	{
		// MonoGame allows one Game per process: the shared test game.
		public readonly Game Game = TestGame.Instance;
		public SpriteBatch Batch;

		public DeviceFixture()
		{
			Batch = new SpriteBatch(Device);
		}

		public GraphicsDevice Device { get { return Game.GraphicsDevice; } }

		public Texture2D Texture(int w, int h, Func<int, int, Color> pixel)
		{
			var data = new Color[w * h];
			for (int i = 0; i < data.Length; i++)
				data[i] = pixel(i % w, i / w);
			var t = new Texture2D(Device, w, h);
			t.SetData(data);
			return t;
		}

		/// <summary>Runs draw on a w x h render target cleared to black and reads the target back.</summary>
		public Color[] Draw(int w, int h, Action draw)
		{
			using (var rt = new RenderTarget2D(Device, w, h))
			{
				Device.SetRenderTarget(rt);
				Device.Clear(Color.Black);
				draw();
				Device.SetRenderTarget(null);
				var data = new Color[w * h];
				rt.GetData(data);
				return data;
			}
		}

		/// <summary>Draws the texture over the whole target through the effect, as a full-screen post pass.</summary>
		public Color[] DrawSprite(Texture2D texture, Effect effect, int w, int h)
		{
			return Draw(w, h, () =>
			{
				Batch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
				Batch.Draw(texture, new Rectangle(0, 0, w, h), Color.White);
				Batch.End();
			});
		}

		public void Dispose()
		{
		}
	}

	[CollectionDefinition("Device")]
	public class DeviceCollection : ICollectionFixture<DeviceFixture>
	{
	}
}
