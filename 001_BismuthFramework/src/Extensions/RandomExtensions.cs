using System;
using Microsoft.Xna.Framework;

namespace Bismuth.Framework.Extensions
{
    /// <summary>
    /// Wraps Random to return values in a half-open range from min up to but excluding max.
    /// </summary>
    public static class RandomExtensions
    {
        /// <summary>
        ///     Zwraca następną losową liczbę całkowitą z podanego zakresu.
        /// </summary>
        /// <param name="random">The random.</param>
        /// <param name="min">Wartość całkowita określająca dolną granicę zwracanej randomowej liczby całkowitej.</param>
        /// <param name="max">Wartość całkowita o jeden większa od górnej granicy zwracanej randomowej liczby całkowitej.</param>
        public static int GetInt(this Random random, int min, int max)
        {
            // Next(max - min) throws when max is less than min; when max equals min it returns
            // min. For min 3 and max 7 the result is 3 to 6.
            return random.Next(max - min) + min;
        }

        /// <summary>
        ///     Zwraca następną losową liczbę typu float z podanego zakresu.
        /// </summary>
        /// <param name="random">The random.</param>
        /// <param name="min">Wartość float określająca dolną granicę zwracanej randomowej liczby f loat.</param>
        /// <param name="max">Wartość float o jeden większa od górnej granicy zwracanej randomowej liczby float.</param>
        public static float GetFloat(this Random random, float min, float max)
        {
            // NextDouble is below 1, so the result is at least min and below max. For min 2 and
            // max 4, 0.5 gives 3.
            return ((float)random.NextDouble() * (max - min)) + min;
        }

        /// <summary>
        ///     Zwraca następną losową liczbę typu double z podanego zakresu.
        /// </summary>
        /// <param name="random">The random.</param>
        /// <param name="min">Wartość double określająca dolną granicę zwracanej randomowej liczby double.</param>
        /// <param name="max">Wartość double o jeden większa od górnej granicy zwracanej randomowej liczby double.</param>
        public static double GetDouble(this Random random, double min, double max)
        {
            return (random.NextDouble() * (max - min)) + min;
        }

        /// <summary>
        /// Each component is drawn independently, so the result lies in the axis-aligned rectangle
        /// between min and max.
        /// </summary>
        public static Vector2 GetVector2(this Random random, Vector2 min, Vector2 max)
        {
            return new Vector2(random.GetFloat(min.X, max.X), random.GetFloat(min.Y, max.Y));
        }
    }
}
