/*
 * Title screen: LoadContent reads bindings for eight player slots, two menu storyboards and the
 * looping theme. Update runs Part1 and then switches to Part2 once Part1 finishes. Escape quits
 * the game, and the first action button or newly pressed key stops the music, plays the claws
 * sound and fades to the info scene.
 */
using System.Linq;
using BugCarz.Audio;
using BugCarz.SceneTransitions;
using Bismuth.Framework.Graphics;
using Bismuth.Framework.Input;
using Bismuth.Framework.SceneFramework;
using Bismuth.Framework.Storyboarding;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BugCarz.Scenes
{
    public class MenuScene : GameScene
    {
        public BugCarzGame Game { get; private set; }
        public PlayerInput[] Input { get; set; }
        public Storyboard MenuStoryboardPart1 { get; set; }
        public Storyboard MenuStoryboardPart2 { get; set; }
        public SoundElement ThemeTitle;

        public MenuScene(BugCarzGame game) : base(game.SceneManager)
        {
            Game = game;
        }

        public override void LoadContent()
        {
            // Eight slots, named "Player1" to "Player8" in the input asset; Update loops over the
            // same eight.
            Input = new PlayerInput[8];
            for (int i = 0; i < 8; i++)
            {
                Input[i] = Game.XmlContent.Load<PlayerInput>("Input/PlayerInput", "Player" + (i + 1));
            }

            MenuStoryboardPart1 = Game.StoryboardLoader.Load<Storyboard>("Storyboards/Menu", "Part1");
            MenuStoryboardPart2 = Game.StoryboardLoader.Load<Storyboard>("Storyboards/Menu", "Part2");
            Game.StoryboardLoader.Unload();

            MenuStoryboardPart1.Play();
            // Part2 stays disabled until Part1 has finished.
            MenuStoryboardPart2.IsEnabled = false;

            ThemeTitle = new SoundElement("Music_Theme", Game.SoundManager, true,true,100, 100);
            ThemeTitle.AddTrack("ThemeTitle");
            ThemeTitle.Play();
        }

        public override void Update(GameTime gameTime)
        {
            // Read once and used both for Escape and for spotting newly pressed keys.
            var keyboardState = Keyboard.GetState();
            if (keyboardState.IsKeyDown(Keys.Escape))
            {
                Game.Exit();
            }
            MenuStoryboardPart1.Update(gameTime);
            MenuStoryboardPart2.Update(gameTime);
            ThemeTitle.Update(gameTime);
            // This check repeats every frame after Part1 finishes.
            if (MenuStoryboardPart1.State == AnimationState.Finished)
            {
                MenuStoryboardPart1.IsEnabled = false;
                MenuStoryboardPart2.IsEnabled = true;
                MenuStoryboardPart2.Play();
            }
            // Change scene
            for (int i = 0; i < 8; i++)
            {
                // Any keyboard key pressed this frame also counts, so this fires on the first slot;
                // a key still held from the battle does not. Break keeps the scene change to one call.
                if (Input[i].ActionA.IsPressedOnce || Input[i].ActionB.IsPressedOnce || keyboardState.GetPressedKeys().Any(key => InputManager.GetPreviousState().KeyboardState.IsKeyUp(key)))
                {
                    ThemeTitle.Stop();
                    Game.SoundManager.GetCue("Claws").Play();
                    Game.SceneManager.ChangeScene("InfoScene", new FadeSceneTransition(Game));
                    break;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            Game.GraphicsDevice.Clear(Color.Black);
            // Immediate mode with the resolution matrix, so positions in the menu visuals are
            // scaled to the screen.
            Game.SpriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, null, Game.ResolutionManager.Matrix);
            // Draw renders the visuals of Part1.
            foreach (GameVisual visual in MenuStoryboardPart1.Visuals)
            {
                visual.Draw(Game.SpriteBatch);
            }
            Game.SpriteBatch.End();
        }
    }
}
