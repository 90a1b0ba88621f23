/*
 * Shows a full-screen info image and waits for a newly pressed A or B action from any of eight
 * players, or any newly pressed key, then plays a sound cue and fades into the battle scene.
 * LoadContent must run before Update, because Update reads the eight input mappings it loads.
 * Escape exits the game.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Bismuth.Framework.Input;
using Bismuth.Framework.SceneFramework;
using BugCarz.SceneTransitions;

namespace BugCarz.Scenes
{
    public class InfoScene : GameScene
    {
        public BugCarzGame Game { get; private set; }
        public PlayerInput[] Input { get; set; }
        
        public Texture2D Background { get; set; }

        public InfoScene(BugCarzGame game)
            : base(game.SceneManager)
        {
            this.Game = game;
        }

        public override void LoadContent()
        {
            // One mapping per player slot, loaded from entries Player1 through Player8 of the same
            // XML asset.
            Input = new PlayerInput[8];
            for (int i = 0; i < 8; ++i)
                Input[i] = Game.XmlContent.Load<PlayerInput>("Input/PlayerInput", "Player" + (i + 1).ToString());

            Background = Game.Content.Load<Texture2D>("Textures/Menu/Info");
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState kbs = Keyboard.GetState();
            if (kbs.IsKeyDown(Keys.Escape))
                Game.Exit();

            // Advances the menu scene's theme title each frame while this scene is shown.
            Game.MenuScene.ThemeTitle.Update(gameTime);

            // The keyboard test does not depend on i, so any key pressed this frame triggers on the
            // first pass of the loop; a key still held from the menu does not.
            for(int i=0; i<8; ++i)
                if (Input[i].ActionA.IsPressedOnce || Input[i].ActionB.IsPressedOnce || kbs.GetPressedKeys().Any(key => InputManager.GetPreviousState().KeyboardState.IsKeyUp(key)))
                {
                    // Fires at most once per frame, because the return below ends the loop after
                    // the first match.
                    Game.SoundManager.GetCue("Claws").Play();
                    Game.SceneManager.ChangeScene("BattleScene", new FadeSceneTransition(Game));
                    return;
                }
        }

        public override void Draw(GameTime gameTime)
        {
            Game.GraphicsDevice.Clear(Color.Black);

            // The resolution manager's matrix maps the background drawn at the origin into its
            // scaled space.
            Game.SpriteBatch.Begin(SpriteSortMode.Immediate,
              null, null, null, null, null, Game.ResolutionManager.Matrix);

            Game.SpriteBatch.Draw(Background, new Vector2(0,0), Color.White);

            Game.SpriteBatch.End();
        }
    }
}
