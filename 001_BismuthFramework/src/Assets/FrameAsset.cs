/*
 * Holds one animation frame's XML settings: a texture index attribute, an origin, and a rotation
 * that the animation loader converts from degrees.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Assets
{
    [XmlType("Frame")]
    public class FrameAsset
    {
        [XmlAttribute]
        public int TextureIndex { get; set; }

        public Vector2 Origin { get; set; }

        public float Rotation { get; set; }
    }
}
