/*
 * Mouse buttons as distinct bit values, one power of two each.
 */
namespace Bismuth.Framework.Input
{
    public enum MouseButtons
    {
        Left = 1,
        Middle = 2,
        Right = 4,
        XButton1 = 8,
        XButton2 = 16
    }
}
