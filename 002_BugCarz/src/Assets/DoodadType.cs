/*
 * Lists the kinds of doodad: plain doodads, larvae spawners and nests.
 */
namespace BugCarz.Assets
{
    public enum DoodadType 
    {
        Doodad,
        LarvaeSpawner,
        Nest
    }
}
