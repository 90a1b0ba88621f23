/*
 * Turns an arena description read from XML into an Arena: the background texture is loaded by
 * name, and each doodad description is loaded in list order and added to the arena. Only obstacle
 * doodads get their bodies put into the arena's collision space, but every doodad, nests included,
 * stays in the doodad list.
 */
using System.Collections.Generic;
using BugCarz.Actors;
using Bismuth.Framework;
using Microsoft.Xna.Framework.Graphics;
using Bismuth.Framework.Physics.Shapes;
using Bismuth.Framework.Helpers;
using System.Xml.Serialization;

namespace BugCarz.Assets
{
    [XmlType("Arena")]
    public class ArenaAsset : XmlAsset
    {
        private List<DoodadAsset> _doodads = new List<DoodadAsset>();

        public string BackgroundAssetName { get; set; }
        public List<DoodadAsset> Doodads { get { return _doodads; } }

        public override object Load(XmlContentManager content)
        {
            // The content manager's load parameters must carry the game under "Game"; any other
            // value becomes null.
            var game = content.LoadParameters["Game"] as BugCarzGame;
            var arena = new Arena(game);
            arena.Background = content.Load<Texture2D>(BackgroundAssetName);
            foreach (var doodadAsset in _doodads)
            {
                var doodad = (Doodad)doodadAsset.Load(content);
                arena.Doodads.Add(doodad);
                if (doodadAsset.IsObstacle)
                {
                    arena.CollisionSpace.Bodies.Add(doodad.Body);
                }
            }
            return arena;
        }
    }
}
