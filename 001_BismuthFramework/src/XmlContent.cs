using System.Collections.Generic;
using System.Xml.Serialization;

namespace Bismuth.Framework
{
	/// <summary>
	/// Represents an root level content that holds XmlAssets.
	/// </summary>
	[XmlType("Content")]
	public class XmlContent : List<XmlAsset>
	{ }
}
