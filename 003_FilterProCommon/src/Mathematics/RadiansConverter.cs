using System;

namespace FilterPro.Common.Mathematics
{
    /// <summary>
    /// Provides functionality to convert between decimal degrees and radians.
    /// </summary>
    public static class RadiansConverter
    {
        /// <summary>
        /// Converts the degrees to radians.
        /// </summary>
        /// <param name="degrees">The degrees.</param>
        /// <returns></returns>
        public static double ConvertDegToRadians(double degrees)
        {
            // Example: 180 degrees gives pi, 90 degrees gives about 1.5708.
            return degrees * Math.PI / 180.0;
        }

        /// <summary>
        /// Overloaded. Converts the degrees to radians.
        /// </summary>
        /// <param name="degreesStr">The degrees.</param>
        /// <returns></returns>
        public static double ConvertDegToRadians(string degreesStr)
        {
            double degrees;
            bool isParsed = double.TryParse(degreesStr, out degrees);
            if(!isParsed)
            {
                // Unparsable text yields zero radians, indistinguishable from a real input of
                // zero.
                return 0.0;
            }
            return ConvertDegToRadians(degrees);
        }

        /// <summary>
        /// Converts the radians to degrees.
        /// </summary>
        /// <param name="radians">The radians.</param>
        /// <returns></returns>
        public static double ConvertRadiansToDegrees(double radians)
        {
            // Example: pi gives 180 degrees, 1 radian gives about 57.2958.
            return radians * 180.0 / Math.PI;
        }

        /// <summary>
        /// Overloaded. Converts the radians to degrees.
        /// </summary>
        /// <param name="radiansStr">The radians.</param>
        /// <returns></returns>
        public static double ConvertRadiansToDegrees(string radiansStr)
        {
            double radians;
            bool isParsed = double.TryParse(radiansStr, out radians);
            if (!isParsed)
            {
                // Unparsable text yields zero degrees rather than an exception.
                return 0.0;
            }
            return ConvertRadiansToDegrees(radians);
        }
    }
}
