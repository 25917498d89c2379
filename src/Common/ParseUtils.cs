/*
 * Parses typed numbers in the invariant culture after turning every comma into a dot, so "1,5" and
 * "1.5" both read as 1.5 whatever the system locale is.
 */
using System.Globalization;
using UnityEngine;

namespace SRHM.Common
{
    /// <summary>
    /// Provides robust parsing utilities that support both comma and dot decimal separators.
    /// </summary>
    public static class ParseUtils
    {
        /// <summary>
        /// Tries to parse a string to a float, supporting both '.' and ',' as decimal separators.
        /// </summary>
        public static bool TryParseFloat(string input, out float value)
        {
            // The out value is 0 on every failure path, including null or empty input.
            value = 0f;
            if (string.IsNullOrEmpty(input)) return false;

            // Normalize input: trim and replace commas with dots
            string normalizedInput = input.Trim().Replace(',', '.');

            // Commas have already become dots by this point, so "1,234.5" turns into "1.234.5",
            // which has two decimal points and fails to parse.
            return float.TryParse(normalizedInput, 
                NumberStyles.Float | NumberStyles.AllowThousands, 
                CultureInfo.InvariantCulture, 
                out value);
        }

        /// <summary>
        /// Tries to parse a string to an int. For decimal strings, it rounds to the nearest integer.
        /// Supports both '.' and ',' as decimal separators.
        /// </summary>
        public static bool TryParseInt(string input, out int value)
        {
            value = 0;
            if (string.IsNullOrEmpty(input)) return false;

            // Normalize input: trim and replace commas with dots
            string normalizedInput = input.Trim().Replace(',', '.');

            // First, try standard integer parsing
            if (int.TryParse(normalizedInput, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                // Plain whole numbers such as " -12 " succeed here, after trimming, without going
                // through float.
                return true;
            }

            // If it fails, check if it's a decimal and round it
            // A value outside the int range, or one that is not finite, fails the range test.
            if (float.TryParse(normalizedInput, NumberStyles.Float, CultureInfo.InvariantCulture, out float floatVal)
                && floatVal >= int.MinValue && floatVal < int.MaxValue)
            {
                // Example: "2,5" becomes "2.5", fails as an integer and rounds to 2, because
                // halves round to the even number. "3.5" rounds to 4.
                value = Mathf.RoundToInt(floatVal);
                return true;
            }

            return false;
        }
    }
}
