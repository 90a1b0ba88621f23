/*
 * Keeps a list of bodies, a tolerance and a flag that switches collision handling on or off. It
 * raises two events: Colliding, whose handlers can cancel, and Collision, which only notifies.
 * DoCollisions does nothing here, and derived spaces override it to test a body against the space.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Bismuth.Framework.Mathematics;

namespace Bismuth.Framework.Physics.Collision
{
	public class CollisionSpace : ICollisionSpace
	{
		private CollidingEventHandler _colliding;
		public event CollidingEventHandler Colliding
		{
			add { _colliding += value; }
			remove { _colliding -= value; }
		}

		private CollisionEventHandler _collision;
		public event CollisionEventHandler Collision
		{
			add { _collision += value; }
			remove { _collision -= value; }
		}

		private bool _handleCollision = true;
		private List<Body> _bodies = new List<Body>();
		private float _tolerance = 0.5f;

		public CollisionSpace() { }

		public CollisionSpace(IEnumerable<Body> bodies)
		{
			foreach (Body body in bodies)
			{
				this.Bodies.Add(body);
			}
		}

		/// <summary>
		/// All handlers receive the same args object, so the last handler to set Cancel decides the
		/// result. With no subscribers the result is false.
		/// </summary>
		public virtual bool OnColliding(Body a, Body b)
		{
			if (_colliding != null)
			{
				CollidingEventArgs e = new CollidingEventArgs(a, b);
				_colliding(this, e);
				return e.Cancel;
			}
			return false;
		}

		/// <summary>
		/// Handlers cannot change the outcome here because nothing is read back from the args.
		/// </summary>
		public virtual void OnCollision(Body a, Body b)
		{
			if (_collision != null)
			{
				CollisionEventArgs e = new CollisionEventArgs(a, b);
				_collision(this, e);
			}
		}

		public bool HandleCollision
		{
			get { return _handleCollision; }
			set { _handleCollision = value; }
		}

		public List<Body> Bodies { get { return _bodies; } }

		public float Tolerance
		{
			get { return _tolerance; }
			set { _tolerance = value; }
		}

		public virtual void DoCollisions(Body body)
		{
			// no default implemenation needed
		}
	}
}
