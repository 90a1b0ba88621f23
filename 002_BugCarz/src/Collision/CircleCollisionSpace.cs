using BugCarz.Actors;
using Bismuth.Framework.Physics;
using Bismuth.Framework.Physics.Shapes;
using Microsoft.Xna.Framework;
using Bismuth.Framework.Physics.Collision;

namespace BugCarz.Collision
{
    /// <summary>
    /// Circle-against-circle collision. Every body here must carry a CircleShape, otherwise the
    /// casts throw.
    /// </summary>
    public class CircleCollisionSpace : CollisionSpace
    {
        public override void DoCollisions(Body target)
        {
            foreach (var body in Bodies)
            {
                if (target != body && body.IsEnabled)
                {
                    DoCollision(target, (CircleShape)target.Shape, body, (CircleShape)body.Shape);
                }
            }
        }

        public void DoCollision(Body bodyA, CircleShape circleA, Body bodyB, CircleShape circleB)
        {
            float radius = (circleA.Radius + circleB.Radius);
            var offset = bodyB.Position - bodyA.Position;

            // Squared distances avoid a square root; circles that exactly touch do not collide.
            if (offset.LengthSquared() < radius * radius)
            {
                // When OnColliding returns true, both the response and OnCollision are skipped.
                if (OnColliding(bodyA, bodyB)) { return; }

                if (HandleCollision)
                {
                    // Only bodyB is checked. A fixed bodyA against a free bodyB goes through the
                    // shared branch below.
                    if (bodyB.IsFixed)
                    {
                        // Move bodyA so that the two body's no longer intersects with each other
                        float scalar = (radius + Tolerance) / offset.Length();
                        // If the centres coincide, offset.Length() is 0 and the scalar is
                        // infinite.
                        bodyA.Position = bodyB.Position - scalar * offset;

                        // Recalculate for changes in position
                        offset = bodyB.Position - bodyA.Position;

                        // Calculate the velocity along the normal between the two bodies prior to colliding
                        var velA = Vector2.Dot(bodyA.Velocity, offset) / offset.LengthSquared() * offset;

                        // Calculate the amount of velocity transferred between the two bodies, note that one of the bodies is fixed
                        float mass = bodyA.Mass + bodyB.Mass;
                        // With masses 1 and 1 and elasticity 1 the factor is 0, so bodyA loses its
                        // normal velocity and slides. With masses 1 and 9 it is -0.8, a bounce at
                        // 80% speed.
                        var impulse = velA * ((bodyA.Mass - bodyB.Mass * bodyB.Elasticity) / mass);

                        // Change the velocity of the two bodies to take into account a partially elastic collision
                        bodyA.Velocity = bodyA.Velocity + impulse - velA;
                    }
                    else
                    {
                        // Each body must be moved by the (scalar / 2) so that the two body's no longer intersects with each other
                        float scalar = ((radius + Tolerance) / offset.Length()) * 0.5f;
                        // Each body moves half the separation about the midpoint, whatever their
                        // masses.
                        var mid = (bodyA.Position + bodyB.Position) * 0.5f;
                        bodyA.Position = mid - scalar * offset;
                        bodyB.Position = mid + scalar * offset;

                        // Recalculate for changes in position
                        offset = bodyB.Position - bodyA.Position;

                        // Calculate the velocity along the normal between the two bodies prior to colliding
                        var velA = Vector2.Dot(bodyA.Velocity, offset) / offset.LengthSquared() * offset;
                        var velB = Vector2.Dot(bodyB.Velocity, offset) / offset.LengthSquared() * offset;

                        // Calculate the impulse
                        float mass = bodyA.Mass + bodyB.Mass;
                        var impulseA = velA * ((bodyA.Mass - bodyB.Mass * bodyB.Elasticity) / mass) +
                                       velB * ((bodyB.Mass + bodyB.Mass * bodyB.Elasticity) / mass);
                        var impulseB = velB * ((bodyB.Mass - bodyA.Mass * bodyA.Elasticity) / mass) +
                                       velA * ((bodyA.Mass + bodyA.Mass * bodyA.Elasticity) / mass);

                        // Change the velocity of the two bodies to take into account a partially elastic collision
                        bodyA.Velocity = bodyA.Velocity + impulseA - velA;
                        bodyB.Velocity = bodyB.Velocity + impulseB - velB;
                    }
                }
                // Runs even when HandleCollision is false, so actors still learn of overlaps.
                OnCollision(bodyA, bodyB);
            }
        }

        /// <summary>
        /// Both actors are told, each given the other. The other is null when that body's owner is
        /// not an Actor.
        /// </summary>
        public override void OnCollision(Body a, Body b)
        {
            var actorA = a.Owner as BugCarz.Actors.Actor;
            var actorB = b.Owner as BugCarz.Actors.Actor;
            if (actorA != null)
            {
                actorA.Collision(actorB, this);
            }
            if (actorB != null)
            {
                actorB.Collision(actorA, this);
            }
            base.OnCollision(a, b);
        }
    }
}
