/*
 * Base contract for lowpass stage values, which the two-pole and highpass contracts extend. It
 * declares the Q and k values, C1 and R1 to R3 with their calculators, and sampled response and
 * group delay.
 */
using System.Collections.Generic;
using FilterPro.Common;
using FilterPro.Common.Mathematics;

namespace FilterPro.BusinessLayer.FilterDesign.Lowpass
{
    /// <summary>
    /// Defines the contract for accessing V2.0c single pole lowpass active filter parameters
    /// </summary>
    public interface ILowpassOnePole
    {
        double Q { get; set; }
        double k { get; set; }

        Capacitor C1 { get; set; }
        Resistor R1 { get; set; }
        Resistor R2 { get; set; }
        Resistor R3 { get; set; }

        Resistor CalculateResistorR1(double gain, double cutoffFrequency);
        Capacitor CalculateCapacitorC1(double gain, double cutoffFrequency);
        Resistor CalculateResistorR2(double gain, double cutoffFrequency);
        /// <summary>
        /// The R3 calculator takes only the gain, while R1, R2 and C1 also take the cutoff
        /// frequency.
        /// </summary>
        Resistor CalculateResistorR3(double gain);

        IDictionary<double, Complex> CalculateTransferFunction(double gain, double frequency);
        IDictionary<double, double> CalculateGroupDelay(double gain, double frequency);
    }
}
