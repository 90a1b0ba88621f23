/*
 * Handles a projectile fired by BugCar that trails particles and, on a hit, plays sounds, spawns a
 * SlimeImpact at its position and removes itself. Hits arrive two ways: through the physics
 * Collision callback, for the collision spaces copied from its template, and through
 * CheckCollision. On each Update, CheckCollision scans the world's actors for wheels, hooks, car
 * bodies and heads of other cars using a direct circle-overlap test. Destroy is guarded, so
 * several hits in one frame remove the ball and spawn an impact only once.
 */
namespace BugCarz.Actors
{
    using System.Collections.Generic;
    using Bismuth.Framework;
    using Bismuth.Framework.Graphics;
    using Bismuth.Framework.Particles;
    using Bismuth.Framework.Physics;
    using Bismuth.Framework.Physics.Collision;
    using Bismuth.Framework.Physics.Shapes;
    using BugCarz.Collision;
    using Microsoft.Xna.Framework;

    public class SlimeBall : Projectile
    {
        /// <summary>
        /// Created once in LoadContent and shared by reference with every clone; Destroy clones it
        /// per impact.
        /// </summary>
        private SlimeImpact _slimeImpactTemplate;
        /// <summary>
        /// Set by the first Destroy so later calls return early.
        /// </summary>
        private bool _isDestroyed;

        public ParticleEmitter ParticleEmitter { get; private set; }

        public SlimeBall(BugCarzGame game)
            : base(game)
        {
            this.Body.Shape = new CircleShape(6);
            this.Body.Mass = 1;

            this.ParticleEmitter = new ParticleEmitter();
            this.ParticleEmitter.SpawnRate = 10;
            this.ParticleEmitter.IsActive = true;
        }

        public override void LoadContent()
        {
            // Requires Game.BattleScene.SlimeBallParticleEffect to be available when the template
            // loads; clones take the same effect in CloneCore.
            this.ParticleEmitter.ParticleEffect = this.Game.BattleScene.SlimeBallParticleEffect;
            this._slimeImpactTemplate = new SlimeImpact(this.Game);
            this._slimeImpactTemplate.LoadContent();
        }

        public override Projectile Clone()
        {
            var clone = new SlimeBall(this.Game);
            this.CloneCore(clone);

            return clone;
        }

        /// <summary>
        /// Besides the base projectile state, this copies the impact template reference, every
        /// collision space and the particle effect onto the clone.
        /// </summary>
        protected override void CloneCore(Projectile projectile)
        {
            base.CloneCore(projectile);

            var slimeBall = (SlimeBall)projectile;

            slimeBall._slimeImpactTemplate = this._slimeImpactTemplate;
            slimeBall.Body.CollisionSpaces.AddRange(this.Body.CollisionSpaces);

            slimeBall.ParticleEmitter.ParticleEffect = this.ParticleEmitter.ParticleEffect;
        }

        /// <summary>
        /// Every call plays the hit sound, and a hit on a car part also plays the hurt sound. The
        /// ball is destroyed when another actor is involved or when the space is a border, so a
        /// border contact without an actor still ends it.
        /// </summary>
        public override void Collision(Actor other, ICollisionSpace collisionSpace)
        {

            this.Game.SoundManager.GetCue("AcidHitting").Play();

            if (other is BugHead || other is BugHook || other is BugCar)
                this.Game.SoundManager.GetCue("Hurts").Play();

            if (other != null)
                this.Destroy();

            if (collisionSpace is BorderCollisionSpace)
                this.Destroy();
        }

        private void Destroy()
        {
            if (this._isDestroyed)
                return;

            this._isDestroyed = true;
            this.World.Remove(this);

            var impact = (SlimeImpact)this._slimeImpactTemplate.Clone();
            impact.Position = this.Position;
            this.World.Add(impact);
        }

        public override void Update(GameTime gameTime)
        {
            this.ParticleEmitter.Position = this.Position;
            this.ParticleEmitter.Update(gameTime);

            this.CheckCollision();
        }

        /// <summary>
        /// Tests each actor as a wheel, then a hook, then a car body, then a head, skipping parts
        /// whose car is this ball's Owner. A hit pushes the target's car with the ball's velocity
        /// as a force at the ball's position, then returns, so at most one target is hit per frame.
        /// Only wheels take damage, and destroyed wheels are skipped.
        /// </summary>
        public void CheckCollision()
        {
            foreach (var target in World.Actors)
            {
                if (target is Wheel)
                {
                    Wheel wheel = (Wheel)target;

                    if (wheel.BugCar != this.Owner)
                        if (!wheel.IsDestroyed)
                            if (IsColliding(target.Body))
                            {
                                wheel.TakeDamage(this);
                                Destroy();

                                wheel.BugCar.Body.ApplyForceAtWorldPoint(Body.Position, Body.Velocity);
                                return;
                            }
                }
                if (target is BugHook)
                {
                    BugHook hook = (BugHook)target;

                    if (hook.BugCar != this.Owner)
                        if (IsColliding(target.Body))
                        {
                            // The hook is told about the hit through its own Collision, with this
                            // ball as the other actor and no collision space.
                            hook.Collision(this, null);
                            Destroy();

                            hook.BugCar.Body.ApplyForceAtWorldPoint(Body.Position, Body.Velocity);
                            return;
                        }
                }

                if (target is BugCar)
                {
                    if (target != this.Owner)
                        if (IsColliding(target.Body))
                        {
                            Destroy();

                            target.Body.ApplyForceAtWorldPoint(Body.Position, Body.Velocity);
                            return;
                        }
                }

                // No damage
                if (target is BugHead)
                {
                    BugHead head = (BugHead)target;

                    if (head.BugCar != this.Owner)
                        if (IsColliding(target.Body))
                        {
                            Destroy();

                            head.BugCar.Body.ApplyForceAtWorldPoint(Body.Position, Body.Velocity);
                            return;
                        }
                }
            }
        }

        /// <summary>
        /// Both bodies must have circle shapes, or the casts fail. Squared distances are compared
        /// to avoid a square root. Radii 30 and 6 give 36, so centers closer than 36 (squared 1296)
        /// collide, and exactly touching does not.
        /// </summary>
        public bool IsColliding(Body bodyA)
        {
            Body bodyB = this.Body;
            CircleShape circleA = (CircleShape)bodyA.Shape;
            CircleShape circleB = (CircleShape)bodyB.Shape;
            float minDist = circleA.Radius + circleB.Radius;
            if ((bodyB.Position - bodyA.Position).LengthSquared() < minDist * minDist)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Only the debug outline is drawn here.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (IsDebugMode)
            {
                var circle = (CircleShape)this.Body.Shape;
                Game.PrimitiveBatch.DrawCircle(this.Body.Position, circle.Radius, Color.GreenYellow, Color.Transparent);
            }
        }
    }
}
