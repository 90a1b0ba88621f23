using Bismuth.Framework.Storyboarding.EasingFunctions;

namespace Bismuth.Framework.Storyboarding
{
	/// <summary>
	/// An animation of one property of the visual named TargetName, between BeginFrame and EndFrame.
	/// </summary>
	public interface IPropertyAnimation
	{
		string TargetName { get; set; }
		int BeginFrame { get; set; }
		int EndFrame { get; set; }
		bool IsEnabled { get; set; }
		IGameVisual Target { get; set; }
		IEasingFunction EasingFunction { get; set; }

		/// <summary>
		/// Applies the animation at the storyboard's frame time.
		/// </summary>
		void Update(float frameTime);
	}
}
