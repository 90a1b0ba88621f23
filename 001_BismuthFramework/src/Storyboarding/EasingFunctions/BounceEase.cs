/*
 * Builds an ease-in bounce. Time is split into arcs that widen by Bounciness, and each arc is a
 * parabola. Each arc's peak shrinks by 1/Bounciness for every arc before the last, and the last
 * arc peaks at 1 when time is 1.
 */
using System;

namespace Bismuth.Framework.Storyboarding.EasingFunctions
{
    /// <summary>
    /// 전송될 마지막 값까지 경계선을 따라 움직이는 모션
    /// </summary>
    public class BounceEase : EasingFunctionBase
    {
        /// <summary>
        /// 모션이 경계까지 튕겨서 움직일 횟수
        /// </summary>
        public int Bounces 
        {
            get { return _bounces; }
            set { _bounces = value; }
        }

        /// <summary>
        /// 튕겨지는 정도
        /// </summary>
        public float Bounciness
        {
            get { return _bounciness; }
            set { _bounciness = value; }
        }

        private int _bounces = 3;
        private float _bounciness = 2.0f;

        protected override float EaseIn(float normalizedTime)
        {
            float bouncesValue = Math.Max(0, (float)_bounces);
            float b = _bounciness;

            // At exactly 1, logv would be zero and the divisions would fail, and below 1 the arcs
            // would shrink instead of widen, so b is moved just above 1.
            if (b < 1 || IsOne(b))
            {
                b = 1.001f;
            }

            float expValue = (float)Math.Pow(b, bouncesValue);
            float logv = 1 - b;
            // With the defaults, norm is 7 + 4 = 11. At time 1, floor(log2 12) = 3 picks the last
            // arc, which is centred on 1, so the result is 1.
            float norm = ((1 - expValue) / logv) + (expValue * 0.5f);

            float vtime = normalizedTime * norm;
            float bouncy = (float)Math.Floor(Math.Log((-vtime * (1 - b)) + 1, b));
            float bouncy2 = bouncy + 1;
            float bouncyFactor = (1 - (float)Math.Pow(b, bouncy)) / (logv * norm);
            float bouncyFactor2 = (1 - (float)Math.Pow(b, bouncy2)) / (logv * norm);
            float bouncyMid = (bouncyFactor + bouncyFactor2) * 0.5f;
            float time = normalizedTime - bouncyMid;
            float range = bouncyMid - bouncyFactor;

            return -(float)Math.Pow(1 / b, bouncesValue - bouncy) / (range * range) * (time - range) * (time + range);
        }

        private bool IsOne(float value)
        {
            return Math.Abs(value - 1) < float.Epsilon;
        }
    }
}
