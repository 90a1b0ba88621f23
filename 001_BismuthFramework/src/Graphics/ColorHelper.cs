using System;
using System.Linq;
using Bismuth.Framework.Storyboarding;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Graphics
{
	public static class ColorHelper
	{
		/// <summary>
		/// Shifts the colour by the HSL amounts: the hue turns round, saturation and lightness stay
		/// within 0 to 1. Alpha is kept.
		/// </summary>
		public static Color AddHsl(Color color, HslColor shift)
		{
			HslColor hsl = HslColor.FromColor(color);
			hsl.H = ((hsl.H + shift.H) % 1 + 1) % 1;
			hsl.S = Math.Clamp(hsl.S + shift.S, 0, 1);
			hsl.L = Math.Clamp(hsl.L + shift.L, 0, 1);
			return hsl.ToColor(color.A);
		}

		/// <summary>
		/// Shifts the colour of the visual and of every visual below it, except those whose name is
		/// in ignoreNames.
		/// </summary>
		public static void AddHsl(GameVisual gameVisual, HslColor shift, string[] ignoreNames)
		{
			if (!ignoreNames.Contains(gameVisual.Name))
				gameVisual.Color = AddHsl(gameVisual.Color, shift);

			foreach (IGameVisual child in gameVisual.Children)
			{
				if (child is GameVisual)
					AddHsl((GameVisual)child, shift, ignoreNames);
			}
		}
	}
}
