namespace Bismuth.Framework.Storyboarding.EasingFunctions
{
	/// <summary>
	/// 'Do not alter' easing function.
	/// </summary>
	public class LinearEase : EasingFunctionBase
	{
		/// <summary>
		/// Time is returned unchanged, so progress is proportional to time. Example: 0.25 gives
		/// 0.25.
		/// </summary>
		protected override float EaseIn(float normalizedTime)
		{
			return normalizedTime;
		}
	}
}
