using System.Xml.Serialization;

namespace Bismuth.Framework.Assets
{
	/// <summary>
	/// Represents an asset that references another asset.
	/// </summary>
	[XmlType("Reference")]
	public abstract class ReferenceAsset : XmlAsset
	{
		/// <summary>
		/// Gets or sets the filename where the asset is located.
		/// </summary>
		[XmlAttribute]
		public string FileName
		{
			// FileName and AssetName are both passed to XmlContentManager.Load by the subclasses.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the name of the asset to load.
		/// </summary>
		[XmlAttribute]
		public string AssetName
		{
			get;
			set;
		}
	}


	/// <summary>
	/// Represents a referenced <see cref="Animation"/> asset.
	/// </summary>
	[XmlType("AnimationReference")]
	public class AnimationReferenceAsset : ReferenceAsset
	{
		/// <summary>
		/// Loads the asset this asset is referencing.
		/// </summary>
		/// <param name="content">The asset manager performing the loading.</param>
		/// <returns>The asset this asset is referencing.</returns>
		public override object Load(XmlContentManager content)
		{
			// Loads the Animation named AssetName from FileName, so several assets can point at
			// one definition.
			return content.Load<Graphics.Animation>(FileName, AssetName, true);
		}
	}


	/// <summary>
	/// Represents a referenced <see cref="IParticleEffect"/> .
	/// </summary>
	[XmlType("ParticleEffectReference")]
	public class ParticleEffectReferenceAsset : ReferenceAsset
	{
		/// <summary>
		/// Loads the asset this asset is referencing.
		/// </summary>
		/// <param name="content">The asset manager performing the loading.</param>
		/// <returns>The asset this asset is referencing.</returns>
		public override object Load(XmlContentManager content)
		{
			// Same lookup as for animations; the result is typed as IParticleEffect.
			return content.Load<Particles.IParticleEffect>(FileName, AssetName, true);
		}
	}
}
