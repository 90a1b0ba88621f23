using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bismuth.Framework.Graphics
{
	public static class TextureHelper
	{
		/// <summary>
		/// A 1x1 white texture for drawing plain rectangles; made by LoadContent.
		/// </summary>
		public static Texture2D WhitePixel { get; private set; }

		public static void LoadContent(GraphicsDevice graphicsDevice)
		{
			WhitePixel = new Texture2D(graphicsDevice, 1, 1);
			WhitePixel.SetData(new[] { Color.White });
		}
	}
}
