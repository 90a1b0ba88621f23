/*
 * Renders small scenes offscreen through GpuFixture.Render and checks single pixels: the layering
 * of PrimitiveBatch shapes and when they are drawn, TileMap culling to a rectangle, the z order of
 * GameVisual children and where visual text lands. Every render starts cleared to Transparent, so
 * an untouched pixel reads Transparent. At assumes the 100-pixel width that Primitives uses. The
 * PrimitiveBatch tests draw shapes only when Apply is called.
 */
using System;
using System.Linq;
using Bismuth.Framework.Storyboarding;
using Bismuth.Framework.TileMapFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Bismuth.Framework.Tests
{
	[Collection("GPU")]
	public class GpuTests
	{
		readonly GpuFixture _gpu;
		public GpuTests(GpuFixture gpu) { _gpu = gpu; }

		Color[] Primitives(Action<PrimitiveBatch> draw)
		{
			return _gpu.Render(100, 100, d =>
			{
				// The viewport matches the 100x100 target, so primitive coordinates map one to one
				// onto pixels.
				var batch = new PrimitiveBatch(d, new Viewport(0, 0, 100, 100), 1000);
				draw(batch);
				batch.Apply();
			});
		}

		static Color At(Color[] pixels, int x, int y) { return pixels[y * 100 + x]; }

		[Fact]
		public void PrimitiveBatchDrawsQueuedShapesOnApply()
		{
			var px = Primitives(b =>
			{
				// The rectangle's inside (25, 25) is the Red fill, and its left edge at x 10 is
				// the Blue border. The circle's centre is Lime, and the line colours row 90. The
				// pixels off every shape stay clear.
				b.DrawRectangle(new Rectangle(10, 10, 30, 30), Color.Blue, Color.Red);
				b.DrawCircle(new Vector2(70, 70), 15, Color.Lime, Color.Lime);
				b.DrawLine(new Vector2(0, 90), new Vector2(50, 90), Color.White);
			});
			Assert.Equal(Color.Red, At(px, 25, 25));
			Assert.Equal(Color.Blue, At(px, 10, 25));
			Assert.Equal(Color.Lime, At(px, 70, 70));
			Assert.Equal(Color.White, At(px, 25, 90));
			Assert.Equal(Color.Transparent, At(px, 25, 80));
			Assert.Equal(Color.Transparent, At(px, 70, 45));
		}

		[Fact]
		public void ThinLinesQueueBesideThickOnes()
		{
			// A DrawLine2 call queued between two DrawLine calls does not break them: both thick
			// lines still reach x 5 and x 95. The thin line at y 20.5 colours row 20 and leaves
			// row 22 clear.
			var px = Primitives(b =>
			{
				b.DrawLine(new Vector2(0, 50), new Vector2(100, 50), Color.White);
				b.DrawLine2(new Vector2(10, 20.5f), new Vector2(90, 20.5f), Color.Lime);
				b.DrawLine(new Vector2(0, 80), new Vector2(100, 80), Color.White);
			});
			Assert.Equal(Color.Lime, At(px, 50, 20));
			Assert.Equal(Color.Transparent, At(px, 50, 22));
			Assert.Equal(Color.Transparent, At(px, 30, 10));
			foreach (var x in new[] { 5, 95 })
			{
				Assert.Equal(Color.White, At(px, x, 50));
				Assert.Equal(Color.White, At(px, x, 80));
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void RectangleBorderIsSkippedWhenItMatchesTheFill(bool sameColor)
		{
			// The border reaches out at least to x 7, three pixels left of the rectangle, so that
			// pixel is Blue when the border differs from the fill and clear when the border is
			// skipped.
			var px = Primitives(b => b.DrawRectangle(new Rectangle(10, 10, 30, 30), sameColor ? Color.Red : Color.Blue, Color.Red));
			Assert.Equal(sameColor ? Color.Transparent : Color.Blue, At(px, 7, 25));
		}

		[Fact]
		public void FillsGoUnderLinesWhateverTheCallOrder()
		{
			// The full-screen fill is queued after the line, yet the line still shows on top of it
			// at (50, 50).
			var px = Primitives(b =>
			{
				b.DrawLine(new Vector2(20, 50), new Vector2(80, 50), Color.Blue);
				b.DrawRectangle(new Rectangle(0, 0, 100, 100), Color.Transparent, Color.Red);
			});
			Assert.Equal(Color.Blue, At(px, 50, 50));
			Assert.Equal(Color.Red, At(px, 50, 30));
		}

		[Fact]
		public void SectorsWorldTransformAndApplyEmptiesTheQueue()
		{
			PrimitiveBatch batch = null;
			var px = _gpu.Render(100, 100, d =>
			{
				// The translation moves the circle's centre to (50, 50). The sector from 0 to
				// PiOver2 covers the quadrant toward (58, 58) but not (42, 42).
				batch = new PrimitiveBatch(d, new Viewport(0, 0, 100, 100), 1000) { WorldTransform = Matrix.CreateTranslation(10, 0, 0) };
				batch.DrawCircle(new Vector2(40, 50), 20, 0, MathHelper.PiOver2, Color.Lime, Color.Lime);
				batch.Apply();
			});
			Assert.Equal(Color.Lime, At(px, 58, 58));
			Assert.Equal(Color.Transparent, At(px, 42, 42));
			// Apply on a later render draws nothing, because the first Apply emptied the queue.
			Assert.All(_gpu.Render(100, 100, d => batch.Apply()), c => Assert.Equal(Color.Transparent, c));
		}

		static Texture2D Solid(GraphicsDevice d, int size, Color color)
		{
			var t = new Texture2D(d, size, size);
			t.SetData(Enumerable.Repeat(color, size * size).ToArray());
			return t;
		}

		[Fact]
		public void TileMapDrawsOnlyCellsInsideTheRectangle()
		{
			var px = _gpu.Render(128, 64, d =>
			{
				// Four by two cells of 32 pixels, all filled. The rectangle spans x 40 to 80 and y
				// 0 to 20, which touches columns 1 and 2 of row 0 only. The check below samples
				// the centre of each cell.
				var map = new TileMap(new TileVector(4, 2), new TileVector(32));
				var tile = new Tile { Texture = Solid(d, 32, Color.White), Rectangle = new Rectangle(0, 0, 32, 32) };
				for (int i = 0; i < 8; i++)
					map.Map[i] = tile;
				var sprites = new SpriteBatch(d);
				sprites.Begin();
				map.Draw(sprites, Vector2.Zero, new Rectangle(40, 0, 40, 20));
				sprites.End();
			});
			for (int y = 0; y < 2; y++)
				for (int x = 0; x < 4; x++)
					Assert.Equal(y == 0 && (x == 1 || x == 2), px[(16 + 32 * y) * 128 + 16 + 32 * x] == Color.White);
		}

		[Fact]
		public void VisualsDrawChildrenInZOrderAroundThemselves()
		{
			GameVisual parent = null, below = null;
			// The visuals are built on the first render only, so the second render reuses them
			// after below.ZIndex changes. The parent is red over x 0 to 8, the lime child covers x
			// 4 to 12 on top of it, and below (ZIndex -1) is drawn under the parent until its
			// ZIndex is raised to 2.
			Func<Color[]> render = () => _gpu.Render(16, 8, d =>
			{
				if (parent == null)
				{
					parent = new GameVisual { Texture = Solid(d, 8, Color.Red) };
					below = new GameVisual { Texture = Solid(d, 8, Color.Blue), ZIndex = -1 };
					parent.Children.Add(new GameVisual { Texture = Solid(d, 8, Color.Lime), ZIndex = 1, Position = new Vector2(4, 0) });
					parent.Children.Add(below);
				}
				var sprites = new SpriteBatch(d);
				sprites.Begin();
				parent.Draw(sprites);
				sprites.End();
			});
			var px = render();
			Assert.Equal(Color.Red, px[2]);
			Assert.Equal(Color.Lime, px[6]);
			below.ZIndex = 2;
			Assert.Equal(Color.Blue, render()[2]);
		}

		class Label : GameVisual
		{
			public SpriteFont Font;
			public override void Draw(SpriteBatch spriteBatch) { DrawString(spriteBatch, Font, "A", new Vector2(10, 0), 1); }
		}

		[Fact]
		public void VisualTextIsDrawnAtItsOffsetInTheVisualsSpace()
		{
			var px = _gpu.Render(64, 32, d =>
			{
				var rect = new Rectangle(0, 0, 4, 4);
				// A one-glyph font whose 'A' is the whole 4x4 white texture.
				var font = new SpriteFont(Solid(d, 4, Color.White), new() { rect }, new() { rect }, new() { 'A' }, 4, 0, new() { new Vector3(0, 4, 0) }, 'A');
				var sprites = new SpriteBatch(d);
				sprites.Begin();
				new Label { Font = font, Position = new Vector2(20, 4), Scale = 2 }.Draw(sprites);
				sprites.End();
			});
			// The offset (10, 0) is scaled with the visual: the text starts 20 pixels right of it.
			Assert.Equal(Color.White, px[6 * 64 + 42]);
			// The glyph starts at 20 + 10 * 2 = 40 and is 8 pixels wide at scale 2, so x 42 is
			// white; row 6 falls inside rows 4 to 12. The visual's own position, x 22, gets
			// nothing.
			Assert.Equal(Color.Transparent, px[6 * 64 + 22]);
		}
	}
}
