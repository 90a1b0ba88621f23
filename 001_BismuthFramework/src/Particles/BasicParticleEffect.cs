using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Bismuth.Framework.Helpers;
using Bismuth.Framework.Graphics;

namespace Bismuth.Framework.Particles
{
	/// <summary>
	/// A basic particle effect.
	/// </summary>
	public class BasicParticleEffect : IParticleEffect
	{
		private float _fadeInDuration;
		private float _fadeOutDuration;
		/// <summary>
		/// Reciprocals are cached so GetFadeColor multiplies instead of dividing on every draw.
		/// </summary>
		private float _inverseFadeInDuration;
		private float _inverseFadeOutDuration;

		/// <summary>
		/// Gets or sets the pool.
		/// </summary>
		public Pool<Particle> Pool { get; set; }

		/// <summary>
		/// Gets or sets the factor to scale the particle by.
		/// </summary>
		public float Scale = 1.0f;

		private LinkedList<Particle> _particles = new LinkedList<Particle>();

		/// <summary>
		/// Gets the warmup particle count.
		/// </summary>
		public int ParticleCount
		{
			get
			{
				return _particles.Count;
			}
		}

		/// <summary>
		/// Gets or sets an animation that should be applied to every particle.
		/// </summary>
		public Animation Animation
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the animation mode.
		/// </summary>
		public ParticleAnimationMode AnimationMode
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets an array of colors that should be applied to every particle.
		/// </summary>
		public Color[] Colors
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the color mode.
		/// </summary>
		public ParticleColorMode ColorMode
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the initial velocity type.
		/// </summary>
		public InitialVelocityType InitialVelocityType
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the number of particles to spawn at once.
		/// </summary>
		public RandomInt SpawnCount
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the initial spawn position.
		/// </summary>
		public RandomVector2 SpawnPosition
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the initial spawn radius.
		/// </summary>
		public RandomFloat SpawnRadius
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the initial angle.
		/// </summary>
		public RandomFloat InitialAngle
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the initial velocity.
		/// </summary>
		public RandomFloat InitialVelocity
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the initial rotation.
		/// </summary>
		public RandomFloat InitialRotation
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the initial angular velocity.
		/// </summary>
		public RandomFloat InitialAngularVelocity
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the duration.
		/// </summary>
		public RandomFloat Duration
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the gravity vector.
		/// </summary>
		public Vector2 Gravity
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the particle velocity damping.
		/// </summary>
		public float Damping
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the fade in duration.
		/// </summary>
		public float FadeInDuration
		{
			get
			{
				return _fadeInDuration;
			}
			set
			{
				_fadeInDuration = value;
				// A zero duration stores 0 instead of infinity. Timer is never below 0, so a zero
				// fade-in never applies.
				_inverseFadeInDuration = (_fadeInDuration != 0.0f) ? 1.0f / _fadeInDuration : 0.0f;
			}
		}

		/// <summary>
		/// Gets or sets the fade out duration.
		/// </summary>
		public float FadeOutDuration
		{
			get
			{
				return _fadeOutDuration;
			}
			set
			{
				_fadeOutDuration = value;
				_inverseFadeOutDuration = (_fadeOutDuration != 0.0f) ? 1.0f / _fadeOutDuration : 0.0f;
			}
		}

		/// <summary>
		/// Spawns this particle.
		/// </summary>
		/// <param name="emitter">The emitter.</param>
		public void Spawn(ParticleEmitter emitter)
		{
			int count = SpawnCount.GetValue();
			for (int i = 0; i < count; i++)
			{
				// Pool must be set. Particles come back to the pool only after their node is
				// removed from the list, so AddLast never sees a node that is still linked.
				Particle particle = Pool.Fetch();
				_particles.AddLast(particle.Node);
				Spawn(emitter, particle);
			}
		}

		/// <summary>
		/// Spawns this particle.
		/// </summary>
		/// <param name="emitter">The emitter.</param>
		/// <param name="particle">The particle.</param>
		protected virtual void Spawn(ParticleEmitter emitter, Particle particle)
		{
			Matrix mat = Matrix.CreateRotationZ(emitter.WorldRotation);
			// The offset lies on a circle of the given radius, with angle 0 pointing along -Y:
			// angle 0 with radius 5 gives (0,-5), and π/2 gives (5,0).
			float spawnAngle = RandomHelper.GetFloat(0.0f, MathHelper.TwoPi);

			float spawnRadius = SpawnRadius.GetValue();
			Vector2 spawnPosition = SpawnPosition.GetValue();
			spawnPosition.X += (float)Math.Sin(spawnAngle) * spawnRadius;
			spawnPosition.Y -= (float)Math.Cos(spawnAngle) * spawnRadius;

			float angle = InitialAngle.GetValue();
			float velocity = InitialVelocity.GetValue();

			Vector2 vel;
			// A zero offset has no direction to normalize, so it falls back to InitialAngle.
			if (InitialVelocityType == InitialVelocityType.AwayFromCenter && spawnPosition != Vector2.Zero)
			{
				vel = Vector2.Normalize(spawnPosition) * velocity;
			}
			else
			{
				// Same convention as the spawn offset: angle 0 points along -Y.
				vel.X = (float)Math.Sin(angle) * velocity;
				vel.Y = -(float)Math.Cos(angle) * velocity;
			}

			// The offset, velocity and rotation follow the emitter's world rotation, and the
			// emitter's velocity is added, so particles inherit its motion.
			particle.Position = emitter.WorldPosition + Vector2.Transform(spawnPosition, mat);
			particle.Velocity = emitter.WorldVelocity + Vector2.Transform(vel, mat);
			particle.Rotation = InitialRotation.GetValue() + emitter.WorldRotation;
			particle.AngularVelocity = InitialAngularVelocity.GetValue();
			particle.Duration = Duration.GetValue();
			particle.Timer = 0.0f;
			particle.Scale = this.Scale;

			if (Animation != null)
			{
				// Data holds the frame offset used by the random start-frame and random-frame
				// modes.
				particle.Data = RandomHelper.GetInt(0, Animation.Frames.Length);
			}

			if (ColorMode == ParticleColorMode.Random)
			{
				// Colors must hold at least one entry, because index 0 is used in every other
				// mode.
				particle.Color = Colors[RandomHelper.GetInt(0, Colors.Length)].ToVector4();
			}
			else
			{
				particle.Color = Colors[0].ToVector4();
			}
		}

		/// <summary>
		/// Updates the particle.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		public void Update(GameTime gameTime)
		{
			float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

			LinkedListNode<Particle> node = _particles.First;
			while (node != null)
			{
				Particle particle = node.Value;
				// Advance before the update, because removing the current node clears its Next
				// link.
				node = node.Next;
				particle.Timer += elapsed;

				Update(gameTime, particle);

				// A particle is updated once more on the frame its Timer passes Duration, then
				// unlinked before it goes back to the pool.
				if (particle.Timer > particle.Duration)
				{
					_particles.Remove(particle.Node);
					Pool.Insert(particle);
				}
			}
		}

		/// <summary>
		/// Updates the specified particle.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		/// <param name="particle">The particle.</param>
		protected virtual void Update(GameTime gameTime, Particle particle)
		{
			float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			
			if (Damping > 0.0f)
			{
				// Damping is a per-millisecond factor: 0.999 over 16 ms scales velocity by about
				// 0.984. A value of zero or below disables damping.
				particle.Velocity.X *= (float)Math.Pow(Damping, elapsed);
				particle.Velocity.Y *= (float)Math.Pow(Damping, elapsed);
			}

			// Gravity adds to velocity each millisecond. Velocity and angular velocity are per
			// second, hence the factor 0.001.
			particle.Velocity += Gravity * elapsed;
			particle.Position += particle.Velocity * elapsed * 0.001f;
			particle.Rotation += particle.AngularVelocity * elapsed * 0.001f;

			if (ColorMode == ParticleColorMode.Animated && Colors.Length > 1 && particle.Duration > 0.0f)
			{
				int count = Colors.Length - 1;				
				// With three colours (count 2) at 75% of life, index 1.5 blends Colors[1] and
				// Colors[2] equally. From Duration on, the last colour holds.
				float index = particle.Timer / particle.Duration * count;
				int indexa = (int)index;
				float lerp = index - indexa;

				if (indexa < count)
				{
					particle.Color = Colors[indexa].ToVector4() * (1 - lerp) + Colors[indexa + 1].ToVector4() * lerp;
				}
				else
				{
					particle.Color = Colors[count].ToVector4();
				}
			}
		}

		/// <summary>
		/// Draws the particle.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		/// <param name="spriteBatch">The sprite batch.</param>
		/// <param name="position">The position.</param>
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position)
		{
			foreach (Particle particle in _particles)
			{
				Draw(gameTime, spriteBatch, position, particle);
			}
		}

		/// <summary>
		/// Gets the fade color for the specified particle.
		/// </summary>
		/// <param name="particle">The particle.</param>
		/// <param name="color">The color.</param>
		protected void GetFadeColor(Particle particle, out Vector4 color)
		{
			color = particle.Color;

			float timeRemaining = particle.Duration - particle.Timer;
			// Fade-in and fade-out multiply together when they overlap. All four components are
			// scaled: with a 200 ms fade-in at Timer 50, the factor is 0.25.
			if (particle.Timer < _fadeInDuration)
			{
				color = color * (particle.Timer * _inverseFadeInDuration);
			}
			if (timeRemaining < _fadeOutDuration)
			{
				color = color * (timeRemaining * _inverseFadeOutDuration);
			}
		}

		/// <summary>
		/// Draws the specified particle.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		/// <param name="spriteBatch">The sprite batch.</param>
		/// <param name="position">The position.</param>
		/// <param name="particle">The particle.</param>
		protected virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, Particle particle)
		{
			Vector4 color;
			GetFadeColor(particle, out color);

			position += particle.Position;

			// Animation is shared by every particle, so FrameIndex is set just before each Draw.
			// Animation must be non-null here even when no mode matches.
			if (AnimationMode == ParticleAnimationMode.Animated)
			{
				Animation.FrameIndex = (int)(particle.Timer * Animation.FrameTimeSpan) % Animation.Frames.Length;
			}
			else if (AnimationMode == ParticleAnimationMode.AnimatedWithRandomStartFrame)
			{
				Animation.FrameIndex = (int)(particle.Timer * Animation.FrameTimeSpan + particle.Data) % Animation.Frames.Length;
			}
			else if (AnimationMode == ParticleAnimationMode.AnimatedOverDuration)
			{
				// The fraction of life times the frame count: halfway through 8 frames gives frame
				// 4.
				Animation.FrameIndex = (int)((particle.Timer / particle.Duration) * Animation.Frames.Length);
			}
			else if (AnimationMode == ParticleAnimationMode.RandomFrame)
			{
				Animation.FrameIndex = particle.Data;
			}

			Animation.Draw(
				gameTime,
				spriteBatch,
				position,
				new Color(color),
				particle.Rotation,
				particle.Scale,
				SpriteEffects.None,
				0.0f);
		}
	}
}
