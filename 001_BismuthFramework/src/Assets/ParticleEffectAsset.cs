using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

using Bismuth.Framework;
using Bismuth.Framework.Graphics;
using Bismuth.Framework.Helpers;
using Color = Microsoft.Xna.Framework.Color;
using Bismuth.Framework.Particles;
using System.Collections.Generic;

namespace Bismuth.Framework.Assets
{
	/// <summary>
	/// Represents a particle effect asset.
	/// </summary>
	[XmlInclude(typeof(MultiParticleEffectAsset))]
	[XmlInclude(typeof(BasicParticleEffectAsset))]
	[XmlType("ParticleEffect")]
	public abstract class ParticleEffectAsset : XmlAsset
	{

	}

	/// <summary>
	/// Represents a basic particle emitter.
	/// </summary>
	[XmlType("BasicParticleEffect")]
	public class BasicParticleEffectAsset : ParticleEffectAsset
	{
		#region XML serializable properties

		/// <summary>
		/// Gets or sets the type name of the particles to create, including the namespace.
		/// </summary>
		/// <remarks>If this value is null or an empty string, BasicParticleEffect will be created.</remarks>
		public string Class { get; set; }

		/// <summary>
		/// Gets or sets the reference to the animation that the particle effects will use.
		/// </summary>
		public AnimationReferenceAsset Animation { get; set; }

		/// <summary>
		/// Gets or sets the mode that particle animation is used.
		/// </summary>
		public ParticleAnimationMode AnimationMode { get; set; }

		/// <summary>
		/// Gets or sets an array of colors.
		/// </summary>
		public Color[] Colors { get; set; }

		/// <summary>
		/// Gets or sets the mode that particle colors are used.
		/// </summary>
		public ParticleColorMode ColorMode { get; set; }

		/// <summary>
		/// Gets or sets the method used to create the initial direction and speed of particles.
		/// </summary>
		public InitialVelocityType InitialVelocityType { get; set; }

		/// <summary>
		/// Gets or sets the range of particles to spawn.
		/// </summary>
		public RandomInt SpawnCount { get; set; }

		/// <summary>
		/// Gets or sets the range of positions to spawn particles.
		/// </summary>
		public RandomVector2 SpawnPosition { get; set; }

		/// <summary>
		/// Gets or sets the range of distance particles can spawn off of the Position of the BasicParticleEffect (see <see cref="InitialVelocityType"/>).
		/// </summary>
		public RandomFloat SpawnRadius { get; set; }

		/// <summary>
		/// Gets or sets the range of angles that particles can be spawned to (see <see cref="InitialVelocityType"/>).
		/// </summary>
		/// <remarks>The angles are in degrees.</remarks>
		public RandomFloat InitialAngle { get; set; }

		/// <summary>
		/// Gets or sets the range of possible initial velocities of each particle.
		/// </summary>
		public RandomFloat InitialVelocity { get; set; }

		/// <summary>
		/// Gets or sets the range of initial rotations of each particle.  The angle
		/// is measured in degrees.
		/// </summary>
		public RandomFloat InitialRotation { get; set; }

		/// <summary>
		/// Gets or sets the range of initial angular velocities of each particle.
		/// </summary>
		public RandomFloat InitialAngularVelocity { get; set; }

		/// <summary>
		/// Gets or sets the maximum duration or how long a particle is rendered.
		/// </summary>
		public RandomFloat Duration { get; set; }

		/// <summary>
		/// Gets or sets the velocity gravity exerts on a particle.
		/// </summary>
		public Vector2 Gravity { get; set; }

		/// <summary>
		/// Gets or sets the percent the particle's velocity is reduced per second.
		/// </summary>
		public float Damping { get; set; }

		/// <summary>
		/// Gets or sets the duration a particle fades in.
		/// </summary>
		public float FadeInDuration { get; set; }

		/// <summary>
		/// Gets or sets the duration a particle fades out.
		/// </summary>
		public float FadeOutDuration { get; set; }
		#endregion

		/// <summary>
		/// Loads and returns the actual simulation asset.
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		public override object Load(XmlContentManager content)
		{
			BasicParticleEffect particleEffect = null;

			// Determine the type of particle to create.
			if (string.IsNullOrEmpty(Class))
			{
				particleEffect = new BasicParticleEffect();
			}
			else
			{
				// Type.GetType needs a name it can resolve, which usually means assembly-qualified
				// for other assemblies. An unresolved name gives null and makes CreateInstance
				// throw, and a type not derived from BasicParticleEffect fails the cast.
				Type type = Type.GetType(Class);
				particleEffect = (BasicParticleEffect)Activator.CreateInstance(type);
			}

			if (Animation != null)
			{
				particleEffect.Animation = Animation.Load(content) as Animation;
			}
			particleEffect.AnimationMode = AnimationMode;
			particleEffect.ColorMode = ColorMode;
			// Colors must be set; a null array throws here, whereas Animation is optional.
			particleEffect.Colors = new Color[Colors.Length];
			for (int i = 0; i < Colors.Length; i++)
			{
				particleEffect.Colors[i] = Color.FromNonPremultiplied(Colors[i].R, Colors[i].G, Colors[i].B, Colors[i].A);
			}
			particleEffect.InitialVelocityType = InitialVelocityType;
			particleEffect.SpawnCount = SpawnCount;
			particleEffect.SpawnPosition = SpawnPosition;
			particleEffect.SpawnRadius = SpawnRadius;
			// The XML stores InitialAngle, InitialRotation and InitialAngularVelocity in degrees;
			// the effect receives radians. SpawnRadius, InitialVelocity and Duration are copied
			// unconverted.
			particleEffect.InitialAngle = new RandomFloat(
				MathHelper.ToRadians(InitialAngle.Min), MathHelper.ToRadians(InitialAngle.Max));
			particleEffect.InitialVelocity = InitialVelocity;
			particleEffect.InitialRotation = new RandomFloat(
				MathHelper.ToRadians(InitialRotation.Min), MathHelper.ToRadians(InitialRotation.Max));
			particleEffect.InitialAngularVelocity = new RandomFloat(
				MathHelper.ToRadians(InitialAngularVelocity.Min),
				MathHelper.ToRadians(InitialAngularVelocity.Max));
			particleEffect.Duration = Duration;
			particleEffect.Gravity = Gravity;
			particleEffect.Damping = Damping;
			particleEffect.FadeInDuration = FadeInDuration;
			particleEffect.FadeOutDuration = FadeOutDuration;

			return particleEffect;
		}
	}

	/// <summary>
	/// Represents a particle emitter, composed of a collection of other particle emitters.
	/// </summary>
	[XmlType("MultiParticleEffect")]
	public class MultiParticleEffectAsset : ParticleEffectAsset
	{
		#region XML serializable properties
		/// <summary>
		/// The list is only exposed through a getter, so XmlSerializer fills this existing instance
		/// in place instead of replacing it.
		/// </summary>
		private List<ParticleEffectAsset> _particleEffects = new List<ParticleEffectAsset>();
		public List<ParticleEffectAsset> ParticleEffects 
			{ get { return _particleEffects; } }
		#endregion

		/// <summary>
		/// Loads and returns the actual simulation asset.
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		public override object Load(XmlContentManager content)
		{
			MultiParticleEffect particleEffect = new MultiParticleEffect();

			foreach (var effect in _particleEffects)
			{
				// Each child asset's Load result must implement IParticleEffect, or the cast
				// throws. The parameterless Load is called, so load parameters are not passed to
				// children.
				particleEffect.ParticleEffects.Add((IParticleEffect)effect.Load(content));
			}
			return particleEffect;
		}
	}
}
