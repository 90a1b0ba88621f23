/*
 * Drives particle effects with fixed settings and records what would be drawn instead of rendering
 * it, so positions, velocities and fade colours can be checked as numbers. Effect builds a
 * RecordingEffect with set speed, lifetime and fade. Spawned emits once from offset (10, 0),
 * advances by the given time, draws, and returns the first recorded particle. Draw gets null for
 * GameTime and SpriteBatch because RecordingEffect uses neither.
 */
using System.Collections.Generic;
using Bismuth.Framework.Helpers;
using Bismuth.Framework.Particles;
using Bismuth.Framework.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using static Bismuth.Framework.Tests.AnimationTests;

namespace Bismuth.Framework.Tests
{
	/// <summary>
	/// Records, instead of drawing, each particle and its faded colour.
	/// </summary>
	public class RecordingEffect : BasicParticleEffect
	{
		/// <summary>
		/// Both lists grow on every draw call and are never cleared, so index i in each refers to
		/// the same drawn particle.
		/// </summary>
		public readonly List<Particle> Drawn = new List<Particle>();
		public readonly List<Vector4> Faded = new List<Vector4>();

		protected override void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, Particle particle)
		{
			Vector4 color;
			GetFadeColor(particle, out color);
			Drawn.Add(particle);
			Faded.Add(color);
		}
	}

	public class ParticleTests
	{
		static RecordingEffect Effect(Pool<Particle> pool = null)
		{
			return new RecordingEffect
			{
				Pool = pool ?? new Pool<Particle>(), SpawnCount = new RandomInt(2, 3), Colors = new[] { Color.White },
				InitialVelocity = new RandomFloat(100), Duration = new RandomFloat(60), FadeOutDuration = 50
			};
		}

		static Particle Spawned(RecordingEffect fx, double ms, Body parent = null)
		{
			new ParticleEmitter(parent) { ParticleEffect = fx, Position = new Vector2(10, 0) }.Emit();
			fx.Update(Ms(ms));
			fx.Draw(null, null, Vector2.Zero);
			return fx.Drawn[0];
		}

		[Fact]
		public void ParticlesMoveAgeFadeAndReturnToPool()
		{
			var pool = new Pool<Particle>();
			var fx = Effect(pool);
			new ParticleEmitter { ParticleEffect = fx, Position = new Vector2(10, 20) }.Emit();
			Assert.Equal(2, fx.ParticleCount);

			// After 40 ms, Y has gone from 20 to 16: a speed of 100 per second over 0.04 s is 4,
			// moving toward negative Y. With 20 ms of its 50 ms fade-out left, alpha is 20 / 50 =
			// 0.4.
			fx.Update(Ms(40));
			fx.Draw(null, null, Vector2.Zero);
			Assert.Equal(16f, fx.Drawn[0].Position.Y, 3);
			Assert.Equal(0.4f, fx.Faded[0].W, 4);

			// At 70 ms both particles are past their 60 ms life. They are removed and given back
			// to the pool, so the pool's next fetches return those same objects.
			fx.Update(Ms(30));
			Assert.Equal(0, fx.ParticleCount);
			Assert.Same(fx.Drawn[1], pool.Fetch());
			Assert.Same(fx.Drawn[0], pool.Fetch());
		}

		[Fact]
		public void EmitterOnAParentSpawnsInTheParentsFrame()
		{
			// The offset (10, 0) rotated by PiOver2 becomes (0, 10), so the spawn point is (100,
			// 60). The speed of 100 toward negative Y, rotated the same way, becomes (100, 0), and
			// the parent's (0, 7) is added, giving (100, 7).
			var parent = new Body { Position = new Vector2(100, 50), Rotation = MathHelper.PiOver2, Velocity = new Vector2(0, 7) };
			var p = Spawned(Effect(), 0, parent);
			Assert.Equal(100f, p.Position.X, 3);
			Assert.Equal(60f, p.Position.Y, 3);
			Assert.Equal(100f, p.Velocity.X, 3);
			Assert.Equal(7f, p.Velocity.Y, 3);
		}

		[Fact]
		public void MultiParticleEffectDrivesItsChildren()
		{
			var pool = new Pool<Particle>();
			RecordingEffect a = Effect(), b = Effect();
			var multi = new MultiParticleEffect();
			multi.ParticleEffects.Add(a);
			multi.ParticleEffects.Add(b);
			// Setting Pool on the multi effect after its children are added passes the pool on to
			// each child. One emit then spawns 2 particles in each child, 4 in all.
			multi.Pool = pool;
			Assert.Same(pool, a.Pool);
			Assert.Same(pool, b.Pool);

			new ParticleEmitter { ParticleEffect = multi }.Emit();
			Assert.Equal(4, multi.ParticleCount);
			multi.Draw(null, null, Vector2.Zero);
			Assert.Equal(2, b.Drawn.Count);
			multi.Update(Ms(70));
			Assert.Equal(0, multi.ParticleCount);
		}

		[Fact]
		public void EmitterSpawnsOncePerFullSpawnRate()
		{
			var fx = Effect();
			// An inactive emitter spawns nothing. Active, with a rate of 20, 50 ms spawns twice
			// and carries 10 ms over; 10 more ms only reaches 20, and one more ms passes it and
			// spawns again. So the stored time must pass the rate, not merely reach it.
			var emitter = new ParticleEmitter { ParticleEffect = fx, SpawnRate = 20 };
			emitter.Update(Ms(50));
			Assert.Equal(0, fx.ParticleCount);
			emitter.IsActive = true;
			emitter.Update(Ms(50));
			Assert.Equal(4, fx.ParticleCount);
			emitter.Update(Ms(10));
			Assert.Equal(4, fx.ParticleCount);
			emitter.Update(Ms(1));
			Assert.Equal(6, fx.ParticleCount);
		}

		[Theory]
		[InlineData(0f, 1f, 10, -90f)]
		[InlineData(0.5f, 0f, 2, -25f)]
		public void DampingAndGravityActPerMillisecond(float damping, float gravity, double ms, float velocity)
		{
			var fx = Effect();
			fx.Damping = damping;
			fx.Gravity = new Vector2(0, gravity);
			Assert.Equal(velocity, Spawned(fx, ms).Velocity.Y, 3);
		}

		[Theory]
		[InlineData(3f, 4f, 0f, 6f, 8f)]
		[InlineData(0f, 0f, MathHelper.PiOver2, 10f, 0f)]
		public void AwayFromCenterAimsFromTheEmitter(float x, float y, float angle, float vx, float vy)
		{
			var fx = Effect();
			fx.InitialVelocityType = InitialVelocityType.AwayFromCenter;
			fx.InitialVelocity = new RandomFloat(10);
			fx.InitialAngle = new RandomFloat(angle);
			fx.SpawnPosition = new RandomVector2(new Vector2(x, y));
			var p = Spawned(fx, 0);
			Assert.Equal(vx, p.Velocity.X, 3);
			Assert.Equal(vy, p.Velocity.Y, 3);
		}

		[Theory]
		[InlineData(200f, 0f, 1000f, 50, 0.25f)]
		[InlineData(100f, 200f, 150f, 50, 0.25f)]
		public void FadeInAndOutMultiply(float fadeIn, float fadeOut, float duration, double ms, float factor)
		{
			var fx = Effect();
			fx.FadeInDuration = fadeIn;
			fx.FadeOutDuration = fadeOut;
			fx.Duration = new RandomFloat(duration);
			Spawned(fx, ms);
			Assert.Equal(factor, fx.Faded[0].X, 4);
		}

		[Theory]
		[InlineData(75, 0f, 0.5f, 0.5f)]
		[InlineData(100, 0f, 0f, 1f)]
		public void AnimatedColorsBlendOverLife(double ms, float r, float g, float b)
		{
			// The colours are spread evenly over the 100 ms life, with Lime at the midpoint. At 75
			// ms the colour is halfway from Lime to Blue, (0, 0.5, 0.5), and at 100 ms it is pure
			// Blue.
			var fx = Effect();
			fx.FadeOutDuration = 0;
			fx.Duration = new RandomFloat(100);
			fx.Colors = new[] { Color.Red, Color.Lime, Color.Blue };
			var c = Spawned(fx, ms).Color;
			Assert.Equal(new Vector3(r, g, b), new Vector3(c.X, c.Y, c.Z));
		}

		[Fact]
		public void PoolKeepsAtMostMaxSize()
		{
			// This pool keeps at most one item: after a and b are inserted, the first fetch
			// returns a and the second is a new particle rather than b.
			var pool = new Pool<Particle>(1, 1);
			Particle a = pool.Fetch(), b = pool.Fetch();
			Assert.NotSame(a, b);
			pool.Insert(a);
			pool.Insert(b);
			Assert.Same(a, pool.Fetch());
			Assert.NotSame(b, pool.Fetch());
		}
	}
}
