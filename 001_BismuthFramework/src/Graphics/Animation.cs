using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bismuth.Framework.Graphics
{
	/// <summary>
	/// Represents one still of an animation.
	/// </summary>
	public struct Frame
	{
		/// <summary>
		/// The area of the corresponding texture that is drawn.
		/// </summary>
		public Rectangle Rectangle;
		/// <summary>
		/// Frame.Origin is added to Animation.Origin, and Frame.Rotation is added to the rotation
		/// passed to Draw.
		/// </summary>
		public Vector2 Origin;
		public float Rotation;

		public Frame(Frame frame)
		{
			Rectangle = frame.Rectangle;
			Origin = frame.Origin;
			Rotation = frame.Rotation;
		}
	}

	/// <summary>
	/// Controls frame selection.
	/// </summary>
	public class Animation
	{
		#region Properties

		public Texture2D Texture { get; set; }
		public Vector2 Origin { get; set; }
		public Frame[] Frames { get; set; }

		public int FrameIndex { get; set; }
		public AnimationMode Mode { get; set; }
		public AnimationDirection Direction { get; set; }
		public AnimationState State { get; private set; }

		/// <summary>
		/// Frames per second.
		/// </summary>
		/// <remarks>
		/// Animation referes to milliseconds instead of seconds.
		/// </remarks>
		public float FPS
		{
			// FrameTimeSpan stores frames per millisecond. Example: FPS 30 is stored as 0.03, and
			// reading it back gives 30.
			get { return FrameTimeSpan * 1000; }
			set { FrameTimeSpan = value * 0.001f; }
		}
		/// <summary>
		/// Is increased by <value>FrameTimeSpan</value> for each frame (in milliseconds).
		/// <para>Next frame is displayed if <value>FrameTime</value> is greater than 1.0. The current frame changes and <value>FrameTime</value> is decreased by 1.0.</para>
		/// Allows smooth animations with atypical FPS.
		/// </summary>
		public float FrameTime { get; private set; }
		public float FrameTimeSpan { get; private set; }
		#endregion

		/// <summary>
		/// FrameTimeSpan stays 0 here, so Update never advances until FPS is set. Frames must also
		/// be assigned before Draw.
		/// </summary>
		public Animation() { }

		public Animation(Texture2D texture, Vector2 origin, float fps, AnimationMode mode)
		{
			Texture = texture;
			Origin = origin;
			FPS = fps;
			Mode = mode;
		}

		public Animation(Animation animation)
		{
			Texture = animation.Texture;
			Origin = animation.Origin;
			FPS = animation.FPS;
			Mode = animation.Mode;
			// Frame is a struct, so the cloned array is independent of the source. FrameIndex,
			// FrameTime, Direction and State are not copied and start at their defaults. The
			// source's Frames must not be null.
			Frames = (Frame[])animation.Frames.Clone();
		}

		public void Play() { State = AnimationState.Playing; }
		public void Stop() { State = AnimationState.Stopped; }
		public void Reset()
		{
			FrameIndex = 0;
			FrameTime = 0.0f;
			// Reset also stops the animation, so Play must be called again.
			State = AnimationState.Stopped;
		}

		/// <summary>
		/// Changes the current frame depending on gameTime and the animation's mode..
		/// </summary>
		/// <param name="gameTime"></param>
		public void Update(GameTime gameTime)
		{
			if (State == AnimationState.Playing)
			{
				// Elapsed milliseconds times frames per millisecond gives frames passed. Example:
				// 50 ms at 30 FPS adds 1.5, so one frame advances and 0.5 carries over. The test
				// is strictly greater than 1, so exactly 1.0 waits for the next update. A long
				// update can advance several frames in one call.
				float timePassed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
				// Adjust
				FrameTime += timePassed * FrameTimeSpan;

				// Calculate frames passed
				while (FrameTime > 1.0f)
				{
					// Reduce time by 1 frame
					FrameTime -= 1.0f;

					// Set frame to the next one
					if (Direction == AnimationDirection.Forward) { ++FrameIndex; }
					else if (Direction == AnimationDirection.Reverse) { --FrameIndex; }

					// Check frame
					if (Mode == AnimationMode.PingPong)
					{
						if (FrameIndex < 0) // begin of animation -> forward
						{
							Direction = AnimationDirection.Forward;
							// Ping-pong does not repeat the end frame. With 4 frames the order is
							// 0,1,2,3,2,1,0,1… A single frame stays at 0.
							FrameIndex = (Frames.Length > 1) ? 1 : 0;
						}
						else if (FrameIndex > Frames.Length - 1) // end of animation -> reverse
						{
							Direction = AnimationDirection.Reverse;
							FrameIndex = (Frames.Length > 1) ? Frames.Length - 2 : 0;
						}
					}
					else if (Mode == AnimationMode.Loop)
					{
						if (FrameIndex < 0)
						{
							FrameIndex = Frames.Length - 1;
						}
						else if (FrameIndex > Frames.Length - 1)
						{
							FrameIndex = 0;
						}
					}
					else if (Mode == AnimationMode.Once)
					{
						if (FrameIndex < 0)
						{
							FrameIndex = 0;
							FrameTime = 0.0f;
							// Once mode clamps to the end it ran past and stops advancing.
							// FrameIndex is kept there, so Reset before Play to replay from the
							// start.
							State = AnimationState.Finished;
						}
						else if (FrameIndex > Frames.Length - 1)
						{
							FrameIndex = Frames.Length - 1;
							FrameTime = 0.0f;
							State = AnimationState.Finished;
						}
					}
				}
			}
		}

		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, SpriteEffects effects, float layerDepth)
		{
			// FrameIndex must be within Frames; every Draw overload indexes the array directly.
			Rectangle sourceRectangle = Frames[FrameIndex].Rectangle;
			Vector2 origin = Origin + Frames[FrameIndex].Origin;

			// Only an exact single flip mirrors the origin. Combined flags match neither test.
			// Example: width 32 and origin X 10 becomes 22.
			if (effects == SpriteEffects.FlipHorizontally)
			{
				origin.X = sourceRectangle.Width - origin.X;
			}
			if (effects == SpriteEffects.FlipVertically)
			{
				origin.Y = sourceRectangle.Height - origin.Y;
			}

			spriteBatch.Draw(
				texture: Texture,
				position: position,
				sourceRectangle: sourceRectangle,
				color: Color.White,
				rotation: Frames[FrameIndex].Rotation,
				origin: origin,
				scale: 1.0f,
				effects: effects,
				layerDepth: layerDepth);
		}
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float rotation, float scale, SpriteEffects effects = SpriteEffects.None, float layerDepth = 0.0f)
		{
			Rectangle sourceRectangle = Frames[FrameIndex].Rectangle;
			Vector2 origin = Origin + Frames[FrameIndex].Origin;

			if (effects == SpriteEffects.FlipHorizontally)
			{
				origin.X = sourceRectangle.Width - origin.X;
			}
			if (effects == SpriteEffects.FlipVertically)
			{
				origin.Y = sourceRectangle.Height - origin.Y;
			}

			spriteBatch.Draw(
				texture: Texture,
				position: position,
				sourceRectangle: sourceRectangle,
				color: Color.White,
				rotation: rotation + Frames[FrameIndex].Rotation,
				origin: origin,
				scale: scale,
				effects: effects,
				layerDepth: layerDepth);
		}
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, Color color, float rotation, float scale, SpriteEffects effects = SpriteEffects.None, float layerDepth = 0.0f)
		{
			Rectangle sourceRectangle = Frames[FrameIndex].Rectangle;
			Vector2 origin = Origin + Frames[FrameIndex].Origin;

			if (effects == SpriteEffects.FlipHorizontally)
			{
				origin.X = sourceRectangle.Width - origin.X;
			}
			if (effects == SpriteEffects.FlipVertically)
			{
				origin.Y = sourceRectangle.Height - origin.Y;
			}

			spriteBatch.Draw(
				texture: Texture,
				position: position,
				sourceRectangle: sourceRectangle,
				color: color,
				rotation: rotation + Frames[FrameIndex].Rotation,
				origin: origin,
				scale: scale,
				effects: effects,
				layerDepth: layerDepth);
		}
		/// <summary>
		/// The caller's origin is added after the frame origin has been mirrored, so the caller's
		/// part is not mirrored.
		/// </summary>
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
		{
			Rectangle sourceRectangle = Frames[FrameIndex].Rectangle;
			Vector2 originOffset = Origin + Frames[FrameIndex].Origin;

			if (effects == SpriteEffects.FlipHorizontally)
			{
				originOffset.X = sourceRectangle.Width - originOffset.X;
			}
			if (effects == SpriteEffects.FlipVertically)
			{
				originOffset.Y = sourceRectangle.Height - originOffset.Y;
			}

			spriteBatch.Draw(
				texture: Texture,
				position: position,
				sourceRectangle: sourceRectangle,
				color: color,
				rotation: rotation + Frames[FrameIndex].Rotation,
				origin: origin + originOffset,
				scale: scale,
				effects: effects,
				layerDepth: layerDepth);
		}
	}
}
