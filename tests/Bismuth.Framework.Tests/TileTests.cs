/*
 * Unit tests of tile-map indexing, rounding to tile coordinates and back, the TileVector type
 * converter, and circle-box intersection. Each case is a small worked example, with indices, tile
 * numbers and pixel values computed by hand from a 16-pixel tile or a 3-wide map. A change in how
 * boundaries or signs are handled therefore shows up as a single failing row.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using Bismuth.Framework.Mathematics;
using Bismuth.Framework.TileMapFramework;
using Microsoft.Xna.Framework;
using Xunit;

namespace Bismuth.Framework.Tests
{
	public class TileTests
	{
		[Theory]
		[InlineData(LoopMode.None, 2, 1, 5)]
		[InlineData(LoopMode.None, -1, 0, -1)]
		[InlineData(LoopMode.None, 0, 2, -1)]
		[InlineData(LoopMode.Horizontally, -1, 0, 2)]
		[InlineData(LoopMode.Horizontally, 0, -1, -1)]
		[InlineData(LoopMode.Vertically, 1, -1, 4)]
		[InlineData(LoopMode.Vertically, 3, 0, -1)]
		[InlineData(LoopMode.Both, 4, 3, 4)]
		public void TileMapIndexerHonoursLoopMode(LoopMode mode, int x, int y, int index)
		{
			// The map is 3 wide and 2 high, so tile (x, y) sits at index y*3+x; for example (2,1)
			// is 5. A looped axis wraps its coordinate, taking (-1,0) to column 2, and under Both
			// taking (4,3) to (1,1). An out-of-range coordinate on an axis that does not loop
			// gives null.
			var map = new TileMap(new TileVector(3, 2), new TileVector(16)) { LoopMode = mode };
			for (int i = 0; i < map.Map.Length; i++)
				map.Map[i] = new Tile();
			Assert.Same(index < 0 ? null : map.Map[index], map[new TileVector(x, y)]);
		}

		[Theory]
		[InlineData(20f, RoundMode.Floor, 1, 16f)]
		[InlineData(-4f, RoundMode.Floor, -1, -16f)]
		[InlineData(32f, RoundMode.Floor, 2, 32f)]
		[InlineData(32f, RoundMode.Positive, 1, 32f)]
		[InlineData(20f, RoundMode.Ceiling, 1, 32f)]
		[InlineData(-20f, RoundMode.Ceiling, -2, -16f)]
		public void TileVectorRounding(float value, RoundMode mode, int tile, float rounded)
		{
			// Floor gives the tile holding the value and that tile's lower edge. Ceiling gives the
			// same tile but its upper edge, so 20 is tile 1 rounded to 32, and -20 is tile -2
			// rounded to -16. Positive puts an exact boundary such as 32 in the tile below it.
			Assert.Equal(tile, TileVector.RoundToTile(value, 16, mode));
			Assert.Equal(rounded, TileVector.Round(value, 16, mode));
		}

		[Theory]
		[InlineData(32f, RoundMode.Floor, 2, 32f)]
		[InlineData(32f, RoundMode.Positive, 1, 32f)]
		[InlineData(32f, RoundMode.Ceiling, 2, 32f)]
		[InlineData(-10f, RoundMode.Floor, -1, -16f)]
		[InlineData(20f, RoundMode.Ceiling, 1, 32f)]
		public void TileVector2Rounding(float value, RoundMode mode, int tile, float rounded)
		{
			// The same rules apply to TileVector2. Under Floor, -10 falls in tile -1 with edge
			// -16. Under Ceiling 32 counts as tile 2, while under Positive it counts as tile 1.
			Assert.Equal(tile, TileVector2.RoundToTile(value, 16, mode));
			Assert.Equal(rounded, TileVector2.Round(value, 16, mode));
		}

		[Fact]
		public void TileVectorConversions()
		{
			// The Vector2 constructor truncates toward zero, giving (0,1). FromVector without a
			// mode gives 0 for -15/16 and -1 for -17/16. FromVector with Floor sends -1 to tile
			// -1.
			Assert.Equal(new TileVector(0, 1), new TileVector(new Vector2(-0.5f, 1.9f)));
			Assert.Equal(new TileVector(0, -1), TileVector.FromVector(new Vector2(-15, -17), 16));
			Assert.Equal(new TileVector(-1, 2), TileVector.FromVector(new Vector2(-1, 32), new TileVector(16), RoundMode.Floor));
			Assert.Equal(new Vector2(48, 32), TileVector.ToVector(new TileVector(3, 1), new TileVector(16, 32)));
			// Tile 3 at 16 px starts at 48, and its centre adds half a tile on each axis, giving
			// (56, 8).
			Assert.Equal(new Vector2(56, 8), TileVector.ToVectorCenter(new TileVector(3, 0), 16));

			var a = new TileVector2(1, 2, 16);
			Assert.True(a + a - a == a);
			// The tile size is part of a TileVector2's value. Equal coordinates with sizes 16 and
			// 8 are not equal, and adding them throws.
			Assert.False(a == new TileVector2(1, 2, 8));
			Assert.Throws<Exception>(() => a + new TileVector2(1, 2, 8));
			Assert.True(a.Equals((object)a));
			Assert.False(a.Equals(null));
		}

		[Fact]
		public void TileVectorConverterParsesWritesAndExpands()
		{
			var culture = CultureInfo.InvariantCulture;
			var converter = TypeDescriptor.GetConverter(typeof(TileVector));
			// Text is parsed with the given culture as two comma-separated numbers and written
			// back in the same form.
			Assert.Equal(new TileVector(3, 4), converter.ConvertFrom(null, culture, "3, 4"));
			Assert.Equal("3, 4", converter.ConvertTo(null, culture, new TileVector(3, 4), typeof(string)));
			var properties = converter.GetProperties(new TileVector(3, 4));
			// The converter exposes the components as properties X then Y, readable from a boxed
			// value.
			Assert.Equal(new[] { "X", "Y" }, new[] { properties[0].Name, properties[1].Name });
			Assert.Equal(4, properties["Y"].GetValue(new TileVector(3, 4)));
		}

		[Theory]
		[InlineData("3")]
		[InlineData("3, 4, 5")]
		[InlineData("3, x")]
		public void TileVectorConverterRejectsBadText(string text)
		{
			var converter = TypeDescriptor.GetConverter(typeof(TileVector));
			// Only exactly two integers are accepted. One value, three values or a non-number all
			// throw ArgumentException.
			Assert.Throws<ArgumentException>(() => converter.ConvertFrom(null, CultureInfo.InvariantCulture, text));
		}

		[Fact]
		public void TileVectorConverterRebuildsValues()
		{
			var converter = TypeDescriptor.GetConverter(typeof(TileVector));
			var descriptor = (InstanceDescriptor)converter.ConvertTo(new TileVector(3, 4), typeof(InstanceDescriptor));
			Assert.Equal(new TileVector(3, 4), descriptor.Invoke());
			// An InstanceDescriptor rebuilds the value, and CreateInstance builds one from named X
			// and Y entries. A source that is not text is refused with NotSupportedException.
			Assert.Equal(new TileVector(5, 6), converter.CreateInstance(new System.Collections.Hashtable { { "X", 5 }, { "Y", 6 } }));
			Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(null, CultureInfo.InvariantCulture, 7));
		}

		[Theory]
		[InlineData(5f, 5f, 1f, true, false)]
		[InlineData(-3f, 5f, 4f, true, false)]
		[InlineData(-4f, 5f, 4f, false, false)]
		[InlineData(-3f, -3f, 4f, false, true)]
		[InlineData(-2f, -2f, 3f, true, true)]
		[InlineData(13f, -3f, 4f, false, true)]
		[InlineData(-3f, 13f, 5f, true, true)]
		[InlineData(13f, 13f, 4f, false, true)]
		public void BoundingCircleIntersectsBox(float x, float y, float radius, bool hit, bool pastCorner)
		{
			// The box spans 0 to 10 on both axes. A circle that exactly touches an edge, at
			// distance 4 with radius 4, does not intersect. The corner is returned only when the
			// centre lies beyond the box on both axes. For example, (-2,-2) is 2.83 from corner
			// (0,0) and hits with radius 3, while (-3,-3) is 4.24 away and misses with radius 4.
			var circle = new BoundingCircle(new Vector2(x, y), radius);
			var box = new BoundingBox2D(0, 10);
			Vector2? corner;
			Assert.Equal(hit, circle.Intersects(box));
			Assert.Equal(hit, circle.Intersects(box, out corner));
			Assert.Equal(pastCorner, corner.HasValue);
		}
	}
}
