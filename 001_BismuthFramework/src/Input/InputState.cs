/*
 * A snapshot of keyboard, mouse and four gamepads; as a struct, assigning it copies every field.
 */
using Microsoft.Xna.Framework.Input;

namespace Bismuth.Framework.Input
{
    public struct InputState
    {
        public KeyboardState KeyboardState;
        public MouseState MouseState;
        public GamePadState GamePadState1, GamePadState2, GamePadState3, GamePadState4;
    }
}
