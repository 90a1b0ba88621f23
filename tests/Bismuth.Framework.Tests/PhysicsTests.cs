/*
 * Unit tests of the physics simulator. Each test builds a PhysicsSimulator, adds bodies, links or
 * a tile-map collision space, runs one Update over a fixed span and checks the results against
 * hand-worked numbers. The expected values show the step rules: velocity changes per elapsed
 * millisecond, position moves by velocity per second, and each step uses up force and damping.
 * Collision events are checked on a bare CollisionSpace, and a shared helper moves a circle body
 * across a one-tile map.
 */
using Bismuth.Framework.Physics;
using Bismuth.Framework.Physics.Collision;
using Bismuth.Framework.Physics.Shapes;
using Bismuth.Framework.TileMapFramework;
using Microsoft.Xna.Framework;
using Xunit;
using static Bismuth.Framework.Tests.AnimationTests;

namespace Bismuth.Framework.Tests
{
	public class PhysicsTests
	{
		[Fact]
		public void BodiesFallAndFixedBodiesStayPut()
		{
			var sim = new PhysicsSimulator(new Vector2(0, 0.01f));
			var ball = new Body { Velocity = new Vector2(100, 0) };
			// The fixed body is given a velocity too, so the position check shows that being
			// fixed, not a zero velocity, is what keeps it still.
			var post = new Body { IsFixed = true, Position = new Vector2(5, 5), Velocity = new Vector2(100, 0) };
			sim.Add(ball);
			sim.Add(post);
			sim.Update(Ms(16));
			Assert.Equal(1.6f, ball.Position.X, 4);
			// Gravity 0.01 over 16 ms gives a Y velocity of 0.16. That velocity over 0.016 s moves
			// the ball 0.00256, so velocity is updated before position.
			Assert.Equal(0.16f * 0.016f, ball.Position.Y, 5);
			Assert.Equal(new Vector2(5, 5), post.Position);
		}

		[Theory]
		// mass, force, damping, ignores gravity, disabled -> velocity after 10 ms, from (100,0), with gravity (0,1)
		[InlineData(2f, 4f, 1f, true, false, 120f, 0f)]
		[InlineData(5f, 0f, 1f, false, false, 100f, 10f)]
		[InlineData(1f, 0f, 0.5f, true, false, 100f / 1024, 0f)]
		[InlineData(1f, 4f, 0.5f, false, true, 100f, 0f)]
		public void IntegrationRules(float mass, float force, float damping, bool ignoreGravity, bool disabled, float vx, float vy)
		{
			// Worked rows: force 4 over mass 2 for 10 ms adds 20 to X. Gravity 1 over 10 ms gives
			// Y 10 whatever the mass. Damping 0.5 applied once per millisecond gives 100 times 0.5
			// to the 10th, which is 100/1024. A disabled body keeps its velocity.
			var sim = new PhysicsSimulator(new Vector2(0, 1));
			var body = new Body { Mass = mass, Velocity = new Vector2(100, 0), Force = new Vector2(force, 0), Damping = new Vector2(damping, 1), IgnoreGravity = ignoreGravity, IsEnabled = !disabled };
			sim.Add(body);
			sim.Update(Ms(10));
			Assert.Equal(vx, body.Velocity.X, 4);
			Assert.Equal(vy, body.Velocity.Y, 4);
			// Force and damping are used up by a step, and left alone on a disabled body.
			Assert.Equal(disabled ? force : 0, body.Force.X);
			Assert.Equal(disabled ? damping : 1, body.Damping.X);
		}

		[Theory]
		[InlineData(InfluenceMode.Both, 1f, 11f)]
		[InlineData(InfluenceMode.Mixed, 1f, 11f)]
		[InlineData(InfluenceMode.OneWayToA, 2f, 12f)]
		[InlineData(InfluenceMode.OneWayToB, 0f, 10f)]
		public void LinksPullBodiesBackToMaxDistance(InfluenceMode mode, float ax, float bx)
		{
			// The link's maximum is 10 but the bodies are 12 apart, so it is 2 too long. Both and
			// Mixed move each body by 1, OneWayToA moves only A by the full 2, and OneWayToB moves
			// only B.
			Body a = new Body(), b = new Body { Position = new Vector2(12, 0) };
			// With a single link iteration, one correction pass is what gets measured.
			var sim = new PhysicsSimulator { LinkIterations = 1 };
			sim.AddRange(new[] { a, b });
			sim.Add(new Link(a, b, 10) { Influence = mode });
			sim.Update(Ms(16));
			Assert.Equal(ax, a.Position.X, 4);
			Assert.Equal(bx, b.Position.X, 4);
			// The correction becomes velocity: the distance moved over 16 ms, per second.
			Assert.Equal(ax * 1000 / 16, a.Velocity.X, 2);
		}

		[Theory]
		[InlineData(1, true, 6f, 6f)]
		[InlineData(1, true, 2f, 5f)]
		[InlineData(1, true, 0f, 0f)]
		[InlineData(0, true, 2f, 2f)]
		[InlineData(1, false, 20f, 20f)]
		public void LinksLeaveBodiesInsideTheirRange(int iterations, bool enabled, float distance, float after)
		{
			// The range is 5 to 10. At 6 the bodies are left alone, and at 2 they are pushed out
			// to 5. At 0 they stay together: bodies at the same point are not separated. With zero
			// iterations or a disabled link no correction is applied, so 2 and 20 stay as they
			// are.
			Body a = new Body(), b = new Body { Position = new Vector2(distance, 0) };
			var sim = new PhysicsSimulator { LinkIterations = iterations };
			sim.AddRange(new[] { a, b });
			sim.Add(new Link(a, b, 10) { MinDistance = 5, IsEnabled = enabled });
			sim.Update(Ms(16));
			Assert.Equal(after, b.Position.X - a.Position.X, 4);
		}

		[Fact]
		public void CollisionSpaceRaisesCollidingWhichCanCancelAndCollision()
		{
			Body a = new Body(), b = new Body();
			var space = new CollisionSpace();
			// With no handler attached, OnColliding returns false, meaning the collision is not
			// cancelled.
			Assert.False(space.OnColliding(a, b));
			bool seen = false;
			space.Colliding += (s, e) => e.Cancel = e.A == a && e.B == b;
			// Handlers run in the order they were added, so the second sees the Cancel the first
			// set, and OnColliding returns that value.
			space.Colliding += (s, e) => seen = e.Cancel;
			Assert.True(space.OnColliding(a, b));
			Assert.True(seen);
			CollisionEventArgs hit = null;
			space.Collision += (s, e) => hit = e;
			space.OnCollision(a, b);
			Assert.Same(b, hit.B);
		}

		/// <summary>A 3x3 map of 16px tiles at (100,0), with only the middle tile set.</summary>
		static Body MoveThroughTileMap(TileType type, Vector2 from, Vector2 to)
		{
			// Tiles are 16 px, so the middle tile at index 4 (column 1, row 1) covers x 116 to 132
			// and y 16 to 32 in world space.
			var map = new TileMap(new TileVector(3, 3), new TileVector(16, 16)) { Position = new Vector2(100, 0) };
			map.Map[4] = new Tile { TileType = type, BoundingBox = new Mathematics.BoundingBox2D(0, 16) };
			// Velocity is the whole move per second, so the one-second Update carries an unblocked
			// body exactly to the target.
			var body = new Body { Shape = new CircleShape(4), Position = from, Velocity = to - from };
			body.CollisionSpaces.Add(new TileMapCollisionSpace(map));
			var sim = new PhysicsSimulator();
			sim.Add(body);
			sim.Update(Ms(1000));
			return body;
		}

		[Theory]
		[InlineData(TileType.Solid, 112f)]
		[InlineData(TileType.Vacuum, 120f)]
		public void TileMapStopsBodiesAtSolidTiles(TileType type, float x)
		{
			// Starting from (108,24), the radius-4 circle meets the solid tile's left edge at 116
			// and stops with its centre at 112. Through a Vacuum tile it reaches 120.
			Assert.Equal(new Vector2(x, 24), MoveThroughTileMap(type, new Vector2(108, 24), new Vector2(120, 24)).Position);
		}

		[Theory]
		[InlineData(140f, 24f, 128f, 24f, 136f, 24f)]
		[InlineData(124f, 8f, 124f, 20f, 124f, 12f)]
		[InlineData(124f, 40f, 124f, 28f, 124f, 36f)]
		[InlineData(108f, 8f, 120f, 14f, 120f, 12f)]
		public void TileCollisionSnapsToTheSideEntered(float fx, float fy, float tx, float ty, float x, float y)
		{
			// Each row ends on the entered side plus the radius: from the right at 132+4=136, from
			// above at 16-4=12, from below at 32+4=36. The diagonal row ends at x 120, inside the
			// tile's span, so it is held on the top face at y 12.
			Assert.Equal(new Vector2(x, y), MoveThroughTileMap(TileType.Solid, new Vector2(fx, fy), new Vector2(tx, ty)).Position);
		}
	}
}
