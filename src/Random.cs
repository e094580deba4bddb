/*
 * Builds random strings of lowercase letters and digits, then title-cases them with the current
 * culture's rules, so the casing can depend on the machine's culture.
 */
using System;
using System.Linq;
using System.Globalization;

namespace EyeSim
{

    public static class Random
    {
        private static System.Random random = new();
        private const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";

        public static string RandomString(int length)
        {
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(
                new string(
                    Enumerable.Repeat(chars, length)
                              .Select(s => s[random.Next(s.Length)])
                              .ToArray()
                )
            );
        }
    }
}
