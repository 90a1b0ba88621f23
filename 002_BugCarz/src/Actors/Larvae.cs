/*
 * Models a small crawling creature whose state is kept in flags: alive and crawling, dead (shown
 * as a fading splat, then removed), or free (flying as a butterfly). A wheel moving fast enough
 * kills it on contact. Update then takes its body out of the battle scene's larvae collision
 * space, and 5000 ms later removes it from the world. While it is alive and not picked up, it
 * makes a random wandering choice every 200 to 3000 ms. Its velocity is recomputed from its
 * rotation and speed on every frame.
 */
namespace BugCarz.Actors
{
    using System;
    using System.Collections.Generic;
    using Bismuth.Framework;
    using Bismuth.Framework.Graphics;
    using Bismuth.Framework.Helpers;
    using Bismuth.Framework.Physics;
    using Bismuth.Framework.Physics.Collision;
    using Bismuth.Framework.Physics.Shapes;
    using Bismuth.Framework.SceneFramework;
    using Bismuth.Framework.Storyboarding;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;

    public class Larvae : Actor
    {
        public Texture2D SplatTexture { get; set; }
        public Vector2 Origin { get; set; }
        public Animation CrawlAnimation { get; set; }
        public bool IsDead { get; set; }
        public bool IsPickedUp { get; set; }
        public bool IsFree { get; set; }
        public int HP { get; set; }
        public Animation ButterFlyAnimation { get; set; }
        public bool IsBlinking { get; set; }

        /// <summary>
        /// Milliseconds until the next random wandering decision.
        /// </summary>
        private float _behaviorTime;
        private float _speed;
        /// <summary>
        /// Milliseconds left after death before removal; Draw also uses it for the splat's fade.
        /// </summary>
        private float _deadTime = 5000;
        /// <summary>
        /// Collision only sets this flag, and the body leaves the larvae space at the start of the
        /// next Update.
        /// </summary>
        private bool _removeFromCollisionSpace = false;
        /// <summary>
        /// Cycles from 200 down to 0 while blinking; Draw shows plum above 100 and white below.
        /// </summary>
        private float _blinkTimer = 0;

        public Larvae(BugCarzGame game) :
            base(game)
        {
            // Radius 5. The first decision comes after a random 200 to 3000 ms, so larvae do not
            // all change behavior together.
            this.Body.Shape = new CircleShape(5);
            this._behaviorTime = RandomHelper.GetFloat(200, 3000);
            this.HP = 2;
        }

        public override void LoadContent()
        {
            this.SplatTexture = this.Game.Content.Load<Texture2D>("Textures/Particles/Splat");
            this.Origin = new Vector2(this.SplatTexture.Width, this.SplatTexture.Height) * 0.5f;

            this.CrawlAnimation = this.Game.XmlContent.Load<Animation>("Animations/Larvae", "Larvae", true);
            this.ButterFlyAnimation = this.Game.XmlContent.Load<Animation>("Animations/Butterfly", "Butterfly", true);
        }

        /// <summary>
        /// Shares the splat texture and origin, but builds new Animation instances so clones do not
        /// share an animation object. Flags, timers and body state are not copied, and the
        /// constructor draws a fresh behavior time.
        /// </summary>
        public Larvae Clone()
        {
            var clone = new Larvae(this.Game);

            clone.Origin = this.Origin;
            clone.SplatTexture = this.SplatTexture;
            clone.CrawlAnimation = new Animation(this.CrawlAnimation);
            clone.ButterFlyAnimation = new Animation(this.ButterFlyAnimation);

            return clone;
        }

        /// <summary>
        /// Only a wheel whose squared speed exceeds 3 (speed above about 1.73) kills. A larva that
        /// is already dead, picked up or free ignores hits, so the splat sound plays only once.
        /// </summary>
        public override void Collision(Actor other, ICollisionSpace collisionSpace)
        {
            if (other is Wheel)
                if (!this.IsDead && !this.IsPickedUp  && !this.IsFree)
                    if (((Wheel)other).Body.Velocity.LengthSquared() > 3)
                    {
                        this.IsDead = true;
                        this._speed = 0;
                        this.Body.AngularVelocity = 0;
                        this.Game.SoundManager.GetCue("Splat").Play();
                        _removeFromCollisionSpace = true;
                    }
        }
        /// <summary>
        /// While blinking, counts the timer down and reloads it to 200 when it runs out, giving a
        /// 200 ms cycle. Update does not call this, so the owner must call it.
        /// </summary>
        public void UpdateBlink(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (IsBlinking)
            {
                _blinkTimer -= elapsed;
                if (_blinkTimer <= 0)
                    _blinkTimer = 200;
            }
        }
        public override void Update(GameTime gameTime)
        {
            var elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (_removeFromCollisionSpace)
            {
                // Done before the dead check so the body leaves the larvae space on the first
                // frame after the kill.
                Game.BattleScene.LarvaeCollisionSpace.Bodies.Remove(Body);
                _removeFromCollisionSpace = false;
            }
            if (this.IsDead)
            {
                // Counts down from 5000. When it reaches zero the larva leaves the world, and
                // removal from the larvae space is repeated.
                this._deadTime -= elapsed;

                if (this._deadTime <= 0)
                {
                    this.World.Remove(this);
                    this.Game.BattleScene.LarvaeCollisionSpace.Bodies.Remove(Body);
                }
            }

            else
                if (!this.IsPickedUp)
                {
                    // A free larva always flies at speed 10. At each decision it picks a new
                    // random turn rate in [-1, 1] when GetInt returns above 0; otherwise it keeps
                    // its current turn.
                    if (IsFree)
                    {
                        ButterFlyAnimation.Play();
                        ButterFlyAnimation.Update(gameTime);

                        _speed = 10;
                        _behaviorTime -= elapsed;
                        if (_behaviorTime <= 0)
                        {
                            _behaviorTime = RandomHelper.GetFloat(200, 3000);
                            int rand = RandomHelper.GetInt(0, 3);
                            if (rand > 0)
                            {
                                Body.AngularVelocity = RandomHelper.GetFloat(-1, 1);
                            }
                        }
                    }
                    else
                    {
                        // While crawling, each decision either starts crawling at speed 10 with a
                        // random turn rate or stops completely with the animation halted.
                        this.CrawlAnimation.Update(gameTime);

                        _behaviorTime -= elapsed;
                        if (_behaviorTime <= 0)
                        {
                            _behaviorTime = RandomHelper.GetFloat(200, 3000);

                            int rand = RandomHelper.GetInt(0, 3);
                            if (rand > 0)
                            {
                                this.CrawlAnimation.Play();
                                _speed = 10;
                                Body.AngularVelocity = RandomHelper.GetFloat(-1, 1);
                            }
                            else
                            {
                                this.CrawlAnimation.Stop();
                                _speed = 0;
                                Body.AngularVelocity = 0;
                            }
                        }
                    }

                }

            // Runs in every state. Rotation 0 moves toward negative Y. A dead larva has speed 0
            // and stays still, while a picked-up larva keeps whatever speed it last had.
            Vector2 velocity = new Vector2(
                               (float)Math.Sin(this.Rotation),
                               -(float)Math.Cos(this.Rotation));
            this.Body.Velocity = velocity * _speed;

        }

        /// <summary>
        /// Dead larvae cast no shadow. The butterfly's shadow sits 10 units off and the crawler's
        /// 3, both black at 30% opacity.
        /// </summary>
        public void DrawShadow(GameTime gameTime)
        {
            if (this.IsDead) return;
            if (this.IsFree)
            this.ButterFlyAnimation.Draw(gameTime, this.Game.SpriteBatch, this.Position + new Vector2(10), Color.Black * 0.3f, this.Rotation + MathHelper.Pi, 0.2f);
            else
            this.CrawlAnimation.Draw(gameTime, this.Game.SpriteBatch, this.Position + new Vector2(3), Color.Black * 0.3f, this.Rotation + MathHelper.Pi, 0.2f);
        }

        public override void Draw(GameTime gameTime)
        {
            // Free takes precedence over dead, and dead over blinking, when choosing what to draw.
            if (IsFree)
                ButterFlyAnimation.Draw(gameTime, this.Game.SpriteBatch, this.Position, this.Rotation + MathHelper.Pi, 0.2f);

            else
                if (this.IsDead)
                {
                    // The alpha factor is _deadTime / 2000. It is above 1 for the first 3000 ms
                    // and then falls to 0; for example, 1000 ms left gives 0.5.
                    this.Game.SpriteBatch.Draw(this.SplatTexture, 
                                                this.Position, 
                                                null, 
                                                Color.White * (_deadTime / 2000), this.Rotation,
                                                this.Origin, 
                                                1, 
                                                SpriteEffects.None, 
                                                0);
                }
                else 
                    if (IsBlinking)
                    {
                        Color blinkColor = (_blinkTimer > 100) ? Color.Plum : Color.White ;
                        this.CrawlAnimation.Draw(gameTime, this.Game.SpriteBatch, this.Position, blinkColor, this.Rotation + MathHelper.Pi, 0.2f);
                    }
                    else
                        this.CrawlAnimation.Draw(gameTime, this.Game.SpriteBatch, this.Position, this.Rotation + MathHelper.Pi,  0.2f);
                

            if (IsDebugMode)
            {
                var circle = (CircleShape)this.Body.Shape;
                Game.PrimitiveBatch.DrawCircle(this.Body.Position,
                circle.Radius,
                Color.Yellow,
                Color.Transparent);
            }
        }
    }
}
