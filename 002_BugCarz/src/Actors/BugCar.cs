/*
 * Builds a bug-shaped car from a main body, four wheels, a head and a hook, holds them together
 * with fixed-length links, and drives them from player input each frame. The constructor creates
 * the parts and a collision space of the car's own that holds all seven bodies. SetWheelPositions
 * must place the parts before CreateLinks runs, because each link's length is taken from the
 * current distance between its two bodies. AddToWorld then registers the parts and links. Update
 * turns input into steering, head turning, wheel speeds, braking and shooting, and eases angles
 * toward their targets at a fixed rate per millisecond. ShootSlime fires clones of a preloaded
 * slime ball.
 */
namespace BugCarz.Actors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Bismuth.Framework;
    using Bismuth.Framework.Graphics;
    using Bismuth.Framework.Physics;
    using Bismuth.Framework.Physics.Collision;
    using Bismuth.Framework.Physics.Shapes;
    using Bismuth.Framework.SceneFramework;
    using Bismuth.Framework.Storyboarding;
    using BugCarz.Collision;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class BugCar : Actor
    {
        /// <summary>
        /// Prototype created in LoadContent and cloned by ShootSlime for every shot. Collision
        /// spaces that AddCollisionSpace adds to it are copied onto each clone by
        /// SlimeBall.CloneCore, so LoadContent must run before AddCollisionSpace.
        /// </summary>
        private SlimeBall _slimeBallTemplate;
        /// <summary>
        /// Milliseconds left before another shot is allowed. ShootSlime sets it to 500 and Update
        /// counts it down, so it can end slightly below zero.
        /// </summary>
        private float _shootCooldown;

        public PlayerInput Input { get; set; }
        public Player Player { get; set; }
        public BugHead Head { get; private set; }
        public BugHook Hook { get; private set; }
        public Wheel[] Wheels { get; private set; }
        public List<Link> WheelLinks { get; private set; }
        public GameVisual BodyVisual { get; set; }
        public GameVisual HeadVisual { get; set; }
        public Storyboard ShootStoryboard { get; set; }
        public Storyboard HeadIdleStoryboard { get; set; }
        public Storyboard BodyIdleStoryboard { get; set; }
        public Storyboard CloseClawsStoryboard { get; set; }

        /// <summary>
        /// SteeringControl is the angle change per millisecond. At 0.003, a swing from 0 to the 0.6
        /// maximum takes 200 ms.
        /// </summary>
        public float SteeringControl { get; set; }
        public float DestinationSteeringAngle { get; set; }
        public float SteeringAngle { get; set; }
        public float SteeringMaxAngle { get; set; }

        /// <summary>
        /// Same scheme for the head: at 0.003 per millisecond, reaching the 0.8 maximum from center
        /// takes about 267 ms.
        /// </summary>
        public float HeadControl { get; set; }
        public float DestinationHeadAngle { get; set; }
        public float HeadAngle { get; set; }
        public float HeadMaxAngle { get; set; }

        public CircleCollisionSpace CollisionSpace { get; private set; }

        public BugCar(BugCarzGame game)
            : base(game)
        {
            // The main body has mass 20 and a 30-unit circle. The inertia computed below uses
            // these values, so they are set first.
            this.Body.Mass = 20;
            this.Body.Shape = new CircleShape(30);
            this.SteeringControl = 0.003f;
            this.SteeringMaxAngle = 0.6f;
            this.HeadControl = 0.003f;
            this.HeadMaxAngle = 0.8f;

            this.WheelLinks = new List<Link>();
            this.Head = new BugHead(game, this);
            this.Hook = new BugHook(game, this);
            this.Wheels = new Wheel[4];

            // Each car's own space lists the body, the four wheels, the head and the hook, in that
            // order.
            this.CollisionSpace = new CircleCollisionSpace();
            this.CollisionSpace.Bodies.Add(this.Body);

            for (var i = 0; i < 4; i++)
            {
                this.Wheels[i] = new Wheel(this.Game, this);
                this.CollisionSpace.Bodies.Add(this.Wheels[i].Body);
            }

            this.CollisionSpace.Bodies.Add(this.Head.Body);
            this.CollisionSpace.Bodies.Add(this.Hook.Body);

            this.Body.ComputeMomentOfInertia();
        }

        public override void LoadContent()
        {
            // Every storyboard and the body visual come from the same Storyboards/Bug asset,
            // selected by name.
            this.ShootStoryboard = this.Game.StoryboardLoader.Load<Storyboard>("Storyboards/Bug", "Slime");
            this.HeadIdleStoryboard = this.Game.StoryboardLoader.Load<Storyboard>("Storyboards/Bug", "ClawsIdle");
            this.BodyIdleStoryboard = this.Game.StoryboardLoader.Load<Storyboard>("Storyboards/Bug", "BodyIdle");
            this.CloseClawsStoryboard = this.Game.StoryboardLoader.Load<Storyboard>("Storyboards/Bug", "CloseClaws");

            this.BodyVisual = this.Game.StoryboardLoader.Load<GameVisual>("Storyboards/Bug", "Body");
            // HeadHost is a child of the body visual. Rotating it in Update turns the head, and
            // its world rotation aims the shots.
            this.HeadVisual = GameVisualHelper.Find(this.BodyVisual, "HeadHost");

            // The shoot animation stays disabled until ShootSlime enables it, while both idle
            // animations start playing at once.
            this.ShootStoryboard.IsEnabled = false;
            this.BodyIdleStoryboard.Play();
            this.HeadIdleStoryboard.Play();

            for (var i = 0; i < 4; i++)
                this.Wheels[i].LoadContent();

            // Wheels 1 and 3 sit on the positive X side (see SetWheelPositions), so their sprite
            // is mirrored to match the other side.
            this.Wheels[1].WheelAnimationSpriteEffects = SpriteEffects.FlipHorizontally;
            this.Wheels[3].WheelAnimationSpriteEffects = SpriteEffects.FlipHorizontally;

            // The template gets this car as Owner, which SlimeBall.CheckCollision uses to skip
            // this car's own parts.
            this._slimeBallTemplate = new SlimeBall(this.Game);
            this._slimeBallTemplate.Owner = this;
            this._slimeBallTemplate.LoadContent();

            this.Hook.LoadContent();

            this.Game.StoryboardLoader.Unload();
        }

        /// <summary>
        /// Joins every part of the car to an outside collision space. The slime-ball template only
        /// joins border spaces and the arena's space, so shots react to walls and arena doodads
        /// through physics, while hits on other cars are found by SlimeBall.CheckCollision. This
        /// requires LoadContent to have run and Game.BattleScene.Arena to exist.
        /// </summary>
        public void AddCollisionSpace(ICollisionSpace collisionSpace)
        {
            this.Body.CollisionSpaces.Add(collisionSpace);

            for (var i = 0; i < 4; i++)
                this.Wheels[i].Body.CollisionSpaces.Add(collisionSpace);

            this.Head.Body.CollisionSpaces.Add(collisionSpace);
            this.Hook.Body.CollisionSpaces.Add(collisionSpace);

            if ((collisionSpace is BorderCollisionSpace) || (collisionSpace == this.Game.BattleScene.Arena.CollisionSpace))
                this._slimeBallTemplate.Body.CollisionSpaces.Add(collisionSpace);
        }

        /// <summary>
        /// Only the wheels and the hook join larvae spaces, and Larvae.Collision reacts only to
        /// wheels, so the body and head never touch larvae.
        /// </summary>
        public void AddLarvaeCollisionSpace(CircleCollisionSpace collisionSpace)
        {
            for (var i = 0; i < 4; i++)
                this.Wheels[i].Body.CollisionSpaces.Add(collisionSpace);

            this.Hook.Body.CollisionSpaces.Add(collisionSpace);
        }

        /// <summary>
        /// Builds 14 links. The four wheels form a rectangle with no diagonals (0-1, 0-2, 1-3,
        /// 2-3), and each wheel is tied to the body. The head is held by wheels 0 and 1 and the
        /// body, and the hook by wheels 2 and 3 and the body. This must run after
        /// SetWheelPositions, because each length comes from the current positions.
        /// </summary>
        public void CreateLinks()
        {
            this.AddLink(this.Wheels[0].Body, this.Wheels[1].Body);
            this.AddLink(this.Wheels[0].Body, this.Wheels[2].Body);
            this.AddLink(this.Wheels[1].Body, this.Wheels[3].Body);
            this.AddLink(this.Wheels[2].Body, this.Wheels[3].Body);

            this.AddLink(this.Wheels[0].Body, this.Body);
            this.AddLink(this.Wheels[1].Body, this.Body);
            this.AddLink(this.Wheels[2].Body, this.Body);
            this.AddLink(this.Wheels[3].Body, this.Body);
            this.AddLink(this.Wheels[0].Body, this.Head.Body);
            this.AddLink(this.Wheels[1].Body, this.Head.Body);
            this.AddLink(this.Body, this.Head.Body);

            this.AddLink(this.Wheels[2].Body, this.Hook.Body);
            this.AddLink(this.Wheels[3].Body, this.Hook.Body);
            this.AddLink(this.Body, this.Hook.Body);
        }

        private void AddLink(Body a, Body b)
        {
            // When the cars are not moving it occationally flips over, this adds a bit of stability
            var link = new Link(a, b, 0.0f);
            // Min and max are both the distance at creation, so the link keeps the pair at a fixed
            // length. For example, wheels 0 and 1 placed at x -30 and +30 get a 60-unit link.
            link.MaxDistance = (a.Position - b.Position).Length();
            link.MinDistance = link.MaxDistance;
            link.Influence = InfluenceMode.Mixed;
            this.WheelLinks.Add(link);
        }

        /// <summary>
        /// Offsets are in world units from the car position, with no rotation applied. The wheels
        /// sit at ±30 X and ±20 Y, the head 32 toward negative Y and the hook 40 toward positive Y.
        /// </summary>
        public void SetWheelPositions()
        {
            this.Wheels[0].Position = this.Position + new Vector2(-30, -20);
            this.Wheels[1].Position = this.Position + new Vector2(30, -20);
            this.Wheels[2].Position = this.Position + new Vector2(-30, 20);
            this.Wheels[3].Position = this.Position + new Vector2(30, 20);

            this.Head.Position = this.Position + new Vector2(0, -32);
            this.Hook.Position = this.Position + new Vector2(0, 40);
        }

        /// <summary>
        /// The first add uses the parameter and the rest use this.World, so this.World must refer
        /// to that same world once the car has been added.
        /// </summary>
        public void AddToWorld(World world)
        {
            world.Add(this);

            for (var i = 0; i < 4; i++)
                this.World.Add(this.Wheels[i]);

            this.World.Add(this.Head);
            this.World.Add(this.Hook);

            // If CreateLinks has not run yet, WheelLinks is empty and no constraints reach the
            // simulator.
            foreach (var link in this.WheelLinks)
                this.World.PhysicsSimulator.Add(link);
        }

        public override void Update(GameTime gameTime)
        {
            // All timers and easing rates in this method use milliseconds.
            var elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (this._shootCooldown > 0)
                this._shootCooldown -= elapsed;

            // Rotate all bodies
            var headToBody = this.Position - this.Head.Position;
            // The rotation is derived from where the physics has put the head rather than
            // simulated on its own. With the head straight toward negative Y, headToBody is (0,
            // 32) and the rotation is 0. With the head toward +X, headToBody is (-32, 0) and the
            // rotation is π/2.
            this.Body.Rotation = (float)Math.Atan2(-headToBody.X, headToBody.Y);

            // Wheels take the body's rotation, so their Angle below is steering relative to the
            // car.
            for (var i = 0; i < 4; i++)
                this.Wheels[i].Body.Rotation = this.Body.Rotation;

            // Head, steering
            this.HeadVisual.Rotation = 0;
            // Targets reset to zero every frame, so with no key held the steering and head ease
            // back to center. If Left and Right are both held, Right wins because it is checked
            // second.
            this.DestinationSteeringAngle = 0;
            this.DestinationHeadAngle = 0;

            if (this.Input.Left.IsPressed)
            {
                this.DestinationSteeringAngle = -this.SteeringMaxAngle;
                this.DestinationHeadAngle = -this.HeadMaxAngle;
            }

            if (this.Input.Right.IsPressed)
            {
                this.DestinationSteeringAngle = this.SteeringMaxAngle;
                this.DestinationHeadAngle = this.HeadMaxAngle;
            }

            // Steps SteeringAngle toward its target and clamps so it never overshoots. At 16 ms a
            // step is 0.048, so from 0.58 toward 0.6 it stops at 0.6. Once the first branch ends
            // at or below the target, the second branch cannot also fire.
            if (this.SteeringAngle < this.DestinationSteeringAngle)
            {
                this.SteeringAngle += this.SteeringControl * elapsed;

                if (this.SteeringAngle > this.DestinationSteeringAngle)
                    this.SteeringAngle = this.DestinationSteeringAngle;
            }

            if (this.SteeringAngle > this.DestinationSteeringAngle)
            {
                this.SteeringAngle -= this.SteeringControl * elapsed;

                if (this.SteeringAngle < this.DestinationSteeringAngle)
                    this.SteeringAngle = this.DestinationSteeringAngle;
            }

            // Head

            if (this.HeadAngle < this.DestinationHeadAngle)
            {
                // Same clamped easing as steering, using HeadControl.
                this.HeadAngle += this.HeadControl * elapsed;

                if (this.HeadAngle > this.DestinationHeadAngle)
                    this.HeadAngle = this.DestinationHeadAngle;
            }

            if (this.HeadAngle > this.DestinationHeadAngle)
            {
                this.HeadAngle -= this.HeadControl * elapsed;

                if (this.HeadAngle < this.DestinationHeadAngle)
                    this.HeadAngle = this.DestinationHeadAngle;
            }

            // Wheels rotation/steering
            this.Wheels[0].Angle = this.SteeringAngle;
            this.Wheels[1].Angle = this.SteeringAngle;
            // Wheels 2 and 3 on the hook side get the opposite angle, so the two pairs of wheels
            // turn in opposite directions.
            this.Wheels[2].Angle = -this.SteeringAngle;
            this.Wheels[3].Angle = -this.SteeringAngle;
            // Reset to 0 at the top of Update and set here, so the head visual shows the eased
            // head angle.
            this.HeadVisual.Rotation = this.HeadAngle;

            // Driving and shooting
            if (this.Input.Up.IsPressed)
                for (var i = 0; i < 4; i++)
                    this.Wheels[i].Speed = 400;

            // Down is checked after Up, so holding both gives -200. When no drive key is held,
            // wheel speeds are not written here.
            if (this.Input.Down.IsPressed)
                for (var i = 0; i < 4; i++)
                    this.Wheels[i].Speed = -200;

            // IsPressedOnce allows one attempt per press, and the cooldown inside ShootSlime
            // limits the rate further.
            if (this.Input.ActionA.IsPressedOnce)
                this.ShootSlime();

            // Checked last, so braking overrides Up and Down in the same frame by zeroing speed
            // and marking each wheel blocked.
            if (this.Input.ActionB.IsPressed)
                for (var i = 0; i < 4; i++)
                {
                    this.Wheels[i].Speed = 0;
                    this.Wheels[i].IsBlocked = true;
                }

            // The body visual is re-placed every frame at half scale on the physics position and
            // rotation.
            this.BodyVisual.Scale = 0.5f;
            this.BodyVisual.Position = this.Position;
            this.BodyVisual.Rotation = this.Rotation;

            // When the shot animation ends, the head returns to its idle animation; ShootSlime
            // performs the reverse switch.
            if (this.ShootStoryboard.State == AnimationState.Finished)
            {
                this.ShootStoryboard.IsEnabled = false;
                this.HeadIdleStoryboard.IsEnabled = true;
                this.HeadIdleStoryboard.Play();
            }

            this.ShootStoryboard.Update(gameTime);
            this.HeadIdleStoryboard.Update(gameTime);
            this.BodyIdleStoryboard.Update(gameTime);
            this.CloseClawsStoryboard.Update(gameTime);
        }

        /// <summary>
        /// Does nothing while the cooldown runs, so there is at most one shot per 500 ms. The
        /// direction (sin r, -cos r) of the head's world rotation points toward negative Y at
        /// rotation 0. Recoil pushes the body at the head's position with 500 units of force
        /// opposite to the shot. The ball leaves at speed 700.
        /// </summary>
        public void ShootSlime()
        {
            if (this._shootCooldown <= 0)
            {
                this.Game.SoundManager.GetCue("ShootingAcid").Play();
                this._shootCooldown = 500; // ms
                var slimeSpeed = 700f;
                var slimeDirection = new Vector2(
                    (float)Math.Sin(this.HeadVisual.WorldRotation),
                    -(float)Math.Cos(this.HeadVisual.WorldRotation));

                // Recoil
                this.Body.ApplyForceAtWorldPoint(
                    this.Head.Position,
                    slimeDirection * -500);


                // Shoot new slime from the slime-cannon
                var slimeBall = (SlimeBall)this._slimeBallTemplate.Clone();
                // The ball starts at the head visual's world position, not at the head body, so it
                // matches the drawn head.
                slimeBall.Position = this.HeadVisual.WorldPosition;
                slimeBall.Body.Velocity = slimeDirection * slimeSpeed;
                this.World.Add(slimeBall);

                // Play shooting animation
                this.HeadIdleStoryboard.IsEnabled = false;
                // Idle is reset and stopped, and the shot animation is reset and replayed, so
                // every shot plays from the first frame.
                this.HeadIdleStoryboard.Reset();
                this.HeadIdleStoryboard.Stop();
                this.ShootStoryboard.IsEnabled = true;
                this.ShootStoryboard.Reset();
                this.ShootStoryboard.Play();
            }
        }

        /// <summary>
        /// The body shadow is offset by (5, 5) in black at 30% opacity, followed by each wheel's
        /// own shadow.
        /// </summary>
        public void DrawShadow(GameTime gameTime)
        {
            GameVisualShadow.Draw(
                this.BodyVisual,
                this.Game.SpriteBatch,
                new Vector2(5, 5),
                Color.Black * 0.3f);

            for (var i = 0; i < 4; i++)
                this.Wheels[i].DrawShadow(gameTime);
        }
        /// <summary>
        /// Wheels are not drawn by Draw, so the caller chooses their layer relative to the body.
        /// </summary>
        public void DrawWheels(GameTime gameTime) {
            for (var i = 0; i < 4; i++)
                    this.Wheels[i].Draw(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            // The body shadow is drawn by DrawShadow, under the wheels.
            this.BodyVisual.Draw(this.Game.SpriteBatch);

            this.Head.Draw(gameTime);
            this.Hook.Draw(gameTime);

            // In debug mode, the red circle shows the body's collision radius. The line runs from
            // the center toward negative Y, rotated by the body, so it points at the head side.
            if (IsDebugMode)
            {
                var circle = (CircleShape)this.Body.Shape;
                Game.PrimitiveBatch.DrawCircle(this.Body.Position, circle.Radius, Color.Red, Color.Transparent);
                Game.PrimitiveBatch.DrawLine(Vector2.Zero, new Vector2(0, -circle.Radius), Color.Red,
                    Matrix.CreateRotationZ(this.Body.Rotation) * Matrix.CreateTranslation(this.Position.X, this.Position.Y, 0));
            }
        }
    }
}
