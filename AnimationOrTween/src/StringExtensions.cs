/*
 * Case-insensitive 32-bit hash: lowercase the text, then hash = hash*37 + char with wraparound.
 * Null or empty gives 0, and "ab" gives 97*37+98 = 3687.
 */
using UnityEngine;

public static class StringExtensions
{
    public static uint GetHash(this string str)
    {
        if (string.IsNullOrEmpty(str)) return 0;

        var s = str.ToLowerInvariant();
        uint hash = 0;
        for (var i = 0; i < s.Length; i++)
            hash = 37 * hash + s[i];
        return hash;
    }
}
