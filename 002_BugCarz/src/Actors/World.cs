using System.Collections.Generic;
using Bismuth.Framework.Physics;
using Microsoft.Xna.Framework;

namespace BugCarz.Actors
{
    /// <summary>
    /// Holds the actors of a scene and the physics of their bodies. Actors added or removed while
    /// the world updates, or while its bodies collide, join or leave once that update is done.
    /// </summary>
    public class World
    {
        private LinkedList<Actor> _actors = new LinkedList<Actor>();
        /// <summary>
        /// Whether each actor changed during the running update joins (true) or leaves (false);
        /// the last change wins.
        /// </summary>
        private Dictionary<Actor, bool> _pending = new Dictionary<Actor, bool>();
        private bool _isUpdating;

        public PhysicsSimulator PhysicsSimulator { get; private set; }

        public IEnumerable<Actor> Actors { get { return _actors; } }

        public World()
        {
            PhysicsSimulator = new PhysicsSimulator();
        }

        /// <summary>
        /// Sets the actor's World at once; the actor and its body join at once, or after the
        /// running update.
        /// </summary>
        public void Add(Actor actor)
        {
            actor.World = this;
            Change(actor, true);
        }

        /// <summary>
        /// The actor, its body and its World leave at once, or after the running update; until
        /// then it is no longer updated.
        /// </summary>
        public void Remove(Actor actor)
        {
            Change(actor, false);
        }

        private void Change(Actor actor, bool isAdded)
        {
            if (_isUpdating)
            {
                _pending[actor] = isAdded;
                return;
            }

            if (!isAdded)
                actor.World = null;

            if (isAdded && actor.Node.List == null)
            {
                _actors.AddLast(actor.Node);
                PhysicsSimulator.Add(actor.Body);
            }
            else if (!isAdded && actor.Node.List == _actors)
            {
                _actors.Remove(actor.Node);
                PhysicsSimulator.Remove(actor.Body);
            }
        }

        /// <summary>
        /// Steps the physics, then updates every actor that is still in this world.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            _isUpdating = true;

            PhysicsSimulator.Update(gameTime);

            foreach (Actor actor in _actors)
            {
                bool isAdded;
                if (!_pending.TryGetValue(actor, out isAdded) || isAdded)
                    actor.Update(gameTime);
            }

            _isUpdating = false;

            foreach (var change in _pending)
                Change(change.Key, change.Value);
            _pending.Clear();
        }
    }
}
