using System.Xml.Serialization;
using Bismuth.Framework.Definition;
using Bismuth.Framework.Graphics;
using Bismuth.Framework.Storyboarding.EasingFunctions;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Storyboarding
{
	/// <summary>
	/// Represents a base animation of a visual object in a simulation.
	/// </summary>
	[XmlInclude(typeof(ScaleAnimation))]
	[XmlInclude(typeof(RotationAnimation))]
	[XmlInclude(typeof(ColorAnimation))]
	[XmlInclude(typeof(PositionAnimation))]
	public abstract class PropertyAnimationBase : IPropertyAnimation
	{
		#region XML serializable properties

		/// <summary>
		/// Gets or sets the name of the visual object that this animation targets.
		/// </summary>
		public string TargetName { get; set; }

		/// <summary>
		/// Gets or sets the beginning frame that the animation begins at.
		/// </summary>
		public int BeginFrame { get; set; }

		/// <summary>
		/// Gets or sets the ending frame that the animation ends at.
		/// </summary>
		public int EndFrame { get; set; }

		/// <summary>
		/// Gets or sets the duration of the animation in frames.
		/// </summary>
		public int Duration { get; set; }

		/// <summary>
		/// If false, the effect is disabled and will not be applied.
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Represents the easing function that is applied to normalized time.
		/// </summary>
		public EasingFunctionBase EasingFunction { get; set; }

		/// <summary>
		/// Gets or sets the behavior of the animation for times before the BeginFrame and after the EndFrame.
		/// </summary>
		public FillBehavior FillBehavior { get; set; }
        #endregion

        [XmlIgnore]
		public IGameVisual Target { get; set; }

		Bismuth.Framework.Storyboarding.EasingFunctions.IEasingFunction IPropertyAnimation.EasingFunction
		{
			get { return EasingFunction; }
			// Update eases through EasingFunctionBase, so any other IEasingFunction is refused here
			// with an InvalidCastException.
			set { EasingFunction = (EasingFunctions.EasingFunctionBase)value; }
		}

		/// <summary>
		/// Constructs a new PropertyAnimation.
		/// </summary>
		public PropertyAnimationBase()
		{
			// Defaults for deserialized animations: enabled, linear easing, and holding the end
			// value. IsEnabled is not checked in Update.
			this.IsEnabled = true;
			this.EasingFunction = new LinearEase();
			this.FillBehavior = FillBehavior.HoldEnd;
		}

		/// <summary>
		/// Updates the target with a new animation value.
		/// </summary>
		/// <param name="frameTime"></param>
		public void Update(float frameTime)
		{
			if (Target == null)
				return;

			// Offset the time.
			float elapsedTime = frameTime - BeginFrame;

			// Modify the elapsed time based on the fill behavior.
			if (FillBehavior == FillBehavior.Repeat)
			{
				// A Duration of 0 gives NaN here, since float % 0 is NaN, and the reverse branch
				// also divides by it. A negative elapsed time stays negative, because % keeps the
				// dividend's sign.
				elapsedTime = elapsedTime % Duration;

			}
			else if (FillBehavior == FillBehavior.ReverseAndRepeat)
			{
				// Even cycles play forward and odd ones backward; with Duration 10, time 15 is in
				// cycle 1, giving 10 - 5 = 5.
				int loop = (int)(elapsedTime / Duration) % 2;
				if (loop == 0)
				{
					elapsedTime = elapsedTime % Duration;
				}
				if (loop == 1)
				{
					elapsedTime = Duration - elapsedTime % Duration;
				}
			}

			// Implementation specific updates.
			UpdateOverride(elapsedTime);
		}

		/// <summary>
		/// Updates the target's value based on the elapsed time.
		/// </summary>
		/// <param name="elapsedTime"></param>
		protected abstract void UpdateOverride(float elapsedTime);
	}
	#region Position Animations
	/// <summary>
	/// Represents an animation that move the position of the visual to a new position.
	/// </summary>
	public class PositionAnimation : PropertyAnimationBase
	{
		/// <summary>
		/// The origin of the animation.
		/// </summary>
		public Vector2 From { get; set; }

		/// <summary>
		/// The position where the animation ends up at.
		/// </summary>
		public Vector2 To { get; set; }

		/// <summary>
		/// Animates the position of the object.
		/// </summary>
		/// <param name="elapsedTime"></param>
		protected override void UpdateOverride(float elapsedTime)
		{
			// Once elapsed time reaches Duration the target snaps exactly to To, avoiding float
			// drift from the easing curve.
			if (elapsedTime < Duration)
			{
				// Each axis is eased separately over the same normalized time, so the path stays
				// on the straight From-To line only when the curve is applied equally.
				float x = EasingFunction.Ease(elapsedTime, From.X, To.X - From.X, Duration);
				float y = EasingFunction.Ease(elapsedTime, From.Y, To.Y - From.Y, Duration);

				Target.Position = new Vector2(x, y);
			}
			else
			{
				Target.Position = To;
			}
		}
	}
	#endregion
}
