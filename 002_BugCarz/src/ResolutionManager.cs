using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BugCarz
{
    /// <summary>
    /// The scenes draw in a fixed virtual resolution; Matrix scales it onto the back buffer.
    /// </summary>
    public class ResolutionManager
    {
        private GraphicsDevice _graphicsDevice;

        public int VirtualWidth { get; private set; }
        public int VirtualHeight { get; private set; }

        public ResolutionManager(GraphicsDevice graphicsDevice, int virtualWidth, int virtualHeight)
        {
            _graphicsDevice = graphicsDevice;
            VirtualWidth = virtualWidth;
            VirtualHeight = virtualHeight;
        }

        public Matrix Matrix
        {
            get
            {
                PresentationParameters pp = _graphicsDevice.PresentationParameters;
                return Matrix.CreateScale((float)pp.BackBufferWidth / VirtualWidth, (float)pp.BackBufferHeight / VirtualHeight, 1.0f);
            }
        }
    }
}
