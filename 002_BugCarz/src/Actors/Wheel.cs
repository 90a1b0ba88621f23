/*
 * Drives one wheel of a bug car: each frame the wheel points along the car's rotation plus its own
 * Angle and a sine wobble, sets its body velocity from Speed along that heading, and lets Speed
 * decay. Slime hits raise BrokenFactor, which widens the wobble, until the wheel is destroyed; a
 * destroyed wheel stops driving, shows a growing busted visual with blood, and regenerates after
 * about 20 seconds of game time. Update switches all four particle emitters off first and turns
 * each back on only under conditions that hold that frame. LoadContent must run before Update or
 * Draw, since the animation, storyboard, visual and emitter effects are set there.
 */
using System;
using Microsoft.Xna.Framework;
using Bismuth.Framework.Physics;
using Bismuth.Framework.Physics.Shapes;
using Bismuth.Framework.Storyboarding;
using Bismuth.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Bismuth.Framework.Particles;
using Bismuth.Framework.Physics.Collision;
using Bismuth.Framework.Helpers;

namespace BugCarz.Actors
{
    public class Wheel : Actor
    {
        /// <summary>
        /// Regeneration progress, from 0 up to just past 1; it also scales the busted visual.
        /// </summary>
        private float _regenTime;

        public float Speed { get; set; }
        public BugCar BugCar { get; private set; }
        /// <summary>
        /// Fixed offset from the car's rotation to this wheel's heading.
        /// </summary>
        public float Angle { get; set; }
        /// <summary>
        /// Wobble amplitude in radians; each slime hit adds 0.3, and explosion and regeneration
        /// reset it to 0.
        /// </summary>
        public float BrokenFactor { get; set; }
        /// <summary>
        /// Wobble phase; it advances faster at higher Speed.
        /// </summary>
        public float BrokenCounter { get; set; }
        public bool IsBlocked { get; set; }
        public Animation WheelAnimation { get; set; }
        public SpriteEffects WheelAnimationSpriteEffects { get; set; }
        public Storyboard BoilStoryboard { get; set; }
        public GameVisual BustedWheelVisual { get; set; }
        public bool IsDestroyed { get; set; }
        public ParticleEmitter BloodParticleEmitter { get; set; }
        public ParticleEmitter BloodSplatterParticleEmitter { get; set; }
        public ParticleEmitter TyreTracksParticleEmitter { get; set; }
        public ParticleEmitter DustParticleEmitter { get; set; }
        public Wheel(BugCarzGame game, BugCar bugCar) : base(game)
        {
            // Collision circle of radius 12.
            Body.Shape = new CircleShape(12.0f);
            this.BugCar = bugCar;
            BloodParticleEmitter = new ParticleEmitter();
            BloodSplatterParticleEmitter = new ParticleEmitter();
            TyreTracksParticleEmitter = new ParticleEmitter();
            TyreTracksParticleEmitter.SpawnRate = 10;
            DustParticleEmitter = new ParticleEmitter();
            DustParticleEmitter.SpawnRate = 10;
        }

        public override void LoadContent()
        {
            WheelAnimation = Game.XmlContent.Load<Animation>("Animations/Wheel", "Wheel", true);
            WheelAnimation.Play();

            BoilStoryboard = Game.StoryboardLoader.Load<Storyboard>("Storyboards/Boil", "Boil");
            BustedWheelVisual = Game.StoryboardLoader.Load<GameVisual>("Storyboards/Boil", "BustedWheel");
            BoilStoryboard.Play();
            // Both objects come from the Boil storyboard file and are loaded before Unload.
            Game.StoryboardLoader.Unload();

            BloodParticleEmitter.ParticleEffect = Game.BattleScene.BloodParticleEffect;
            BloodSplatterParticleEmitter.ParticleEffect = Game.BattleScene.BloodSplatterParticleEffect;
            TyreTracksParticleEmitter.ParticleEffect = Game.BattleScene.TyreTracksParticleEffect;
            ((BasicParticleEffect)TyreTracksParticleEmitter.ParticleEffect).Scale = 0.4f;
            DustParticleEmitter.ParticleEffect = Game.BattleScene.DustParticleEffect;
        }

        /// <summary>
        /// Replaces the velocity with speed along the body's heading: rotation 0 gives (0, -speed),
        /// up the screen, and rotation π/2 gives (speed, 0). Speed is left unchanged, so the next
        /// non-destroyed Update overwrites this velocity from Speed.
        /// </summary>
        public void ApplyForce(float speed)
        {
            Vector2 force;
            force.X = (float)Math.Sin(Body.Rotation) * speed;
            force.Y = -(float)Math.Cos(Body.Rotation) * speed;

            Body.Velocity = force;
        }

        /// <summary>
        /// Adds to Speed, so the push builds up: Speed 10 plus 5 gives a velocity of length 15,
        /// which Update then decays.
        /// </summary>
        public void ApplyForce2(float speed)
        {
            Speed = Speed + speed;
            Vector2 force;
            force.X = (float)Math.Sin(Body.Rotation) * Speed;
            force.Y = -(float)Math.Cos(Body.Rotation) * Speed;

            Body.Velocity = force;
        }

        public override void Update(GameTime gameTime)
        {
            BloodParticleEmitter.IsActive = false;
            BloodSplatterParticleEmitter.IsActive = false;
            TyreTracksParticleEmitter.IsActive = false;
            DustParticleEmitter.IsActive = false;

            // Elapsed milliseconds; regeneration and wobble use it, but the Speed decay does not.
            var elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (IsDestroyed)
            {
                // At 0.00005 per millisecond, reaching 1 takes 20000 ms, i.e. 20 seconds.
                _regenTime += elapsed * 0.00005f;
                
                Body.Damping = new Vector2(0.995f);

                BustedWheelVisual.Scale = _regenTime;
                BustedWheelVisual.Rotation = BugCar.Rotation;
                // When the wheel sprite is not flipped, the visual is turned by π so it faces the
                // other side of the car.
                if (WheelAnimationSpriteEffects != SpriteEffects.FlipHorizontally)
                {
                    BustedWheelVisual.Rotation += MathHelper.Pi;
                }

                Vector2 heading;
                // Unit vector a quarter turn from the visual's rotation; the visual sits 18 units
                // back along it from the wheel.
                heading.X = (float)Math.Sin(BustedWheelVisual.Rotation + MathHelper.PiOver2);
                heading.Y = -(float)Math.Cos(BustedWheelVisual.Rotation + MathHelper.PiOver2);
                BustedWheelVisual.Position = Position - heading * 18f;
                

                BoilStoryboard.Update(gameTime);

                // This phase lasts the first 4000 ms, with the spawn rate rising from 5 to 35.
                if (_regenTime < 0.2f)
                {
                    // The blood springs out a quarter turn from the busted visual, along the heading.
                    BloodParticleEmitter.Rotation = BustedWheelVisual.Rotation + MathHelper.PiOver2;
                    BloodParticleEmitter.ParticleEffect = Game.BattleScene.BloodSpringParticleEffect;
                    BloodParticleEmitter.SpawnRate = 5 + 30 * (_regenTime / 0.2f);
                    BloodParticleEmitter.IsActive = true;

                    // Subtracting a negated distance puts the splatter 50 to 150 units forward
                    // along the heading, shrinking to 0 as the phase ends; at 0.1 with a roll of
                    // 100 it lands 50 units out.
                    BloodSplatterParticleEmitter.Position = Position - heading * -RandomHelper.GetFloat(50, 150) * (1 - _regenTime / 0.2f);
                    BloodSplatterParticleEmitter.SpawnRate = 5 + 30 * (_regenTime / 0.2f);
                    BloodSplatterParticleEmitter.IsActive = true;
                }
                // The last 0.005 of progress, about 100 ms, switches to ordinary blood.
                if (_regenTime > 0.995f)
                {
                    BloodParticleEmitter.ParticleEffect = Game.BattleScene.BloodParticleEffect;
                    BloodParticleEmitter.SpawnRate = 10;
                    BloodParticleEmitter.IsActive = true;
                }
                // Regeneration is done: the wheel drives again with no wobble and the counters
                // restart from 0.
                if (_regenTime > 1f)
                {
                    Game.SoundManager.GetCue("AcidHitting").Play();
                    IsDestroyed = false;
                    BrokenFactor = 0;
                    BrokenCounter = 0;
                    _regenTime = 0f;
                }
            }
            else
            {
                // Example: Speed 100 over 16 ms advances the phase by 0.112 radians.
                BrokenCounter += elapsed * Speed * 0.00007f;
                // With BrokenFactor 0 there is no wobble; after two hits, at 0.6, the heading
                // swings by up to ±0.6 radians.
                Rotation = BugCar.Rotation + Angle + (float)Math.Sin(BrokenCounter) * BrokenFactor;
                // A 5% loss each frame, so how fast the wheel slows depends on frame rate.
                Speed *= 0.95f;
                Vector2 force;
                force.X = (float)Math.Sin(Body.Rotation) * Speed;
                force.Y = -(float)Math.Cos(Body.Rotation) * Speed;   
                Body.Velocity = force;

                // The animation rate is half the magnitude of Speed, played backwards when the
                // wheel rolls in reverse.
                if (Speed < 0)
                {
                    WheelAnimation.Direction = AnimationDirection.Reverse;
                    WheelAnimation.FPS = -Speed * 0.5f;
                }
                else
                {
                    WheelAnimation.Direction = AnimationDirection.Forward;
                    WheelAnimation.FPS = Speed * 0.5f;
                }
                WheelAnimation.Update(gameTime);

                // Dust shows when this wheel's velocity differs from the car body's by more than
                // 220.
                if ((BugCar.Body.Velocity - Body.Velocity).Length() > 220)
                {
                    DustParticleEmitter.IsActive = true;
                }
            }

            // The brake blocks a wheel only for the frame on which it is held, and a blocked
            // wheel leaves tyre tracks.
            if (IsBlocked)
            {
                TyreTracksParticleEmitter.IsActive = true;
                IsBlocked = false;
            }

            // The splatter emitter keeps the position set during the spring phase, while the
            // others follow the wheel.
            BloodParticleEmitter.Position = Position;
            BloodParticleEmitter.Update(gameTime);
            BloodSplatterParticleEmitter.Update(gameTime);
            TyreTracksParticleEmitter.Position = Position;
            TyreTracksParticleEmitter.Rotation = Rotation;
            TyreTracksParticleEmitter.Update(gameTime);

            DustParticleEmitter.Position = Position;
            DustParticleEmitter.Rotation = Rotation;
            DustParticleEmitter.Update(gameTime);
        }

        /// <summary>
        /// Each slime hit adds 0.3. Starting from 0, the third hit passes the limit and explodes the
        /// wheel.
        /// </summary>
        public override void Collision(Actor other, ICollisionSpace collisionSpace)
        {
            if (IsDestroyed)
            {
                return;
            }
            if (other is SlimeBall)
            {
                BrokenFactor += 0.3f;
            }
            // BrokenFactor changes only through slime hits, so another actor's collision explodes
            // nothing unless it is already above 0.6.
            if (BrokenFactor > 0.6f)
            {
                Explode();
                Game.SoundManager.GetCue("Deaths").Play();
            }
        }

        /// <summary>
        /// Applies the same slime damage rule as Collision, for callers outside the collision pass.
        /// </summary>
        public void TakeDamage(Actor other)
        {
            if (IsDestroyed)
            {
                return;
            }
            if (other is SlimeBall)
            {
                BrokenFactor += 0.3f;
            }
            if (BrokenFactor > 0.6f)
            {
                Explode();
                Game.SoundManager.GetCue("Deaths").Play();
            }
        }

        /// <summary>
        /// Only flags the wheel; Update carries out regeneration, starting from the _regenTime of 0
        /// left by the last one.
        /// </summary>
        public void Explode()
        {
            BrokenFactor = 0f;
            IsDestroyed = true;
        }

        public void DrawShadow(GameTime gameTime)
        {
            if (IsDestroyed)
            {
                return;
            }
            // Shadow drawn 5 units down and right at 30% black and half scale; it is hidden while
            // the wheel is destroyed.
            WheelAnimation.Draw(gameTime, Game.SpriteBatch, Position + new Vector2(5f, 5f), Color.Black * 0.3f, Rotation, 0.5f, WheelAnimationSpriteEffects, 0f);
        }

        public override void Draw(GameTime gameTime)
        {
            if (IsDestroyed)
            {
                BustedWheelVisual.Draw(Game.SpriteBatch);
            }
            else
            {
                WheelAnimation.Draw(gameTime, Game.SpriteBatch, Position, Rotation, 0.5f, WheelAnimationSpriteEffects, 0f);
            }

            if (Actor.IsDebugMode)
            {
                CircleShape shape = (CircleShape)Body.Shape;
                Game.PrimitiveBatch.DrawCircle(Body.Position, shape.Radius, Color.Blue, Color.Transparent);
                // Debug line from the centre to the rim along the heading, rotated and then moved
                // to the wheel's position.
                Game.PrimitiveBatch.DrawLine(Vector2.Zero, new Vector2(0, -shape.Radius), Color.Blue, Matrix.CreateRotationZ(Body.Rotation) * Matrix.CreateTranslation(Position.X, Position.Y, 0));
            }
        }
    }
}
