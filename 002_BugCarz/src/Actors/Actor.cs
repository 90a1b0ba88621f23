/*
 * Base class for game objects that own a physics body, which is created in the constructor with
 * the actor as its owner, so the position and rotation properties always have a body behind them.
 * Subclasses override the empty LoadContent, Collision, Update and Draw hooks.
 */
using System.Collections.Generic;
using BugCarz.Assets;
using Microsoft.Xna.Framework;
using Bismuth.Framework.Physics;
using Bismuth.Framework.Physics.Collision;

namespace BugCarz.Actors
{
    public abstract class Actor
    {
        /// <summary>
        /// Shared by every actor; the hook and the wheel draw their collision circles when it is
        /// set.
        /// </summary>
        public static bool IsDebugMode;

        private Body body;
        /// <summary>
        /// List node made once in the constructor so the actor can be linked into and out of a list
        /// without allocating a new node.
        /// </summary>
        internal LinkedListNode<Actor> Node;

        public BugCarzGame Game { get; private set; }
        public World World { get; internal set; }
        public Body Body
        {
            get { return body; }
            private set { body = value; }
        }
        
        public Vector2 Position
        {
            get { return body.Position; }
            set 
            { 
                // Setting the previous value too leaves no gap between old and new position after
                // a direct placement.
                body.Position = value;
                body.PreviousPosition = value;
            }
        }

        public float Rotation
        {
            get { return body.Rotation; }
            set
            {
                body.Rotation = value;
                body.PreviousRotation = value;
            }
        }

        public Actor(BugCarzGame game)
        {
            Node = new LinkedListNode<Actor>(this);
            Game = game;
            Body = new Body(this);
        }

        public virtual void LoadContent() { }
        public virtual void Collision(Actor other, ICollisionSpace collisionSpace) { }

        public virtual void Update(GameTime gameTime) 
        {
        }

        public virtual void Draw(GameTime gameTime) { }
    }
}
