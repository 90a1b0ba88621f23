using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Storyboarding
{
    /// <summary>
    /// 객체를 회전 시키는 애니메이션입니다.
    /// </summary>
    public class RotationAnimation : PropertyAnimationBase
    {
        /// <summary>
        /// 시작값
        /// </summary>
        public float From { get; set;}
        
        /// <summary>
        /// 끝값
        /// </summary>
        public float To { get; set;}

        /// <summary>
        /// 애니메이션을 갱신합니다.
        /// </summary>
        /// <param name="elapsedTime"></param>
        protected override void UpdateOverride(float elapsedTime)
        {
            // EaseIn takes (time, start, change, duration).
            if (elapsedTime < Duration)
            {
                Target.Rotation = EasingFunction.Ease(elapsedTime, From, (To - From), Duration);
            }
            else
            {
                // Once Duration has passed, the rotation snaps to To exactly, so the final value
                // does not depend on how far elapsedTime overshot.
                Target.Rotation = To;
            }
        }
    }
}
