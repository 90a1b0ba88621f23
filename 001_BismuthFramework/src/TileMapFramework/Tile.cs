/*
 * A single map tile: a texture with a source rectangle, plus a tile type and a bounding box. Both
 * Draw overloads place the rectangle's top-left corner at the given position, with no rotation,
 * scale 1 and no flipping. One draws untinted and the other with a caller-chosen tint.
 */
using Bismuth.Framework.Mathematics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bismuth.Framework.TileMapFramework
{
    public class Tile
    {
        /// <summary>
        /// Currently does nothing, although the tile map calls it for every tile each frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
        }

        public TileType TileType { get; set; }

        public Texture2D Texture { get; set; }

        public Rectangle Rectangle { get; set; }

        public BoundingBox2D BoundingBox { get; set; }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, float layerDepth)
        {
            spriteBatch.Draw(Texture, position, Rectangle, Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, layerDepth);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, float layerDepth)
        {
            spriteBatch.Draw(Texture, position, Rectangle, color, 0, Vector2.Zero, 1f, SpriteEffects.None, layerDepth);
        }
    }
}
