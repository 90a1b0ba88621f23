/*
 * Game-level tests of larvae on the shared TestGame: spawning, pickup by a car's hook, squashing
 * under wheels, damage from slime shots, and scoring when a carried larva reaches a nest. Larvae
 * come either from the arena's spawners after 200 frames or from the Larva helper. After stepping
 * frames with keys held, each test checks pickup flags, world membership, hook contents, claw
 * storyboard direction, score and the sound cues started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BugCarz.Actors;
using BugCarz.Scenes;
using Bismuth.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// Larvae: spawned, squashed, carried, shot off the hook and delivered to a nest.
/// </summary>
[Collection("Game")]
public class LarvaeTests
{
	private readonly TestGame _game;
	public LarvaeTests(GameFixture fixture) { _game = fixture.Game; }

	/// <summary>
	/// Puts a crawling larva into the battle as a spawner does.
	/// </summary>
	private Larvae Larva(BattleScene battle, Vector2 position)
	{
		var larva = new Larvae(_game);
		larva.LoadContent();
		larva.Position = position;
		battle.World.Add(larva);
		// The body also goes into the battle's larvae collision space, the same set a splat is
		// later removed from.
		battle.LarvaeCollisionSpace.Bodies.Add(larva.Body);
		return larva;
	}

	[Fact]
	public void Larvae_SpawnAndAreSquashedOrCarriedToANestForAPoint()
	{
		var battle = _game.Battle();
		// The hook starts 130 above the middle of the left nest at (330, 400).
		_game.Seat(0).Position = new Vector2(330, 230);
		_game.Seat(1).Position = new Vector2(1000, 650);
		_game.Step(1, Keys.RightShift, Keys.G);
		var car = battle.BugCars[0];
		var other = battle.BugCars[1];

		// 200 frames (3.2 s) are enough for each spawner to put out one larva within 60 px of
		// itself.
		_game.Step(200);
		var larvae = battle.World.Actors.OfType<Larvae>().ToList();
		Assert.Equal(2, larvae.Count);
		foreach (var spawner in battle.Arena.Doodads.OfType<LarvaeSpawner>())
			Assert.Single(larvae, l => Vector2.Distance(l.Position, spawner.Position) < 60);
		Assert.All(larvae, l => Assert.False(l.IsDead || l.IsPickedUp || l.IsFree));
		var carried = larvae[0];
		var squashed = larvae[1];

		// A larva placed on the hook is picked up within one frame: it leaves the world, rides on
		// the hook, and the claws start closing.
		carried.Position = car.Hook.Position;
		_game.Step(1);
		Assert.Same(carried, car.Hook.Larvae);
		Assert.True(carried.IsPickedUp);
		Assert.DoesNotContain(carried, battle.World.Actors);
		Assert.Equal(AnimationState.Playing, car.CloseClawsStoryboard.State);
		Assert.Equal(AnimationDirection.Forward, car.CloseClawsStoryboard.Direction);

		// Reversing into the nest runs the rear left wheel over the other larva.
		squashed.Position = car.Wheels[2].Position + new Vector2(0, 30);
		bool blinkedWhileMoving = false;
		for (int i = 0; i < 30; i++)
		{
			bool wasDead = squashed.IsDead;
			var started = _game.Press(Keys.Down);
			// The Splat cue must start in the same frame the larva dies.
			if (squashed.IsDead && !wasDead)
				Assert.Contains("Splat", started);
			blinkedWhileMoving |= carried.IsBlinking;
		}
		Assert.True(squashed.IsDead);
		Assert.True(blinkedWhileMoving);
		// Squashing a larva scores nothing; the point comes only from delivery.
		Assert.Equal(0, battle.Players[0].Score);

		var cues = new List<string>();
		// RightShift is held for up to 90 frames until the hook lets go. Only the last frame's
		// cues are kept, which is the frame of delivery.
		for (int i = 0; i < 90 && car.Hook.Larvae != null; i++)
			cues = _game.Press(Keys.RightShift);
		Assert.Null(car.Hook.Larvae);
		Assert.Equal(1, battle.Players[0].Score);
		Assert.Contains("Points", cues);
		// Once delivered, the larva is free and back in the world.
		Assert.True(carried.IsFree);
		Assert.False(carried.IsPickedUp);
		Assert.Contains(carried, battle.World.Actors);
		Assert.Equal(AnimationDirection.Reverse, car.CloseClawsStoryboard.Direction);

		carried.Position = other.Hook.Position;
		_game.Step(2);
		// A free larva is not picked up by another car's hook.
		Assert.Null(other.Hook.Larvae);
		Assert.Contains(carried, battle.World.Actors);

		// The splat stays 5 s.
		_game.Step(320);
		// 320 frames are 5.12 s, just past the 5 s a splat stays.
		Assert.DoesNotContain(squashed, battle.World.Actors);
		Assert.DoesNotContain(squashed.Body, battle.LarvaeCollisionSpace.Bodies);
	}

	[Fact]
	public void CarriedLarva_LosesOneHpASlimeHitAndIsDroppedAtNone()
	{
		var battle = _game.Battle();
		_game.Seat(0).Position = new Vector2(400, 650);
		_game.Seat(1).Position = new Vector2(400, 400);
		_game.Step(1, Keys.RightShift, Keys.G);
		var carrier = battle.BugCars[1];
		var larva = Larva(battle, carrier.Hook.Position);
		_game.Step(20);
		Assert.Same(larva, carrier.Hook.Larvae);

		_game.Fire(battle);
		// The first hit leaves 1 HP, and the larva stays on the hook.
		Assert.Equal(1, larva.HP);
		_game.Step(10);
		Assert.Same(larva, carrier.Hook.Larvae);

		_game.Step(20);
		_game.Fire(battle);
		_game.Step(1);
		Assert.Equal(0, larva.HP);
		// At 0 HP the larva leaves the hook and the world, and the claws open again.
		Assert.Null(carrier.Hook.Larvae);
		Assert.DoesNotContain(larva, battle.World.Actors);
		Assert.Equal(AnimationDirection.Reverse, carrier.CloseClawsStoryboard.Direction);
	}

	[Fact]
	public void Hook_PicksUpNothingInsideANestOrWhenFull()
	{
		var battle = _game.Battle();
		// This hook lies in the middle of the left nest.
		_game.Seat(0).Position = new Vector2(330, 360);
		_game.Seat(1).Position = new Vector2(800, 200);
		_game.Step(1, Keys.RightShift, Keys.G);
		var inNest = battle.BugCars[0].Hook;
		var hook = battle.BugCars[1].Hook;

		var refused = Larva(battle, inNest.Position);
		var first = Larva(battle, hook.Position);
		_game.Step(2);
		// A hook lying inside a nest picks nothing up, and the refused larva keeps crawling.
		Assert.Null(inNest.Larvae);
		Assert.False(refused.IsPickedUp || refused.IsFree);
		Assert.Contains(refused, battle.World.Actors);
		Assert.Equal(0, battle.Players[0].Score);
		Assert.Same(first, hook.Larvae);

		var second = Larva(battle, hook.Position);
		_game.Step(2);
		// A full hook keeps its first larva and leaves the second one crawling in the world.
		Assert.Same(first, hook.Larvae);
		Assert.False(second.IsPickedUp);
		Assert.Contains(second, battle.World.Actors);
	}

	[Fact]
	public void Wheels_SquashOnlyCrawlingLarvaeAndOnlyWhenMoving()
	{
		var battle = _game.Battle();
		_game.Seat(0).Position = new Vector2(200, 650);
		_game.Step(1, Keys.RightShift);
		var wheel = battle.BugCars[0].Wheels[0];

		var crawler = Larva(battle, wheel.Position);
		_game.Step(10);
		// A stationary wheel sitting on a larva for 10 frames does not squash it.
		Assert.False(crawler.IsDead);

		var butterfly = Larva(battle, wheel.Position + new Vector2(0, -30));
		// A larva with IsFree set is not crawling, so the wheel should leave it alive.
		butterfly.IsFree = true;
		_game.Step(15, Keys.Up);
		Assert.True(crawler.IsDead);
		Assert.False(butterfly.IsDead);
		// The wheel ends more than 20 px above this larva, so it really drove past it.
		Assert.True(wheel.Position.Y < butterfly.Position.Y - 20);
	}
}
