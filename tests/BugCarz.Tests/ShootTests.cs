using System;
using System.Collections.Generic;
using System.Linq;
using BugCarz.Actors;
using BugCarz.Scenes;
using Bismuth.Framework.Graphics;
using Bismuth.Framework.Storyboarding;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// Slime shots, what they hit, and the wheels they break.
/// </summary>
[Collection("Game")]
public class ShootTests
{
	private readonly TestGame _game;
	public ShootTests(GameFixture fixture) { _game = fixture.Game; }

	/// <summary>
	/// A battle with a shooter at (400, 650) and, when asked, a target car placed up the line of
	/// fire; both joined with their brake key, so they stand still.
	/// </summary>
	private BattleScene Range(Vector2? target)
	{
		var battle = _game.Battle();
		_game.Seat(0).Position = new Vector2(400, 650);
		if (target.HasValue)
		{
			_game.Seat(1).Position = target.Value;
			_game.Step(1, Keys.RightShift, Keys.G);
		}
		else
			_game.Step(1, Keys.RightShift);
		_game.Step(20);
		return battle;
	}

	[Fact]
	public void Shoot_FiresFromTheHeadOncePerHalfSecondWithRecoilAndShovesTheCarItHits()
	{
		var battle = Range(new Vector2(400, 400));
		var shooter = battle.BugCars[0];
		var target = battle.BugCars[1];
		var head = shooter.Head.Position;
		var rest = shooter.Position;

		Assert.Contains("ShootingAcid", _game.Press(Keys.RightControl));
		var ball = battle.World.Actors.OfType<SlimeBall>().Single();
		Assert.Same(shooter, ball.Owner);
		Assert.InRange(Vector2.Distance(head, ball.Position), 0, 0.5f);
		Assert.InRange(Vector2.Distance(new Vector2(0, -700), ball.Body.Velocity), 0, 5);

		var balls = new HashSet<SlimeBall> { ball };
		var impacts = new List<SlimeImpact>();
		void Run(int frames, params Keys[] keys)
		{
			for (int i = 0; i < frames; i++)
			{
				_game.Step(1, keys);
				balls.UnionWith(battle.World.Actors.OfType<SlimeBall>());
				impacts.AddRange(battle.World.Actors.OfType<SlimeImpact>());
			}
		}
		// Press again and hold within 500 ms: no second ball. The ball meets the target's hook,
		// leaves the world, and its impact shows for one frame where it broke.
		Run(4);
		Run(10, Keys.RightControl);
		Run(16);
		Assert.True(shooter.Position.Y > rest.Y + 1);
		Assert.Single(balls);
		Assert.Null(ball.World);
		var impact = Assert.Single(impacts);
		Assert.Equal(ball.Position, impact.Position);
		Assert.DoesNotContain(impact, battle.World.Actors);
		Assert.True(target.Position.Y < 390);

		// 31 frames after the shot: 496 ms, still too soon; 33 frames: fires.
		Run(1, Keys.RightControl);
		Assert.Single(balls);
		Run(1);
		Run(1, Keys.RightControl);
		Assert.Equal(2, balls.Count);
	}

	[Fact]
	public void Shot_GoesTheHeadsWayAndBreaksOnTheRockAndTheBorder()
	{
		var battle = _game.Battle();
		_game.Seat(0).Position = new Vector2(640, 650);
		_game.Step(1, Keys.RightShift);
		_game.Step(20);
		var car = battle.BugCars.Single();

		var (ball, _, impacts, _) = _game.Fire(battle);
		Assert.Null(ball.World);
		Assert.InRange(Vector2.Distance(new Vector2(640, 400), ball.Position), 45, 47);
		Assert.Single(impacts);

		_game.Step(30, Keys.Right);
		var way = car.Rotation + 0.8f;
		(ball, var velocity, impacts, _) = _game.Fire(battle, Keys.Right);
		Assert.InRange(Vector2.Distance(new Vector2((float)Math.Sin(way), -(float)Math.Cos(way)) * 700, velocity), 0, 5);
		Assert.Null(ball.World);
		Assert.True(ball.Position.Y < 47 || ball.Position.X > 1233);
		Assert.Single(impacts);
	}

	[Fact]
	public void Shot_ShovesAnotherCarByTheWheelBodyOrHeadItHits()
	{
		// The target's turn and its offset from the line of fire pick the part met first; the
		// hook is the shoot test's.
		var cases = new (float turn, float dx, Func<BugCar, Actor> part)[]
		{
			(0, 30, c => c.Wheels[2]),
			(MathHelper.PiOver2, 0, c => c),
			(MathHelper.Pi, 0, c => c.Head),
		};
		foreach (var (turn, dx, part) in cases)
		{
			var battle = Range(new Vector2(400 + dx, 400));
			var target = battle.BugCars[1];
			Cars.Turn(target, turn);
			_game.Step(5);
			var before = target.Position;

			var (ball, _, impacts, _) = _game.Fire(battle);
			var hit = part(target);
			Assert.InRange(Vector2.Distance(hit.Position, ball.Position), 0, Cars.Radius(hit) + 6);
			Assert.Single(impacts);
			_game.Step(5);
			Assert.True(target.Position.Y < before.Y - 5, $"{turn} {dx} {before} {target.Position}");
			Assert.Equal(hit is Wheel ? 0.3f : 0f, target.Wheels.Sum(w => w.BrokenFactor));
			if (hit is Wheel)
			{
				// Driving, the hit wheel wobbles about the car's heading; the others keep to it.
				float wobble = 0;
				for (int i = 0; i < 10; i++)
				{
					_game.Step(1, Keys.W);
					wobble = Math.Max(wobble, Math.Abs(hit.Rotation - target.Rotation));
					Assert.Equal(target.Rotation, target.Wheels[0].Rotation, 3);
				}
				Assert.InRange(wobble, 0.1f, 0.3f);
			}
		}
	}

	[Fact]
	public void WheelDamage_ThirdHitExplodesTheWheelWhichRegrowsInAbout20sAndDrivesAgain()
	{
		var battle = Range(new Vector2(430, 400));
		var target = battle.BugCars[1];
		var wheel = target.Wheels[2];

		Assert.DoesNotContain("Deaths", _game.Fire(battle).cues);
		Assert.Equal(0.3f, wheel.BrokenFactor);
		_game.Step(30);

		Assert.DoesNotContain("Deaths", _game.Fire(battle).cues);
		Assert.Equal(0.6f, wheel.BrokenFactor);
		Assert.False(wheel.IsDestroyed);
		_game.Step(30);
		Assert.Contains("Deaths", _game.Fire(battle).cues);
		Assert.True(wheel.IsDestroyed);
		Assert.All(target.Wheels.Except(new[] { wheel }), w => Assert.False(w.IsDestroyed));

		_game.Step(1200);
		Assert.True(wheel.IsDestroyed);
		_game.Step(60);
		Assert.False(wheel.IsDestroyed);
		Assert.Equal(0, wheel.BrokenFactor);

		var before = target.Position;
		_game.Step(20, Keys.W);
		Assert.True(target.Position.Y < before.Y - 40);
	}

	[Fact]
	public void Shot_HeadGoesBackToItsIdleStoryboardWhenTheShotStoryboardEnds()
	{
		var battle = Range(null);
		var car = battle.BugCars.Single();
		Assert.True(car.HeadIdleStoryboard.IsEnabled);

		_game.Step(1, Keys.RightControl);
		Assert.True(car.ShootStoryboard.IsEnabled);
		Assert.Equal(AnimationState.Playing, car.ShootStoryboard.State);
		Assert.False(car.HeadIdleStoryboard.IsEnabled);

		// The shot storyboard is 9 frames at 30 FPS: 300 ms.
		_game.Step(25);
		Assert.False(car.ShootStoryboard.IsEnabled);
		Assert.True(car.HeadIdleStoryboard.IsEnabled);
		Assert.Equal(AnimationState.Playing, car.HeadIdleStoryboard.State);
		var mandible = GameVisualHelper.Find(car.BodyVisual, "MandibleLeft");
		var rotation = mandible.Rotation;
		_game.Step(5);
		Assert.NotEqual(rotation, mandible.Rotation);
	}
}
