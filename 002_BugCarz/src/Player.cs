using Microsoft.Xna.Framework;

namespace BugCarz
{
    /// <summary>
    /// This class stores information about a player in the Bugcarz game.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// The game that owns this player.
        /// </summary>
        BugCarzGame Game { get; set; }

        /// <summary>
        /// The index of this player (0 through 7).
        /// </summary>
        public int PlayerIndex { get; set; }

        /// <summary>
        /// The current score of this player.
        /// </summary>
        public int Score { get; set; }

        /// <summary>
        /// Whether or not this player is currently playing the game.
        /// </summary>
        public bool IsPlaying { get; set; }

        /// <summary>
        /// The input the player uses.
        /// </summary>
        public PlayerInput Input { get; set; }


        /// <summary>
        /// Players start out not playing; IsPlaying must be set before they join a game. Score
        /// starts at zero.
        /// </summary>
        public Player(BugCarzGame game, int playerIndex)
        {
            this.Game = game;
            this.PlayerIndex = playerIndex;
            this.IsPlaying = false;
        }
    }
}
