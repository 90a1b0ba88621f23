/*
 * Builds a runtime Storyboard from storyboard data read from XML. The asset's frame count, speed,
 * mode and direction are copied across, and its animation entries are added as they are. Each
 * visual reference is loaded through the content manager and cast to IGameVisual. Initialize is
 * called once everything is in place.
 */
using System.Collections.Generic;
using Bismuth.Framework.Storyboarding;
using Bismuth.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace Bismuth.Framework.Assets
{
	[XmlType("GameVisualReference")]
	public class GameVisualReferenceAsset : XmlAsset
	{
		[XmlAttribute]
		public string FileName { get; set; }
		[XmlAttribute]
		public string AssetName { get; set; }

		public override object Load(XmlContentManager content)
		{
			// Looks up AssetName inside FileName through the content manager passed in by the
			// storyboard's Load, so both share one manager.
			return content.Load<IGameVisual>(FileName, AssetName);
		}
	}

	[XmlType("Storyboard")]
	public class StoryboardAsset : XmlAsset
	{
		// Properties
		public int FrameCount { get; set; }
		public float FPS { get; set; }
		public AnimationMode Mode { get; set; }
		public AnimationDirection Direction { get; set; }

		// Content
		// * List<IPropertyAnimation>
		List<PropertyAnimationBase> _animations = new List<PropertyAnimationBase>();
		public List<PropertyAnimationBase> Animations { get { return _animations; } }
		// * List<IGameVisual>
		List<GameVisualReferenceAsset> _visuals = new List<GameVisualReferenceAsset>();
		public List<GameVisualReferenceAsset> Visuals { get { return _visuals; } }

		public override object Load(XmlContentManager content)
		{
			Storyboard storyboard = new Storyboard();
			storyboard.FrameCount = FrameCount;
			storyboard.FPS = FPS;
			storyboard.Mode = Mode;
			storyboard.Direction = Direction;

			foreach (IPropertyAnimation animation in Animations)
			{
				storyboard.Animations.Add(animation);
			}
			foreach (GameVisualReferenceAsset visualReference in Visuals)
			{
				// The cast assumes the loaded object is an IGameVisual. A failed load or cast ends
				// this Load without returning a storyboard.
				storyboard.Visuals.Add((IGameVisual)visualReference.Load(content));
			}

			// This runs after the settings and both lists are filled, so Initialize sees the
			// complete storyboard.
			storyboard.Initialize();

			return storyboard;
		}
	}
}
