/*
 * Declares what a two-pole bandstop stage exposes: its calculation mode, the Qr, fr, Ar and Ao
 * values, five resistors and three capacitors. It also declares a calculator for each part and
 * sampled response and group delay. Resistor calculators take no arguments; capacitor calculators
 * take the center frequency.
 */
using System.Collections.Generic;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;

namespace FilterPro.BusinessLayer.FilterDesign.Bandstop
{
    /// <summary>
    /// Defines the contract for accessing V2.0c two-pole bandstop filter parameters
    /// </summary>
    public interface IBandstopTwoPole
    {
        CalculationType CalcType { get; set; }
        double Qr { get; set; }
        double Ao { get; set; }
        double Ar { get; set; }
        double fr { get; set; }

        Capacitor C1br { get; set; }
        Capacitor C2br { get; set; }
        Capacitor C3br { get; set; }
        Resistor R1br { get; set; }
        Resistor R2br { get; set; }
        Resistor R3br { get; set; }
        Resistor R4br { get; set; }
        Resistor R5br { get; set; }

        Resistor CalculateResistorR1br();
        Resistor CalculateResistorR2br();
        Resistor CalculateResistorR3br();
        Resistor CalculateResistorR4br();
        Resistor CalculateResistorR5br();

        Capacitor CalculateCapacitorC1br(double centerFrequency);
        Capacitor CalculateCapacitorC2br(double centerFrequency);
        Capacitor CalculateCapacitorC3br(double centerFrequency);

        /// <summary>
        /// Both sampling methods take the stage gain and a frequency and return dictionaries keyed
        /// by double, holding complex response values or real delays.
        /// </summary>
        IDictionary<double, Complex> CalculateTransferFunction(double gain, double frequency);
        IDictionary<double, double> CalculateGroupDelay(double gain, double frequency);
    }
}
