/*
 * Keeps circular bodies inside an axis-aligned rectangle by checking its four edges in turn. For
 * each edge a body crosses, OnColliding can cancel the rest of the check. Otherwise, when
 * HandleCollision is set, the body is pushed back to touch the edge and its velocity across that
 * edge is reversed at half speed. Every crossing is reported against a placeholder body that
 * stands for the wall, and OnCollision forwards the report to any Actor owners.
 */
using Bismuth.Framework.Mathematics;
using Bismuth.Framework.Physics;
using Bismuth.Framework.Physics.Collision;
using Bismuth.Framework.Physics.Shapes;

using Microsoft.Xna.Framework;

using BugCarz.Actors;

namespace BugCarz.Collision
{
    public class BorderCollisionSpace : CollisionSpace
    {
        /// <summary>
        /// Stands in for the wall as the second body in every reported collision.
        /// </summary>
        private Body _dummyBody;

        public BoundingBox2D BoundingBox { get; set; }

        public BorderCollisionSpace()
            : base()
        {
            _dummyBody = new Body(this);
        }

        /// <summary>
        /// The cast means only bodies with a CircleShape can be passed in. Example: with Min.X 40,
        /// radius 20 and X 30, the body moves to X 60, and an X velocity of -100 becomes 50. A true
        /// result from OnColliding returns at once, so the later edges go unchecked for this call.
        /// </summary>
        public override void DoCollisions(Body body)
        {
            CircleShape shape = (CircleShape)body.Shape;

            if (body.Position.X - shape.Radius < BoundingBox.Min.X)
            {
                if (OnColliding(body, _dummyBody))
                    return;

                if (HandleCollision)
                {
                    body.Position.X = BoundingBox.Min.X + shape.Radius;
                    body.Velocity.X = -body.Velocity.X * 0.5f;
                }

                OnCollision(body, _dummyBody);
            }

            if (body.Position.Y - shape.Radius < BoundingBox.Min.Y)
            {
                if (OnColliding(body, _dummyBody))
                    return;

                if (HandleCollision)
                {
                    body.Position.Y = BoundingBox.Min.Y + shape.Radius;
                    body.Velocity.Y = -body.Velocity.Y * 0.5f;
                }

                OnCollision(body, _dummyBody);
            }

            if (body.Position.X + shape.Radius > BoundingBox.Max.X)
            {
                if (OnColliding(body, _dummyBody))
                    return;

                if (HandleCollision)
                {
                    body.Position.X = BoundingBox.Max.X - shape.Radius;
                    body.Velocity.X = -body.Velocity.X * 0.5f;
                }

                OnCollision(body, _dummyBody);
            }

            if (body.Position.Y + shape.Radius > BoundingBox.Max.Y)
            {
                if (OnColliding(body, _dummyBody))
                    return;

                if (HandleCollision)
                {
                    body.Position.Y = BoundingBox.Max.Y - shape.Radius;
                    body.Velocity.Y = -body.Velocity.Y * 0.5f;
                }

                OnCollision(body, _dummyBody);
            }
        }

        public override void OnCollision(Body a, Body b)
        {
            // Either owner may not be an Actor, and then the other actor receives null as its
            // partner.
            Actor ActorA = a.Owner as Actor;
            Actor ActorB = b.Owner as Actor;

            if (ActorA != null)
                ActorA.Collision(ActorB, this);

            if (ActorB != null)
                ActorB.Collision(ActorA, this);

            base.OnCollision(a, b);
        }
    }
}
