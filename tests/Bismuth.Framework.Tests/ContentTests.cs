/*
 * Loads assets from a temporary XML content file through XmlContentManager and checks caching,
 * unloading, error messages and how each asset kind is built from its XML. The constructor writes
 * Assets.xml into a fresh temp directory, and Dispose deletes that directory. TextureContent
 * answers texture loads with blank textures sized from the name. Every load goes through Load,
 * which runs it on the shared GPU thread, because creating textures needs the device. The "GPU"
 * collection shares one GpuFixture with GpuTests, and xUnit does not run tests in the same
 * collection in parallel.
 */
using System;
using System.IO;
using Bismuth.Framework.Graphics;
using Bismuth.Framework.Particles;
using Bismuth.Framework.Storyboarding;
using Bismuth.Framework.TileMapFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Bismuth.Framework.Tests
{
	[Collection("GPU")]
	public class ContentTests : IDisposable
	{
		/// <summary>
		/// Each Asset element is one named asset, and its kind is given by xsi:type.
		/// FileName='Assets' points back to this same file. In MapData the second row begins with
		/// an empty cell, so that cell has no tile.
		/// </summary>
		const string Xml = @"<Content xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>
<Asset xsi:type='Animation' Name='Walk'><TextureAssetName>64x16</TextureAssetName><FPS>10</FPS><Mode>PingPong</Mode><TextureIndexer Width='16' Height='16'/></Asset>
<Asset xsi:type='Animation' Name='Posed'><TextureAssetName>64x16</TextureAssetName><TextureIndexer Width='16' Height='16'/><Frames><Frame TextureIndex='2'><Rotation>90</Rotation></Frame></Frames></Asset>
<Asset xsi:type='Animation' Name='Still'><TextureAssetName>24x8</TextureAssetName></Asset>
<Asset xsi:type='GameVisual' Name='Root'><Position><X>5</X><Y>6</Y></Position><Children>
 <GameVisual Name='Arm'><ZIndex>2</ZIndex></GameVisual><GameVisual Name='Leg'><TextureAssetName>8x8</TextureAssetName><ZIndex>-1</ZIndex></GameVisual></Children></Asset>
<Asset xsi:type='Storyboard' Name='Wave'><FrameCount>10</FrameCount><Animations><PropertyAnimationBase xsi:type='RotationAnimation'>
 <TargetName>Arm</TargetName><EndFrame>10</EndFrame><Duration>10</Duration><To>1</To></PropertyAnimationBase></Animations>
 <Visuals><GameVisualReference FileName='Assets' AssetName='Root'/></Visuals></Asset>
<Asset xsi:type='BasicParticleEffect' Name='Sparks'><Animation FileName='Assets' AssetName='Walk'/>
 <Colors><Color><R>255</R><G>0</G><B>0</B><A>128</A></Color></Colors><InitialAngle><Min>90</Min><Max>180</Max></InitialAngle></Asset>
<Asset xsi:type='ParticleEffectReference' Name='SparksRef' FileName='Assets' AssetName='Sparks'/>
<Asset xsi:type='MultiParticleEffect' Name='Burst'><ParticleEffects>
 <ParticleEffect xsi:type='BasicParticleEffect'><Colors><Color/></Colors></ParticleEffect>
 <ParticleEffect xsi:type='BasicParticleEffect'><Class>Bismuth.Framework.Tests.RecordingEffect, Bismuth.Framework.Tests</Class><Colors><Color/></Colors></ParticleEffect></ParticleEffects></Asset>
<Asset xsi:type='TileMap' Name='Level'><Size><X>2</X><Y>2</Y></Size><TileSize><X>32</X><Y>32</Y></TileSize>
 <TileSets><TileSet><TextureAssetName>64x32</TextureAssetName><TextureIndexer Width='32' Height='32'/></TileSet></TileSets>
 <Tiles><Tile TileType='Vacuum' TextureIndex='0'/><Tile TileType='Solid' TextureIndex='1'/></Tiles><MapData>1,0
 ,1</MapData></Asset>
</Content>";

		/// <summary>
		/// Texture names read "WxH" and give a blank texture of that size, so no built .xnb files
		/// are needed.
		/// </summary>
		class TextureContent : ContentManager
		{
			readonly GraphicsDevice _device;
			public TextureContent(GraphicsDevice device, string root) : base(new GameServiceContainer(), root) { _device = device; }
			/// <summary>
			/// Every name is treated as a texture, whatever T is. A name without an 'x' between two
			/// integers fails when it is parsed.
			/// </summary>
			public override T Load<T>(string name)
			{
				var size = name.Split('x');
				return (T)(object)new Texture2D(_device, int.Parse(size[0]), int.Parse(size[1]));
			}
		}

		readonly GpuFixture _gpu;
		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets its own directory, and
		/// rewriting the file in one test cannot affect another.
		/// </summary>
		readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		readonly XmlContentManager _content;

		public ContentTests(GpuFixture gpu)
		{
			_gpu = gpu;
			File.WriteAllText(Path.Combine(_dir, "Assets.xml"), Xml);
			// Every asset kind that appears in the XML above has its asset type passed here.
			_content = new XmlContentManager(new TextureContent(gpu.Device, _dir), typeof(Assets.AnimationAsset),
				typeof(Assets.GameVisualAsset), typeof(Assets.StoryboardAsset), typeof(Assets.BasicParticleEffectAsset),
				typeof(Assets.MultiParticleEffectAsset), typeof(Assets.ParticleEffectReferenceAsset), typeof(Assets.TileMapAsset));
		}

		public void Dispose() { Directory.Delete(_dir, true); }

		/// <summary>
		/// Run rethrows any failure wrapped in an AggregateException, which is why a loading
		/// error's own message is read from InnerException.
		/// </summary>
		T Load<T>(string name, bool newInstance = false)
		{
			T result = default(T);
			_gpu.Run(() => result = _content.Load<T>("Assets", name, newInstance));
			return result;
		}

		[Fact]
		public void LoadsCachesRenewsAndUnloadsNamedAssets()
		{
			// A repeat load returns the cached instance. newInstance forces a fresh object, and
			// Unload empties the cache so the next load builds a new one.
			var walk = Load<Animation>("Walk");
			Assert.Same(walk, Load<Animation>("Walk"));
			Assert.NotSame(walk, Load<Animation>("Walk", true));
			_content.Unload();
			Assert.NotSame(walk, Load<Animation>("Walk"));
			var e = Assert.ThrowsAny<Exception>(() => Load<Animation>("Nope"));
			Assert.Contains("Asset 'Nope' not found in content file 'Assets'", e.InnerException.Message);
			// Asset names are case sensitive.
			Assert.ThrowsAny<Exception>(() => Load<Animation>("walk"));
		}

		[Fact]
		public void FileIsReadOnceUntilUnload()
		{
			// Once read, the file stays cached: even a newInstance load after the rewrite still
			// sees FPS 10. Only after Unload is the file read again, giving 20.
			Load<Animation>("Walk");
			File.WriteAllText(Path.Combine(_dir, "Assets.xml"), Xml.Replace("<FPS>10", "<FPS>20"));
			Assert.Equal(10, Load<Animation>("Walk", true).FPS, 3);
			_content.Unload();
			Assert.Equal(20, Load<Animation>("Walk").FPS, 3);
		}

		[Fact]
		public void MissingOrEmptyFileIsAClearError()
		{
			Exception e = null;
			// Record.Exception runs inside Run here, so the error arrives unwrapped. A missing
			// file throws FileNotFoundException and is not created. An empty file reads as one
			// with no assets, so the error is "not found".
			_gpu.Run(() => e = Record.Exception(() => _content.Load<Animation>("Missing", "Walk")));
			Assert.IsType<FileNotFoundException>(e);
			Assert.False(File.Exists(Path.Combine(_dir, "Missing.xml")));
			File.WriteAllText(Path.Combine(_dir, "Empty.xml"), "");
			e = Record.Exception(() => _content.Load<Animation>("Empty", "Walk"));
			Assert.Contains("Asset 'Walk' not found in content file 'Empty'", e.Message);
		}

		[Fact]
		public void AnimationsTakeFramesFromTheirTexture()
		{
			// Walk's 64x16 texture with 16x16 cells gives 4 frames, and frame 3 starts at x 48.
			// Posed lists a single frame with texture index 2, so it starts at x 32, and its
			// Rotation of 90 is read as degrees and becomes PiOver2. Still has no indexer, so the
			// whole 24x8 texture is its one frame.
			var walk = Load<Animation>("Walk");
			Assert.Equal(AnimationMode.PingPong, walk.Mode);
			Assert.Equal(4, walk.Frames.Length);
			Assert.Equal(new Rectangle(48, 0, 16, 16), walk.Frames[3].Rectangle);
			var posed = Load<Animation>("Posed").Frames;
			Assert.Equal(new Rectangle(32, 0, 16, 16), Assert.Single(posed).Rectangle);
			Assert.Equal(MathHelper.PiOver2, posed[0].Rotation, 4);
			Assert.Equal(new Rectangle(0, 0, 24, 8), Assert.Single(Load<Animation>("Still").Frames).Rectangle);
		}

		[Fact]
		public void GameVisualsLoadAsATree()
		{
			// Unset values fall back to scale 1, White and visible. The children are sorted by
			// ZIndex, so Leg (-1) comes before Arm (2) even though Arm is listed first, and Leg's
			// 8x8 texture is loaded.
			var root = Load<GameVisual>("Root");
			Assert.Equal(new Vector2(5, 6), root.Position);
			Assert.Equal(1, root.Scale);
			Assert.Equal(Color.White, root.Color);
			Assert.True(root.IsVisible);
			Assert.Equal(new[] { "Leg", "Arm" }, new[] { root.Children[0].Name, root.Children[1].Name });
			Assert.Equal(8, ((GameVisual)root.Children[0]).Texture.Width);
			Assert.Same(root, ((GameVisual)root.Children[1]).Parent);
		}

		[Fact]
		public void StoryboardsBindToTheSharedReferencedVisuals()
		{
			// The storyboard's visual reference resolves to the same cached Root instance, and its
			// animation targets Arm, which is Children[1] after sorting.
			var board = Load<Storyboard>("Wave");
			var root = Load<GameVisual>("Root");
			Assert.Same(root, Assert.Single(board.Visuals));
			Assert.Same(root.Children[1], Assert.Single(board.Animations).Target);
		}

		[Fact]
		public void ParticleEffectsLoadWithReferencesAndRadians()
		{
			// Sparks refers to Walk but gets its own Animation instance. The red 255 with alpha
			// 128 comes back as (128, 0, 0, 128), so the colour's channels are scaled by its
			// alpha. The angles are read in degrees and become radians.
			var sparks = Load<BasicParticleEffect>("Sparks");
			Assert.Equal(4, sparks.Animation.Frames.Length);
			Assert.NotSame(Load<Animation>("Walk"), sparks.Animation);
			Assert.Equal(new Color(128, 0, 0, 128), sparks.Colors[0]);
			Assert.Equal(MathHelper.PiOver2, sparks.InitialAngle.Min, 4);
			Assert.Equal(MathHelper.Pi, sparks.InitialAngle.Max, 4);

			var reference = Load<BasicParticleEffect>("SparksRef");
			Assert.NotSame(sparks, reference);
			Assert.Equal(sparks.InitialAngle, reference.InitialAngle);

			// The second effect's Class element names RecordingEffect, so that type is built in
			// place of a plain BasicParticleEffect.
			var burst = Load<MultiParticleEffect>("Burst");
			Assert.Equal(2, burst.ParticleEffects.Count);
			Assert.IsType<RecordingEffect>(burst.ParticleEffects[1]);
		}

		[Fact]
		public void TileMapsLoadTileSetsTilesAndMapData()
		{
			// Tile 0 is vacuum and tile 1 is solid. Texture index 1 in the 64x32 set with 32x32
			// cells starts at x 32. MapData is read row by row: solid, vacuum, then an empty cell
			// (null), then solid.
			var map = Load<TileMap>("Level");
			Assert.Equal(new TileVector(2, 2), map.Size);
			Tile vacuum = map.Tiles[0], solid = map.Tiles[1];
			Assert.Equal(TileType.Solid, solid.TileType);
			Assert.Equal(new Rectangle(32, 0, 32, 32), solid.Rectangle);
			Assert.Equal(new Vector2(32, 32), solid.BoundingBox.Max);
			Assert.Equal(new[] { solid, vacuum, null, solid }, map.Map);
		}
	}
}
