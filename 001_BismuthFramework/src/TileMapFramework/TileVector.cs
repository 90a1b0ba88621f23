using System;
using Bismuth.Framework.Design;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.TileMapFramework
{
	/// <summary>
	/// Represents an integer vector of two coordinates, X and Y, addressing a tile.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(TileVectorConverter))]
	public struct TileVector : IEquatable<TileVector>
	{
		#region Fields
		/// <summary>
		/// The x coordinate.
		/// </summary>
		public int X;
		/// <summary>
		/// The y coordinate.
		/// </summary>
		public int Y;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructs a tile vector with X and Y from two values.
		/// </summary>
		/// <param name="x">The X coordinate in the new vector.</param>
		/// <param name="y">The Y coordinate in the new vector.</param>
		public TileVector(int x, int y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// Constructs a tile vector with X and Y set to the same value.
		/// </summary>
		/// <param name="value">The value to assign to both X and Y.</param>
		public TileVector(int value)
		{
			X = value;
			Y = value;
		}

		/// <summary>
		/// Constructs a tile vector from the truncated components of a Vector2.
		/// </summary>
		/// <param name="vector">The vector whose components are truncated to X and Y.</param>
		public TileVector(Vector2 vector)
		{
			// Casting to int truncates toward zero, so (-0.5, 1.9) becomes (0, 1) rather than (-1,
			// 1); use FromVector with a RoundMode for floor-style results.
			X = (int)vector.X;
			Y = (int)vector.Y;
		}
		#endregion

		#region Public static members
		/// <summary>
		/// Returns a TileVector with both components set to zero.
		/// </summary>
		public static TileVector Zero
		{
			get
			{
				return new TileVector(0);
			}
		}

		/// <summary>
		/// Adds two vectors.
		/// </summary>
		/// <param name="value1">Source vector.</param>
		/// <param name="value2">Source vector.</param>
		/// <returns></returns>
		public static TileVector operator +(TileVector value1, TileVector value2)
		{
			return new TileVector(value1.X + value2.X, value1.Y + value2.Y);
		}

		/// <summary>
		/// Subtracts a vector from a vector.
		/// </summary>
		/// <param name="value1">Source vector.</param>
		/// <param name="value2">Source vector.</param>
		/// <returns></returns>
		public static TileVector operator -(TileVector value1, TileVector value2)
		{
			return new TileVector(value1.X - value2.X, value1.Y - value2.Y);
		}

		/// <summary>
		/// Compares whether two TileVector instances are equal.
		/// </summary>
		/// <param name="value1">Source TileVector.</param>
		/// <param name="value2">Source TileVector.</param>
		/// <returns></returns>
		public static bool operator ==(TileVector value1, TileVector value2)
		{
			return value1.X == value2.X && value1.Y == value2.Y;
		}

		/// <summary>
		/// Compares whether two TileVector instances are not equal.
		/// </summary>
		/// <param name="value1">Source TileVector.</param>
		/// <param name="value2">Source TileVector.</param>
		/// <returns></returns>
		public static bool operator !=(TileVector value1, TileVector value2)
		{
			return value1.X != value2.X || value1.Y != value2.Y;
		}
		#endregion

		/// <summary>
		/// Returns the length of this vector.
		/// </summary>
		/// <returns></returns>
		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y);
		}

		/// <summary>
		/// Returns the squared length of this vector.
		/// </summary>
		/// <returns></returns>
		public float LengthSquared()
		{
			return X * X + Y * Y;
		}

		/// <summary>
		/// Rounds a value to fit to a tilemap.
		/// </summary>
		/// <returns></returns>
		public static int RoundToTile(float value, int tileSize, RoundMode mode)
		{
			// Maps a coordinate to a tile index. Off-boundary values floor, so with tileSize 16,
			// 20 gives 1 and -4 gives -1. An exact boundary value like 32 gives 2, or 1 under
			// RoundMode.Positive, so the boundary falls in the tile to its left.
			float quotient = value / tileSize;
			int tile = (int)quotient;
			if (quotient == tile)
			{
				if (mode == RoundMode.Positive)
					tile--;
			}
			else
			{
				// The int cast truncates toward zero, so a negative non-integer quotient has to be
				// decremented to floor it; -0.25 truncates to 0, and without this it would share
				// tile 0 with positive values.
				if (value < 0)
					tile--;
			}
			return tile;
		}

		/// <summary>
		/// Rounds a value to a multiple of tileSize.
		/// </summary>
		/// <returns></returns>
		public static float Round(float value, int tileSize, RoundMode mode)
		{
			// Ceiling is computed as the negated floor of the negated value. With tileSize 16, 20
			// becomes -20, floors to -32, and comes back as 32.
			if (mode == RoundMode.Ceiling)
				value = -value;

			if (value < 0)
			{
				// Floors a negative value to a multiple of tileSize, so -20 with tileSize 16 gives
				// -32, not the -16 truncation would give.
				float quotient = value / tileSize;
				int tile = (int)quotient;
				if (quotient != tile)
				{
					tile--;
				}
				value = tile * tileSize;
			}
			else
			{
				// Values at or above zero only need truncation, which equals floor here; 20 with
				// tileSize 16 gives 16.
				int tile = (int)(value / tileSize);
				value = tile * tileSize;

			}

			if (mode == RoundMode.Ceiling)
				value = -value;
			
			return value;
		}
		
		/// <summary>
		/// Converts a X,Y position into a tilevector.
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="tileSize"></param>
		/// <returns></returns>
		public static TileVector FromVector(Vector2 vector, int tileSize)
		{
			// Truncates toward zero, so positions in (-tileSize, tileSize) all map to tile 0 on
			// that axis.
			return new TileVector((int)(vector.X / tileSize), (int)(vector.Y / tileSize));
		}

		/// <summary>
		/// Converts a X,Y position into a tilevector.
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="tileSize"></param>
		/// <returns></returns>
		public static TileVector FromVector(Vector2 vector, int tileSize, RoundMode mode)
		{
			return new TileVector(RoundToTile(vector.X, tileSize, mode), 
				RoundToTile(vector.Y, tileSize, mode));
		}

		/// <summary>
		/// Converts a X,Y position into a tilevector.
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="tileSize"></param>
		/// <returns></returns>
		public static TileVector FromVector(Vector2 vector, int tileSize, RoundMode modeX, RoundMode modeY)
		{
			return new TileVector(RoundToTile(vector.X, tileSize, modeX),
				RoundToTile(vector.Y, tileSize, modeY));
		}

		/// <summary>
		/// Converts a X,Y position into a tilevector.
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="tileSize"></param>
		/// <returns></returns>
		public static TileVector FromVector(Vector2 vector, TileVector tileSize)
		{
			return new TileVector((int)(vector.X / tileSize.X), 
				(int)(vector.Y / tileSize.Y));
		}

		/// <summary>
		/// Converts a X,Y position into a tilevector.
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="tileSize"></param>
		/// <returns></returns>
		public static TileVector FromVector(Vector2 vector, TileVector tileSize, RoundMode mode)
		{
			return new TileVector(RoundToTile(vector.X, tileSize.X, mode),
				RoundToTile(vector.Y, tileSize.Y, mode));
		}

		/// <summary>
		/// Converts a X,Y position into a tilevector.
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="tileSize"></param>
		/// <returns></returns>
		public static TileVector FromVector(Vector2 vector, TileVector tileSize, RoundMode modeX, RoundMode modeY)
		{
			return new TileVector(RoundToTile(vector.X, tileSize.X, modeX),
				RoundToTile(vector.Y, tileSize.Y, modeY));
		}

		/// <summary>
		/// Converts a tilevector into a X,Y position.
		/// </summary>
		/// <param name="cell"></param>
		/// <param name="tileSize"></param>
		/// <returns></returns>
		public static Vector2 ToVector(TileVector cell, int tileSize)
		{
			return new Vector2(cell.X * tileSize, cell.Y * tileSize);
		}

		/// <summary>
		/// Converts a tilevector into a X,Y position.
		/// </summary>
		/// <param name="cell"></param>
		/// <param name="tileSize"></param>
		/// <returns></returns>
		public static Vector2 ToVector(TileVector cell, TileVector tileSize)
		{
			return new Vector2(cell.X * tileSize.X, cell.Y * tileSize.Y);
		}

		/// <summary>
		/// Converts a tilevector into the X,Y position of the tile's center.
		/// </summary>
		/// <param name="cell"></param>
		/// <param name="tileSize"></param>
		/// <returns></returns>
		public static Vector2 ToVectorCenter(TileVector cell, int tileSize)
		{
			// Adds half a tile to the corner position; tile 3 with tileSize 16 gives 56.
			return new Vector2(cell.X * tileSize + 0.5f * tileSize, 
				cell.Y * tileSize + 0.5f * tileSize);
		}

		/// <summary>
		/// Converts a tilevector into the X,Y position of the tile's center.
		/// </summary>
		/// <param name="cell"></param>
		/// <param name="tileSize"></param>
		/// <returns></returns>
		public static Vector2 ToVectorCenter(TileVector cell, TileVector tileSize)
		{
			return new Vector2(cell.X * tileSize.X + 0.5f * tileSize.X,
				cell.Y * tileSize.Y + 0.5f * tileSize.Y);
		}

		/// <summary>
		/// Returns a string representation of the vector.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "{" + X + "," + Y + "}";
		}

		#region Equality members
		/// <summary>
		/// Determines whether the specified object is equal to this instance.
		/// </summary>
		/// <param name="obj">The object to compare with this instance.</param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			if (!(obj is TileVector))
				return false;
			TileVector comp = (TileVector)obj;
			return (X == comp.X && Y == comp.Y);
		}

		/// <summary>
		/// Determines whether the specified TileVector is equal to this instance.
		/// </summary>
		/// <param name="other">The TileVector to compare with this instance.</param>
		/// <returns></returns>
		public bool Equals(TileVector other)
		{
			return X == other.X && Y == other.Y;
		}

		/// <summary>
		/// Gets the hash code for this instance.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Unequal vectors whose components XOR to the same value share a hash; every (n, n)
			// hashes to 0, and (1, 2) and (2, 1) collide.
			return X ^ Y;
		}
		#endregion
	}
}
