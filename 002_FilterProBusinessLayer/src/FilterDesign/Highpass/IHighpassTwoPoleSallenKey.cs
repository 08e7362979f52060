using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.Common;

namespace FilterPro.BusinessLayer.FilterDesign.Highpass
{
    /// <summary>
    /// Defines the contract for accessing V2.0c two-pole highpass filter parameters for Sallen-Key topology
    /// </summary>
    public interface IHighpassTwoPoleSallenKey : ILowpassTwoPoleSallenKey
    {
        Capacitor C1hp { get; set; }
        Capacitor C2hp { get; set; }

        Resistor R1hp { get; set; }
        Resistor R2hp { get; set; }

        Resistor CalculateResistorR1hp(double cutoffFrequency);
        Resistor CalculateResistorR2hp(double cutoffFrequency);
        Capacitor CalculateCapacitorC1hp(double cutoffFrequency);
        Capacitor CalculateCapacitorC2hp(double cutoffFrequency);
    }
}
