namespace Bismuth.Framework.Definition
{
	/// <summary>
	/// What an animation does past its Duration.
	/// </summary>
	public enum FillBehavior
	{
		/// <summary>
		/// Keeps the end value.
		/// </summary>
		HoldEnd,
		/// <summary>
		/// Starts again from the beginning.
		/// </summary>
		Repeat,
		/// <summary>
		/// Plays back to the beginning, then forward again.
		/// </summary>
		ReverseAndRepeat
	}
}
