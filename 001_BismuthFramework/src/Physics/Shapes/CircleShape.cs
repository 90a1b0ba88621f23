using Bismuth.Framework.Mathematics;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Physics.Shapes
{
    /// <summary>
    /// 원판 충돌판정을 수행함
    /// </summary>
    public class CircleShape : IShape
    {
        /// <summary>
        /// CircleShape 클래스의 새 인스턴스를 초기화 합니다.
        /// </summary>
        /// <param name="radius"></param>
        public CircleShape(float radius)
        {
            Radius = radius;
        }

        /// <summary>
        /// 원판 반지름
        /// </summary>
        public float Radius { get; set; }

        /// <summary>
        /// 원판 충돌박스
        /// </summary>
        public BoundingBox2D BoundingBox
        {
            get
            {
                // The box is in the body's local space, centered on the origin, from -Radius to
                // Radius on both axes.
                return new BoundingBox2D(new Vector2(-Radius), new Vector2(Radius));
            }
        }

        /// <summary>
        /// 관성운동량 연산
        /// </summary>
        /// <param name="mass"></param>
        /// <returns></returns>
        public float ComputeMomentOfInertia(float mass)
        {
            // This is the solid-disc moment, ½·m·r². Mass 2 with radius 3 gives 9.
            return 0.5f * mass * Radius * Radius;
        }
    }
}
