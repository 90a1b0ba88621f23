/*
 * Builds one arena doodad from XML fields, choosing Nest, LarvaeSpawner or plain Doodad by
 * DoodadType, with plain Doodad for every other type. Every doodad gets a fixed body with a circle
 * of the given Radius, so a circle collision pushes only the other body away. Position, texture,
 * origin, scale and obstacle flag are copied onto the new object.
 */
using BugCarz.Actors;
using Bismuth.Framework;
using Microsoft.Xna.Framework;
using Bismuth.Framework.Physics.Shapes;
using System.Xml.Serialization;

namespace BugCarz.Assets
{
    [XmlType("Doodad")]
    public class DoodadAsset : XmlAsset
    {
        public string TextureAssetName { get; set; }
        public Vector2 Origin { get; set; }
        public Vector2 Position { get; set; }
        public float Scale { get; set; }
        public float Radius { get; set; }
        public bool IsObstacle { get; set; }
        public DoodadType DoodadType { get; set; }

        public override object Load(XmlContentManager content)
        {
            BugCarzGame game = content.LoadParameters["Game"] as BugCarzGame;
            Doodad doodad = null;
            if (DoodadType == DoodadType.Nest)
            {
                doodad = new Nest(game);
            }
            else if (DoodadType == DoodadType.LarvaeSpawner)
            {
                doodad = new LarvaeSpawner(game);
            }
            else
            {
                doodad = new Doodad(game);
            }
            // Setup body properties
            doodad.Body.IsFixed = true;
            // The radius is used as given; Scale is not applied to it.
            doodad.Body.Shape = new CircleShape(Radius);
            
            // Setup doodad properties
            doodad.Position = Position;
            doodad.Texture = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(TextureAssetName);
            doodad.Origin = Origin;
            doodad.Scale = Scale;
            doodad.IsObstacle = IsObstacle;
            return doodad;
        }
    }
}
