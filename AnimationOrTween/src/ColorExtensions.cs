/*
 * Converts each Color to a Pixel32 built from its r, g, b and a values, keeping the same order.
 */
using UnityEngine;

public static class ColorExtensions
{
    public static Pixel32[] ToPixel32(this Color[] clrAry)
    {
        var pAry = new Pixel32[clrAry.Length];
        for (int i = 0; i < clrAry.Length; i++)
        {
            var c = clrAry[i];
            pAry[i] = new Pixel32(c.r, c.g, c.b, c.a);
        }
        return pAry;
    }
}
