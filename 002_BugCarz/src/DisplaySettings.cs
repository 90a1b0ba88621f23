/*
 * Holds the display mode choice: a full-screen flag plus width and height.
 */
namespace BugCarz
{
    public class DisplaySettings
    {
        public bool IsFullScreen { get; set; }     
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
