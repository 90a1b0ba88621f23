/*
 * Walks the game's scene flow on a shared instance: menu, info screen, battle and back to the
 * menu. Each test steps frames of 16 ms with chosen keys held, and waits out fades and storyboards
 * by frame counts. Assertions check the current scene, storyboard states, sound cues, arena
 * contents and screenshot pixels. The exit request is read and reset through reflection on a
 * private flag of Game, so the shared game keeps running for later tests.
 */
using System.Linq;
using System.Reflection;
using BugCarz.Actors;
using BugCarz.Scenes;
using BugCarz.SceneTransitions;
using Bismuth.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// Issue "the game builds and starts": menu, info screen, battle and back.
/// </summary>
[Collection("Game")]
public class StartTests
{
	private readonly TestGame _game;
	public StartTests(GameFixture fixture) { _game = fixture.Game; }

	[Fact]
	public void Start_ShowsMenuPlaysPart1ThenPart2WithThemeAndEscapeQuits()
	{
		// Restarting puts the menu back at the start, so its first storyboard and theme can be
		// watched from the beginning.
		_game.Restart();
		_game.Step(101);
		var menu = _game.MenuScene;
		Assert.Same(menu, _game.SceneManager.CurrentScene);
		Assert.Equal(AnimationState.Playing, menu.MenuStoryboardPart1.State);
		Assert.False(menu.MenuStoryboardPart2.IsEnabled);
		Assert.True(menu.ThemeTitle.IsRunning);
		Assert.Contains("ThemeTitle", _game.Cues());

		// Part1 is 90 frames at 30 FPS: 3 s.
		_game.Step(200);
		Assert.Equal(AnimationState.Finished, menu.MenuStoryboardPart1.State);
		Assert.False(menu.MenuStoryboardPart1.IsEnabled);
		Assert.True(menu.MenuStoryboardPart2.IsEnabled);
		Assert.Equal(AnimationState.Playing, menu.MenuStoryboardPart2.State);

		var shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
		Assert.False((bool)shouldExit.GetValue(_game));
		_game.Step(1, Keys.Escape);
		Assert.True((bool)shouldExit.GetValue(_game));
		shouldExit.SetValue(_game, false);
	}

	[Fact]
	public void Menu_AnyKeyPlaysClawsStopsThemeAndFadesToInfo()
	{
		_game.Restart();
		_game.Step(101);
		Assert.Contains("Claws", _game.Press(Keys.B));
		Assert.False(_game.MenuScene.ThemeTitle.IsRunning);
		// 50 frames is 800 ms, too soon for the fade to finish; 101 frames in all is 1616 ms,
		// enough.
		_game.Step(50);
		Assert.Same(_game.MenuScene, _game.SceneManager.CurrentScene);
		_game.Step(51);
		Assert.IsType<InfoScene>(_game.SceneManager.CurrentScene);

		// A sound element that was never played stops without a next cue.
		var unplayed = new BugCarz.Audio.SoundElement("Unplayed", _game.SoundManager, false, true, 100, 100);
		unplayed.AddTrack("ThemeTitle");
		unplayed.Stop();
		Assert.NotNull(unplayed.NextCue);
	}

	[Fact]
	public void Info_AnyKeyFadesToBattleWithArenaLarvaeEmptyPanelAndMusic()
	{
		// The battle is rebuilt and the game goes straight to the info screen, skipping the menu.
		_game.ReloadBattleScene();
		_game.SceneManager.ChangeScene("InfoScene", new FadeSceneTransition(_game));
		_game.Step(101);
		Assert.Contains("Claws", _game.Press(Keys.Space));
		_game.Step(101);
		var battle = _game.BattleScene;
		Assert.Same(battle, _game.SceneManager.CurrentScene);

		var doodads = battle.Arena.Doodads;
		Assert.Equal(2, doodads.OfType<Nest>().Count());
		Assert.Equal(2, doodads.OfType<LarvaeSpawner>().Count());
		Assert.Equal(3, doodads.Count(d => d.IsObstacle));
		// The number of collision bodies matches the number of obstacle doodads.
		Assert.Equal(3, battle.Arena.CollisionSpace.Bodies.Count);

		// Spawners first release a larva within 3 s.
		_game.Step(200);
		var larvae = battle.World.Actors.OfType<Larvae>().ToList();
		Assert.Equal(2, larvae.Count);
		// Larvae are registered in a collision space of their own, not the arena's.
		Assert.All(larvae, l => Assert.Contains(l.Body, battle.LarvaeCollisionSpace.Bodies));
		Assert.Contains("AlienConquestLayer1", _game.Cues());

		// With no cars the camera shows the whole arena, one world unit a pixel.
		var shot = _game.Shot();
		Color At(float x, float y) => shot[(int)y * 1280 + (int)x];
		Assert.Equal(new Color(110, 70, 30), At(330, 400));
		Assert.Equal(new Color(110, 70, 30), At(950, 400));
		Assert.Equal(new Color(60, 60, 60), At(640, 170));
		Assert.Equal(new Color(60, 60, 60), At(640, 630));
		foreach (var rock in new[] { new Vector2(640, 400), new Vector2(470, 240), new Vector2(810, 560) })
			Assert.Equal(new Color(140, 140, 140), At(rock.X, rock.Y));
		// The score panel is 16 pixels high with no rows.
		Assert.Equal(new Color(20, 40, 15), At(65, 8));
		// Row 24 lies below the 16-pixel panel, so plain ground shows there.
		Assert.Equal(TestGame.Ground, At(65, 24));
	}

	[Fact]
	public void BattleEscape_StopsMusicRebuildsBattlePlaysThemeAndFadesToMenu()
	{
		// The menu's key press stopped the theme on the way in.
		_game.MenuScene.ThemeTitle.Stop();
		var battle = _game.Battle();
		_game.Step(1, Keys.Up);
		// A nonzero score here lets the final check show that the second battle starts from zero.
		battle.Players[0].Score = 3;
		_game.Step(30);
		Assert.True(battle.AlienConquestLayer1.IsRunning);
		// The cues are gathered before Escape so their playing state can be checked after the
		// music stops.
		var music = new[] { battle.AlienConquestLayer1, battle.AlienConquestLayer2 }
			.SelectMany(e => new[] { e.CurrentCue, e.NextCue }).ToList();
		Assert.Contains("AlienConquestLayer1", _game.Cues());

		_game.Step(1, Keys.Escape);
		Assert.False(battle.AlienConquestLayer1.IsRunning);
		Assert.False(battle.AlienConquestLayer2.IsRunning);
		Assert.DoesNotContain(music, c => c.IsPlaying);
		Assert.NotSame(battle, _game.BattleScene);
		Assert.True(_game.MenuScene.ThemeTitle.IsRunning);
		_game.Step(101);
		Assert.Same(_game.MenuScene, _game.SceneManager.CurrentScene);
		Assert.Contains("ThemeTitle", _game.Cues());

		// Through the info screen into a second battle: nobody has joined and nobody has scored.
		_game.Step(1, Keys.Space);
		_game.Step(101);
		_game.Step(1, Keys.Space);
		_game.Step(101);
		var second = _game.BattleScene;
		Assert.Same(second, _game.SceneManager.CurrentScene);
		// A few frames of play let any car or score left over from the first battle show up before
		// the checks.
		_game.Step(10);
		Assert.Empty(second.BugCars);
		Assert.DoesNotContain(second.World.Actors, a => a is BugCar);
		Assert.All(second.Players, p => Assert.Equal(0, p.Score));
	}
}
