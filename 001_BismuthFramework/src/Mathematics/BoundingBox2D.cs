using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Mathematics
{
	/// <summary>
	/// An axis aligned box in two dimensions, from Min (top left) to Max (bottom right).
	/// </summary>
	public struct BoundingBox2D
	{
		public Vector2 Min;
		public Vector2 Max;

		public BoundingBox2D(Vector2 min, Vector2 max)
		{
			Min = min;
			Max = max;
		}

		public BoundingBox2D(float minX, float minY, float maxX, float maxY)
		{
			Min = new Vector2(minX, minY);
			Max = new Vector2(maxX, maxY);
		}

		/// <summary>
		/// Both axes share the same range: (-200, 200) spans from (-200,-200) to (200,200).
		/// </summary>
		public BoundingBox2D(float min, float max)
		{
			Min = new Vector2(min);
			Max = new Vector2(max);
		}

		public static BoundingBox2D operator +(BoundingBox2D value1, Vector2 value2)
		{
			return new BoundingBox2D(value1.Min + value2, value1.Max + value2);
		}

		public static BoundingBox2D operator -(BoundingBox2D value1, Vector2 value2)
		{
			return new BoundingBox2D(value1.Min - value2, value1.Max - value2);
		}

		/// <summary>
		/// The square that just holds the circle.
		/// </summary>
		public static BoundingBox2D CreateFromCircle(BoundingCircle circle)
		{
			return new BoundingBox2D(circle.Center - new Vector2(circle.Radius), circle.Center + new Vector2(circle.Radius));
		}

		/// <summary>
		/// Boxes that only touch do not count as intersecting.
		/// </summary>
		public bool Intersects(BoundingBox2D value)
		{
			return Min.X < value.Max.X && Max.X > value.Min.X && Min.Y < value.Max.Y && Max.Y > value.Min.Y;
		}

		/// <summary>
		/// The smallest box that holds both boxes.
		/// </summary>
		public BoundingBox2D Union(BoundingBox2D value)
		{
			return new BoundingBox2D(Vector2.Min(Min, value.Min), Vector2.Max(Max, value.Max));
		}

		/// <summary>
		/// Writes the corners in the order 0 Min, 1 top right, 2 Max, 3 bottom left.
		/// </summary>
		public void GetCorners(Vector2[] corners)
		{
			corners[0] = Min;
			corners[1] = new Vector2(Max.X, Min.Y);
			corners[2] = Max;
			corners[3] = new Vector2(Min.X, Max.Y);
		}
	}
}
