using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BugCarz.Actors
{
    /// <summary>
    /// A still arena object on a fixed circle body. Obstacles are the ones cars bounce off.
    /// </summary>
    public class Doodad : Actor
    {
        public Texture2D Texture { get; set; }
        public Vector2 Origin { get; set; }
        public float Scale { get; set; }
        public bool IsObstacle { get; set; }

        public Doodad(BugCarzGame game)
            : base(game)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            this.Game.SpriteBatch.Draw(this.Texture, this.Position, null, Color.White, this.Rotation, this.Origin, this.Scale, SpriteEffects.None, 0);
        }
    }
}
