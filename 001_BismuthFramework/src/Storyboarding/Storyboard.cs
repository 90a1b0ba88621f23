using Bismuth.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Bismuth.Framework.Storyboarding
{
	/// <summary>
	/// Drives property animations by a fractional frame time; Initialize binds each animation to a
	/// visual by name.
	/// </summary>
	public class Storyboard
	{
		private List<IPropertyAnimation> _animations = new List<IPropertyAnimation>();
		private List<IGameVisual> _visuals = new List<IGameVisual>();
		private List<IGameVisual> _allVisuals = new List<IGameVisual>();
		private bool _isEnabled = true;

		/// <summary>
		/// Gets or sets the number of frames that make up this storyboard.
		/// </summary>
		public int FrameCount
		{
			get;
			set;
		}

		/// <summary>
		/// Gets a collection of property animations.
		/// </summary>
		public List<IPropertyAnimation> Animations
		{
			get
			{
				return _animations;
			}
		}

		/// <summary>
		/// Gets or sets a collection of visuals that the animations use.
		/// </summary>
		public List<IGameVisual> Visuals
		{
			get
			{
				return _visuals;
			}
			set
			{
				_visuals = value;
			}
		}

		/// <summary>
		/// Depth-first: a visual is added before its children, and the whole subtree is searched.
		/// </summary>
		private void GetAllVisuals(IGameVisual visual)
		{
			_allVisuals.Add(visual);
			foreach (IGameVisual child in visual.Children)
			{
				GetAllVisuals(child);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this storyboard is enabled.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				_isEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the playback mode.
		/// </summary>
		public AnimationMode Mode
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating the playback direction.
		/// </summary>
		public AnimationDirection Direction
		{
			get;
			set;
		}

		/// <summary>
		/// Gets a value indicating the current update state.
		/// </summary>
		public AnimationState State
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the frames per second.
		/// </summary>
		public float FPS
		{
			get
			{
				// FrameTimeSpan holds frames per millisecond: FPS 30 is stored as 0.03.
				return FrameTimeSpan * 1000.0f;
			}
			set
			{
				FrameTimeSpan = value * 0.001f;
			}
		}

		/// <summary>
		/// Gets a value indicating the current frame time.
		/// </summary>
		public float FrameTime
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value indicating the frame time span.
		/// </summary>
		public float FrameTimeSpan
		{
			get;
			private set;
		}

		/// <summary>
		/// Initializes this storyboard and all animations.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">The visual tree can not contain two GameVisuals with the same name</exception>
		public void Initialize()
		{
			// Cleared so a repeated Initialize does not add the same visuals twice and fail the
			// name check.
			_allVisuals.Clear();

			foreach (IGameVisual visual in _visuals)
			{
				GetAllVisuals(visual);
			}

			Dictionary<string, IGameVisual> dict = new Dictionary<string, IGameVisual>();
			foreach (IGameVisual visual in _allVisuals)
			{
				// Names must be unique across the whole tree, children included.
				if (dict.ContainsKey(visual.Name))
				{
					throw new InvalidOperationException("The visual tree can not contain two GameVisuals with the same name.");
				}

				dict.Add(visual.Name, visual);
			}

			foreach (IPropertyAnimation animation in _animations)
			{
				// Reset first, so an animation whose name matches nothing has no target instead of
				// a stale one.
				animation.Target = null;
				if (dict.ContainsKey(animation.TargetName))
				{
					animation.Target = dict[animation.TargetName];
				}
			}
		}

		/// <summary>
		/// Plays the animation.
		/// </summary>
		public void Play()
		{
			State = AnimationState.Playing;
		}

		/// <summary>
		/// Stops the animation.
		/// </summary>
		public void Stop()
		{
			State = AnimationState.Stopped;
		}

		/// <summary>
		/// Resets the animation.
		/// </summary>
		public void Reset()
		{
			this.FrameTime = 0.0f;
			this.State = AnimationState.Stopped;
		}

		/// <summary>
		/// Updates a frame.
		/// </summary>
		/// <param name="frameTime">Time of the frame.</param>
		public void UpdateFrame(float frameTime)
		{
			// update begin and to frames

			foreach (IPropertyAnimation pa in _animations)
			{
				// Only the integer part is compared, and BeginFrame and EndFrame are both
				// inclusive; Update still gets the fractional time.
				int intFrameTime = (int)frameTime;
				if (pa.IsEnabled && intFrameTime >= pa.BeginFrame && intFrameTime <= pa.EndFrame)
				{
					pa.Update(frameTime);
				}
			}
		}

		/// <summary>
		/// Updates the animation.
		/// </summary>
		/// <param name="gameTime">The current gametime.</param>
		public void Update(GameTime gameTime)
		{
			// update frametime
			if (State == AnimationState.Playing)
			{
				// get elapsed time
				float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

				if (Direction == AnimationDirection.Forward)
				{
					// Milliseconds times frames per millisecond: 16 ms at 30 FPS adds 0.48 frames.
					FrameTime += elapsed * FrameTimeSpan;
				}
				else if (Direction == AnimationDirection.Reverse)
				{
					FrameTime -= elapsed * FrameTimeSpan;
				}

				// Overshoot is reflected back from the end it passed. With FrameCount 10, 10.5
				// becomes 9.5 and the direction flips.
				if (Mode == AnimationMode.PingPong)
				{
					if (FrameTime < 0.0f)
					{
						Direction = AnimationDirection.Forward;
						FrameTime = -FrameTime;
					}
					else if (FrameTime > FrameCount)
					{
						Direction = AnimationDirection.Reverse;
						FrameTime = 2 * FrameCount - FrameTime;
					}

					// FrameCount must be positive; float % 0 gives NaN.
					FrameTime = FrameTime % FrameCount;

					if (FrameTime < 0.0f)
					{
						FrameTime += FrameCount;
					}
				}
				else if (Mode == AnimationMode.Loop)
				{
					// C# % keeps the sign of the dividend, so -0.5 % 10 is -0.5, and adding
					// FrameCount gives 9.5.
					FrameTime = FrameTime % FrameCount;

					if (FrameTime < 0.0f)
					{
						FrameTime += FrameCount;
					}
				}
				else if (Mode == AnimationMode.Once)
				{
					// Clamped to the range 0 to FrameCount. Once Finished, the storyboard is no
					// longer Playing, so time stops advancing.
					if (FrameTime < 0.0f)
					{
						FrameTime = 0.0f;
						State = AnimationState.Finished;
					}
					else if (FrameTime > FrameCount)
					{
						FrameTime = FrameCount;
						State = AnimationState.Finished;
					}
				}
			}

			// update all frames
			if (IsEnabled)
			{
				// Runs even when stopped or finished, so the current frame stays applied.
				UpdateFrame(FrameTime);
			}
		}
	}
}
