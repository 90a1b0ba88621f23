/*
 * Declares a Doodad type that adds no behavior of its own and only passes the game to the Doodad
 * base constructor.
 */
using Bismuth.Framework;
using Bismuth.Framework.Graphics;
using Bismuth.Framework.Particles;
using Bismuth.Framework.Storyboarding;
using Bismuth.Framework.Mathematics;
using Bismuth.Framework.SceneFramework;
using Bismuth.Framework.Physics;
using Bismuth.Framework.Physics.Collision;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BugCarz.Actors
{
    public class Nest : Doodad
    {
        public Nest(BugCarzGame game)
            : base(game)
        {
        }
    }
}
