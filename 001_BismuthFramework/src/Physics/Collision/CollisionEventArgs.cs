/*
 * Event data naming the two bodies A and B of a contact. CollidingEventArgs adds a writable Cancel
 * flag; CollisionEventArgs carries only the pair.
 */
namespace Bismuth.Framework.Physics.Collision
{
	public class CollidingEventArgs
	{
		public CollidingEventArgs(Body a, Body b)
		{
			this.A = a;
			this.B = b;
		}

		public Body A
		{
			get;
			private set;
		}

		public Body B
		{
			get;
			private set;
		}

		public bool Cancel
		{
			get;
			set;
		}
	}


	public class CollisionEventArgs
	{
		public CollisionEventArgs(Body a, Body b)
		{
			this.A = a;
			this.B = b;
		}

		public Body A
		{
			get;
			private set;
		}

		public Body B
		{
			get;
			private set;
		}
	}
}
