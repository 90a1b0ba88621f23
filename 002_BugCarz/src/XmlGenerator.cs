/*
 * Writes a sample arena to disk as XML: one background and a single 200-radius obstacle nest at
 * (100, 100), saved through a serializer that is told about ArenaAsset so the derived asset type
 * can be written.
 */
using System;
using BugCarz.Assets;
using Bismuth.Framework;
using Bismuth.Framework.Helpers;
using Bismuth.Framework.Input;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace BugCarz
{
    public class XmlGenerator
    {
        public static void GenerateArena()
        {
            var serializer = new XmlSerializer<XmlContent>(new Type[] { typeof(ArenaAsset) });
            var content = new XmlContent();

            var arena = new ArenaAsset();
            arena.Name = "Arena";
            arena.BackgroundAssetName = "Textures/Backgrounds/Arena";

            var doodad = new DoodadAsset();
            doodad.TextureAssetName = "Textures/Lavae/Nest";
            doodad.IsObstacle = true;
            doodad.DoodadType = DoodadType.Nest;
            doodad.Origin = new Vector2(200, 200);
            doodad.Position = new Vector2(100, 100);
            doodad.Radius = 200;
            doodad.Scale = 0.5f;
            arena.Doodads.Add(doodad);

            content.Add(arena);

            // Writes to a fixed local path that must already exist.
            serializer.Save(@"C:\Test\Arena.xml", content);
        }
    }
}
