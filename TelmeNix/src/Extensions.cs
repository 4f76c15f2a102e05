/*
 * Provides small string and enum helpers, chiefly a Jaro-Winkler similarity score. The score pairs
 * equal characters that lie within a window of each other. It then counts matched characters that
 * appear in a different order. Finally it raises the Jaro score by up to four shared leading
 * characters.
 */
using System;
using System.Text.RegularExpressions;

namespace TelmeNix
{
    public static class Extensions
    {
        public static string RegexReplace(this string source, string pattern, string replacement)
        {
            return Regex.Replace(source, pattern, replacement);
        }

        /// <summary>
        /// An int with no named member still converts, e.g. 99 becomes (T)99.
        /// </summary>
        public static T ToEnum<T>(this int value) where T : struct
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// Defaults to a case-sensitive comparison.
        /// </summary>
        public static double JaroWinklerDistance(string first, string second)
        {
            return JaroWinklerDistance(first, second, true);
        }

        /// <summary>
        /// Jaro-Winkler similarity, from 0 (nothing in common) to 1 (identical). Null counts as
        /// empty, and two empty strings are identical.
        /// </summary>
        public static double JaroWinklerDistance(string first, string second, bool caseSensitive)
        {
            first = first ?? string.Empty;
            second = second ?? string.Empty;
            if (!caseSensitive)
            {
                first = first.ToLowerInvariant();
                second = second.ToLowerInvariant();
            }
            if (first.Length == 0 && second.Length == 0)
                return 1D;
            if (first.Length == 0 || second.Length == 0)
                return 0D;

            // Lengths 6 and 6 give 6/2-1 = 2, so first[3] may pair with second[1..5]; the outer
            // Math.Max keeps lengths of 1 at 0 instead of -1.
            int window = Math.Max(0, Math.Max(first.Length, second.Length) / 2 - 1);
            bool[] firstMatched = new bool[first.Length];
            bool[] secondMatched = new bool[second.Length];
            int matches = 0;
            for (int i = 0; i < first.Length; i++)
            {
                int end = Math.Min(i + window + 1, second.Length);
                for (int j = Math.Max(0, i - window); j < end; j++)
                {
                    // Each character in second pairs at most once, with the earliest unmatched
                    // equal character in the window.
                    if (!secondMatched[j] && first[i] == second[j])
                    {
                        firstMatched[i] = secondMatched[j] = true;
                        matches++;
                        break;
                    }
                }
            }
            if (matches == 0)
                return 0D;

            int transpositions = 0;
            // Walks the matched characters of both strings in order; each differing pair counts as
            // half a transposition.
            for (int i = 0, j = 0; i < first.Length; i++)
            {
                if (!firstMatched[i])
                    continue;
                while (!secondMatched[j])
                    j++;
                if (first[i] != second[j])
                    transpositions++;
                j++;
            }

            double m = matches;
            // MARTHA vs MARHTA gives 6 matches and 2 differing pairs, so jaro = (1 + 1 + 5/6) / 3
            // ≈ 0.944.
            double jaro = (m / first.Length + m / second.Length + (m - transpositions / 2D) / m) / 3D;
            int prefix = 0;
            while (prefix < Math.Min(4, Math.Min(first.Length, second.Length)) && first[prefix] == second[prefix])
                prefix++;
            // The shared prefix MAR (3) adds 0.3 of the remaining gap: 0.944 + 0.3 × 0.056 ≈
            // 0.961.
            return jaro + prefix * 0.1 * (1D - jaro);
        }
    }
}
