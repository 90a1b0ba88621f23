/*
 * Holds the settings of a connection between two Body objects: distance limits, a factor, an
 * influence mode, and enabled and static flags. This class only stores these values. Nothing shown
 * here applies or checks them, and the two bodies are plain references that any code can swap.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bismuth.Framework.Physics
{
    public class Link
    {
        private float _minDistance;
        private bool _isStatic;
        private InfluenceMode _influence;
        private Body _b;
        private Body _a;
        /// <summary>
        /// A public field rather than a property, starting at 1.
        /// </summary>
        public float Factor = 1;
        private bool _isEnabled = true;
        /// <summary>
        /// Starts at 1 and MinDistance at 0. Nothing here checks that MinDistance stays below
        /// MaxDistance.
        /// </summary>
        private float _maxDistance = 1;

        public Body A
        {
            get { return _a; }
            set {_a = value; }
        }

        public Body B
        {
            get { return _b; }
            set { _b = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public float MaxDistance
        {
            get { return _maxDistance; }
            set { _maxDistance = value; }
        }

        public float MinDistance
        {
            get { return _minDistance; }
            set { _minDistance = value; }
        }

        public bool IsStatic
        {
            get { return _isStatic; }
            set { _isStatic = value; }
        }

        public InfluenceMode Influence
        {
            get { return _influence; }
            set { _influence = value; }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Link" /> class.
        /// </summary>
        public Link()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Link" /> class.
        /// </summary>
        /// <param name="a">The first <see cref="Body" />.</param>
        /// <param name="b">The second <see cref="Body" />.</param>
        public Link(Body a, Body b, float maxDistance)
        {
            // MinDistance, Factor, IsStatic and Influence keep their defaults: 0, 1, false, and
            // the enum's default value.
            this.A = a;
            this.B = b;
            this.MaxDistance = maxDistance;
        }
    }
}
