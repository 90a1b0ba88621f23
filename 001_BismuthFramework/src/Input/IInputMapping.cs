namespace Bismuth.Framework.Input
{
    /// <summary>
    /// A set of input bindings that InputManager loads from and saves to a file.
    /// </summary>
    public interface IInputMapping
    {
    }
}
