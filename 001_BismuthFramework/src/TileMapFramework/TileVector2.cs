/*
 * An integer grid coordinate that carries its tile size. Addition and subtraction are allowed only
 * between vectors with the same tile size. The == operator compares the size too, while Equals and
 * the hash compare only X and Y, so equality can be checked against a TileVector. Static helpers
 * turn pixel values into tile indices or into pixel values aligned to the tile grid.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.TileMapFramework
{
    public struct TileVector2 : IEquatable<TileVector>
    {
        public int X, Y;

        /// <summary>
        /// Pixel size of one tile. It is stored per vector and checked by the arithmetic operators.
        /// </summary>
        public int TileSize;

        public TileVector2(int x, int y, int tileSize)
        {
            this.X = x;
            this.Y = y;
            this.TileSize = tileSize;
        }

        public TileVector2(int value, int tileSize)
        {
            this.X = value;
            this.Y = value;
            this.TileSize = tileSize;
        }

        /// <summary>
        /// Components are truncated toward zero, so (3.7, -2.5) becomes (3, -2).
        /// </summary>
        public TileVector2(Vector2 vector, int tileSize)
        {
            this.X = (int)vector.X;
            this.Y = (int)vector.Y;
            TileSize = tileSize;
        }

        public static TileVector2 operator +(TileVector2 value1, TileVector2 value2)
        {
            // Mixing tile sizes throws rather than producing a vector whose units are ambiguous.
            if (value1.TileSize != value2.TileSize)
                throw new Exception("TileVectors with different TileSize can not be added!");

            // The result keeps the shared tile size.
            return new TileVector2(value1.X + value2.X, value1.Y + value2.Y, value1.TileSize);
        }

        public static TileVector2 operator -(TileVector2 value1, TileVector2 value2)
        {
            if (value1.TileSize != value2.TileSize)
                throw new Exception("TileVectors with different TileSize can not be added!");

            return new TileVector2(value1.X - value2.X, value1.Y - value2.Y, value1.TileSize);
        }

        /// <summary>
        /// Unlike Equals, this also requires equal tile sizes, so (1, 2, 16) == (1, 2, 32) is
        /// false.
        /// </summary>
        public static bool operator ==(TileVector2 value1, TileVector2 value2)
        {
            return value1.X == value2.X && value1.Y == value2.Y && value1.TileSize == value2.TileSize;
        }

        public static bool operator !=(TileVector2 value1, TileVector2 value2)
        {
            return value1.X != value2.X || value1.Y != value2.Y || value1.TileSize != value2.TileSize;
        }

        /// <summary>
        /// Measured in cells: X and Y only, without scaling by TileSize. For example, (3, 4) gives
        /// 5.
        /// </summary>
        public float Length()
        {
            return (float)Math.Sqrt(this.X * this.X + this.Y * this.Y);
        }

        public float LengthSquared()
        {
            return this.X * this.X + this.Y * this.Y;
        }

        public static int RoundToTile(float value, int tileSize, RoundMode mode)
        {
            // Values that sit exactly on a boundary move down one cell in Positive mode. Other
            // negative values step down so that truncation acts as floor: -10 with size 16 gives
            // -1.
            float quotient = value / tileSize;
            // The cast truncates toward zero; for example, 20 / 16 = 1.25 gives 1.
            var tile = (int)quotient;
            if (quotient == tile)
            {
                // For example, 32 with size 16 gives quotient 2, which becomes 1 in Positive mode
                // and stays 2 in other modes.
                if (mode == RoundMode.Positive)
                    tile--;
            }
            else if (value < 0)
                tile--;

            return tile;
        }

        /// <summary>
        /// Snaps a pixel value to a multiple of tileSize, rounding down. Ceiling mode rounds up
        /// instead by negating, rounding down and negating back. With size 16: 20 gives 16 and -10
        /// gives -16; in Ceiling mode, 20 gives 32 and 32 stays 32.
        /// </summary>
        public static float Round(float value, int tileSize, RoundMode mode)
        {
            if (mode == RoundMode.Ceiling)
                value = -value;

            // Truncation moves negative values toward zero, so the tile index is stepped down
            // whenever the division is not exact, which makes it a floor.
            if (value < 0)
            {
                float quotient = value / tileSize;
                int tile = (int)quotient;

                if (quotient != tile)
                    tile--;

                value = tile * tileSize;
            }
            else
            {
                // For values that are zero or positive, truncation is already the floor.
                int tile = (int)(value / tileSize);

                value = tile * tileSize;
            }

            if (mode == RoundMode.Ceiling)
                value = -value;

            return value;
        }

        /// <summary>
        /// For example, "{3,4,TileSize: 16}".
        /// </summary>
        public override string ToString()
        {
            return "{" + this.X + "," + this.Y + ",TileSize: " + this.TileSize + "}";
        }

        public override bool Equals(object obj)
        {
            // Equals ignores TileSize, unlike ==. It compares with a TileVector2 or a TileVector;
            // an argument of any other type, or null, is not equal.
            if (obj is TileVector2 vector2)
                return this.X == vector2.X && this.Y == vector2.Y;
            if (!(obj is TileVector other))
                return false;
            return this.X == other.X && this.Y == other.Y;
        }

        /// <summary>
        /// Compares only X and Y, since a TileVector's size is not considered here.
        /// </summary>
        public bool Equals(TileVector other)
        {
            return this.X == other.X && this.Y == other.Y;
        }

        /// <summary>
        /// Ignores TileSize, consistent with Equals. Swapped components collide; for example, (1,
        /// 2) and (2, 1) both give 3.
        /// </summary>
        public override int GetHashCode()
        {
            return this.X ^ this.Y;
        }
    }
}
