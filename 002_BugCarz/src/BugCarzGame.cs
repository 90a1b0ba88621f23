using System;
using System.IO;
using Bismuth.Framework;
using Bismuth.Framework.Assets;
using Bismuth.Framework.Graphics;
using Bismuth.Framework.Input;
using Bismuth.Framework.Particles;
using Bismuth.Framework.SceneFramework;
using BugCarz.Assets;
using BugCarz.Audio;
using BugCarz.Scenes;
using BugCarz.SceneTransitions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BugCarz
{
    /// <summary>
    /// The game: holds what the scenes and actors share, and runs the scenes, starting on the menu.
    /// </summary>
    public class BugCarzGame : Game
    {
        private GraphicsDeviceManager _graphics;
        private InputManager _inputManager = new InputManager();

        public SpriteBatch SpriteBatch { get; private set; }
        public PrimitiveBatch PrimitiveBatch { get; private set; }
        public SpriteFont Font { get; private set; }

        /// <summary>
        /// Loads the XML assets; it keeps what it loaded.
        /// </summary>
        public XmlContentManager XmlContent { get; private set; }

        /// <summary>
        /// Loads storyboards and their visuals; callers unload it after each load so every actor
        /// gets its own.
        /// </summary>
        public XmlContentManager StoryboardLoader { get; private set; }

        public Pool<Particle> ParticlePool { get; private set; }
        public SoundManager SoundManager { get; private set; }
        public SceneManager SceneManager { get; private set; }
        public ResolutionManager ResolutionManager { get; private set; }

        public MenuScene MenuScene { get; private set; }
        public BattleScene BattleScene { get; private set; }

        public BugCarzGame()
        {
            _graphics = new GraphicsDeviceManager(this);
            _graphics.PreferredBackBufferWidth = 1280;
            _graphics.PreferredBackBufferHeight = 800;
            Content.RootDirectory = "Content";
            Window.Title = "BugCarz";
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            PrimitiveBatch = new PrimitiveBatch(GraphicsDevice);
            Font = Content.Load<SpriteFont>("Fonts/Font");
            TextureHelper.LoadContent(GraphicsDevice);

            var assetTypes = new Type[]
            {
                typeof(AnimationAsset), typeof(GameVisualAsset), typeof(StoryboardAsset), typeof(GameVisualReferenceAsset),
                typeof(AnimationReferenceAsset), typeof(ParticleEffectReferenceAsset), typeof(BasicParticleEffectAsset),
                typeof(MultiParticleEffectAsset), typeof(TileAsset), typeof(TileSetAsset), typeof(TileMapAsset),
                typeof(ArenaAsset), typeof(DoodadAsset), typeof(PlayerInput), typeof(MenuInput), typeof(SceneInput)
            };
            XmlContent = new XmlContentManager(Content, assetTypes);
            XmlContent.LoadParameters["Game"] = this;
            StoryboardLoader = new XmlContentManager(Content, assetTypes);
            StoryboardLoader.LoadParameters["Game"] = this;

            ParticlePool = new Pool<Particle>(1000);
            SoundManager = new SoundManager(Path.Combine(Content.RootDirectory, "Audio"));
            SceneManager = new SceneManager();
            ResolutionManager = new ResolutionManager(GraphicsDevice, 1280, 800);

            MenuScene = new MenuScene(this);
            MenuScene.LoadContent();
            SceneManager.AddScene("MenuScene", MenuScene);

            var infoScene = new InfoScene(this);
            infoScene.LoadContent();
            SceneManager.AddScene("InfoScene", infoScene);

            ReloadBattleScene();

            SceneManager.ChangeScene("MenuScene", new FadeSceneTransition(this));
        }

        /// <summary>
        /// Replaces the battle scene with a new one, so the next battle starts with no cars and
        /// no scores.
        /// </summary>
        public void ReloadBattleScene()
        {
            // Set before LoadContent: the actors it loads read Game.BattleScene.
            BattleScene = new BattleScene(this);
            BattleScene.LoadContent();
            SceneManager.AddScene("BattleScene", BattleScene);
        }

        protected override void Update(GameTime gameTime)
        {
            _inputManager.Update(gameTime);
            SceneManager.Update(gameTime);
            SoundManager.Update();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            SceneManager.Draw(gameTime);

            base.Draw(gameTime);
        }
    }
}
