using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.SceneFramework
{
	/// <summary>
	/// Keeps scenes by name and shows one at a time, with an optional transition between them.
	/// </summary>
	public class SceneManager
	{
		private Dictionary<string, GameScene> _scenes = new Dictionary<string, GameScene>();
		private GameScene _nextScene;

		public GameScene CurrentScene { get; private set; }

		private ISceneTransition _transition;

		/// <summary>
		/// Adds a scene, or replaces the scene kept under that name.
		/// </summary>
		public void AddScene(string name, GameScene scene)
		{
			_scenes[name] = scene;
		}

		/// <summary>
		/// Begins the transition from the current scene to the named one. The named scene becomes
		/// current once the transition is finished.
		/// </summary>
		public void ChangeScene(string name, ISceneTransition transition)
		{
			_nextScene = _scenes[name];
			_transition = transition;
			transition.Begin(CurrentScene, _nextScene);
		}

		public void Update(GameTime gameTime)
		{
			if (_transition != null)
			{
				_transition.Update(gameTime);
				if (_transition.IsFinished)
				{
					CurrentScene = _nextScene;
					_transition = null;
				}
				return;
			}

			if (CurrentScene != null)
				CurrentScene.Update(gameTime);
		}

		public void Draw(GameTime gameTime)
		{
			if (_transition != null)
				_transition.Draw(gameTime);
			else if (CurrentScene != null)
				CurrentScene.Draw(gameTime);
		}
	}
}
