using System;
using System.Collections.Generic;
using Bismuth.Framework.TileMapFramework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Bismuth.Framework.Mathematics;
using System.Xml;

namespace Bismuth.Framework.Assets
{
	/// <summary>
	/// Tile Asset class. Stores tiles.
	/// </summary>
	[XmlType("Tile")]
	public class TileAsset : XmlAsset
	{
		/// <summary>
		/// Gets or sets a value indicating the tile type this tile is part of.
		/// </summary>
		[XmlAttribute]
		public TileType TileType { get; set; }

		/// <summary>
		/// Gets or sets an integer representing the TileSet index
		/// this tile should belong to.
		/// </summary>
		[XmlAttribute]
		public int TileSetIndex { get; set; }

		/// <summary>
		/// Gets or sets an integer representing the cell index in the texture.
		/// </summary>
		[XmlAttribute]
		public int TextureIndex { get; set; }

		/// <summary>
		/// Loads the tile.
		/// </summary>
		/// <param name="content">The content manager loading this tile.</param>
		/// <returns></returns>
		public override object Load(XmlContentManager content)
		{
			// Only a bare Tile is built here; TileMapAsset.Load then sets its texture, source
			// rectangle, type and bounding box.
			return new Tile();
		}
	}

	/// <summary>
	/// TileSet Asset class. Stores information about a TileSet.
	/// </summary>
	[XmlType("TileSet")]
	public class TileSetAsset : XmlAsset
	{
		/// <summary>
		/// Gets or sets the texture assetname.
		/// </summary>
		public string TextureAssetName { get; set; }

		/// <summary>
		/// Gets or sets the texture indexer.
		/// </summary>
		public TextureIndexer TextureIndexer { get; set; }
	}

	/// <summary>
	/// TileMap Asset class. Stores information a tilemap.
	/// TileMapAsset must reference TileSetAsset's. TileAsset's must
	/// reference to one of the TileSetAssets and a Cell Index.
	/// </summary>
	[XmlType("TileMap")]
	public class TileMapAsset : XmlAsset
	{
		// tiledata
		private List<TileAsset> _tiles = new List<TileAsset>();

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		public Vector2 Position
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the size of the map.
		/// </summary>
		public TileVector Size
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the size of a tile.
		/// </summary>
		public TileVector TileSize
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating the loop mode of the map.
		/// </summary>
		public LoopMode LoopMode
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets an array of TileSets this map contains.
		/// </summary>
		public TileSetAsset[] TileSets
		{
			get;
			set;
		}

		/// <summary>
		/// Gets a list of tiles that could be used in this map.
		/// </summary>
		public List<TileAsset> Tiles
		{
			get
			{
				return _tiles;
			}
		}

		/// <summary>
		/// Gets or sets a string representing the map data.
		/// </summary>
		public string MapData
		{
			get;
			set;
		}

		/// <summary>
		/// Loads the TileMap.
		/// </summary>
		/// <param name="content">The asset manager loading this map.</param>
		/// <returns>The loaded map.</returns>
		public override object Load(XmlContentManager content)
		{
			TileMap map = new TileMap(Size, TileSize);
			map.Position = Position;
			map.LoopMode = LoopMode;

			// load all tiles
			foreach (TileAsset ta in Tiles)
			{
				Tile tile = (Tile)ta.Load(content);
				// TileSetIndex must be a valid index into TileSets, or array indexing throws.
				TileSetAsset tsa = TileSets[ta.TileSetIndex];

				// The texture is assigned first because GetRectangle reads it from tile.Texture.
				tile.Texture = content.Load<Texture2D>(tsa.TextureAssetName);
				tile.Rectangle = tsa.TextureIndexer.GetRectangle(tile.Texture, ta.TextureIndex);

				tile.TileType = ta.TileType;
				// Tile bounds are local, from the origin to the tile size: a 32x16 tile spans
				// (0,0) to (32,16).
				tile.BoundingBox = new BoundingBox2D(Vector2.Zero, new Vector2(TileSize.X, TileSize.Y));

				map.Tiles.Add(tile);
			}

			// deserialize map
			string[] data = MapData.Trim().Split(new char[] { ',', '\n' });
			for (int i = 0; i < data.Length; i++)
			{
				string s = data[i].Trim();
				if (s.Length > 0)
				{
					// The entry's position is the cell index, so an empty entry still takes a cell
					// and leaves it unset: "0,1,,2" fills cells 0, 1 and 3.
					map.Map[i] = map.Tiles[int.Parse(s)];
				}
			}

			return map;
		}
	}
}
