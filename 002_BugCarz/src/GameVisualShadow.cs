/*
 * Redraws a visual tree as a silhouette in one flat color, shifted by a fixed offset. Draw walks
 * the tree recursively, and DrawTexture places each texture with its world rotation and scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Bismuth.Framework.Storyboarding;

namespace BugCarz
{
    public class GameVisualShadow
    {
        public static void Draw(GameVisual gameVisual, SpriteBatch spriteBatch, Vector2 offset, Color color)
        {
            if (!gameVisual.IsVisible)
                return;

            int i = 0;

            // Children with negative ZIndex are drawn behind this texture and the rest in front.
            // This split only holds when Children are ordered by ZIndex, because the loop stops at
            // the first non-negative one.
            for (; i < gameVisual.Children.Count && gameVisual.Children[i].ZIndex < 0; i++)
            {
                GameVisual child = gameVisual.Children[i] as GameVisual;

                if (child != null)
                    Draw(child, spriteBatch, offset, color);
            }

            if (gameVisual.Texture != null)
                DrawTexture(gameVisual, spriteBatch, gameVisual.Texture, offset, color);

            for (; i < gameVisual.Children.Count; i++)
            {
                GameVisual child = gameVisual.Children[i] as GameVisual;

                if (child != null)
                    Draw(child, spriteBatch, offset, color);
            }
        }

        private static void DrawTexture(GameVisual gameVisual, SpriteBatch spriteBatch, Texture2D texture, Vector2 offset, Color color)
        {
            // The offset is added after the parent transform, so the silhouette shifts by the same
            // amount whatever the parent's rotation or scale.
            Vector2 position = gameVisual.Parent != null ? Vector2.Transform(gameVisual.Position, gameVisual.Parent.WorldTransform) : gameVisual.Position;
            spriteBatch.Draw(texture, position + offset, null, color, gameVisual.WorldRotation, gameVisual.Origin, gameVisual.WorldScale, gameVisual.SpriteEffects, 0f);
        }
    }
}
