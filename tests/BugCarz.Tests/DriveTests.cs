/*
 * Game-level tests that run the whole BugCarz game frame by frame through the shared TestGame.
 * They hold keys for a counted number of 16 ms frames, then read car state, particle counts, music
 * volume and screen pixels. Each test calls Battle for a fresh faded-in battle scene, may place
 * seat cars through Seat before they join, and joins players by pressing a scheme's key. The game
 * object and the loaded input objects are shared by every test in the "Game" collection, so any
 * change a test makes to them must be undone before it ends.
 */
using System;
using System.Linq;
using BugCarz;
using BugCarz.Actors;
using Bismuth.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// Joining, driving, collisions and the camera.
/// </summary>
[Collection("Game")]
public class DriveTests
{
	private readonly TestGame _game;
	public DriveTests(GameFixture fixture) { _game = fixture.Game; }

	[Fact]
	public void Join_SeatsSchemesInJoinOrderWithTintedCarsAndScoreRows()
	{
		var battle = _game.Battle();
		// Scheme 2's A, scheme 1's Up, scheme 3's B and scheme 4's Up, one after another.
		var presses = new[] { (2, Keys.F), (1, Keys.Up), (3, Keys.O), (4, Keys.NumPad8) };
		// Seat i's start position; each car must join within half a pixel of it.
		var starts = new[] { new Vector2(200, 200), new Vector2(1100, 150), new Vector2(1100, 650), new Vector2(200, 650) };
		for (int i = 0; i < 4; i++)
		{
			// Holding the key for one frame joins the scheme. The key-free Step(1) at the end of
			// the loop releases it before the next scheme presses.
			_game.Step(1, presses[i].Item2);
			Assert.Equal(i + 1, battle.BugCars.Count);
			var car = battle.BugCars[i];
			// The car uses the very PlayerInput object the content loader returns for that scheme,
			// and the seat's player shares that same object.
			Assert.Same(_game.XmlContent.Load<PlayerInput>("Input/PlayerInput", "Player" + presses[i].Item1), car.Input);
			Assert.Same(battle.Players[i], car.Player);
			Assert.Same(car.Input, car.Player.Input);
			Assert.InRange(Vector2.Distance(starts[i], car.Position), 0, 0.5f);
			// All six parts of the joined car must be among the world's actors.
			Assert.All(Cars.Parts(car), p => Assert.Contains(p, battle.World.Actors));
			_game.Step(1);
		}
		Assert.Equal(4, battle.BugCars.Select(c => c.BodyVisual.Color).Distinct().Count());

		// Each row of the panel shows the colour of its car; the panel ends 20 pixels a row lower.
		_game.Step(60);
		// Sixty frames let the panel settle. The shot is 1280 wide and stored row by row, so pixel
		// (x, y) is at y*1280+x.
		var shot = _game.Shot();
		for (int i = 0; i < 4; i++)
			Assert.Equal(battle.BugCars[i].BodyVisual.Color, shot[(i * 20 + 16) * 1280 + 8]);
		// With four rows the panel still covers y 94 at x 126, while y 98 already shows the
		// ground.
		Assert.Equal(new Color(20, 40, 15), shot[94 * 1280 + 126]);
		Assert.Equal(TestGame.Ground, shot[98 * 1280 + 126]);
	}

	[Fact]
	public void Join_OnlyUpAOrBSeatsEachSchemeOnceAndNoMoreThanFour()
	{
		var battle = _game.Battle();
		// None of these keys is Up, A or B for any scheme, so nobody is seated.
		_game.Step(1, Keys.Down, Keys.Left, Keys.Right, Keys.S, Keys.A, Keys.D);
		_game.Step(1);
		Assert.Empty(battle.BugCars);

		_game.Step(1, Keys.Up);
		_game.Step(1);
		// Scheme 1 is already seated, so pressing its keys again adds no second car.
		_game.Step(1, Keys.Up, Keys.RightControl, Keys.RightShift);
		Assert.Single(battle.BugCars);

		// Game pad 1's A stands in as a key, so that five schemes press in one frame.
		var pad1 = _game.XmlContent.Load<PlayerInput>("Input/PlayerInput", "Player5");
		var padA = pad1.ActionA;
		// Remapping pad 1's A to key X lets the test press it in the same frame as three keyboard
		// schemes. The finally block puts the shared object back for later tests.
		pad1.ActionA = new ActionInput(Keys.X);
		try
		{
			_game.Step(1);
			_game.Step(1, Keys.X, Keys.W, Keys.I, Keys.NumPad8);
			// One seated car plus three joiners reaches the cap of four, so pad 1 is left out.
			Assert.Equal(4, battle.BugCars.Count);
			Assert.DoesNotContain(battle.BugCars, c => c.Input == pad1);
		}
		finally
		{
			pad1.ActionA = padA;
		}
	}

	[Fact]
	public void Drive_UpDownSteerAndBrakeMoveTheCarInOnePiece()
	{
		var battle = _game.Battle();
		_game.Seat(0).Position = new Vector2(200, 650);
		_game.Step(1, Keys.RightShift);
		var car = battle.BugCars.Single();
		// worstLink is the largest gap seen between any wheel link's length and its MaxDistance.
		// It must stay within 1 px for the car to hold together.
		float worstLink = 0;
		bool dust = false;
		void Drive(int frames, params Keys[] keys)
		{
			for (int i = 0; i < frames; i++)
			{
				_game.Step(1, keys);
				worstLink = Math.Max(worstLink, car.WheelLinks.Max(l => Math.Abs(Vector2.Distance(l.A.Position, l.B.Position) - l.MaxDistance)));
				dust |= car.Wheels.Any(w => w.DustParticleEmitter.IsActive);
			}
		}
		// Sixty idle frames let the new car settle before anything is measured.
		Drive(60);

		var start = car.Position;
		Drive(10, Keys.Up);
		// Dust is reset after the first ten frames, so only steady straight driving is checked for
		// dust.
		dust = false;
		Drive(20, Keys.Up);
		// Screen Y grows downward, so driving Up moves the car 100 to 200 px toward the top.
		Assert.InRange(car.Position.Y - start.Y, -200, -100);
		Assert.InRange(car.Position.X - start.X, -5, 5);
		Assert.False(dust);
		var tracks = (Bismuth.Framework.Particles.BasicParticleEffect)battle.TyreTracksParticleEffect;
		Assert.Equal(0, tracks.ParticleCount);

		Drive(15, Keys.Up, Keys.Left);
		// Wheels 0 and 1 turn to the left lock of -0.6, while wheels 2 and 3 turn the opposite
		// way.
		Assert.Equal(-0.6f, car.Wheels[0].Angle);
		Assert.Equal(-0.6f, car.Wheels[1].Angle);
		Assert.Equal(0.6f, car.Wheels[2].Angle);
		Assert.Equal(0.6f, car.Wheels[3].Angle);
		Assert.InRange(car.HeadAngle, -0.8f, -0.5f);
		Assert.InRange(car.Rotation, -2f, -0.1f);
		Assert.True(dust);

		var turned = car.Rotation;
		Drive(30, Keys.Up, Keys.Right);
		Assert.Equal(0.6f, car.Wheels[0].Angle);
		Assert.Equal(-0.6f, car.Wheels[2].Angle);
		Assert.InRange(car.HeadAngle, 0.5f, 0.8f);
		Assert.True(car.Rotation > turned + 0.1f);

		var heading = car.Head.Position - car.Position;
		Drive(20, Keys.Down);
		// A dot product with the heading below -100 times the heading's length means the velocity
		// along the heading is more than 100 backward.
		Assert.True(Vector2.Dot(car.Body.Velocity, heading) < -100 * heading.Length());

		Drive(10, Keys.Up, Keys.RightShift);
		// Braking holds every wheel's speed at 0 and lays tyre tracks without counting as blocked.
		Assert.All(car.Wheels, w => { Assert.Equal(0, w.Speed); Assert.True(w.TyreTracksParticleEmitter.IsActive); Assert.False(w.IsBlocked); });
		var before = car.Position;
		Drive(20, Keys.Up, Keys.RightShift);
		// Under the brake the car drifts less than 8 px in 20 frames even with Up held.
		Assert.InRange(Vector2.Distance(before, car.Position), 0, 8);
		Assert.True(tracks.ParticleCount > 20);
		Drive(1, Keys.Up);
		// Letting go of the brake for one frame stops the tracks on every wheel.
		Assert.All(car.Wheels, w => Assert.False(w.TyreTracksParticleEmitter.IsActive));

		Assert.InRange(worstLink, 0, 1);
	}

	[Fact]
	public void Steer_EasesAtItsRateAndRightWinsOverLeft()
	{
		var battle = _game.Battle();
		_game.Step(1, Keys.RightShift);
		var car = battle.BugCars.Single();
		// 0.003 rad per ms toward the lock: 5 frames of 16 ms turn 0.24.
		_game.Step(5, Keys.Left);
		Assert.Equal(-0.24f, car.Wheels[0].Angle, 4);
		Assert.Equal(-0.24f, car.HeadAngle, 4);
		_game.Step(3);
		// Once released, the angle eases back at the same rate: -0.24 + 3*16*0.003 = -0.096.
		Assert.Equal(-0.096f, car.Wheels[0].Angle, 4);
		// With both keys held, right wins and reaches its locks: 0.6 on the wheels and 0.8 on the
		// head.
		_game.Step(20, Keys.Left, Keys.Right);
		Assert.Equal(0.6f, car.Wheels[0].Angle);
		Assert.Equal(0.8f, car.HeadAngle);
	}

	[Fact]
	public void Collide_CarsBounceOffTheRockTheTopBorderAndEachOther()
	{
		var battle = _game.Battle();
		_game.Seat(0).Position = new Vector2(640, 560);
		_game.Seat(1).Position = new Vector2(200, 250);
		_game.Seat(2).Position = new Vector2(200, 450);
		_game.Seat(3).Position = new Vector2(1000, 300);
		// One join key per seat, so cars[0] to cars[3] belong to seats 1 to 4 in order.
		_game.Step(1, Keys.RightShift, Keys.G, Keys.O, Keys.Decimal);
		_game.Step(1);
		var cars = battle.BugCars;
		var rock = new Vector2(640, 400);
		var parked = cars[1].Position;
		float rockGap = 999, carGap = 999, topGap = 999;
		for (int i = 0; i < 60; i++)
		{
			// Seat 1 drives at the rock, seat 3 at the parked seat 2, seat 4 at the top border.
			_game.Step(1, Keys.Up, Keys.I, Keys.NumPad8);
			// 70 is the centre distance to the rock at contact. The gap must reach about 0 without
			// going through.
			rockGap = Math.Min(rockGap, Vector2.Distance(cars[0].Position, rock) - 70);
			carGap = Math.Min(carGap, cars[2].Position.Y - cars[1].Position.Y);
			// The top border holds a car's centre at y 70.
			topGap = Math.Min(topGap, cars[3].Position.Y - 70);
		}
		Assert.InRange(rockGap, -1, 1);
		// The car bounces off the rock's underside and stays below it.
		Assert.True(cars[0].Position.Y > rock.Y);
		// Head to hook, the pushing car stays behind the pushed one.
		Assert.InRange(carGap, 50, 100);
		// The parked car is pushed more than 100 px upward by the car behind it.
		Assert.True(cars[1].Position.Y < parked.Y - 100);
		Assert.InRange(topGap, -1, 1);
	}

	[Fact]
	public void Border_HoldsCarsAtTheLeftRightAndBottomEdges()
	{
		var battle = _game.Battle();
		_game.Seat(0).Position = new Vector2(1100, 150);
		_game.Seat(1).Position = new Vector2(1100, 650);
		_game.Seat(2).Position = new Vector2(200, 650);
		_game.Step(1, Keys.RightShift, Keys.G, Keys.O);
		_game.Step(1);
		var cars = battle.BugCars;
		float right = 0, bottom = 0, left = 999;
		for (int i = 0; i < 200; i++)
		{
			_game.Step(1, Keys.Up, Keys.Right, Keys.S, Keys.I, Keys.J);
			foreach (var car in cars)
			{
				// Every frame, each car's centre stays 70 px inside the 1280 by 800 arena, with 1
				// px of slack.
				Assert.InRange(car.Position.X, 69, 1211);
				Assert.InRange(car.Position.Y, 69, 731);
			}
			right = Math.Max(right, cars[0].Position.X);
			bottom = Math.Max(bottom, cars[1].Position.Y);
			left = Math.Min(left, cars[2].Position.X);
		}
		// Each driven car must actually reach its border, not just stay inside it.
		Assert.InRange(right, 1205, 1211);
		Assert.InRange(bottom, 720, 731);
		Assert.InRange(left, 69, 75);
	}

	[Fact]
	public void Camera_FramesEveryCarInTheArenaAndLayer2RisesAsItZoomsIn()
	{
		var battle = _game.Battle();
		// Seat 2's car is placed far from seat 1's, so that when it joins later the camera has to
		// zoom out.
		_game.Seat(1).Position = new Vector2(200, 700);
		_game.Step(1, Keys.RightShift);
		_game.Step(60);
		AssertFramed(battle);
		// One car: the camera is zoomed in, but layer 2 stays silent.
		Assert.InRange(battle.ZoomManager._scale, 0.45f, 0.55f);
		Assert.Equal(0, battle.AlienConquestLayer2.Volume);

		_game.Step(1, Keys.G);
		_game.Step(60);
		AssertFramed(battle);
		var far = battle.AlienConquestLayer2.Volume;
		Assert.InRange(far, 55, 65);
		for (int i = 0; i < 50; i++)
		{
			_game.Step(1, Keys.W);
			AssertFramed(battle);
		}
		_game.Step(60);
		AssertFramed(battle);
		// With two cars the volume follows 160 minus the scale times 100, within 1. A scale of 1
		// gives 60, the far reading, and zooming in raises the volume.
		Assert.Equal(160 - (int)(battle.ZoomManager._scale * 100), battle.AlienConquestLayer2.Volume, 1);
		Assert.True(battle.AlienConquestLayer2.Volume > far + 15);
	}

	private static void AssertFramed(BugCarz.Scenes.BattleScene battle)
	{
		// Inverting WorldTransform maps the screen corners (0,0) and (1280,800) to the world area
		// on view.
		var inverse = Matrix.Invert(battle.WorldTransform);
		var min = Vector2.Transform(Vector2.Zero, inverse);
		var max = Vector2.Transform(new Vector2(1280, 800), inverse);
		// The view must lie inside the 1280 by 800 arena, with half a pixel of slack, and must
		// hold every car.
		Assert.True(min.X > -0.5f && min.Y > -0.5f && max.X < 1280.5f && max.Y < 800.5f);
		foreach (var car in battle.BugCars)
		{
			Assert.InRange(car.Position.X, min.X, max.X);
			Assert.InRange(car.Position.Y, min.Y, max.Y);
		}
	}
}
