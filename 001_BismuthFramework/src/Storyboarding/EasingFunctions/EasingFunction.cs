using System;
using System.Xml.Serialization;
using Bismuth.Framework.Graphics;
using Bismuth.Framework.Storyboarding;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Storyboarding.EasingFunctions
{
	[XmlInclude(typeof(BackEase))]
	[XmlInclude(typeof(LinearEase))]
	[XmlInclude(typeof(BounceEase))]
	[XmlInclude(typeof(ElasticEase))]
	[XmlInclude(typeof(SineEase))]
	public abstract class EasingFunctionBase : IEasingFunction
	{
		public EasingMode EasingMode { get; set; }
		/// <summary>
		/// Calculates the eased value between a start value and an end value.
		/// </summary>
		/// <param name="elapsedTime">The time elapsed from the start of the animation.</param>
		/// <param name="startValue">The beginning value.</param>
		/// <param name="totalValueChange">The amount the value has to change from the start value to the end value.</param>
		/// <param name="totalDuration">The total time it takes to complete the easing function.</param>
		/// <returns></returns>
		public float Ease(float elapsedTime, float startValue, float totalValueChange, float totalDuration)
		{
			// A totalDuration of 0 makes normalizedTime infinite or NaN.
			float normalizedTime = elapsedTime / totalDuration;
			return startValue + totalValueChange * Ease(normalizedTime);
		}

		/// <summary>
		/// Calculates the easing function for a normalized time, applying the easing mode.
		/// </summary>
		/// <param name="normalizedTime">Normalized time.</param>
		/// <returns></returns>
		public float Ease(float normalizedTime)
		{
			if (EasingMode == Bismuth.Framework.Storyboarding.EasingFunctions.EasingMode.EaseIn)
			{
				return EaseIn(normalizedTime);
			}
			else if (EasingMode == EasingMode.EaseOut)
			{
				// EaseOut mirrors the ease-in curve through the point (0.5, 0.5), so 0 maps to 0
				// and 1 maps to 1 when EaseIn does.
				return 1.0f - EaseIn(1.0f - normalizedTime);
			}
			else
			{
				// Any mode other than EaseIn or EaseOut runs ease-in over the first half at double
				// speed, then the mirrored curve over the second; t = 0.25 gives EaseIn(0.5) *
				// 0.5.
				if (normalizedTime > 0.5f)
				{
					return (1.0f - EaseIn((1.0f - normalizedTime) * 2.0f)) * 0.5f + 0.5f;
				}
				else
				{
					return EaseIn(normalizedTime * 2.0f) * 0.5f;
				}
			}
		}
		

		/// <summary>
		/// Calculates the ease-in curve for a normalized time.
		/// </summary>
		/// <param name="normalizedTime">Normalized time.</param>
		/// <returns></returns>
		protected abstract float EaseIn(float normalizedTime);
	}

	#region Elastic
	public class ElasticEase : EasingFunctionBase
	{
		float _oscillations = 3.0f;
		public float Oscillations
		{
			get { return _oscillations; }
			set { _oscillations = value; }
		}

		float _springiness = 5.0f;
		public float Springiness
		{
			get { return _springiness; }
			set { _springiness = value; }
		}

		/// <summary>
		/// Calculates the elastic ease-in curve for a normalized time.
		/// </summary>
		/// <param name="normalizedTime">Normalized time.</param>
		/// <returns></returns>
		protected override float EaseIn(float normalizedTime)
		{
			float expo = normalizedTime;

			// Negative settings are clamped to 0; a springiness of 0 falls back to a linear
			// envelope, which avoids the 0/0 in the exponential formula.
			float oscillations = Math.Max(0.0f, this._oscillations);
			float springiness = Math.Max(0.0f, this._springiness);

			if (springiness != 0)
			{
				expo = ((float)Math.Exp(springiness * normalizedTime) - 1) / ((float)Math.Exp(springiness) - 1);
			}
			// The added PiOver2 makes the sine equal 1 at t = 1, so the curve ends at 1. With 3
			// oscillations the phase at t = 1 is 6.5 pi.
			return expo * (float)Math.Sin((2.0f * MathHelper.Pi * oscillations + MathHelper.PiOver2) * normalizedTime);
		}
	}
	#endregion
}
