namespace FilterPro.Common.Mathematics
{
    /// <summary>
    /// Provides functionality needed to convert between phase shift and delay.
    /// </summary>
    public static class PhaseShiftDelayConverter
    {
        /// <summary>
        /// Converts the specified frequency and phase shift to delay.
        /// </summary>
        /// <param name="freq">The frequency.</param>
        /// <param name="shift">The phase shift.</param>
        /// <returns>The delay</returns>
        public static double ConvertShiftToDelay(double freq, double shift)
        {
            // Shift is in degrees and the result is in seconds, with the sign flipped so a lagging
            // (negative) shift gives a positive delay. Example: -90 degrees at 1000 Hz gives 90 /
            // 2000 / 180 = 0.00025 s. A zero frequency divides by zero and yields infinity or NaN
            // rather than an exception.
            return -1.0 * shift / (2.0 * freq) / 180.0;
        }

        /// <summary>
        /// Overloaded. Converts the specified frequency and phase shift to delay.
        /// </summary>
        /// <param name="freq">The frequency.</param>
        /// <param name="strShift">The phase shift.</param>
        /// <returns></returns>
        public static double ConvertShiftToDelay(double freq, string strShift)
        {
            double shift;
            bool isParsed = double.TryParse(strShift, out shift);
            if (!isParsed)
            {
                // Text that does not parse maps to zero delay, so callers cannot tell bad input
                // from a real zero.
                return 0.0;
            }
            return ConvertShiftToDelay(freq, shift);
        }

        /// <summary>
        /// Converts the specified frequency and phase delay to shift.
        /// </summary>
        /// <param name="freq">The frequency.</param>
        /// <param name="delay">The phase delay.</param>
        /// <returns>The shift</returns>
        public static double ConvertDelayToShift(double freq, double delay)
        {
            // Exact inverse of ConvertShiftToDelay: 0.00025 s at 1000 Hz gives -(2 * 1000 *
            // 0.00025 * 180) = -90 degrees.
            return -1.0 * 2.0 * freq * delay * 180.0;
        }

        /// <summary>
        /// Overloaded. Converts the specified frequency and phase delay to shift.
        /// </summary>
        /// <param name="freq">The frequency.</param>
        /// <param name="strDelay">The phase delay.</param>
        /// <returns></returns>
        public static double ConvertDelayToShift(double freq, string strDelay)
        {
            double delay;
            bool isParsed = double.TryParse(strDelay, out delay);
            if (!isParsed)
            {
                // Unparsable text yields a shift of zero rather than an exception.
                return 0.0;
            }
            return ConvertDelayToShift(freq, delay);
        }
    }
}
