using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Bismuth.Framework.Helpers;

namespace Bismuth.Framework.Particles
{
	public class Particle
	{
		/// <summary>
		/// Gets the particles node.
		/// </summary>
		public LinkedListNode<Particle> Node
		{
			get;
			private set;
		}

		/// <summary>
		/// Represents an individual particle with scaling and rotation ability.
		/// </summary>
		public Particle()
		{
			// The node is created once and wraps this particle, so spawning and removing need no
			// new node. A node can be in only one LinkedList at a time.
			Node = new LinkedListNode<Particle>(this);
		}

		public Vector2 Position;
		public Vector2 Velocity;
		public float Rotation;
		public float AngularVelocity;
		public Vector4 Color;
		public float Scale;
		/// <summary>
		/// Timer and Duration are in milliseconds; Timer is advanced by elapsed milliseconds.
		/// </summary>
		public float Timer;
		public float Duration;
		public int Data;
	}
}
