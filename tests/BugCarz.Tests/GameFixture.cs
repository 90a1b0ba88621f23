using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BugCarz;
using BugCarz.Actors;
using BugCarz.Scenes;
using BugCarz.SceneTransitions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// One BugCarzGame for every game test: started once under Xvfb, then stepped by hand with 16 ms
/// frames through its own Update and Draw.
/// </summary>
public class TestGame : BugCarzGame
{
	private static readonly BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
	private TimeSpan _total;

	/// <summary>
	/// The flat colour of the placeholder arena background.
	/// </summary>
	public static readonly Color Ground = new Color(40, 80, 30);

	/// <summary>
	/// Runs frames of 16 ms with these keys held, as the keyboard would report them. Like MonoGame's
	/// fixed-step loop when drawing is slow, it draws and presents only every fourth frame and the
	/// last one.
	/// </summary>
	public void Step(int frames, params Keys[] keys)
	{
		typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static)
			.Invoke(null, new object[] { new List<Keys>(keys) });
		for (int i = 0; i < frames; i++)
		{
			_total += TimeSpan.FromMilliseconds(16);
			var gameTime = new GameTime(_total, TimeSpan.FromMilliseconds(16));
			Update(gameTime);
			if ((i % 4 == 3 || i == frames - 1) && BeginDraw())
			{
				Draw(gameTime);
				EndDraw();
			}
		}
	}

	/// <summary>
	/// Starts the game again through its own LoadContent: new scenes, sounds and scene manager.
	/// </summary>
	public void Restart()
	{
		LoadContent();
	}

	/// <summary>
	/// A new battle scene, faded in as the game does it.
	/// </summary>
	public BattleScene Battle()
	{
		ReloadBattleScene();
		SceneManager.ChangeScene("BattleScene", new FadeSceneTransition(this));
		Step(101);
		return BattleScene;
	}

	/// <summary>
	/// The car of a seat before its player joins, to place it.
	/// </summary>
	public BugCar Seat(int seat)
	{
		return ((BugCar[])typeof(BattleScene).GetField("_preload", Private).GetValue(BattleScene))[seat];
	}

	/// <summary>
	/// Presses A of the first scheme (Right Control), then runs until the ball is gone; returns
	/// the ball, its velocity as fired, the impacts seen and the cues started.
	/// </summary>
	public (SlimeBall ball, Vector2 velocity, List<SlimeImpact> impacts, List<string> cues) Fire(BattleScene battle, params Keys[] held)
	{
		var cues = Press(held.Append(Keys.RightControl).ToArray());
		var ball = battle.World.Actors.OfType<SlimeBall>().Single();
		var velocity = ball.Body.Velocity;
		var impacts = new List<SlimeImpact>();
		for (int i = 0; i < 120 && ball.World != null; i++)
		{
			cues.AddRange(Press(held));
			impacts.AddRange(battle.World.Actors.OfType<SlimeImpact>());
		}
		return (ball, velocity, impacts, cues);
	}

	/// <summary>
	/// Names of the cues the audio engine held at its last update, that is, those playing then.
	/// </summary>
	public List<string> Cues()
	{
		return ActiveCues().Select(c => c.Name).ToList();
	}

	/// <summary>
	/// Runs one frame with these keys held; returns the names of the cues it started.
	/// </summary>
	public List<string> Press(params Keys[] keys)
	{
		var before = ActiveCues();
		Step(1, keys);
		return ActiveCues().Except(before).Select(c => c.Name).ToList();
	}

	private List<Cue> ActiveCues()
	{
		var engine = typeof(BugCarz.Audio.SoundManager).GetField("_audioEngine", Private).GetValue(SoundManager);
		return new List<Cue>((List<Cue>)typeof(AudioEngine).GetField("ActiveCues", Private).GetValue(engine));
	}

	/// <summary>
	/// Draws the current frame again and reads it back: 1280 by 800 colours, row by row.
	/// </summary>
	public Color[] Shot()
	{
		Draw(new GameTime(_total, TimeSpan.FromMilliseconds(16)));
		var data = new Color[1280 * 800];
		GraphicsDevice.GetBackBufferData(data);
		return data;
	}
}

public class GameFixture : IDisposable
{
	public TestGame Game { get; private set; }

	public GameFixture()
	{
		Game = new TestGame();
		Game.RunOneFrame();
	}

	public void Dispose()
	{
		Game.Dispose();
	}
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

public static class Cars
{
	/// <summary>
	/// The six bodies of a car: centre, head, hook and four wheels.
	/// </summary>
	public static BugCarz.Actors.Actor[] Parts(BugCar car)
	{
		return new BugCarz.Actors.Actor[] { car, car.Head, car.Hook }.Concat(car.Wheels).ToArray();
	}

	public static float Radius(BugCarz.Actors.Actor actor)
	{
		return ((Bismuth.Framework.Physics.Shapes.CircleShape)actor.Body.Shape).Radius;
	}

	/// <summary>
	/// Turns a joined car about its centre, clockwise by the angle; its links keep their lengths.
	/// </summary>
	public static void Turn(BugCar car, float angle)
	{
		var rotation = Matrix.CreateRotationZ(angle);
		foreach (var part in Parts(car).Skip(1))
			part.Position = car.Position + Vector2.Transform(part.Position - car.Position, rotation);
	}
}
