/*
 * Declares what a two-pole bandpass stage exposes: its calculation mode, the Qr, fr, Ar and Ao
 * values, five resistors and two capacitors. It also declares a calculator for each part and
 * sampled response and group delay. The resistor calculators take no arguments, while the
 * capacitor calculators take the center frequency.
 */
using System.Collections.Generic;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;

namespace FilterPro.BusinessLayer.FilterDesign.Bandpass
{
    /// <summary>
    /// Defines the contract for accessing V2.0c two-pole bandpass filter parameters
    /// </summary>
    public interface IBandpassTwoPole
    {
        CalculationType CalcType { get; set; }
        double Qr { get; set; }
        double Ao { get; set; }
        double Ar { get; set; }
        double fr { get; set; }

        Capacitor C1bp { get; set; }
        Capacitor C2bp { get; set; }
        Resistor R1bp { get; set; }
        Resistor R2bp { get; set; }
        Resistor R3bp { get; set; }
        Resistor R4bp { get; set; }
        Resistor R5bp { get; set; }

        Resistor CalculateResistorR1bp();
        Resistor CalculateResistorR2bp();
        Resistor CalculateResistorR3bp();
        Resistor CalculateResistorR4bp();
        Resistor CalculateResistorR5bp();

        Capacitor CalculateCapacitorC1bp(double centerFrequency);
        Capacitor CalculateCapacitorC2bp(double centerFrequency);

        /// <summary>
        /// Both sampling methods take the stage gain and a frequency and return dictionaries keyed
        /// by double, pairing each sample point with a complex or real value.
        /// </summary>
        IDictionary<double, Complex> CalculateTransferFunction(double gain, double frequency);
        IDictionary<double, double> CalculateGroupDelay(double gain, double frequency);
    }
}
