using System;
using Bismuth.Framework.Helpers;
using Bismuth.Framework.Physics.Shapes;
using Microsoft.Xna.Framework;

namespace BugCarz.Actors
{
    /// <summary>
    /// A doodad that now and then lets a larva crawl out next to it.
    /// </summary>
    public class LarvaeSpawner : Doodad
    {
        private Larvae _larvaeTemplate;
        private float _spawnTime;

        public LarvaeSpawner(BugCarzGame game)
            : base(game)
        {
        }

        public override void LoadContent()
        {
            this._larvaeTemplate = new Larvae(this.Game);
            this._larvaeTemplate.LoadContent();
            this._spawnTime = RandomHelper.GetFloat(1000, 3000);
        }

        public override void Update(GameTime gameTime)
        {
            this._spawnTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (this._spawnTime <= 0)
            {
                // Milliseconds until the next larva.
                this._spawnTime = RandomHelper.GetFloat(4000, 8000);

                // The larva starts on the rim of the spawner, crawling away from it.
                var larvae = this._larvaeTemplate.Clone();
                var angle = RandomHelper.GetFloat(0, MathHelper.TwoPi);
                var radius = ((CircleShape)this.Body.Shape).Radius;
                larvae.Position = this.Position + new Vector2((float)Math.Sin(angle), -(float)Math.Cos(angle)) * radius;
                larvae.Rotation = angle;

                this.Game.BattleScene.World.Add(larvae);
                this.Game.BattleScene.LarvaeCollisionSpace.Bodies.Add(larvae.Body);
            }
        }
    }
}
