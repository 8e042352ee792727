/*
 * An emitter spawns 60 particles a second that live half a second each; the test checks the count,
 * the movement per update, expiry, and that a pooled particle is reset when reused.
 */
using Microsoft.Xna.Framework;
using prirotra;
using prirotra.Game2D;
using Xunit;

namespace Shenzhen.Tests
{
	public class ParticleTests
	{
		[Fact]
		public void ParticlesEmitMoveAndExpire()
		{
			var system = new Particle2DSystem("none");
			var emitter = new Emitter2D(system) { SpawnPerSecond = 60, LifeTimeMin = 0.5f, LifeTimeMax = 0.5f };
			emitter.Define(10, 20, 4, 4);
			Particle2D last = null;
			system.OnInitializeParticle += p => { p.Velocity = new Vector2(1, 0); p.Scale = new Vector2(2); last = p; };
			system.PreRun(1f);
			// At 60 a second with 0.5 s lives, about 30 particles are alive after one second.
			Assert.InRange(system.ActiveParticles, 29, 31);
			// The spawn area starts at y 20 and is 4 high.
			Assert.InRange(last.Position.Y, 20, 24);

			emitter.SpawnEnable = false;
			float x = last.Position.X;
			system.Update(PhysicsTests.Frame());
			// The velocity is applied once per Update, not scaled by the frame time.
			Assert.Equal(x + 1, last.Position.X);

			system.PreRun(0.6f);
			Assert.Equal(0, system.ActiveParticles);
			// a pooled particle starts a new life without its last velocity and scale
			system.OnInitializeParticle = p => last = p;
			emitter.Trigger(new Vector2(5, 5));
			Assert.Equal(1, system.ActiveParticles);
			Assert.Equal(new Vector2(5, 5), last.Position);
			Assert.Equal(Vector2.Zero, last.Velocity);
			Assert.Equal(Vector2.One, last.Scale);
		}
	}
}
