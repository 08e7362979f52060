/*
 * Turns a display string such as "4.7kΩ" or "100nF" back into a double in base units. It first
 * drops one trailing unit: F, Ω or L, or the two-letter dB, all matched ignoring case. It then
 * tries a plain number parse. Only if that fails does it treat the last one or two characters as
 * an SI prefix, parse what is left, and scale it by the matching power of ten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Globalization;

namespace FilterPro.Common.Mathematics
{
    /// <summary>
    /// Unformats a user friendly string(with SI prefixes and units).
    /// </summary>
    public static class DeFormatter
    {
        /// <summary>
        /// Converts from a user friendly value to a machine readable double value.
        /// </summary>
        /// <param name="value">The user friendly value to convert.</param>
        /// <returns></returns>
        public static double ConvertFromUserFriendlyValue(string value)
        {
            string tmpVal = value;
            double machValue;

            // Null or empty input gives 0.0 rather than an error.
            if (String.IsNullOrEmpty(value))
            {
                return 0.0;
            }

            // parse off units
            if (tmpVal.EndsWith("F", true, CultureInfo.CurrentCulture) ||
                tmpVal.EndsWith("Ω", true, CultureInfo.CurrentCulture) ||
                tmpVal.EndsWith("L", true, CultureInfo.CurrentCulture))
            {
                // Only one unit suffix is removed per call, and the match ignores case, so a
                // trailing lower-case "f" or "l" also counts as a unit here.
                tmpVal = tmpVal.Remove(tmpVal.Length - 1);
            }
            else if (tmpVal.EndsWith("dB", true, CultureInfo.CurrentCulture))
            {
                tmpVal = tmpVal.Remove(tmpVal.Length - 2);
            }

            // If there is no SI prefix then just return the value as is.
            bool isDoubleParsed = Double.TryParse(tmpVal,
                                                    NumberStyles.Any,
                                                    Thread.CurrentThread.CurrentCulture,
                                                    out machValue);

            // A string that was only a unit, such as "F", is empty at this point. TryParse has
            // already set machValue to 0 on its failed parse, so 0 is returned.
            if (isDoubleParsed || tmpVal.Length == 0)
            {
                return machValue;
            }

            // At this point we are left with the SI prefix, just convert it. Deca is the one
            // prefix of two letters.
            int prefixLength = tmpVal.EndsWith("da", true, CultureInfo.CurrentCulture) ? 2 : 1;
            // Example: "4.7kΩ" loses the Ω, "4.7k" fails the first parse, so prefix is "k" and
            // "4.7" is left to parse.
            string prefix = tmpVal.Substring(tmpVal.Length - prefixLength);
            tmpVal = tmpVal.Remove(tmpVal.Length - prefixLength);

            // A bare prefix such as "k" leaves nothing to parse and yields 0 times the multiplier,
            // which is 0.
            if (tmpVal.Length < 1)
            {
                machValue = 0.0;
            }
            else
            {
                // If the remaining text does not parse, TryParse leaves machValue at 0, so the
                // result is 0 rather than NaN. NumberStyles.Number is narrower than the Any used
                // in the first parse.
                isDoubleParsed = Double.TryParse(tmpVal,
                                                  NumberStyles.Number,
                                                  CultureInfo.CurrentCulture,
                                                  out machValue);
            }

            // Matching is case-sensitive: "M" scales by 10^6 while "m" scales by 10^-3. Only the
            // spellings listed are accepted, so "dA", which passed the case-insensitive "da" test
            // above, falls through to NaN.
            switch (prefix)
            {
                case "g":
                case "G":
                    {
                        machValue = machValue * Math.Pow(10.0, 9.0);
                        break;
                    }
                case "M":
                    {
                        machValue = machValue * Math.Pow(10.0, 6.0);
                        break;
                    }
                case "k":
                case "K":
                    {
                        machValue = machValue * Math.Pow(10.0, 3.0);
                        // Example: "4.7k" gives 4.7 × 10^3 = 4700.
                        break;
                    }
                case "h":
                case "H":
                    {
                        machValue = machValue * Math.Pow(10.0, 2.0);
                        break;
                    }
                case "da":
                case "Da":
                case "DA":
                    {
                        machValue = machValue * Math.Pow(10.0, 1.0);
                        break;
                    }
                case "d":
                case "D":
                    {
                        machValue = machValue * Math.Pow(10.0, -1.0);
                        break;
                    }
                case "c":
                case "C":
                    {
                        machValue = machValue * Math.Pow(10.0, -2.0);
                        break;
                    }
                case "m":
                    {
                        machValue = machValue * Math.Pow(10.0, -3.0);
                        break;
                    }
                case "u":
                case "U":
                case "µ":
                    {
                        machValue = machValue * Math.Pow(10.0, -6.0);
                        break;
                    }
                case "n":
                case "N":
                    {
                        machValue = machValue * Math.Pow(10.0, -9.0);
                        break;
                    }
                case "p":
                case "P":
                    {
                        machValue = machValue * Math.Pow(10.0, -12.0);
                        break;
                    }
                case "f":
                    {
                        machValue = machValue * Math.Pow(10.0, -15.0);
                        break;
                    }
                default:
                    {
                        // Any unrecognized last character, as in "4.7x", yields NaN, unlike the 0
                        // returned for empty or unparsable input.
                        machValue = Double.NaN;
                        break;
                    }
            }

            return machValue;
        }
    }
}
