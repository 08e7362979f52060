/*
 * Extends the lowpass multiple feedback contract with highpass parts: three capacitors and two
 * resistors, each with a calculator that takes the cutoff frequency.
 */
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.Common;

namespace FilterPro.BusinessLayer.FilterDesign.Highpass
{
    /// <summary>
    /// Defines the contract for accessing V2.0c two-pole highpass filter parameters for Multiple Feedback topology
    /// </summary>
    public interface IHighpassTwoPoleMultipleFeedback : ILowpassTwoPoleMultipleFeedback
    {
        Capacitor C1hp { get; set; }
        Capacitor C2hp { get; set; }
        Capacitor C3hp { get; set; }
        Resistor R1hp { get; set; }
        Resistor R2hp { get; set; }

        /// <summary>
        /// The calculators take only a cutoff frequency, with no gain argument, unlike the lowpass
        /// calculators they sit beside.
        /// </summary>
        Resistor CalculateResistorR1hp(double cutoffFrequency);
        Resistor CalculateResistorR2hp(double cutoffFrequency);
        Capacitor CalculateCapacitorC1hp(double cutoffFrequency);
        Capacitor CalculateCapacitorC2hp(double cutoffFrequency);
        Capacitor CalculateCapacitorC3hp(double cutoffFrequency);
    }
}
