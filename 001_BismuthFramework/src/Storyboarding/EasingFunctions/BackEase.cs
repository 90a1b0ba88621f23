using System;

namespace Bismuth.Framework.Storyboarding.EasingFunctions
{
    /// <summary>
    /// 애니메이션이 시작 할 때 Maximum 값보다 잠시 이동 한 후 실제 이전되는 값은 Maximum 값이 된다.
    /// </summary>
    public class BackEase : EasingFunctionBase
    {
        public float Amplitude
        {
            get
            {
                return _amplitude;
            }
            set
            {
                _amplitude = value;
            }
        }

        private float _amplitude = 2.0f;

        protected override float EaseIn(float normalizedTime)
        {
            // A negative amplitude is clamped to 0, which leaves a plain cubic.
            float amp = Math.Max(0, _amplitude);
            // The sine term dips the curve below zero and vanishes at 0 and 1, so the curve still
            // runs from 0 to 1. With amplitude 2 at t 0.5 the value is 0.125 - 1 = -0.875.
            return (float)Math.Pow(normalizedTime, 3) - amp * normalizedTime * (float)System.Math.Sin((float)Math.PI * normalizedTime);
        }
    }
}
