/*
 * Holds the static playfield: a background texture, a list of doodads and a circle collision space
 * that other actors can be joined to. Update does nothing, so the arena only draws. Draw paints
 * the background and then each doodad, skipping every LarvaeSpawner.
 */
namespace BugCarz.Actors
{
    using System.Collections.Generic;
    using Bismuth.Framework;
    using Bismuth.Framework.Graphics;
    using Bismuth.Framework.Helpers;
    using Bismuth.Framework.Physics;
    using Bismuth.Framework.Physics.Collision;
    using Bismuth.Framework.Physics.Shapes;
    using Bismuth.Framework.SceneFramework;
    using Bismuth.Framework.Storyboarding;
    using BugCarz.Collision;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public class Arena : Actor
    {
        public Texture2D Background { get; set; }
        public List<Doodad> Doodads { get { return this._doodads; } }

        /// <summary>
        /// Backing list for Doodads; the property returns this same instance, so callers add and
        /// remove doodads on it directly.
        /// </summary>
        private List<Doodad> _doodads = new List<Doodad>();
        public CircleCollisionSpace CollisionSpace { get; private set; }

        public Arena(BugCarzGame game)
            : base(game)
        {
            // Starts empty; BugCar.AddCollisionSpace compares against this exact instance to
            // decide whether slime balls join it.
            this.CollisionSpace = new CircleCollisionSpace();
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            // Drawn at the origin with a uniform scale of 0.625, so a 1280-pixel-wide texture
            // covers 800 units. The SpriteBatch must already be begun by the caller.
            this.Game.SpriteBatch.Draw(this.Background, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 0.625f, SpriteEffects.None, 0);

            foreach (var doodad in this.Doodads)
                if (!(doodad is LarvaeSpawner)) // Before pickup of larvae, larvae was rendered above spawner stones
                    doodad.Draw(gameTime);
        }
    }
}
