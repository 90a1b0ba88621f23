/*
 * Pushes a moving body out of solid tiles one axis at a time. The body's bounds at its previous
 * and current positions are merged into one box, and that box is turned into a range of tile
 * cells. The X pass runs first while Y is held at its old value. The Y pass then runs with the
 * corrected X. Any tile that is not Vacuum and overlaps the body pushes it back against its
 * direction of motion, unless HandleCollisionX or HandleCollisionY returns false.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Bismuth.Framework.Physics;
using Bismuth.Framework.Physics.Collision;
using Bismuth.Framework.Mathematics;

namespace Bismuth.Framework.TileMapFramework
{
	public class TileMapCollisionSpace : ICollisionSpace
	{
		/// <summary>
		/// The TileMap (terrain) bodies are colliding with.
		/// </summary>
		public TileMap TileMap { get; set; }

		public TileMapCollisionSpace(TileMap tileMap)
		{
			TileMap = tileMap;
		}

		public virtual void DoCollisions(Body body)
		{
			// The merged box covers every tile crossed between the two frames. Subtracting
			// TileMap.Position puts it in the map's own coordinates.
			BoundingBox2D bounds = ((body.BoundingBox + body.Position).Union(body.BoundingBox + body.PreviousPosition)) - TileMap.Position;
			TileVector cellMin = TileVector.FromVector(bounds.Min, TileMap.TileSize, RoundMode.Ceiling);
			TileVector cellMax = TileVector.FromVector(bounds.Max, TileMap.TileSize, RoundMode.Floor);

			// move y away, checking collision
			float y = body.Position.Y;
			// With Y back at its previous value, the X pass only sees overlaps caused by sideways
			// movement, so a body landing on a floor is not shoved sideways.
			body.Position.Y = body.PreviousPosition.Y;
			for (int x = cellMin.X; x <= cellMax.X; x++)
			{
				for (int y2 = cellMin.Y; y2 <= cellMax.Y; y2++)
				{
					TileVector cell = new TileVector(x, y2);
					Tile tile = TileMap[cell];
					if (tile != null && tile.TileType != TileType.Vacuum)
					{
						DoCollisionX(body, tile, cell);
					}
				}
			}
			// The new Y is restored before the Y pass, which then tests against the X already
			// corrected above.
			body.Position.Y = y;

			// then check y
			for (int x = cellMin.X; x <= cellMax.X; x++)
			{
				for (int y2 = cellMin.Y; y2 <= cellMax.Y; y2++)
				{
					TileVector cell = new TileVector(x, y2);
					Tile tile = TileMap[cell];
					if (tile != null && tile.TileType != TileType.Vacuum)
					{
						DoCollisionY(body, tile, cell);
					}
				}
			}
		}

		#region Static Collision

		private void DoCollisionX(Body body, Tile tile, TileVector cell)
		{
			Vector2 offset = TileVector.ToVector(cell, TileMap.TileSize) + TileMap.Position;
			BoundingBox2D boxA = body.BoundingBox + body.Position;
			BoundingBox2D boxB = tile.BoundingBox + offset;

			if ((boxA.Intersects(boxB)) && (HandleCollisionX(body, tile, cell)))
			{
				// Moving right places the body's right edge on the tile's left edge. For example,
				// a tile Min.X of 32 and a body box Max.X of 16 give Position.X 16. If X did not
				// change, neither branch runs and the overlap is left for the Y pass.
				if (body.Position.X > body.PreviousPosition.X)
				{
					body.Position.X = boxB.Min.X - body.BoundingBox.Max.X;
				}
				else if (body.Position.X < body.PreviousPosition.X)
				{
					body.Position.X = boxB.Max.X - body.BoundingBox.Min.X;
				}
			}
		}
		private void DoCollisionY(Body body, Tile tile, TileVector cell)
		{
			Vector2 offset = TileVector.ToVector(cell, TileMap.TileSize) + TileMap.Position;
			BoundingBox2D boxA = body.BoundingBox + body.Position;
			BoundingBox2D boxB = tile.BoundingBox + offset;

			if ((boxA.Intersects(boxB)) && (HandleCollisionY(body, tile, cell)))
			{
				// This mirrors the X rule on the vertical axis. Moving down rests the body on the
				// tile's top edge, and moving up places it below the tile's bottom edge.
				if (body.Position.Y > body.PreviousPosition.Y)
				{
					body.Position.Y = boxB.Min.Y - body.BoundingBox.Max.Y;
				}
				else if (body.Position.Y < body.PreviousPosition.Y)
				{
					body.Position.Y = boxB.Max.Y - body.BoundingBox.Min.Y;
				}
			}
		}

		/// <summary>
		/// Return false to let the body pass through this tile on the X axis; HandleCollisionY does
		/// the same for Y.
		/// </summary>
		protected virtual bool HandleCollisionX(Body body, Tile tile, TileVector cell)
		{
			return true;
		}
		protected virtual bool HandleCollisionY(Body body, Tile tile, TileVector cell)
		{
			return true;
		}
		#endregion
	}
}
