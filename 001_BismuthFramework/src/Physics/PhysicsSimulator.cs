using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Physics
{
    /// <summary>
    /// 물리 시뮬레이션
    /// </summary>
    public class PhysicsSimulator
    {
        /// <summary>
        /// 링크 시뮬레이션 반복 횟수 (반복 횟수를 늘릴 수록 더 딱딱한 연결 상태를 구성)
        /// </summary>
        public int LinkIterations { get; set; }

        /// <summary>
        /// 강체
        /// </summary>
        public IEnumerable<Body> Bodies { get { return _bodies; } }

        private List<Body> _bodies = new List<Body>();

        /// <summary>
        /// 링크
        /// </summary>
        public IEnumerable<Link> Links { get { return _links; } }

        private List<Link> _links = new List<Link>();

        /// <summary>
        /// 중력
        /// </summary>
        public Vector2 Gravity = Vector2.Zero;

        /// <summary>
        /// PhysicsSimulator 클래스의 새 인스턴스를 초기화 합니다.
        /// </summary>
        public PhysicsSimulator()
        { }

        /// <summary>
        /// PhysicsSimulator 클래스의 새 인스턴스를 초기화 합니다.
        /// </summary>
        /// <param name="gravity"></param>
        public PhysicsSimulator(Vector2 gravity)
        {
            Gravity = gravity;
        }

        /// <summary>
        /// 강체를 추가합니다.
        /// </summary>
        /// <param name="body"></param>
        public void Add(Body body)
        {
            _bodies.Add(body);
        }

        /// <summary>
        /// 여러 강체를 추가합니다.
        /// </summary>
        /// <param name="bodies"></param>
        public void AddRange(IEnumerable<Body> bodies)
        {
            _bodies.AddRange(bodies);
        }

        /// <summary>
        /// 강체를 제거한다.
        /// </summary>
        /// <param name="body"></param>
        public void Remove(Body body)
        {
            _bodies.Remove(body);
        }

        /// <summary>
        /// 링크를 추가한다.
        /// </summary>
        /// <param name="link"></param>
        public void Add(Link link)
        {
            _links.Add(link);
        }

        /// <summary>
        /// 여러 링크를 추가한다.
        /// </summary>
        /// <param name="links"></param>
        public void AddRange(IEnumerable<Link> links)
        {
            _links.AddRange(links);
        }

        /// <summary>
        /// 이미 추가된 링크를 제거한다.
        /// </summary>
        /// <param name="link"></param>
        public void Remove(Link link)
        {
            _links.Remove(link);
        }

        /// <summary>
        /// 강체와 링크를 모두 삭제한다.
        /// </summary>
        public void Clear()
        {
            _bodies.Clear();
            _links.Clear();
        }

        /// <summary>
        /// 시뮬레이션 한다.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Elapsed time is in milliseconds. Velocity and forces integrate per millisecond, and
            // position is scaled by 0.001, so Velocity is in units per second. For example,
            // Velocity (100,0) over 16 ms moves Position by 1.6.
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            float invDeltaTime = 1.0f / deltaTime;

            foreach (var body in _bodies)
            {
                // Disabled or fixed bodies keep their position, velocity and pending force
                // unchanged for this step.
                if (!body.IsEnabled || body.IsFixed)
                    continue;

                // The pose is saved before integration so the link pass can rebuild velocity from
                // this step's displacement.
                body.PreviousPosition = body.Position;
                body.PreviousRotation = body.Rotation;

                // 저항력을 가한다
                body.Velocity.X *= (float)System.Math.Pow(body.Damping.X, deltaTime);
                body.Velocity.Y *= (float)System.Math.Pow(body.Damping.Y, deltaTime);
                // Damping is reset after use, so it must be set again every frame to keep acting.
                body.Damping = Vector2.One;

                // 중력에 의한 힘을 운동력에 더해준다
                if (!body.IgnoreGravity)
                {
                    // Gravity is scaled by mass, so after InverseMass every body gets the same
                    // acceleration.
                    body.Force += body.Mass * Gravity;
                }

                // 속도 = 이전 속도 + (운동력 / 질량) * 경과시간
                body.Velocity += body.Force * body.InverseMass * deltaTime;
                // Forces are consumed each step, so callers apply them again every frame.
                body.Force = Vector2.Zero;

                body.AngularVelocity += body.AngularForce * body.InverseMomentOfInertia * deltaTime;
                body.AngularForce = 0.0f;

                // 새로운 위치를 갱신
                body.Position += body.Velocity * deltaTime * 0.001f;
                body.Rotation += body.AngularVelocity * deltaTime * 0.001f;

                foreach (var space in body.CollisionSpaces)
                {
                    // Force was already cleared above, so whatever collisions add here only takes
                    // effect on the next Update.
                    space.DoCollisions(body); // 충돌량을 계산해서 body의 운동력에 더해준다.
                }
            }

            // 링크에 의한 제약조건을 계산한다, 반복횟수만큼
            for (int i = 0; i < LinkIterations; i++)
            {
                // Each pass corrects every enabled link once. More passes give stiffer links, and
                // with LinkIterations left at 0 links are never enforced.
                foreach (var link in _links)
                {
                    if (!link.IsEnabled)
                        continue;

                    DoChain(link);
                }
            }

            // 속도를 갱신한다
            if (deltaTime > 0)
            {
                // This runs only when elapsed time is above zero, where invDeltaTime is finite.
                // Linked bodies get velocity from this step's displacement, so link corrections
                // turn into momentum. The factor 1000 converts back to per second: 1.6 moved over
                // 16 ms gives 100.
                // Fixed and disabled bodies saved no PreviousPosition this step and keep their
                // velocity.
                foreach (var link in _links)
                {
                    if (link.A.IsEnabled && !link.A.IsFixed)
                        link.A.Velocity = (link.A.Position - link.A.PreviousPosition)*invDeltaTime*1000.0f;
                    if (link.B.IsEnabled && !link.B.IsFixed)
                        link.B.Velocity = (link.B.Position - link.B.PreviousPosition)*invDeltaTime*1000.0f;
                }
            }
        }

        /// <summary>
        /// A, B의 위치를 목표 거리 만큼 보정한다.
        /// </summary>
        /// <param name="link"></param>
        private void DoChain(Link link)
        {
            // 목표거리를 구한다
            float diffOfTargetDistance;
            float nextDistance;
            Vector2 direction;
            Vector2 movementOfB;
            Vector2 movementOfA;

            // 현재 B와 A의 거리
            var diff = link.B.Position - link.A.Position;
            // Too close a pair is pushed out to MinDistance, too far a pair pulled in to MaxDistance.
            var length = diff.LengthSquared() < link.MinDistance * link.MinDistance ? link.MinDistance : link.MaxDistance;

            // The link pulls only when the distance leaves the Min..Max range. Inside that range
            // it is slack.
            if (diff.LengthSquared() > link.MaxDistance * link.MaxDistance ||
                diff.LengthSquared() < link.MinDistance * link.MinDistance)
            {
                // 현재거리
                nextDistance = diff.Length();
                // Bodies on the same point give no direction to push along, so the link waits
                // until they part.
                if (nextDistance == 0)
                    return;
                var invMassSum = (link.A.InverseMass + link.B.InverseMass);
                // Because direction is the unnormalized diff, each move along the link is the
                // invMass share of (distance - target). With equal masses, distance 12 and
                // MaxDistance 10, each body moves 1 toward the other.
                diffOfTargetDistance = (nextDistance - length) / (nextDistance * invMassSum);

                // 이동방향 
                direction = diff;
                // 목표거리로의 이동, B는 A 방향으로 몇%를 이동하고 A는 B 방향으로 몇%를 이동한다
                movementOfB = link.B.InverseMass * direction * diffOfTargetDistance;
                movementOfA = link.A.InverseMass * direction * diffOfTargetDistance;

                switch (link.Influence)
                {
                    // Both and Mixed split the correction by inverse mass, so the lighter body
                    // moves further.
                    case InfluenceMode.Both:
                    case InfluenceMode.Mixed:
                        link.A.Position += movementOfA;
                        link.B.Position -= movementOfB;
                        break;
                    // The one-way modes move a single body by the full correction, and the other
                    // body acts as an anchor.
                    case InfluenceMode.OneWayToA:
                        link.A.Position += invMassSum * direction * diffOfTargetDistance;
                        break;
                    case InfluenceMode.OneWayToB:
                        link.B.Position -= invMassSum * direction * diffOfTargetDistance;
                        break;
                }
            }
        }
    }
}
