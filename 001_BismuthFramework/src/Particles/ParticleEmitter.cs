using Bismuth.Framework.Physics;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Particles
{
	/// <summary>
	/// The emitter is a Body itself. Its Position and Velocity are offsets in the parent's rotated
	/// frame when Parent is set.
	/// </summary>
	public class ParticleEmitter : Body
	{
		private float _timer;

		/// <summary>
		/// Creates instances of <see cref="Particle"/>.
		/// </summary>
		public IParticleEffect ParticleEffect { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// Time in milliseconds between two emitions while active.
		/// </summary>
		public float SpawnRate { get; set; }

		/// <summary>
		/// The body the particle emitter is attached to.
		/// </summary>
		public Body Parent { get; private set; }

		/// <summary>
		/// The absolute position of the particle emitter.
		/// </summary>
		public Vector2 WorldPosition
		{
			get
			{
				if (Parent == null) { return Position; }
				// Only the parent's rotation applies, not a scale. Example: a parent at (100,50)
				// rotated π/2 with an offset of (10,0) gives (100,60).
				return Parent.Position + Rotate(Position);
			}
		}

		/// <summary>
		/// The absolute velocity, including Parents velocity and rotation.
		/// </summary>
		public Vector2 WorldVelocity
		{
			get
			{
				if (Parent == null) { return Velocity; }
				return Parent.Velocity + Rotate(Velocity);
			}
		}

		/// <summary>
		/// Gets the absolute rotation of this <see cref="ParticleEmitter"/>.
		/// </summary>
		public float WorldRotation
		{
			get
			{
				if (Parent == null) { return Rotation; }
				return Parent.Rotation + Rotation;
			}
		}

		/// <summary>
		/// This uses Parent.Rotation, so it must only be called when Parent is not null.
		/// </summary>
		private Vector2 Rotate(Vector2 v)
		{
			return Vector2.Transform(v, Matrix.CreateRotationZ(Parent.Rotation));
		}

		public ParticleEmitter() { }

		public ParticleEmitter(Body parent)
		{
			Parent = parent;
		}

		public void Emit()
		{
			// ParticleEffect must be set before emitting.
			ParticleEffect.Spawn(this);
		}

		public void Update(GameTime gameTime)
		{
			if (IsActive)
			{
				float timePassed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

				_timer += timePassed;
				// One particle spawns per full SpawnRate elapsed, and the remainder carries over.
				// Example: SpawnRate 20 and a 50 ms update emit twice and keep 10. SpawnRate must
				// be greater than zero, or this loop never exits.
				while (_timer > SpawnRate)
				{
					_timer -= SpawnRate;

					Emit();
				}
			}
		}
	}
}
