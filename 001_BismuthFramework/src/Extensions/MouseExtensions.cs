/*
 * Adds helpers on XNA MouseState: a check for whether a single framework MouseButtons value is
 * pressed, and the cursor position as a Vector2, either raw or passed through a matrix.
 */
using Bismuth.Framework.Input;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Extensions
{
    public static class MouseExtensions
    {
        public static bool IsButtonDown(this Microsoft.Xna.Framework.Input.MouseState mouseState, MouseButtons mouseButton)
        {
            // Matches one button at a time. Because MouseButtons uses bit values, a combined value
            // such as Left | Right (5) matches no case and falls through to false.
            switch (mouseButton)
            {
                case MouseButtons.Left:
                    return mouseState.LeftButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed;
                case MouseButtons.Middle:
                    return mouseState.MiddleButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed;
                case MouseButtons.Right:
                    return mouseState.RightButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed;
                case MouseButtons.XButton1:
                    return mouseState.XButton1 == Microsoft.Xna.Framework.Input.ButtonState.Pressed;
                case MouseButtons.XButton2:
                    return mouseState.XButton2 == Microsoft.Xna.Framework.Input.ButtonState.Pressed;
            }

            // Reached for values that are not one of the five single buttons, including zero.
            return false;
        }

        public static Vector2 GetPosition(this Microsoft.Xna.Framework.Input.MouseState mouseState)
        {
            return new Vector2(mouseState.X, mouseState.Y);
        }

        /// <summary>
        /// Applies the full matrix to the cursor point; for example, a translation by (-100, 0)
        /// maps cursor x 150 to 50.
        /// </summary>
        public static Vector2 GetPosition(this Microsoft.Xna.Framework.Input.MouseState mouseState, Matrix transform)
        {
            return Vector2.Transform(new Vector2(mouseState.X, mouseState.Y), transform);
        }
    }
}
