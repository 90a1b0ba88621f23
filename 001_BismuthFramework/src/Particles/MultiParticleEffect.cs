using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bismuth.Framework.Particles
{
    /// <summary>
    /// 특정한 IParticleEffect 를 여러 개 결합하여 하나처럼 조작할 수 있게 합니다.
    /// </summary>
    public class MultiParticleEffect : IParticleEffect
    {
        /// <summary>
        /// The list is exposed directly. Effects added later only receive the pool when Pool is
        /// assigned again.
        /// </summary>
        private List<IParticleEffect> _particleEffects = new List<IParticleEffect>();

        /// <summary>
        /// 파티클 이펙트 컬렉션
        /// </summary>
        public List<IParticleEffect> ParticleEffects
        {
            get { return _particleEffects; }
        }

        /// <summary>
        /// 파티클 풀
        /// </summary>
        private Pool<Particle> _pool;

        /// <summary>
        /// 파티클 풀
        /// </summary>
        public Pool<Particle> Pool
        {
            get { return _pool; }
            set
            {
                // Every current child is given the same pool, so they all share one particle
                // supply.
                _pool = value;

                foreach (var p in _particleEffects)
                    p.Pool = _pool;
            }
        }

        /// <summary>
        /// 결합된 모든 파티클 이펙트들의 파티클 수의 합산
        /// </summary>
        public int ParticleCount
        {
            get
            {
                // With no child effects the count is 0.
                int sum = 0;
                foreach (var p in _particleEffects)
                {
                    sum += p.ParticleCount;
                }

                return sum;
            }
        }

        /// <summary>
        /// 지정한 이미터에서 파티클을 생성합니다. 결합된 모든 파티클 이펙트에서 파티클을 생성합니다. 
        /// </summary>
        /// <param name="emitter"></param>
        public void Spawn(ParticleEmitter emitter)
        {
            // Every child spawns from the same emitter, so one call produces each effect's
            // particles.
            foreach (var p in _particleEffects)
                p.Spawn(emitter);
        }

        /// <summary>
        /// 파티클상태를 갱신합니다.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            foreach (var p in _particleEffects)
                p.Update(gameTime);
        }

        /// <summary>
        /// 파티클을 그립니다. 
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        /// <param name="position"></param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position)
        {
            // Children draw in list order at the same position.
            foreach (var p in _particleEffects)
                p.Draw(gameTime, spriteBatch, position);
        }
    }
}
