/*
 * Lets a bug car carry one larvae: a collision picks up a free larvae and takes it out of the
 * world, and Update then moves it with the hook each frame. Slime hits take HP from the carried
 * larvae, and at zero HP it is dropped with a blood burst. Inside a nest with the car almost
 * stopped, the larvae is put back into the world as free and the player's score goes up by one.
 * Each pickup, drop and delivery plays the car's claw storyboard forward to close or in reverse to
 * open.
 */
using BugCarz.Actors;
using Microsoft.Xna.Framework;
using Bismuth.Framework.Physics.Shapes;
using Bismuth.Framework.Physics;
using Microsoft.Xna.Framework.Graphics;
using Bismuth.Framework.Particles;
using Bismuth.Framework.Physics.Collision;
using Bismuth.Framework.Graphics;

namespace BugCarz.Actors
{
    public class BugHook : Actor
    {
        /// <summary>
        /// Emits the blood burst when the carried larvae dies.
        /// </summary>
        private ParticleEmitter _emitter = new ParticleEmitter();
        /// <summary>
        /// Offset added to the car's rotation to turn the carried larvae.
        /// </summary>
        private float _larvaeRotation;

        public BugCar BugCar { get; private set; }
        public Larvae Larvae { get; set; }

        public BugHook(BugCarzGame game, BugCar bugCar) : base(game)
        {
            // Collision circle of radius 10 that touches larvae and slime balls.
            Body.Shape = new CircleShape(10);
            Body.Mass = 1;

            this.BugCar = bugCar;
        }

        public override void LoadContent()
        {
            _emitter.ParticleEffect = Game.BattleScene.BloodParticleEffect;
        }

        public override void Collision(Actor other, ICollisionSpace collisionSpace)
        {
            // Picks up only when the hook is empty, the other actor is a larvae still in a world,
            // and the hook is outside every nest, so a just-delivered larvae is not taken again.
            if (other != null && other.World != null && other is Larvae && Larvae == null && !IsHookInNest())
            {
                var larvae = (Larvae)other;
                if (larvae.IsDead || larvae.IsPickedUp || larvae.IsFree)
                {
                    return;
                }
                // Once out of the world the larvae is moved by Update and drawn by Draw here.
                World.Remove(other);
                Larvae = larvae;
                Larvae.IsPickedUp = true;
                // Example: car at 1.0 and larvae at 0.4 give 0.6, so with the car later at 2.0 the
                // larvae is set to 2.6.
                _larvaeRotation = BugCar.Rotation - Larvae.Rotation;
                BugCar.CloseClawsStoryboard.Direction = AnimationDirection.Forward;
                BugCar.CloseClawsStoryboard.Play();
            }

            // Each slime ball hit costs the carried larvae 1 HP.
            if (Larvae != null && other is SlimeBall)
            {
                Larvae.HP -= 1;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (Larvae != null)
            {
                Larvae.UpdateBlink(gameTime);
                // A dead larvae is let go without being added back to the world.
                if (Larvae.HP <= 0)
                {
                    Larvae = null;
                    _emitter.Position = Position;
                    _emitter.Emit();
                    BugCar.CloseClawsStoryboard.Direction = AnimationDirection.Reverse;
                    BugCar.CloseClawsStoryboard.Play();
                }
                else
                {
                    Larvae.Position = Position;
                    Larvae.Rotation = BugCar.Rotation + _larvaeRotation;
                    if (IsHookInNest())
                    {
                        Larvae.IsBlinking = true;
                        // Delivery needs the car's speed under 2, so driving through a nest only
                        // makes the larvae blink.
                        if (BugCar.Body.Velocity.Length() < 2f) 
                        { 
                            Game.SoundManager.GetCue("Points").Play(); 
                            Larvae.IsPickedUp = false;
                            // IsFree stops this larvae from being picked up again.
                            Larvae.IsFree = true;
                            World.Add(Larvae);
                            BugCar.Player.Score += 1;
                            Larvae = null;
                            BugCar.CloseClawsStoryboard.Direction = AnimationDirection.Reverse;
                            BugCar.CloseClawsStoryboard.Play();
                        }
                    }
                    else
                    {
                        Larvae.IsBlinking = false;
                    }
                }
            }
        }

        /// <summary>
        /// Compares squared distances so no square root is needed; with a nest of radius 200, a
        /// hook 150 away gives 22500 &lt; 40000 and counts as inside. Each nest's shape must be a
        /// CircleShape, or the cast throws.
        /// </summary>
        public bool IsHookInNest()
        {
            foreach (var doodad in Game.BattleScene.Arena.Doodads)
            {
                if (doodad is Nest)
                {
                    var distance = Position - doodad.Position;
                    var shape = (CircleShape)doodad.Body.Shape;
                    if (distance.LengthSquared() < shape.Radius * shape.Radius)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void Draw(GameTime gameTime)
        {
            if (Larvae != null)
            {
                // The carried larvae is drawn here because it is out of the world.
                Larvae.Draw(gameTime);
            }

            if (Actor.IsDebugMode)
            {
                CircleShape shape = (CircleShape)Body.Shape;
                Game.PrimitiveBatch.DrawCircle(Body.Position, shape.Radius, Color.Orange, Color.Transparent);
            }
        }
    }
}
