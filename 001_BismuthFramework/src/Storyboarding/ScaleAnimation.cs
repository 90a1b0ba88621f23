/*
 * Eases the target's scale from From to To over Duration, then holds it exactly at To.
 */
namespace Bismuth.Framework.Storyboarding
{
    public class ScaleAnimation : PropertyAnimationBase
    {
        public float From { get; set; }

        public float To { get; set; }

        protected override void UpdateOverride(float elapsedTime)
        {
            if (elapsedTime < this.Duration)
            {
                // The third argument is the total change; for example, From 1 and To 3 pass a
                // change of 2.
                this.Target.Scale = EasingFunction.Ease(elapsedTime, From, To - From, Duration);
            }
            else
            {
                this.Target.Scale = To;
            }
        }
    }
}
