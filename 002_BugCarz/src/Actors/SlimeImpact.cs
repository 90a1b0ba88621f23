using Bismuth.Framework.Particles;
using Microsoft.Xna.Framework;

namespace BugCarz.Actors
{
    /// <summary>
    /// Where a slime ball died: it bursts into the impact particles once, then leaves the world.
    /// </summary>
    public class SlimeImpact : Projectile
    {
        public ParticleEmitter ParticleEmitter { get; private set; }

        public SlimeImpact(BugCarzGame game)
            : base(game)
        {
            this.ParticleEmitter = new ParticleEmitter();
        }

        public override void LoadContent()
        {
            this.ParticleEmitter.ParticleEffect = this.Game.BattleScene.SlimeImpactParticleEffect;
        }

        public override Projectile Clone()
        {
            var clone = new SlimeImpact(this.Game);
            this.CloneCore(clone);

            return clone;
        }

        protected override void CloneCore(Projectile projectile)
        {
            base.CloneCore(projectile);

            ((SlimeImpact)projectile).ParticleEmitter.ParticleEffect = this.ParticleEmitter.ParticleEffect;
        }

        public override void Update(GameTime gameTime)
        {
            this.ParticleEmitter.Position = this.Position;
            this.ParticleEmitter.Emit();
            this.World.Remove(this);
        }
    }
}
