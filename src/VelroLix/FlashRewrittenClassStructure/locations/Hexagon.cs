namespace VelroLix.FlashRewrittenClassStructure.locations
{
    using FlashSubstitutes.flash.display;
    using FlashSubstitutes.flash.events;
    using FlashSubstitutes.flash.geom;
    using FlashSubstitutes;
    using UnityEngine;

    public class Hexagon
    {
        private static int Width = 60;
        private static int Height = 44;
        private static int W2 = Width / 2;
        private static int H2 = Height / 2;
        private static int H3 = H2 / 2;

        // Получить точку центра шестиугольника
        public static Vector2Int getGlobalPoint(int px, int py)
        {
            // Odd rows shift by half a width: (2,1) gives x = 2*60+30 = 150.
            int x = px * Width + (py % 2 == 1 ? W2 : 0);
            // Rows overlap by a quarter of a height, so each row adds 33 pixels: row 3 gives y = 99.
            int y = py * Height - py * H3;

            return new Vector2Int(x, y);
        }
    }
}
