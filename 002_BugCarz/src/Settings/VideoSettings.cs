/*
 * Holds display options: full screen, resolution detection, width and height.
 */
namespace BugCarz.Settings
{
	public class VideoSettings
	{
		public bool IsFullScreen { get; set; }
		public bool AutoDetectResolution { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
	}
}
