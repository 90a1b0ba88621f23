using System.Xml.Serialization;

namespace Bismuth.Framework
{
	/// <summary>
	/// Base class for an XML asset.
	/// </summary>
	[XmlType("Asset")]
	public abstract class XmlAsset
	{
		#region XML serializable properties
		/// <summary>
		/// The name of this asset.
		/// </summary>
		[XmlAttribute]
		public string Name { get; set; }
		#endregion

		#region Public methods

		/// <summary>
		/// Loads and returns the actual simulation asset.
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		public virtual object Load(XmlContentManager content)
		{
			// Return ourselves
			return this;
		}
		
		/// <summary>
		/// Loads and returns the actual simulation asset.
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		public virtual object Load(XmlContentManager content, XmlContentLoadParameters parameters)
		{
			// The default ignores the parameters; an override of either overload changes what the
			// content manager receives, since it always calls this overload.
			return Load(content);
		}
		#endregion
	}
}
