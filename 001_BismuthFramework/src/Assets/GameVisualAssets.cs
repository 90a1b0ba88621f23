/*
 * Turns XML-deserialized descriptions into runtime graphics objects. AnimationAsset builds an
 * Animation and GameVisualAsset builds a GameVisual tree. Both extend XmlAsset and do their work
 * in Load, which gets an XmlContentManager for loading textures by asset name. Animation frames
 * come from the explicit frame list, from a TextureIndexer that slices the texture, or from the
 * whole texture, checked in that order. Visual assets load their children recursively, so a nested
 * XML tree becomes a matching tree of GameVisual objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Bismuth.Framework.Graphics;
using Bismuth.Framework.Storyboarding;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bismuth.Framework.Assets
{
    [XmlType("Animation")]
    public class AnimationAsset : XmlAsset
    {
        public string TextureAssetName { get; set; }

        public float FPS { get; set; }

        public Vector2 Origin { get; set; }

        public AnimationMode Mode { get; set; }

        public AnimationDirection Direction { get; set; }

        public TextureIndexer TextureIndexer { get; set; }

        private List<FrameAsset> _frames = new List<FrameAsset>();

        /// <summary>
        /// Has no setter, but the list exists from construction, so XML frame items are appended to
        /// it during deserialization.
        /// </summary>
        public List<FrameAsset> Frames
        {
            get { return _frames; }
        }

        /// <summary>
        /// The texture is loaded first because each way of building frames below reads its size or
        /// slices it.
        /// </summary>
        public override object Load(XmlContentManager content)
        {
            var animation = new Animation();

            animation.Texture = content.Load<Texture2D>(this.TextureAssetName);
            animation.FPS = this.FPS;
            animation.Origin = this.Origin;
            animation.Mode = this.Mode;
            animation.Direction = this.Direction;

            // Listed frames take priority. Each one gets its source rectangle from the indexer at
            // its own TextureIndex, so frames can reuse or reorder texture cells.
            if (this.Frames.Count > 0)
            {
                animation.Frames = new Frame[this.Frames.Count];
                for (int i = 0; i < animation.Frames.Length; i++)
                {
                    animation.Frames[i].Origin = this.Frames[i].Origin;
                    // Frame rotations are written in degrees in XML and stored in radians; for
                    // example, 90 becomes about 1.5708.
                    animation.Frames[i].Rotation = MathHelper.ToRadians(this.Frames[i].Rotation);
                    animation.Frames[i].Rectangle = this.TextureIndexer.GetRectangle(animation.Texture, this.Frames[i].TextureIndex);
                }
            }
            else if (this.TextureIndexer != null)
            {
                animation.Frames = new Frame[this.TextureIndexer.Count(animation.Texture)];
                for (int i = 0; i < animation.Frames.Length; i++)
                {
                    animation.Frames[i].Rectangle = this.TextureIndexer.GetRectangle(animation.Texture, i);
                }
            }
            else
            {
                animation.Frames = new Frame[1];
                animation.Frames[0].Rectangle = new Rectangle(0, 0, animation.Texture.Width, animation.Texture.Height);
            }

            return animation;
        }
    }

    [XmlType("GameVisual")]
    public class GameVisualAsset : XmlAsset
    {
        public string TextureAssetName { get; set; }

        public Vector2 Origin { get; set; }

        public Vector2 Position { get; set; }

        public float Rotation { get; set; }

        public float Scale { get; set; }

        public Color Color { get; set; }

        public SpriteEffects SpriteEffects { get; set; }

        public bool IsVisible { get; set; }

        public int ZIndex { get; set; }

        private List<GameVisualAsset> _children= new List<GameVisualAsset>();

        public List<GameVisualAsset> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Sets the defaults that apply when XML leaves these elements out: full scale, a white
        /// (untinted) color, and visible.
        /// </summary>
        public GameVisualAsset()
        {
            this.Scale = 1;
            this.Color = Color.White;
            this.IsVisible = true;
        }

        public override object Load(XmlContentManager content)
        {
            var visual = new GameVisual();

            visual.Name = this.Name;

            // With no texture name, the visual's Texture is left unassigned instead of being
            // loaded.
            if (!string.IsNullOrEmpty(this.TextureAssetName))
                visual.Texture = content.Load<Texture2D>(this.TextureAssetName);

            visual.Origin = this.Origin;
            visual.Position = this.Position;
            visual.Rotation = this.Rotation;
            visual.Scale = this.Scale;
            visual.Color = this.Color;
            visual.SpriteEffects = this.SpriteEffects;
            visual.IsVisible = this.IsVisible;
            visual.ZIndex = this.ZIndex;

            // Children load depth-first in list order, and each result is cast back to GameVisual
            // before it is attached.
            foreach (var child in Children)
                visual.Children.Add((GameVisual)child.Load(content));

            return visual;
        }
    }
}
