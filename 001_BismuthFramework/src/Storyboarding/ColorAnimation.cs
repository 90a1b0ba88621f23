/*
 * Animates the target's color from From to To over Duration. Each RGBA channel is eased separately
 * with the shared easing function. Once the elapsed value reaches Duration, the color is set
 * exactly to To.
 */
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Storyboarding
{
    public class ColorAnimation : PropertyAnimationBase
    {
        public Color From { get; set; }

        public Color To { get; set; }

        protected override void UpdateOverride(float elapsedFrame)
        {
            if (elapsedFrame < this.Duration)
            {
                // Converts both colors to float channels in the 0 to 1 range, so each channel can
                // be eased as a plain number.
                Vector4 from = this.@From.ToVector4();
                Vector4 to = this.@To.ToVector4();
                Vector4 newValue = new Vector4();

                // Ease takes the elapsed value, the start value, the total change (To minus From)
                // and the duration.
                newValue.X = EasingFunction.Ease(elapsedFrame, from.X, to.X - from.X, this.Duration);
                newValue.Y = EasingFunction.Ease(elapsedFrame, from.Y, to.Y - from.Y, this.Duration);
                newValue.Z = EasingFunction.Ease(elapsedFrame, from.Z, to.Z - from.Z, this.Duration);
                newValue.W = EasingFunction.Ease(elapsedFrame, from.W, to.W - from.W, this.Duration);

                this.Target.Color = new Color(newValue);
            }
            else
            {
                // Setting To exactly removes any rounding left by easing and holds the final color
                // for every later update.
                this.Target.Color = this.To;
            }
        }
    }
}
