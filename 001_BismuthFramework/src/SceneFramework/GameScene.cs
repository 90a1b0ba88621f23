using Microsoft.Xna.Framework;
using Bismuth.Framework.Graphics;

namespace Bismuth.Framework.SceneFramework
{
	/// <summary>
	/// Represents a scene in the game. Scenes has their own GameState objects,
	/// and deactivates the previous state machine update when started.
	/// </summary>
	public class GameScene
	{
		/// <summary>
		/// Gets the scene manager.
		/// </summary>
		public SceneManager SceneManager
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the transform matrix.
		/// </summary>
		public Matrix Transform
		{
			get;
			set;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GameScene"/> class.
		/// </summary>
		/// <param name="sceneManager">The scene manager.</param>
		public GameScene(SceneManager sceneManager)
		{
			// The manager cannot be replaced later because the setter is private; null is not
			// checked.
			this.SceneManager = sceneManager;

			// Identity, so a scene that never sets Transform is drawn untransformed.
			Transform = Matrix.Identity;
		}

		/// <summary>
		/// Called when the scene is initializing (before
		/// loading content).
		/// </summary>
		public virtual void Initialize()
		{
		}

		/// <summary>
		/// Loads the scene content.
		/// </summary>
		public virtual void LoadContent()
		{
		}

		/// <summary>
		/// Updates the scene.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		public virtual void Update(GameTime gameTime)
		{
		}

		/// <summary>
		/// Draws the scene.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		public virtual void Draw(GameTime gameTime)
		{
		}
	}
}
