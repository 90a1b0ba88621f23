using Microsoft.Xna.Framework;

namespace Bismuth.Framework.SceneFramework
{
	/// <summary>
	/// Runs between two scenes. While it runs, the scene manager updates and draws only the
	/// transition.
	/// </summary>
	public interface ISceneTransition
	{
		bool IsFinished { get; }

		/// <summary>
		/// Starts the transition; currentScene is null when no scene was shown yet.
		/// </summary>
		void Begin(GameScene currentScene, GameScene nextScene);

		void Update(GameTime gameTime);

		void Draw(GameTime gameTime);
	}
}
