/*
 * A two-dimensional circle value used for hit tests. The operators shift the center by a vector.
 * Point and circle tests compare squared distances. When the center lies diagonally outside a box,
 * the box tests check only that box corner; otherwise they fall back to a box-versus-box test
 * against the box made from this circle.
 */
using System.Linq;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Mathematics
{
	public struct BoundingCircle
	{
		public Vector2 Center;
		public float Radius;

		public BoundingCircle(Vector2 center, float radius)
		{
			Center = center;
			Radius = radius;
		}

		public static BoundingCircle operator +(BoundingCircle value1, Vector2 value2)
		{
			return new BoundingCircle(value1.Center + value2, value1.Radius);
		}

		public static BoundingCircle operator -(BoundingCircle value1, Vector2 value2)
		{
			return new BoundingCircle(value1.Center - value2, value1.Radius);
		}

		public static BoundingCircle operator +(Vector2 value1, BoundingCircle value2)
		{
			return new BoundingCircle(value1 + value2.Center, value2.Radius);
		}

		public static BoundingCircle operator -(Vector2 value1, BoundingCircle value2)
		{
			return new BoundingCircle(value1 - value2.Center, value2.Radius);
		}





		public bool Contains(Vector2 value)
		{
			// Squared lengths avoid a square root, and the strict < leaves rim points outside:
			// with radius 2, a point 2 away gives 4 < 4, false.
			return (value - Center).LengthSquared() < Radius * Radius;
		}

		public bool Intersects(BoundingCircle value)
		{
			// With radii 1 and 2 and centers exactly 3 apart, 9 < 9 is false, so merely touching
			// circles do not intersect.
			float dist = value.Radius + Radius;
			return (value.Center - Center).LengthSquared() < dist * dist;
		}

		public bool Intersects(BoundingBox2D value)
		{
			// Min corner
			if (Center.X < value.Min.X && Center.Y < value.Min.Y)
				return Contains(value.Min);
			// top right
			if (Center.X > value.Max.X && Center.Y < value.Min.Y)
				return Contains(new Vector2(value.Max.X, value.Min.Y));
			// bottom left
			if (Center.X < value.Min.X && Center.Y > value.Max.Y)
				return Contains(new Vector2(value.Min.X, value.Max.Y));
			// Max corner
			if (Center.X > value.Max.X && Center.Y > value.Max.Y)
				return Contains(value.Max);

			// Reached when the center lies within the box's horizontal or vertical span, where the
			// flat side rather than a corner is nearest.
			return value.Intersects(BoundingBox2D.CreateFromCircle(this));
		}

		public bool Intersects(BoundingBox2D value, out Vector2? corner)
		{
			// Stays null unless the center is diagonal to the box, so callers can tell a corner
			// hit from a side hit.
			corner = null;

			// Min corner
			if (Center.X < value.Min.X && Center.Y < value.Min.Y)
				corner = value.Min;
			// top right
			if (Center.X > value.Max.X && Center.Y < value.Min.Y)
				corner = new Vector2(value.Max.X, value.Min.Y);
			// bottom left
			if (Center.X < value.Min.X && Center.Y > value.Max.Y)
				corner = new Vector2(value.Min.X, value.Max.Y);
			// Max corner
			if (Center.X > value.Max.X && Center.Y > value.Max.Y)
				corner = value.Max;

			if (corner != null)
				return Contains(corner.Value);

			return value.Intersects(BoundingBox2D.CreateFromCircle(this));
		}
	}
}
