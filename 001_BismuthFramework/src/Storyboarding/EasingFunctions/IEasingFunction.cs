namespace Bismuth.Framework.Storyboarding.EasingFunctions
{
	/// <summary>
	/// How an easing curve is applied over normalized time.
	/// </summary>
	public enum EasingMode
	{
		EaseIn,
		EaseOut,
		EaseInOut
	}

	/// <summary>
	/// Maps normalized time to eased progress.
	/// </summary>
	public interface IEasingFunction
	{
		float Ease(float normalizedTime);
	}
}
