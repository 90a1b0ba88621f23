/*
 * A sine ease-in curve that maps normalized time 0 to 0, 0.5 to about 0.293, and 1 to 1.
 */
using System;

namespace Bismuth.Framework.Storyboarding.EasingFunctions
{
    public class SineEase : EasingFunctionBase
    {
        protected override float EaseIn(float normalizedTime)
        {
            return 1f - (float)Math.Sin((float)Math.PI / 2.0f * (1f - normalizedTime));
        }
    }
}
