/*
 * Turns a numeric string in base units into a short display string with an SI prefix and unit. The
 * two ConvertToUserFriendlyValue overloads only choose one of four per-unit formatters. Each
 * formatter parses the string with the current culture, walks a series of thresholds, and scales
 * and rounds the value for the first band it falls in. It then appends the prefixed unit. Empty
 * input and values outside every band give a fixed fallback string for that unit.
 */
using System;
using System.Globalization;
using FilterPro.Common.Enumerations;

namespace FilterPro.Common.Mathematics
{
    /// <summary>
    /// Formats user input values with SI prefixes and units.
    /// </summary>
    public static class Formatter
    {
        #region Public Methods

        /// <summary>
        /// Converts the value to a user friendly value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="elementType">The type of element.</param>
        /// <returns></returns>
        public static string ConvertToUserFriendlyValue(string value, ElementTypes elementType)
        {
            string retval = "";
            // Only capacitors and resistors have a formatter here. Any other element type gets the
            // literal text "No Case Found" instead of an exception.
            switch (elementType)
            {
                case ElementTypes.Capacitor:
                    {
                        retval = FormatCapacitorValueUserFriendly(value);
                        break;
                    }
                case ElementTypes.Resistor:
                    {
                        retval = FormatResistorValueUserFriendly(value);
                        break;
                    }
                default:
                    {
                        retval = "No Case Found";
                        break;
                    }
            }

            return retval;
        }

        /// <summary>
        /// Overloaded. Converts the value to user friendly value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="typeOfUnit">The type of unit.</param>
        /// <returns></returns>
        public static string ConvertToUserFriendlyValue(string value, ElectricalUnitTypes typeOfUnit)
        {
            string retval;
            // The hertz and seconds formatters are reachable only through this overload. Any unit
            // type not listed returns "No Case Found".
            switch (typeOfUnit)
            {
                case ElectricalUnitTypes.Farads:
                    {
                        retval = FormatCapacitorValueUserFriendly(value);
                        break;
                    }
                case ElectricalUnitTypes.Ohms:
                    {
                        retval = FormatResistorValueUserFriendly(value);
                        break;
                    }
                case ElectricalUnitTypes.Hertz:
                    {
                        retval = FormatHertzValueUserFriendly(value);
                        break;
                    }
                case ElectricalUnitTypes.Seconds:
                    {
                        retval = FormatSecondsValueUserFriendly(value);
                        break;
                    }
                default:
                    {
                        retval = "No Case Found";
                        break;
                    }
            }

            return retval;
        }

        /// <summary>
        /// Formats the capacitor value user friendly.
        /// </summary>
        /// <param name="capValue">The cap value.</param>
        /// <returns></returns>
        public static string FormatCapacitorValueUserFriendly(string capValue)
        {
            // An empty string is shown as "Open". A null string throws at Equals, and non-numeric
            // text makes Double.Parse throw; nothing is caught.
            if (capValue.Equals(""))
            {
                return "Open";
            }

            double capVald = Double.Parse(capValue, CultureInfo.CurrentCulture);
            // anything above the this value we consider an open(because no one makes caps
            // this large).
            if (capVald > 100000)
            {
                return "Open";
            }

            double prettyVal;
            // Bands are half-open and checked from small to large: [1e-13, 1e-9) in pF to one
            // decimal, and [1e-9, 1e-6) in nF and [1e-6, 1e-4) in uF to two decimals. Example:
            // 4.7e-9 scales to 4.7 and prints "4.7nF"; 2.2e-11 prints "22pF".
            if (capVald >= Math.Pow(10.0, -13.0) & capVald < Math.Pow(10.0, -9.0))
            {
                prettyVal = capVald * Math.Pow(10.0, 12.0);
                // Math.Round with no mode rounds an exact midpoint to the even digit, which
                // applies to every band in this class.
                prettyVal = Math.Round(prettyVal, 1);
                // There is no space between number and unit here, unlike the hertz formatter. The
                // number uses the current culture's decimal separator.
                return String.Format("{0}pF", prettyVal);
            }
            if (capVald >= Math.Pow(10.0, -9.0) & capVald < Math.Pow(10.0, -6.0))
            {
                prettyVal = capVald * Math.Pow(10.0, 9.0);
                prettyVal = Math.Round(prettyVal, 2);
                return String.Format("{0}nF", prettyVal);
            }
            if (capVald >= Math.Pow(10.0, -6.0) & capVald < Math.Pow(10.0, -4.0))
            {
                prettyVal = capVald * Math.Pow(10.0, 6.0);
                prettyVal = Math.Round(prettyVal, 2);
                return String.Format("{0}uF", prettyVal);
            }
            // From 1e-4 up, values stay in uF rounded to whole numbers, so 0.0025 shows as
            // "2500uF".
            if (capVald >= Math.Pow(10.0, -4.0))
            {
                prettyVal = capVald * Math.Pow(10.0, 6.0);
                prettyVal = Math.Round(prettyVal, 0);
                return String.Format("{0}uF", prettyVal);
            }

            // Reached for values below 1e-13, including zero and negatives, and for NaN, since
            // every comparison above is false for it.
            return "Open";
        }

        /// <summary>
        /// Formats the hertz value user friendly.
        /// </summary>
        /// <param name="hertzValue">The hertz value.</param>
        /// <returns></returns>
        private static string FormatHertzValueUserFriendly(string hertzValue)
        {
            // Empty input and anything below 1 Hz, including zero, negatives and fractions such as
            // 0.5, all produce "0 Hz".
            if (hertzValue.Equals(""))
            {
                return "0 Hz";
            }

            double hertzVal = Double.Parse(hertzValue, CultureInfo.CurrentCulture);
            double prettyVal;
            // Example: 1234567 becomes 1.234567, rounded to four places as "1.2346 MHz". 2500
            // gives "2.5 kHz".
            if (hertzVal >= Math.Pow(10.0, 6.0))
            {
                prettyVal = hertzVal * Math.Pow(10.0, -6.0);
                prettyVal = Math.Round(prettyVal, 4);
                return String.Format("{0} MHz", prettyVal);
            }
            if (hertzVal >= Math.Pow(10.0, 3.0))
            {
                prettyVal = hertzVal * Math.Pow(10.0, -3.0);
                prettyVal = Math.Round(prettyVal, 4);
                return String.Format("{0} kHz", prettyVal);
            }
            if (hertzVal >= Math.Pow(10.0, 1.0))
            {
                prettyVal = hertzVal;
                prettyVal = Math.Round(prettyVal, 4);
                return String.Format("{0} Hz", prettyVal);
            }
            // The 1 to 10 Hz band formats exactly like the band above it: the value is unscaled
            // and rounded to four decimals.
            if (hertzVal >= Math.Pow(10.0, 0.0))
            {
                prettyVal = hertzVal;
                prettyVal = Math.Round(prettyVal, 4);
                return String.Format("{0} Hz", prettyVal);
            }

            return "0 Hz";
        }

        /// <summary>
        /// Formats the seconds value user friendly.
        /// </summary>
        /// <param name="secondsValue">The seconds value.</param>
        /// <returns></returns>
        public static string FormatSecondsValueUserFriendly(string secondsValue)
        {
            // Empty input and values below 1e-12, including zero and negatives, fall back to "0
            // s".
            if (secondsValue.Equals(""))
            {
                return "0 s";
            }

            double secVal = Double.Parse(secondsValue, CultureInfo.CurrentCulture);
            double prettyVal;
            if (secVal >= Math.Pow(10.0, 6.0))
            {
                prettyVal = secVal * Math.Pow(10.0, -6.0);
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}Ms", prettyVal);
            }
            // This test is strict, so exactly 1000 skips it and is shown as "1000s". A value of
            // 1000.5 becomes 1.0005 and, rounded to one place, prints "1Ks".
            if (secVal > Math.Pow(10.0, 3.0))
            {
                prettyVal = secVal * Math.Pow(10.0, -3.0);
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}Ks", prettyVal);
            }
            if (secVal >= Math.Pow(10.0, 1.0))
            {
                prettyVal = secVal;
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}s", prettyVal);
            }
            if (secVal >= Math.Pow(10.0, 0.0))
            {
                prettyVal = secVal;
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}s", prettyVal);
            }
            // Each band scales the value into a readable range. For example, 2.5e-4 is below 1e-3
            // but at least 1e-6, so it becomes 250 and prints "250us".
            if (secVal >= Math.Pow(10.0, -3.0))
            {
                prettyVal = secVal * Math.Pow(10.0, 3.0);
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}ms", prettyVal);
            }
            if (secVal >= Math.Pow(10.0, -6.0))
            {
                prettyVal = secVal * Math.Pow(10.0, 6.0);
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}us", prettyVal);
            }
            if (secVal >= Math.Pow(10.0, -9.0))
            {
                prettyVal = secVal * Math.Pow(10.0, 9.0);
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}ns", prettyVal);
            }
            if (secVal >= Math.Pow(10.0, -12.0))
            {
                prettyVal = secVal * Math.Pow(10.0, 12.0);
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}ps", prettyVal);
            }

            return "0 s";
        }

        /// <summary>
        /// Formats the resistor value user friendly.
        /// </summary>
        /// <param name="resValue">The res value.</param>
        /// <returns></returns>
        public static string FormatResistorValueUserFriendly(string resValue)
        {
            // An empty string reads "0.0 Ω". As in the other formatters, null or non-numeric text
            // throws.
            if (resValue.Equals(""))
            {
                return "0.0 Ω";
            }

            double resVald = Double.Parse(resValue, CultureInfo.CurrentCulture);
            double prettyVal;
            // Bands here run from large to small, the reverse of the capacitor formatter, and
            // together they cover every number.
            if (resVald >= Math.Pow(10.0, 6.0))
            {
                prettyVal = resVald * Math.Pow(10.0, -6.0);
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}MΩ", prettyVal);
            }
            // Kilo-ohm values keep two decimals, one more than the other bands. For example, 4700
            // prints "4.7KΩ" and 1234 prints "1.23KΩ".
            if (resVald >= Math.Pow(10.0, 3.0) & resVald < Math.Pow(10.0, 6.0))
            {
                prettyVal = resVald * Math.Pow(10.0, -3.0);
                prettyVal = Math.Round(prettyVal, 2);
                return String.Format("{0}KΩ", prettyVal);
            }
            if (resVald >= Math.Pow(10.0, -1.0) & resVald < Math.Pow(10.0, 3.0))
            {
                prettyVal = resVald;
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}Ω", prettyVal);
            }
            // Example: 0.05 falls in [1e-4, 0.1), scales to 50 and prints "50mΩ".
            if (resVald >= Math.Pow(10.0, -4.0) & resVald < Math.Pow(10.0, -1.0))
            {
                prettyVal = resVald * Math.Pow(10.0, 3.0);
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}mΩ", prettyVal);
            }
            // This band has no lower bound, so zero prints "0uΩ" and negative values are also
            // shown in micro-ohms. Only NaN fails every test and reaches the final return.
            if (resVald < Math.Pow(10.0, -4.0))
            {
                prettyVal = resVald * Math.Pow(10.0, 6.0);
                prettyVal = Math.Round(prettyVal, 1);
                return String.Format("{0}uΩ", prettyVal);
            }

            return "0.0 Ω";
        }
        #endregion

    }
}
