using System;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Storyboarding
{
	/// <summary>
	/// A named node of a visual tree that storyboards animate.
	/// </summary>
	public interface IGameVisual
	{
		string Name { get; set; }
		Vector2 Position { get; set; }
		float Rotation { get; set; }
		float Scale { get; set; }
		Color Color { get; set; }

		/// <summary>
		/// Children are kept in ascending ZIndex order.
		/// </summary>
		int ZIndex { get; set; }
		event EventHandler ZIndexChanged;

		GameVisualCollection Children { get; }
	}
}
