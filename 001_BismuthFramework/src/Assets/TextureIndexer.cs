using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bismuth.Framework.Assets
{
    /// <summary>
    /// 리소스 중의 텍스쳐를 인덱서 방식으로 액세스하게 한다.
    /// </summary>
    public class TextureIndexer
    {
        [XmlAttribute]
        public int Width { get; set; }

        [XmlAttribute]
        public int Height { get; set; }

        [XmlAttribute]
        public int Space { get; set; }

        /// <summary>
        /// 텍스처 영역 잘라내기
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public Rectangle GetRectangle(Texture2D texture, int index)
        {
            // Tiles are laid out with Space between them and no trailing gap, so Space is added to
            // the texture width before dividing. With Width 32, Space 2 and a 100-wide texture,
            // (2+100)/34 gives 3 columns at x 0, 34 and 68.
            var actualWidth = Space + Width;
            var actualHeight = Space + Height;

            // stride
            var horizontalCount = (Space + texture.Width) / actualWidth;

            // source offset
            var horizontalIndex = index % horizontalCount;
            // Indices run row by row, left to right.
            var verticalIndex = index / horizontalCount;

            return new Rectangle(actualWidth * horizontalIndex, actualHeight * verticalIndex, Width, Height);
        }

        /// <summary>
        /// 텍스쳐의 사각영역 개수 
        /// </summary>
        /// <param name="texture"></param>
        /// <returns></returns>
        public int Count(Texture2D texture)
        {
            var actualWidth = Space + Width;
            var actualHeight = Space + Height;

            // stride
            var horizontalCount = (Space + texture.Width) / actualWidth;
            var verticalCount = (Space + texture.Height) / actualHeight;

            // Only whole tiles are counted. A partial column or row at the right or bottom edge is
            // ignored.
            return horizontalCount * verticalCount;
        }
    }
}
