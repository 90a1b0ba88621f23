/*
 * Checks frame animations, storyboards, property animations, easing curves and the ordering of a
 * visual's children by feeding them hand-made GameTime values and reading back frame indices,
 * frame times and property values. Ms builds the GameTime for every update here, and the other
 * test classes import it statically. Playing and Board build objects that are ready to run, so
 * each test only has to step them and assert. Storyboard animations find their visuals by name
 * during Initialize, so a board must be initialized after its visuals and animations are added.
 */
using System;
using Bismuth.Framework.Definition;
using Bismuth.Framework.Graphics;
using Bismuth.Framework.Storyboarding;
using Bismuth.Framework.Storyboarding.EasingFunctions;
using Microsoft.Xna.Framework;
using Xunit;

namespace Bismuth.Framework.Tests
{
	public class AnimationTests
	{
		/// <summary>
		/// Only ElapsedGameTime carries the step; total game time stays zero, so code driven by
		/// these values sees nothing but the step length.
		/// </summary>
		internal static GameTime Ms(double ms) { return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms)); }

		static Animation Playing(AnimationMode mode, int frames, AnimationDirection direction = AnimationDirection.Forward)
		{
			// Frames holds null entries of the wanted count, which is enough for frame-index
			// stepping without any texture. With the 10 passed here, a 101 ms step moves one frame
			// and a 99 ms step moves none, as the cases below show.
			var a = new Animation(null, Vector2.Zero, 10, mode) { Frames = new Frame[frames], Direction = direction };
			a.Play();
			return a;
		}

		/// <summary>
		/// Three frames, stepped 101 ms at a time: Loop goes 1, 2 and wraps to 0; PingPong bounces
		/// back from 2 to 1 and then turns forward again at 0; Once stays on the last frame and
		/// reports Finished.
		/// </summary>
		[Theory]
		[InlineData(AnimationMode.Loop, new[] { 1, 2, 0, 1 })]
		[InlineData(AnimationMode.PingPong, new[] { 1, 2, 1, 0, 1 })]
		[InlineData(AnimationMode.Once, new[] { 1, 2, 2 })]
		public void AnimationAdvancesOneFramePerFrameTime(AnimationMode mode, int[] expected)
		{
			var a = Playing(mode, 3);
			foreach (int frame in expected)
			{
				a.Update(Ms(101));
				Assert.Equal(frame, a.FrameIndex);
			}
			Assert.Equal(mode == AnimationMode.Once ? AnimationState.Finished : AnimationState.Playing, a.State);
		}

		/// <summary>
		/// Worked cases: 250 ms covers two whole frame times and lands on frame 2. Reverse Loop
		/// from frame 0 wraps to the last frame, 2. Reverse PingPong from 0 bounces forward to 1. A
		/// single-frame PingPong stays on 0. Reverse Once from 0 finishes where it is. 99 ms is
		/// short of one frame time, so nothing moves.
		/// </summary>
		[Theory]
		[InlineData(AnimationMode.Loop, AnimationDirection.Forward, 3, 250, 2, AnimationState.Playing)]
		[InlineData(AnimationMode.Loop, AnimationDirection.Reverse, 3, 101, 2, AnimationState.Playing)]
		[InlineData(AnimationMode.PingPong, AnimationDirection.Reverse, 3, 101, 1, AnimationState.Playing)]
		[InlineData(AnimationMode.PingPong, AnimationDirection.Forward, 1, 101, 0, AnimationState.Playing)]
		[InlineData(AnimationMode.Once, AnimationDirection.Reverse, 3, 101, 0, AnimationState.Finished)]
		[InlineData(AnimationMode.Loop, AnimationDirection.Forward, 3, 99, 0, AnimationState.Playing)]
		public void AnimationStepRules(AnimationMode mode, AnimationDirection direction, int frames, double ms, int frame, AnimationState state)
		{
			var a = Playing(mode, frames, direction);
			a.Update(Ms(ms));
			Assert.Equal(frame, a.FrameIndex);
			Assert.Equal(state, a.State);
		}

		[Fact]
		public void AnimationOnlyAdvancesWhilePlaying()
		{
			var a = Playing(AnimationMode.Loop, 3);
			a.Update(Ms(101));
			// After Reset the next 101 ms step leaves the index at 0, so Reset both rewinds the
			// animation and keeps it from advancing until Play is called again.
			a.Reset();
			a.Update(Ms(101));
			Assert.Equal(0, a.FrameIndex);
			// Play followed by Stop also leaves the animation idle: the next update moves nothing.
			a.Play();
			a.Stop();
			a.Update(Ms(101));
			Assert.Equal(0, a.FrameIndex);
		}

		static Storyboard Board(GameVisual root, params IPropertyAnimation[] animations)
		{
			// Ten frames at 1000 FPS make one frame per millisecond, so Ms(n) moves the board n
			// frames. Initialize comes last so that it can bind each animation's TargetName to the
			// visuals just added.
			var board = new Storyboard { FrameCount = 10, FPS = 1000 };
			board.Animations.AddRange(animations);
			board.Visuals.Add(root);
			board.Initialize();
			return board;
		}

		[Fact]
		public void StoryboardPlaysAnimationsOntoNamedVisuals()
		{
			var root = new GameVisual { Name = "root" };
			var arm = new GameVisual { Name = "arm" };
			root.Children.Add(arm);
			// At 5 ms every 10-frame animation is halfway: the arm moves from zero to (5, 10),
			// rotation goes from 1 to 1.5, scale from 1 to 2, and Black to White gives a grey
			// whose R channel lands at 127 or 128 depending on rounding. The arm is a child of
			// root, yet it is still found by name.
			var board = Board(root,
				new PositionAnimation { TargetName = "arm", EndFrame = 10, Duration = 10, To = new Vector2(10, 20) },
				new RotationAnimation { TargetName = "root", EndFrame = 10, Duration = 10, From = 1, To = 2 },
				new ScaleAnimation { TargetName = "arm", EndFrame = 10, Duration = 10, From = 1, To = 3 },
				new ColorAnimation { TargetName = "root", EndFrame = 10, Duration = 10, From = Color.Black, To = Color.White });
			board.Play();

			board.Update(Ms(5));
			Assert.Equal(new Vector2(5, 10), arm.Position);
			Assert.Equal(1.5f, root.Rotation, 4);
			Assert.Equal(2f, arm.Scale, 4);
			Assert.InRange(root.Color.R, (byte)127, (byte)128);
			Assert.Equal(root.Color.R, root.Color.B);

			// 20 ms runs past the tenth frame. With the default mode the board finishes, and every
			// property rests exactly on its To value.
			board.Update(Ms(20));
			Assert.Equal(AnimationState.Finished, board.State);
			Assert.Equal(new Vector2(10, 20), arm.Position);
			Assert.Equal(2f, root.Rotation);
			Assert.Equal(3f, arm.Scale);
			Assert.Equal(Color.White, root.Color);
		}

		/// <summary>
		/// On a 10-frame board: Loop forward by 12 wraps to 2; Loop reverse by 0.5 from 0 wraps to
		/// 9.5; PingPong forward by 10.5 reflects off the end to 9.5 and flips Direction to
		/// Reverse; PingPong reverse by 0.5 reflects off 0 and flips to Forward; Once reverse by 1
		/// clamps at 0 and finishes.
		/// </summary>
		[Theory]
		[InlineData(AnimationMode.Loop, AnimationDirection.Forward, 12, 2, AnimationDirection.Forward)]
		[InlineData(AnimationMode.Loop, AnimationDirection.Reverse, 0.5, 9.5, AnimationDirection.Reverse)]
		[InlineData(AnimationMode.PingPong, AnimationDirection.Forward, 10.5, 9.5, AnimationDirection.Reverse)]
		[InlineData(AnimationMode.PingPong, AnimationDirection.Reverse, 0.5, 0.5, AnimationDirection.Forward)]
		[InlineData(AnimationMode.Once, AnimationDirection.Reverse, 1, 0, AnimationDirection.Reverse)]
		public void StoryboardWrapsFrameTimeByMode(AnimationMode mode, AnimationDirection direction, double ms, float frameTime, AnimationDirection after)
		{
			var board = Board(new GameVisual { Name = "v" });
			board.Mode = mode;
			board.Direction = direction;
			board.Play();
			board.Update(Ms(ms));
			Assert.Equal(frameTime, board.FrameTime, 4);
			Assert.Equal(after, board.Direction);
			Assert.Equal(mode == AnimationMode.Once ? AnimationState.Finished : AnimationState.Playing, board.State);
		}

		[Fact]
		public void StoryboardBindsByNameAndAppliesOnlyWithinFrames()
		{
			var root = new GameVisual { Name = "root" };
			var late = new ScaleAnimation { TargetName = "root", BeginFrame = 3, EndFrame = 5, Duration = 2, From = 2, To = 4 };
			// No visual is named "nobody", so this animation's Target stays null after Initialize,
			// and the board still updates without throwing.
			var lost = new ScaleAnimation { TargetName = "nobody", EndFrame = 10, Duration = 1, To = 9 };
			var board = Board(root, late, lost);
			Assert.Null(lost.Target);

			// late covers frames 3 to 5 over a duration of 2. At 2.9 it has not started, so Scale
			// keeps its own 1. At 4 it is halfway from 2 to 4, giving 3. At 5.9 it is past its
			// duration and holds 4. At 6 it is outside its range and writes nothing, so the
			// earlier 4 remains.
			board.UpdateFrame(2.9f);
			Assert.Equal(1f, root.Scale);
			board.UpdateFrame(4f);
			Assert.Equal(3f, root.Scale);
			board.UpdateFrame(5.9f);
			Assert.Equal(4f, root.Scale);
			board.UpdateFrame(6f);
			Assert.Equal(4f, root.Scale);

			// A stopped board keeps applying its current frame.
			board.Play();
			// 4 ms puts the board on frame 4, where late gives 3. After Stop the board keeps
			// writing that frame on each update, so it overwrites the manual Scale = 1.
			board.Update(Ms(4));
			board.Stop();
			root.Scale = 1;
			board.Update(Ms(1000));
			Assert.Equal(3f, root.Scale);

			// A second visual named "root" makes the name ambiguous, and Initialize throws
			// InvalidOperationException instead of picking one of the two.
			root.Children.Add(new GameVisual { Name = "root" });
			Assert.Throws<InvalidOperationException>(() => board.Initialize());
		}

		/// <summary>
		/// For a duration of 10 going from 0 to 10 in X: HoldEnd at 15 stays at 10; Repeat at 15
		/// wraps to 5; ReverseAndRepeat at 12 is 2 into a backward pass, giving 8; at 22 it is 2
		/// into the next forward pass, giving 2.
		/// </summary>
		[Theory]
		[InlineData(FillBehavior.HoldEnd, 15, 10)]
		[InlineData(FillBehavior.Repeat, 15, 5)]
		[InlineData(FillBehavior.ReverseAndRepeat, 12, 8)]
		[InlineData(FillBehavior.ReverseAndRepeat, 22, 2)]
		public void FillBehaviorMapsTimePastDuration(FillBehavior fill, float frameTime, float x)
		{
			var v = new GameVisual();
			// Target is set directly, so no storyboard or name binding is involved. From is left
			// at its default, which the expected values show to be zero.
			var a = new PositionAnimation { Target = v, Duration = 10, To = new Vector2(10, 0), FillBehavior = fill };
			a.Update(frameTime);
			Assert.Equal(x, v.Position.X, 4);
		}

		/// <summary>
		/// BackEase dips below 0 and rises above 1, which the negative and above-one expectations
		/// check. Bounce and Elastic are checked only at their end points 0 and 1.
		/// </summary>
		[Theory]
		[InlineData(typeof(LinearEase), EasingMode.EaseIn, 0.25f, 0.25f)]
		[InlineData(typeof(SineEase), EasingMode.EaseIn, 0.5f, 0.29289f)]
		[InlineData(typeof(SineEase), EasingMode.EaseOut, 0.5f, 0.70711f)]
		[InlineData(typeof(BackEase), EasingMode.EaseIn, 0.5f, -0.875f)]
		[InlineData(typeof(BackEase), EasingMode.EaseInOut, 0.25f, -0.4375f)]
		[InlineData(typeof(BackEase), EasingMode.EaseInOut, 0.75f, 1.4375f)]
		[InlineData(typeof(BounceEase), EasingMode.EaseIn, 0f, 0f)]
		[InlineData(typeof(BounceEase), EasingMode.EaseIn, 1f, 1f)]
		[InlineData(typeof(BounceEase), EasingMode.EaseOut, 0f, 0f)]
		[InlineData(typeof(ElasticEase), EasingMode.EaseIn, 1f, 1f)]
		[InlineData(typeof(ElasticEase), EasingMode.EaseOut, 0f, 0f)]
		public void EasingCurves(Type type, EasingMode mode, float t, float expected)
		{
			// Activator needs a public parameterless constructor on each easing type listed above.
			var ease = (EasingFunctionBase)Activator.CreateInstance(type);
			ease.EasingMode = mode;
			Assert.Equal(expected, ease.Ease(t), 4);
			// The four-argument overload stretches the curve over a duration (here 4, so time t *
			// 4) and maps it from a start value 10 by a change of 2, giving 10 + 2 * Ease(t).
			Assert.Equal(10 + 2 * expected, ease.Ease(t * 4, 10, 2, 4), 4);
		}

		[Fact]
		public void ChildrenStayInZOrder()
		{
			// Children stay sorted by ascending ZIndex, and equal ZIndex values keep the order
			// they were added in (a before c). Changing a child's ZIndex after it was added moves
			// it to its sorted place.
			var parent = new GameVisual();
			GameVisual a = new GameVisual { ZIndex = 1 }, b = new GameVisual { ZIndex = -1 }, c = new GameVisual { ZIndex = 1 };
			parent.Children.Add(a);
			parent.Children.Add(b);
			parent.Children.Add(c);
			Assert.Equal(new IGameVisual[] { b, a, c }, parent.Children);
			b.ZIndex = 5;
			Assert.Equal(new IGameVisual[] { a, c, b }, parent.Children);
		}

		[Fact]
		public void ChildrenCollectionRules()
		{
			// a's world transform composes its own and its parent's: UnitX scaled by 2 is 2, plus
			// a's 10, plus the parent's 100, gives 112.
			var parent = new GameVisual { Position = new Vector2(100, 0) };
			GameVisual a = new GameVisual { Position = new Vector2(10, 0), Scale = 2 }, b = new GameVisual();
			parent.Children.Add(a);
			parent.Children.Add(b);
			Assert.Same(parent, a.Parent);
			Assert.Equal(new Vector2(112, 0), Vector2.Transform(Vector2.UnitX, a.WorldTransform));

			// A visual that already has a parent cannot be added to another visual, and a visual
			// that does not hold it cannot remove it; both attempts throw.
			Assert.Throws<InvalidOperationException>(() => new GameVisual().Children.Add(a));
			Assert.Throws<InvalidOperationException>(() => new GameVisual().Children.Remove(a));

			parent.Children.Remove(b);
			// Clear sets each child's Parent to null. Changing the ZIndex of visuals that were
			// removed does not put them back into the old list, and a can then join a new parent.
			parent.Children.Clear();
			Assert.Null(a.Parent);
			a.ZIndex = 3;
			b.ZIndex = 3;
			Assert.Empty(parent.Children);
			new GameVisual().Children.Add(a);
		}
	}
}
