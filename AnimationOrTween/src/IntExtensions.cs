/*
 * De-interleaves a Z-order index by base-4 digits, where each digit's low bit adds to x and high
 * bit to y at doubling weights; for example, 6 gives x=2 and y=1.
 */
using UnityEngine;

public static class IntExtensions
{
    public static void ToFractalCoordinate(this int index, out int x, out int y)
    {
        x = y = 0;
        for (var dX = 1; index > 0; index /= 4)
        {
            var i = index % 4;
            x += (i % 2) * dX;
            y += (i / 2) * dX;
            dX *= 2;
        }
    }
}
