/*
 * UTF-8 Base64 conversion and an in-place Fisher–Yates shuffle that draws from Unity's random
 * generator.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EduUtils.Common
{
    public static class StringUtils
    {
        public static string Base64Encode(string plainText) => Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));

        /// <exception cref="FormatException">The text is not Base64.</exception>
        public static string Base64Decode(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64));
    }

    public static class ArrayUtils
    {
        /// <summary>Shuffles the list in place.</summary>
        public static void randomizeList<T>(ref List<T> list)
        {
            // Unity's int Range excludes its maximum, so j runs 0..i: for three items, i = 2 swaps
            // with any of 0-2, then i = 1 with 0 or 1; empty and one-item lists stay as they are.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
