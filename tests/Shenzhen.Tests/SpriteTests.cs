/*
 * Loads a spritesheet description from Data/testAnims.xml under a German culture and checks the
 * parsed frames, rates and offsets. It then steps the sprite one frame time per update to see the
 * conditions choose the animation. The first true condition in the order added wins: Hit over Walk
 * over Idle. MirrorHorizontal flips the sprite while walking, and Hit's completion callback runs
 * once that animation ends.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra;
using prirotra.Game2D;
using Xunit;

namespace Shenzhen.Tests
{
	public class SpriteTests
	{
		[Fact]
		public void SheetXmlLoadsAndConditionsPickTheAnimation()
		{
			bool walk = false, hit = false, done = false;
			var sprite = new SpritesheetSelector { AnimationsPath = "testAnims.xml" };
			sprite.Conditions.Add(new Condition("Hit", () => hit));
			sprite.Conditions.Add(new Condition("Walk", () => walk));
			sprite.Conditions.Add(new Condition("Idle", () => true));
			sprite.MirrorHorizontal += () => walk;
			// decimals read the same where the culture writes them with a comma
			var culture = CultureInfo.CurrentCulture;
			// de-DE writes decimals with a comma. The culture is restored in finally even if
			// loading throws, so later tests see the original one.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				sprite.LoadContent(new ContentManager(new GameServiceContainer(), Path.Combine(AppContext.BaseDirectory, "Data")));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
			Assert.Equal(new Vector2(1.5f, 0), sprite.DefaultCenter);
			sprite.SetOnAnimationComplete("Hit", () => done = true);

			Assert.Equal(new[] { new Rectangle(0, 32, 32, 32), new Rectangle(32, 32, 32, 32), new Rectangle(64, 32, 32, 32) }, sprite.Animations["Walk"].Frames);
			var hitAnim = sprite.Animations["Hit"];
			Assert.Equal(new[] { new Rectangle(96, 0, 16, 16), new Rectangle(112, 0, 16, 16) }, hitAnim.Frames);
			Assert.Equal(20, hitAnim.FPS);
			Assert.Equal(new Vector2(4, 0), hitAnim.OffsetOverride);
			Assert.Equal(new Vector2(0, 2.5f), hitAnim.CenterOverride);

			var gt = PhysicsTests.Frame();
			sprite.Update(gt);
			Assert.Equal("Idle", sprite.Active.Name);

			walk = true;
			for (int i = 0; i < 13; i++) sprite.Update(gt);
			Assert.Equal("Walk", sprite.Active.Name);
			Assert.Equal(2, sprite.Active.ActiveIndex);
			Assert.Equal(SpriteEffects.FlipHorizontally, sprite.Effects);
			// Six more updates wrap Walk back round to frame 0.
			for (int i = 0; i < 6; i++) sprite.Update(gt);
			Assert.Equal(0, sprite.Active.ActiveIndex);

			hit = true;
			for (int i = 0; i < 10; i++) sprite.Update(gt);
			// Hit stops on its last frame, (112,0), and its completion callback has run.
			Assert.True(done && sprite.Active.StoppedOrEndedLastFrame);
			Assert.Equal(new Rectangle(112, 0, 16, 16), sprite.Active.Active);

			// speed 2 runs 7 FPS frames twice as fast: 12 updates of 1/60 s pass two frames, not one
			var fast = new SpriteAnimation("Fast", new Rectangle[4]) { FPS = 7 };
			fast.Play(2);
			// At 7 FPS and speed 2, a frame lasts 1/14 s. Twelve updates are 12/60 = 0.2 s, which
			// is 2.8 frames, so the index is 2.
			for (int i = 0; i < 12; i++) fast.Update(gt);
			Assert.Equal(2, fast.ActiveIndex);
		}
	}
}
