/*
 * Cross-fades between two scenes through black. Begin sets the counter to SceneChangeTime and
 * stores both scenes. Each Update lowers the counter by one, updates running sound cues, and sets
 * IsFinished once the counter drops below zero. Draw shows the current scene in the first half and
 * the next scene in the second, then covers the screen with black whose alpha follows
 * sin(π·counter/time), peaking at the midpoint. Because the counter falls by one per Update call
 * rather than by elapsed time, the length depends on the update rate.
 */
namespace BugCarz.SceneTransitions
{
    using System;
    using Bismuth.Framework.Graphics;
    using Bismuth.Framework.SceneFramework;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class FadeSceneTransition : ISceneTransition
    {
        public BugCarzGame Game { get; private set; }
        public bool IsFinished { get; private set; }
        /// <summary>
        /// SceneChangeCounter counts Update calls, not milliseconds; SceneChangeTime is the full
        /// length in those calls.
        /// </summary>
        public float SceneChangeCounter = 0f,
                     SceneChangeTime = 100f;

        private Texture2D _pixelTexture;

        private GameScene _currentScene;
        private GameScene _nextScene;

        public FadeSceneTransition(BugCarzGame game)
        {
            this.Game = game;
            // A 1x1 white pixel, later stretched over the screen and tinted by the fade color.
            _pixelTexture = new Texture2D(game.GraphicsDevice, 1, 1);
            _pixelTexture.SetData(new[] { Color.White });
        }

        public void Begin(GameScene currentScene, GameScene nextScene)
        {
            SceneChangeCounter = SceneChangeTime;

            this.IsFinished = false;
            this._currentScene = currentScene;
            this._nextScene = nextScene;
        }

        public void Update(GameTime gameTime)
        {
            // Running sound cues are updated here so they keep progressing during the transition.
            foreach (var sound in Game.SoundManager.getElements())
            {
                if (sound.IsRunning)
                sound.Update(gameTime);
            }

            SceneChangeCounter -= 1;
            // With a time of 100 the counter goes 99, 98 … 0, -1, so IsFinished becomes true on
            // the 101st Update after Begin.
            if (SceneChangeCounter < 0) IsFinished = true;
        }

        public void Draw(GameTime gameTime)
        {
            // With a time of 100 the center is 50. Above it the old scene is drawn (or black if
            // there is none), below it the new scene, and exactly at 50 only black. _nextScene
            // must not be null.
            var transitionCenter = SceneChangeTime / 2f;

            if (SceneChangeCounter > transitionCenter)
            {
                if (_currentScene != null) _currentScene.Draw(gameTime);
                else this.Game.GraphicsDevice.Clear(Color.Black);
            }
            else if (SceneChangeCounter < transitionCenter)
            {
                _nextScene.Draw(gameTime);
            }
            else 
                this.Game.GraphicsDevice.Clear(Color.Black);

            // Uses the resolution matrix so the rectangle below can be sized in virtual units.
            this.Game.SpriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, null, this.Game.ResolutionManager.Matrix);

            // Create a rectangle as wide as the visible area, with color that has
            // an alpha based on the scene change counter.
            var fadeRectangle = new Rectangle(
                0,
                0,
                this.Game.ResolutionManager.VirtualWidth,
                this.Game.ResolutionManager.VirtualHeight);

            // The alpha is 0 at counter 100, about 0.71 at 75, 1 at 50 and back to 0 at 0, so the
            // screen is fully black when the scenes swap.
            var fadeColor = new Color(
                0,
                0,
                0,
                (float)Math.Sin(
                    MathHelper.Pi * this.SceneChangeCounter / this.SceneChangeTime));

            this.Game.SpriteBatch.Draw(
                this._pixelTexture,
                fadeRectangle,
                null,
                fadeColor,
                0,
                Vector2.Zero,
                SpriteEffects.None,
                // According to the XNA docs: Use 0f for front, 1f for back
                1f);

            this.Game.SpriteBatch.End();
        }
    }
}
