using FilterPro.Common;
using FilterPro.Common.Mathematics;

namespace FilterPro.BusinessLayer.FilterDesign.Lowpass
{
    /// <summary>
    /// Defines the contract for accessing V2.0c two-pole lowpass active filter parameters for Multiple Feedback topology
    /// </summary>
    public interface ILowpassTwoPoleMultipleFeedback : ILowpassOnePole
    {
        Capacitor C2 { get; set; }

        /// <summary>
        /// There are two overloads: one depends on gain alone, the other also on the cutoff
        /// frequency.
        /// </summary>
        Capacitor CalculateCapacitorC2(double gain);
        Capacitor CalculateCapacitorC2(double gain, double cutoffFrequency);
        Resistor CalculateResistorR3(double gain, double cutoffFrequency);
    }
}
