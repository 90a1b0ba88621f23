namespace Bismuth.Framework.Storyboarding
{
	public static class GameVisualHelper
	{
		/// <summary>
		/// The first GameVisual with the name in the tree, depth first from the visual itself, or
		/// null.
		/// </summary>
		public static GameVisual Find(GameVisual gameVisual, string name)
		{
			if (gameVisual.Name == name)
				return gameVisual;

			foreach (IGameVisual child in gameVisual.Children)
			{
				GameVisual found = child is GameVisual ? Find((GameVisual)child, name) : null;
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
