using System;
using Bismuth.Framework.Design;
using Microsoft.Xna.Framework;
using Bismuth.Framework.Extensions;

namespace Bismuth.Framework.Helpers
{
	public static class RandomHelper
	{
		static Random _random = new Random();

		/// <summary>
		/// Set a new seed to the pseudo random number generator.
		/// </summary>
		public static void SetSeed()
		{
			// Reseeds from the system clock; repeated calls close together can produce the same
			// sequence.
			_random = new Random();
		}

		/// <summary>
		/// Set a new seed to the pseudo random number generator.
		/// </summary>
		public static void SetSeed(int seed)
		{
			_random = new Random(seed);
		}

		/// <summary>
		/// Gets an int random number.
		/// </summary>
		public static int GetInt(int min, int max)
		{
			// Max is exclusive, so GetInt(1, 4) returns 1, 2 or 3. Random.Next throws when max is
			// below min, and when min equals max the result is always min.
			return _random.Next(max - min) + min;
		}

		/// <summary>
		/// Gets a float random number.
		/// </summary>
		public static float GetFloat(float min, float max)
		{
			// The range is half-open, [min, max); if min is greater than max the value falls
			// between them in reverse, with no exception.
			return (float)_random.NextDouble() * (max - min) + min;
		}

		/// <summary>
		/// Gets a double random number.
		/// </summary>
		public static double GetDouble(double min, double max)
		{
			return _random.NextDouble() * (max - min) + min;
		}

		/// <summary>
		/// Gets a Vector2 random number.
		/// </summary>
		public static Vector2 GetVector2(Vector2 min, Vector2 max)
		{
			return new Vector2(GetFloat(min.X, max.X), GetFloat(min.Y, max.Y));
		}
	}

	/// <summary>
	/// Represents a range of integers.
	/// </summary>
	public struct RandomInt
	{
		/// <summary>
		/// The beginning of the range.
		/// </summary>
		public int Min;

		/// <summary>
		/// The end of the range.
		/// </summary>
		public int Max;

		public RandomInt(int min, int max)
		{
			Min = min;
			Max = max;
		}

		public RandomInt(int value)
		{
			Min = value;
			Max = value;
		}

		/// <summary>
		/// Calculates a random number within the range.
		/// </summary>
		/// <returns></returns>
		public int GetValue()
		{
			// Max is never returned, so RandomInt(3, 5) yields only 3 or 4, and RandomInt(n)
			// always yields n.
			return RandomHelper.GetInt(Min, Max);
		}
	}

	/// <summary>
	/// Represents a range of floating point numbers.
	/// </summary>
	public struct RandomFloat
	{
		/// <summary>
		/// The beginning of the range.
		/// </summary>
		public float Min;

		/// <summary>
		/// The end of the range.
		/// </summary>
		public float Max;

		public RandomFloat(float min, float max)
		{
			Min = min;
			Max = max;
		}

		public RandomFloat(float value)
		{
			Min = value;
			Max = value;
		}

		/// <summary>
		/// Calculates a random number within the range.
		/// </summary>
		/// <returns></returns>
		public float GetValue()
		{
			return RandomHelper.GetFloat(Min, Max);
		}
	}

	/// <summary>
	/// Represents a range of 2-dimensional points.
	/// </summary>
	public struct RandomVector2
	{
		/// <summary>
		/// The beginning of the range.
		/// </summary>
		public Vector2 Min;

		/// <summary>
		/// The end of the range.
		/// </summary>
		public Vector2 Max;

		public RandomVector2(Vector2 min, Vector2 max)
		{
			Min = min;
			Max = max;
		}

		public RandomVector2(Vector2 value)
		{
			Min = value;
			Max = value;
		}

		/// <summary>
		/// Calculates a random number within the range.
		/// </summary>
		/// <returns></returns>
		public Vector2 GetValue()
		{
			return RandomHelper.GetVector2(Min, Max);
		}
	}
}
