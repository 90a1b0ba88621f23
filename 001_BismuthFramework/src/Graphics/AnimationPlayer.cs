/*
 * Defines the enums that animations use for frame order (forward or reverse), repetition (once,
 * loop, ping-pong) and playback state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bismuth.Framework.Graphics
{
    public enum AnimationDirection
    {
        Forward,
        Reverse
    }

    public enum AnimationMode
    {
        Once,
        Loop,
        PingPong
    }

    public enum AnimationState
    {
        Stopped,
        Playing,
        Finished
    }
}
