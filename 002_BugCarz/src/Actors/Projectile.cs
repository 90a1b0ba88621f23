namespace BugCarz.Actors
{
    /// <summary>
    /// An actor fired by another; a template is cloned for each shot.
    /// </summary>
    public abstract class Projectile : Actor
    {
        /// <summary>
        /// The actor that fired this projectile.
        /// </summary>
        public Actor Owner { get; set; }

        protected Projectile(BugCarzGame game)
            : base(game)
        {
        }

        public abstract Projectile Clone();

        /// <summary>
        /// Copies this projectile's settings onto the clone.
        /// </summary>
        protected virtual void CloneCore(Projectile projectile)
        {
            projectile.Owner = this.Owner;
        }
    }
}
