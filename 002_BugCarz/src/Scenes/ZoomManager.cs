using System;
using System.Collections.Generic;
using Bismuth.Framework.Mathematics;
using BugCarz.Actors;
using Microsoft.Xna.Framework;

namespace BugCarz.Scenes
{
    /// <summary>
    /// Camera that keeps every listed actor in view, with ActorBox of room round each, and never
    /// shows past WorldBox.
    /// </summary>
    public class ZoomManager
    {
        /// <summary>
        /// Visible world size over screen size: 1 shows a screen's worth of world, less zooms in.
        /// </summary>
        public float _scale = 1.0f;
        private Vector2 _center;

        public BugCarzGame Game { get; private set; }

        /// <summary>
        /// Where the view is drawn on the screen.
        /// </summary>
        public BoundingBox2D ScreenBox { get; set; }

        /// <summary>
        /// The room kept in view round each actor, relative to its position.
        /// </summary>
        public BoundingBox2D ActorBox { get; set; }

        /// <summary>
        /// The part of the world that may be shown.
        /// </summary>
        public BoundingBox2D WorldBox { get; set; }

        public List<Actor> Actors { get; private set; }

        public Matrix WorldTransform { get; private set; }

        public ZoomManager(BugCarzGame game)
        {
            this.Game = game;
            this.Actors = new List<Actor>();
            this.WorldTransform = Matrix.Identity;
        }

        public void Update(GameTime gameTime)
        {
            Vector2 screenSize = ScreenBox.Max - ScreenBox.Min;
            Vector2 worldSize = WorldBox.Max - WorldBox.Min;
            // The largest scale at which the view still fits inside the world.
            float maxScale = Math.Min(worldSize.X / screenSize.X, worldSize.Y / screenSize.Y);

            float scale = maxScale;
            Vector2 center = (WorldBox.Min + WorldBox.Max) * 0.5f;

            if (Actors.Count > 0)
            {
                BoundingBox2D target = ActorBox + Actors[0].Position;
                foreach (Actor actor in Actors)
                    target = target.Union(ActorBox + actor.Position);

                Vector2 targetSize = target.Max - target.Min;
                scale = Math.Min(maxScale, Math.Max(targetSize.X / screenSize.X, targetSize.Y / screenSize.Y));
                center = (target.Min + target.Max) * 0.5f;
            }

            // Eases toward the wanted view, about 90% of the way in 460 ms.
            float amount = Math.Min(1.0f, (float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.005f);
            _scale = MathHelper.Lerp(_scale, scale, amount);
            _center = Vector2.Lerp(_center, center, amount);

            // Keeps the view inside the world.
            Vector2 halfView = screenSize * _scale * 0.5f;
            _center = Vector2.Clamp(_center, WorldBox.Min + halfView, WorldBox.Max - halfView);

            WorldTransform = Matrix.CreateTranslation(new Vector3(halfView - _center, 0))
                * Matrix.CreateScale(1.0f / _scale)
                * Matrix.CreateTranslation(new Vector3(ScreenBox.Min, 0));
        }
    }
}
