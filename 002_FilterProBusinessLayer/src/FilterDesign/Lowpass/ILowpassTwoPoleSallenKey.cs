using FilterPro.Common;
using FilterPro.Common.Mathematics;

namespace FilterPro.BusinessLayer.FilterDesign.Lowpass
{
    /// <summary>
    /// Defines the contract for accessing V2.0c two-pole lowpass active filter parameters for Sallen-Key topology
    /// </summary>
    public interface ILowpassTwoPoleSallenKey : ILowpassOnePole
    {
        Capacitor C2 { get; set; }
        Resistor R4 { get; set; }

        Capacitor CalculateCapacitorC2(double gain, double cutoffFrequency);
         
        /// <summary>
        /// R4 depends only on the gain.
        /// </summary>
        Resistor CalculateResistorR4(double gain);
    }
}
