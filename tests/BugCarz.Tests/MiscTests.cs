/*
 * Drives a shared game instance frame by frame with held keys, then checks car positions,
 * screenshot pixels, a generated arena file and a standalone earthquake. A battle freezes once a
 * player reaches five points and stays frozen until Escape rebuilds it. The car's shadow is
 * checked by mapping world offsets through the battle's world transform into screenshot pixels. A
 * generated arena is loaded back through the content loader, and the earthquake's shake is bounded
 * by the amount given to each axis.
 */
using System;
using System.IO;
using System.Linq;
using BugCarz;
using BugCarz.Actors;
using BugCarz.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// Winning, the car's shadow, the arena generator and the earthquake.
/// </summary>
[Collection("Game")]
public class MiscTests
{
	/// <summary>
	/// Every test in the Game collection drives this same instance, so scene state can carry over
	/// from earlier tests.
	/// </summary>
	private readonly TestGame _game;
	public MiscTests(GameFixture fixture) { _game = fixture.Game; }

	[Fact]
	public void Win_FirstToFiveGetsTheirWinScreenAndTheBattleFreezesUntilEscape()
	{
		var battle = _game.Battle();
		// Both join keys in one frame seat two cars, so the battle has a second player whose score
		// can be set.
		_game.Step(1, Keys.RightShift, Keys.G);
		var car = battle.BugCars[0];
		// Four points is short of winning, so Up still moves the car: 20 frames must carry it more
		// than 20 units up.
		battle.Players[1].Score = 4;
		var start = car.Position;
		_game.Step(20, Keys.Up);
		Assert.True(car.Position.Y < start.Y - 20);

		battle.Players[1].Score = 5;
		// One frame lets the battle see the winning score before the frozen position is taken.
		_game.Step(1);
		var frozen = car.Position;
		_game.Step(30, Keys.Up);
		Assert.Equal(frozen, car.Position);
		// Win2 is the blue one.
		Assert.Equal(new Color(60, 150, 220), _game.Shot()[400 * 1280 + 640]);

		_game.Step(1, Keys.Escape);
		Assert.NotSame(battle, _game.BattleScene);
		// At 16 ms a frame, 101 frames is 1616 ms, enough for the fade back to the menu to finish.
		_game.Step(101);
		Assert.Same(_game.MenuScene, _game.SceneManager.CurrentScene);
	}

	[Fact]
	public void Shadow_OfTheBodyIsDrawnOnceUnderTheWheels()
	{
		var battle = _game.Battle();
		_game.Step(1, Keys.RightShift);
		_game.Step(60);
		var car = battle.BugCars.Single();
		var shot = _game.Shot();
		// The screenshot is a flat row-major array 1280 pixels wide, so pixel (x, y) sits at y *
		// 1280 + x.
		Color At(Vector2 offset)
		{
			var pixel = Vector2.Transform(car.Position + offset, battle.WorldTransform);
			return shot[(int)pixel.Y * 1280 + (int)pixel.X];
		}
		// Right of the body, between the wheels, the body's shadow alone: ground at 70%.
		Assert.Equal(new Color(28, 56, 21), At(new Vector2(27, 0)));
		// Under the front right wheel the shadow is covered by the wheel.
		Assert.Equal(new Color(20, 20, 20), At(new Vector2(26, -15)));
	}

	[Fact]
	public void XmlGenerator_WritesAnArenaThatLoadsBackWithItsNest()
	{
		const string file = @"C:\Test\Arena.xml";
		// The old file is deleted first so the load can only succeed on what the generator has
		// just written; finally removes it again.
		File.Delete(file);
		XmlGenerator.GenerateArena();
		try
		{
			var arena = _game.XmlContent.Load<Arena>(@"../C:\Test\Arena", "Arena");
			Assert.Same(_game, arena.Game);
			Assert.NotNull(arena.Background);
			var nest = Assert.IsType<Nest>(Assert.Single(arena.Doodads));
			Assert.Equal(new Vector2(100, 100), nest.Position);
			Assert.Equal(200, Cars.Radius(nest));
			Assert.Equal(0.5f, nest.Scale);
			Assert.NotNull(nest.Texture);
			Assert.True(nest.Body.IsFixed);
			Assert.True(nest.IsObstacle);
			Assert.Contains(nest.Body, arena.CollisionSpace.Bodies);
		}
		finally
		{
			File.Delete(file);
		}
	}

	[Fact]
	public void Earthquake_ShakesWithinTheAmountOnEachAxisThenSettles()
	{
		var quake = new Earthquake();
		quake.StartX(10);
		quake.StartY(4);
		var time = TimeSpan.Zero;
		float maxX = 0, maxY = 0;
		int frames = 0;
		// The 100-frame cap turns a quake that never settles into a failed assert instead of an
		// endless loop.
		while (!quake.IsStoppedX && frames < 100)
		{
			time += TimeSpan.FromMilliseconds(16);
			quake.Update(new GameTime(time, TimeSpan.FromMilliseconds(16)));
			frames++;
			var shake = quake.Matrix.Translation;
			Assert.InRange(shake.X, -10, 10);
			Assert.InRange(shake.Y, -4, 4);
			maxX = Math.Max(maxX, Math.Abs(shake.X));
			maxY = Math.Max(maxY, Math.Abs(shake.Y));
			// The amount falls 0.02 a ms: 4 lasts 200 ms, 10 lasts 500 ms.
			Assert.Equal(frames * 16 > 200, quake.IsStoppedY);
		}
		// An amount of 10 lasts 500 ms, which is 31.25 frames; it stops on frame 32 at 512 ms,
		// inside 500 to 516.
		Assert.InRange(frames * 16, 500, 516);
		// The lower bounds show that the shake comes close to its amount and is not stuck near
		// zero.
		Assert.InRange(maxX, 7, 10);
		Assert.InRange(maxY, 2, 4);
	}
}
