/*
 * Holds one audio option: whether music is enabled.
 */
namespace BugCarz.Settings
{
    public class AudioSettings
    {
        public bool IsMusicEnabled { get; set; }
    }
}
