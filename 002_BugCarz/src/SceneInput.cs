/*
 * Holds named input bindings read as XML assets: scene controls for quit and pause, menu
 * navigation, and a direction pad plus two action buttons for each player.
 */
using Bismuth.Framework;
using Bismuth.Framework.Input;

namespace BugCarz
{
    public class SceneInput : XmlAsset
    {
		public ActionInput Quit { get; set; }
		public ActionInput Pause { get; set; }
	}

    public class MenuInput : XmlAsset
    {
        public ActionInput Up { get; set; }
        public ActionInput Down { get; set; }
        public ActionInput Left { get; set; }
        public ActionInput Right { get; set; }
        public ActionInput Enter { get; set; }
        public ActionInput Back { get; set; }
    }

    public class PlayerInput : XmlAsset
    {
        public ActionInput Up { get; set; }
        public ActionInput Down { get; set; }
        public ActionInput Left { get; set; }
        public ActionInput Right { get; set; }
        public ActionInput ActionA { get; set; }
        public ActionInput ActionB { get; set; }
    }
}
