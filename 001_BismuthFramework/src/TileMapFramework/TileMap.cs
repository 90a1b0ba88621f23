/*
 * Stores a grid of tiles as a flat row-major array of Tile references, together with a list of the
 * distinct tiles, which it updates each frame. A cell can be null, and all draw methods skip null
 * cells. The two-int indexer is the single place where coordinates are wrapped for looping maps
 * and checked against bounds. Every draw goes through it. Draw overloads either cover every cell
 * or only the cells overlapping a given rectangle, and they offset positions by both the caller's
 * position and the map's own Position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bismuth.Framework.TileMapFramework
{
    public class TileMap
    {
        /// <summary>
        /// A public field that every draw method adds to the caller's position.
        /// </summary>
        public Vector2 Position;

        public TileVector Size { get; set; }

        public TileVector TileSize { get; set; }

        private List<Tile> _tiles = new List<Tile>();

        public LoopMode LoopMode { get; set; }

        /// <summary>
        /// Holds the tiles that Update visits. Map cells refer to tiles by reference, so one Tile
        /// can fill many cells.
        /// </summary>
        public List<Tile> Tiles
        {
            get { return _tiles; }
        }

        private Tile[] _map;

        public Tile[] Map
        {
            get { return _map; }
        }

        public TileMap()
        {
        }

        public TileMap(TileVector size, TileVector tileSize)
        {
            this.Size = size;
            this.TileSize = tileSize;

            // One slot per cell, for example 40 for a 10 by 4 map. Slots start null and are
            // skipped when drawn.
            _map = new Tile[size.X * size.Y];
        }

        public void Update(GameTime gameTime)
        {
            foreach (Tile tile in this.Tiles)
                tile.Update(gameTime);
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, Rectangle rectangle)
        {
            // Combines the caller's offset with the map's own offset, so the map can be moved
            // without changing callers.
            position += Position;

            // Moves the rectangle into map-local pixels; for example, a combined offset of (100,
            // 0) turns rectangle X 164 into 64. Fractional offsets are truncated.
            rectangle.X -= (int)position.X;
            rectangle.Y -= (int)position.Y;

            // Turns the rectangle's corners into a range of cells, and the loops below include
            // both end cells.
            var cell = TileVector.FromVector(new Vector2(rectangle.X, rectangle.Y), TileSize, RoundMode.Ceiling);
            var cellBottomRight = TileVector.FromVector(new Vector2(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height),
                TileSize, RoundMode.Floor);

            for (int x = cell.X; x <= cellBottomRight.X; x++)
            {
                for (int y = cell.Y; y <= cellBottomRight.Y; y++)
                {
                    // Goes through the indexer, so cells outside the map wrap on looping axes and
                    // come back null otherwise. This lets the rectangle extend past the map's
                    // edges.
                    Tile tile = this[x, y];
                    if (tile != null)
                    {
                        // Each tile is placed at the map offset plus its cell converted to pixels,
                        // at layer depth 0.
                        tile.Draw(spriteBatch, position + TileVector.ToVector(new TileVector(x, y), TileSize), 0);
                    }
                }
            }
        }

        /// <summary>
        /// Same clipping as the untinted rectangle overload, but every tile is drawn with the given
        /// tint.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, Rectangle rectangle, Color color)
        {
            position += Position;

            rectangle.X -= (int)position.X;
            rectangle.Y -= (int)position.Y;

            var cell = TileVector.FromVector(new Vector2(rectangle.X, rectangle.Y), TileSize, RoundMode.Ceiling);
            var cellBottomRight = TileVector.FromVector(new Vector2(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height),
                TileSize, RoundMode.Floor);

            for (int x = cell.X; x <= cellBottomRight.X; x++)
            {
                for (int y = cell.Y; y <= cellBottomRight.Y; y++)
                {
                    Tile tile = this[x, y];
                    if (tile != null)
                    {
                        tile.Draw(spriteBatch, position + TileVector.ToVector(new TileVector(x, y), TileSize), color, 0);
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position)
        {
            position += Position;

            // Visits every cell in column-major order, the same order as the other draw methods.
            for (int x = 0; x < this.Size.X; x++)
            {
                for (int y = 0; y < this.Size.Y; y++)
                {
                    Tile tile = this[x, y];
                    if (tile != null)
                    {
                        // Converts the cell index into a pixel offset using the tile size.
                        Vector2 screenVector2 = TileVector.ToVector(new TileVector(x, y), TileSize);
                        tile.Draw(spriteBatch, position + screenVector2, 0);
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, Color color)
        {
            position += Position;

            for (int x = 0; x < this.Size.X; x++)
            {
                for (int y = 0; y < this.Size.Y; y++)
                {
                    Tile tile = this[x, y];
                    if (tile != null)
                    {
                        var screenVector2 = TileVector.ToVector(new TileVector(x, y), TileSize);
                        tile.Draw(spriteBatch, position + screenVector2, color, 0);
                    }
                }
            }
        }

        public Tile this[TileVector cell]
        {
            get { return this[cell.X, cell.Y]; }
        }

        /// <summary>
        /// Wraps coordinates on looping axes, then returns null for anything still out of range, so
        /// callers never index past the array.
        /// </summary>
        public Tile this[int x, int y]
        {
            get
            {
                // The C# remainder keeps the sign of x, so negative values need the correction
                // below. With Size.X 10, x 23 becomes 3, and x -1 becomes -1 and then 9.
                if (this.LoopMode == LoopMode.Both || this.LoopMode == LoopMode.Horizontally)
                {
                    x = x%Size.X;

                    if (x < 0)
                        x += Size.X;
                }

                if (this.LoopMode == LoopMode.Both || this.LoopMode == LoopMode.Vertically)
                {
                    y = y%Size.Y;

                    if (y < 0)
                        y += Size.Y;
                }

                // Non-looping axes can still be out of range here, and such cells read as empty.
                if (x < Size.X && x >= 0 && y < Size.Y && y >= 0)
                {
                    // Row-major layout: with Size.X 10, cell (2, 3) is at index 32.
                    return Map[y*Size.X + x];
                }

                return null;
            }
        }
    }
}
