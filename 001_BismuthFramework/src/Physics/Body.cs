using System.Collections.Generic;
using Bismuth.Framework.Mathematics;
using Bismuth.Framework.Physics.Collision;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Physics
{
    /// <summary>
    /// 강체. Position, Velocity and the other state are fields, so callers can set one axis at a time.
    /// </summary>
    public class Body
    {
        private float _mass = 1.0f;
        private List<ICollisionSpace> _collisionSpaces = new List<ICollisionSpace>();

        /// <summary>
        /// The object this body belongs to, or null.
        /// </summary>
        public object Owner { get; set; }

        public Vector2 Position;
        public Vector2 PreviousPosition;
        /// <summary>
        /// Units per second.
        /// </summary>
        public Vector2 Velocity;
        /// <summary>
        /// Summed over a step and cleared by the simulator after use.
        /// </summary>
        public Vector2 Force;

        public float Rotation;
        public float PreviousRotation;
        public float AngularVelocity;
        public float AngularForce;

        /// <summary>
        /// Velocity kept per millisecond on each axis; One keeps all of it. The simulator resets it to One after use.
        /// </summary>
        public Vector2 Damping = Vector2.One;
        public float Elasticity;

        public bool IsFixed;
        public bool IsEnabled = true;
        public bool IgnoreGravity;

        public IShape Shape { get; set; }

        /// <summary>
        /// Setting the mass also sets InverseMass; a mass of 0 gives an inverse mass of 0.
        /// </summary>
        public float Mass
        {
            get { return _mass; }
            set
            {
                _mass = value;
                InverseMass = value != 0.0f ? 1.0f / value : 0.0f;
            }
        }

        public float InverseMass { get; private set; }

        public float InverseMomentOfInertia { get; private set; }

        /// <summary>
        /// The shape's box in local space, centred on the body's position.
        /// </summary>
        public BoundingBox2D BoundingBox
        {
            get { return Shape.BoundingBox; }
        }

        public List<ICollisionSpace> CollisionSpaces
        {
            get { return _collisionSpaces; }
        }

        public Body()
        {
            InverseMass = 1.0f;
        }

        public Body(object owner)
            : this()
        {
            Owner = owner;
        }

        /// <summary>
        /// Computes the inverse moment of inertia from the shape and the mass, so it must be called
        /// after both are set.
        /// </summary>
        public void ComputeMomentOfInertia()
        {
            float momentOfInertia = Shape.ComputeMomentOfInertia(Mass);
            InverseMomentOfInertia = momentOfInertia != 0.0f ? 1.0f / momentOfInertia : 0.0f;
        }

        /// <summary>
        /// Adds the force, and the torque it gives about the body's position.
        /// </summary>
        public void ApplyForceAtWorldPoint(Vector2 point, Vector2 force)
        {
            Vector2 arm = point - Position;
            Force += force;
            AngularForce += arm.X * force.Y - arm.Y * force.X;
        }
    }
}
