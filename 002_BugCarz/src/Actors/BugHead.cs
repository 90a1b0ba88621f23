using Bismuth.Framework.Physics.Shapes;
using Microsoft.Xna.Framework;

namespace BugCarz.Actors
{
    /// <summary>
    /// The front part of a BugCar. Its body steers the car's heading; its picture is drawn as part
    /// of the car's visual tree.
    /// </summary>
    public class BugHead : Actor
    {
        public BugCar BugCar { get; private set; }

        public BugHead(BugCarzGame game, BugCar bugCar)
            : base(game)
        {
            this.Body.Shape = new CircleShape(12);
            this.BugCar = bugCar;
        }

        public override void Draw(GameTime gameTime)
        {
            if (IsDebugMode)
            {
                var circle = (CircleShape)this.Body.Shape;
                Game.PrimitiveBatch.DrawCircle(this.Body.Position, circle.Radius, Color.Green, Color.Transparent);
            }
        }
    }
}
