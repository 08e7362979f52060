using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.Common;

namespace FilterPro.BusinessLayer.FilterDesign.Highpass
{
    /// <summary>
    /// Defines the contract for accessing V2.0c single pole highpass active filter parameters
    /// </summary>
    public interface IHighpassOnePole : ILowpassOnePole
    {
        Capacitor C1hp { get; set; }
        Resistor R1hp { get; set; }

        Resistor CalculateResistorR1hp(double cutoffFrequency);
        Capacitor CalculateCapacitorC1hp(double cutoffFrequency);
    }
}
