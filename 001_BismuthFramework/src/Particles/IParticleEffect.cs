/*
 * The contract for a particle effect: a shared particle pool, spawning from an emitter, per-frame
 * updates, and drawing at an offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bismuth.Framework.Particles
{
    public interface IParticleEffect
    {
        Pool<Particle> Pool { get; set; }

        int ParticleCount { get; }

        void Spawn(ParticleEmitter emitter);

        void Update(GameTime gameTime);

        void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position);
    }
}
