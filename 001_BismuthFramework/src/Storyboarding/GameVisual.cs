using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Bismuth.Framework.Assets;

namespace Bismuth.Framework.Storyboarding
{
	/// <summary>
	/// Base class for implementations of IGameVisual with additional functionality.
	/// </summary>
	public class GameVisual : IGameVisual
	{
		private int _zIndex;

		private EventHandler _zIndexChanged;
		#region Properties

		public string Name { get; set; }

		/// <summary>
		/// The texture to be rendered.
		/// </summary>
		public Texture2D Texture { get; set; }

		/// <summary>
		/// A point where the texture is rotated around.
		/// </summary>
		public Vector2 Origin { get; set; }

		public Vector2 Position { get; set; }
		public float Rotation { get; set; }
		public float Scale { get; set; }
		public Color Color { get; set; }
		public SpriteEffects SpriteEffects { get; set; }
		public bool IsVisible { get; set; }
		public int ZIndex
		{
			get { return _zIndex; }
			set
			{
				// ZIndexChanged is raised only when the value actually changes; assigning the
				// current value raises nothing.
				if (_zIndex != value)
				{
					_zIndex = value;
					if (_zIndexChanged != null)
					{
						_zIndexChanged(this, EventArgs.Empty);
					}
				}
			}
		}
		public event EventHandler ZIndexChanged
		{
			add { _zIndexChanged += value; }
			remove { _zIndexChanged -= value; }
		}

		internal GameVisual _parent;
		public GameVisual Parent { get { return _parent; } }

		GameVisualCollection _children;
		public GameVisualCollection Children { get { return _children; } }
		#endregion
		#region Computed Replacements

		/// <summary>
		/// Gets the absolute transform of this <see cref="GameVisual"/>.
		/// </summary>
		public Matrix WorldTransform
		{
			get
			{
				// XNA multiplies row vectors, so this scales, then rotates, then translates. The
				// parent's transform goes on the right so it applies after the local one. Example:
				// Scale 2, Position (10,0) and a parent at (100,0) take the local point (1,0) to
				// (2,0), then (12,0), then (112,0).
				Matrix transform = Matrix.CreateScale(Scale) * Matrix.CreateRotationZ(Rotation) * Matrix.CreateTranslation(new Vector3(Position, 0.0f));

				if (_parent == null) { return transform; }
				return transform * _parent.WorldTransform;
			}
		}
		/// <summary>
		/// Gets the absolute position (ignores only the visual's origin) of this <see cref="GameVisual"/>.
		/// </summary>
		public Vector2 WorldPosition
		{
			get
			{
				if (_parent == null) { return Position; }
				// The parent's full transform applies to Position, so the parent's scale and
				// rotation also move this visual. Origin is left to SpriteBatch.
				return Vector2.Transform(Position, _parent.WorldTransform);
			}
		}
		/// <summary>
		/// Gets the absolute rotation of this <see cref="GameVisual"/>.
		/// </summary>
		public float WorldRotation
		{
			get
			{
				if (_parent == null) { return Rotation; }
				// Rotation adds up the chain and scale multiplies (WorldScale), so SpriteBatch can
				// take them as scalars.
				return _parent.WorldRotation + Rotation;
			}
		}
		/// <summary>
		/// Gets the absolute scale of this <see cref="GameVisual"/>.
		/// </summary>
		public float WorldScale
		{
			get
			{
				if (_parent == null) { return Scale; }
				return _parent.WorldScale * Scale;
			}
		}
		#endregion
		public GameVisual()
		{
			Scale = 1.0f;
			Color = Color.White;
			IsVisible = true;

			_children = new GameVisualCollection(this);
		}


		public virtual void Draw(SpriteBatch spriteBatch)
		{
			if (!IsVisible) { return; }

			// This relies on children being ordered by ascending ZIndex. The first loop stops at
			// the first non-negative index, so ZIndex 0 draws after this visual, and a negative
			// index placed after it would too.
			int i = 0;

			// Draw children with negative z-index
			while (i < _children.Count && _children[i].ZIndex < 0)
			{
				// Children that are not a GameVisual are skipped, because only GameVisual has
				// Draw.
				if (_children[i] is GameVisual) { (_children[i] as GameVisual).Draw(spriteBatch); }
				++i;
			}

			// Draw self
			if (Texture != null) { DrawTexture(spriteBatch, Texture); }

			// Draw children with positive z-index
			while (i < _children.Count)
			{
				if (_children[i] is GameVisual) { (_children[i] as GameVisual).Draw(spriteBatch); }
				++i;
			}
		}

		protected void DrawTexture(SpriteBatch spriteBatch, Texture2D texture)
		{
			// layerDepth is always 0, so stacking depends on call order, as arranged in Draw.
			spriteBatch.Draw(
				texture: texture,
				position: WorldPosition,
				sourceRectangle: null,
				color: Color,
				rotation: WorldRotation,
				origin: Origin,
				scale: WorldScale,
				effects: SpriteEffects,
				layerDepth: 0.0f);
		}
		/// <summary>
		/// The text scale is relative to the world scale. Example: WorldScale 2 and scale 0.5 draw
		/// at 1. The position is a point in the visual's own space, so it moves, turns and scales
		/// with the visual.
		/// </summary>
		protected void DrawString(SpriteBatch spriteBatch, SpriteFont spriteFont, string text, Vector2 position, float scale)
		{
			spriteBatch.DrawString(
				spriteFont: spriteFont,
				text: text,
				position: Vector2.Transform(position, WorldTransform),
				color: Color,
				rotation: WorldRotation,
				origin: Origin,
				scale: WorldScale * scale,
				effects: SpriteEffects,
				layerDepth: 0.0f);
		}
	}
}
