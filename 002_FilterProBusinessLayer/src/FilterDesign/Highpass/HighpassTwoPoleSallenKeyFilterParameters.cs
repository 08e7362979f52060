/*
 * Computes a second set of four components for a Sallen-Key highpass stage, kept beside the base
 * class's members, and evaluates its response. Each Calculate…hp method sizes one element so that
 * its product with the inherited partner (R1, R2, C1 or C2) equals 1/(2π·cutoff), then rounds it
 * to the tolerance series. The property setters round assigned values the same way.
 * CalculateTransferFunction and CalculateGroupDelay read only the four highpass fields, so all
 * four must be set before either sweep.
 */
using System;
using System.Collections.Generic;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;
using FilterPro.Common.Properties;

namespace FilterPro.BusinessLayer.FilterDesign.Highpass
{
    /// <summary>
    /// Represents a highpass filter that is based on the sallen-key topology
    /// </summary>
    internal class HighpassTwoPoleSallenKeyFilterParameters : LowpassTwoPoleSallenKeyFilterParameters, IHighpassTwoPoleSallenKey
    {
        /// <summary>
        /// Resistor 1
        /// </summary>
        private Resistor _r1hp;
        /// <summary>
        /// Resistor 2
        /// </summary>
        private Resistor _r2hp;
        /// <summary>
        /// Capacitor 1
        /// </summary>
        private Capacitor _c1hp;
        /// <summary>
        /// Capacitor 2
        /// </summary>
        private Capacitor _c2hp;

        /// <summary>
        /// Highpass filter element values
        /// </summary>
        public HighpassTwoPoleSallenKeyFilterParameters()
        {

        }
        /// <summary>
        /// Passes the specification, stage, response and both tolerance series to the base; the
        /// highpass fields stay null until calculated or assigned.
        /// </summary>
        public HighpassTwoPoleSallenKeyFilterParameters(FilterSpec fs, int stage, FilterResponse FR,
            StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol)
            : base(fs, stage, FR, resistorTol, capacitorTol)
        {
        }

        #region Implement IHighpassSallenKey
        /// <summary>
        /// Capacitor 1 element value
        /// </summary>
        public Capacitor C1hp
        {
            get { return _c1hp; }
            set
            {
                // The assigned capacitor is kept, but its Capacitance is replaced by the closest
                // value in the capacitor series, so later calculations use the rounded value.
                _c1hp = value;
                _c1hp.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol, StandardValueOptions.Closest);
            }
        }
        /// <summary>
        /// Capacitor 2 element value
        /// </summary>
        public Capacitor C2hp
        {
            get { return _c2hp; }
            set
            {
                _c2hp = value;
                _c2hp.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol, StandardValueOptions.Closest);
            }
        }
        /// <summary>
        /// Resistor 1 element value
        /// </summary>
        public Resistor R1hp
        {
            get { return _r1hp; }
            set
            {
                // As for the capacitors, the assigned resistor's value is replaced by the closest
                // value in the resistor series.
                _r1hp = value;
                _r1hp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest);
            }
        }
        /// <summary>
        /// Resistor 2 element value
        /// </summary>
        public Resistor R2hp
        {
            get { return _r2hp; }
            set
            {
                _r2hp = value;
                _r2hp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest);
            }
        }
      
        /// <summary>
        /// Calculate Capacitor 1
        /// </summary>
        /// <param name="cutoffFrequency">cutoff frequency</param>        
        public Capacitor CalculateCapacitorC1hp(double cutoffFrequency)
        {
            // C1hp = 1/(2π·fc·R1.Resistance), so the inherited R1 must already be set. Example: fc
            // = 1 kHz and R1 = 10 kΩ give about 15.9 nF before rounding.
            return _c1hp = new Capacitor("C1", StandardElementValue.
                    FindStandardValueGeneric(1.0 / (2.0 * Math.PI * cutoffFrequency * R1.Resistance),
                    _capacitorTol, StandardValueOptions.Closest));
        }
        /// <summary>
        /// Calculate Capacitor 2
        /// </summary>
        /// <param name="cutoffFrequency">cutoff frequency</param>        
        public Capacitor CalculateCapacitorC2hp(double cutoffFrequency)
        {
            // Same rule, against the inherited R2.
            return _c2hp = new Capacitor("C2", StandardElementValue.
                    FindStandardValueGeneric(1.0 / (2.0 * Math.PI * cutoffFrequency * R2.Resistance),
                    _capacitorTol, StandardValueOptions.Closest));
        }
        /// <summary>
        /// Calculate Resistor 1 
        /// </summary>
        /// <param name="cutoffFrequency">cutoff frequency</param>
        public Resistor CalculateResistorR1hp(double cutoffFrequency)
        {
            // R1hp = 1/(2π·fc·C1.Capacitance); for example, C1 = 10 nF at 1 kHz gives about 15.9
            // kΩ before rounding.
            return _r1hp = new Resistor("R1", StandardElementValue.
                    FindStandardValueGeneric(1.0 / (2.0 * Math.PI * cutoffFrequency * C1.Capacitance),
                    _resistorTol, StandardValueOptions.Closest));
        }
        /// <summary>
        /// Calculate Resistor 2
        /// </summary>
        /// <param name="cutoffFrequency">cutoff frequency</param>
        public Resistor CalculateResistorR2hp(double cutoffFrequency)
        {
            // Same rule, against the inherited C2; the integer 1 is promoted to double, so the
            // result matches the other calculators.
            return _r2hp = new Resistor("R2", StandardElementValue.
                    FindStandardValueGeneric(1 / (2.0 * Math.PI * cutoffFrequency * C2.Capacitance),
                    _resistorTol, StandardValueOptions.Closest));
        }
        /// <summary>
        /// Transfer Function
        /// </summary>
        /// <param name="Gain">gain</param>
        /// <param name="Frequency">frequency f</param>
        public override IDictionary<double, Complex> CalculateTransferFunction(double Gain, double Frequency)
        {
            var resultDictionary = new Dictionary<double, Complex>();
            // The grid starts at StartFrequency, then uses 10^(1 + k·SampleResolution) for k = 0,
            // 1, …, with numSamples + 1 keys. Frequency only chooses numSamples via the threshold.
            var step = Settings.Default.StartFrequency;
            var insertCounter = 0;
            var numSamples = Frequency < Settings.Default.ThresholdFrequency
                                 ? Settings.Default.NumSamplesBelowThresholdFrequency
                                 : Settings.Default.NumSamplesAboveThresholdFrequency;
            do
            {
                var ss = 2.0 * Math.PI * Complex.I * step;
                // H(s) = G / (1 + (1/s)·(1/(R1C1) + 1/(R1C2) + (1 − G)/(R2C1)) + 1/(s²·R1R2C1C2)),
                // using the highpass elements. As f rises both s-terms vanish and H tends to G. As
                // f falls the 1/s² term dominates and |H| drops about 40 dB per decade.
                resultDictionary.Add(step,
                                     Gain/
                                     (1.0 +
                                      (1.0/ss)*
                                      ((1.0/(_r1hp.Resistance*_c1hp.Capacitance)) +
                                       (1.0/(_r1hp.Resistance*_c2hp.Capacitance)) +
                                       ((1.0 - Gain)/(_r2hp.Resistance*_c1hp.Capacitance))) +
                                      (1.0/
                                       (Complex.Pow(ss, 2.0)*_r1hp.Resistance*_r2hp.Resistance*_c1hp.Capacitance*
                                        _c2hp.Capacitance))));
                step = Math.Pow(10, 1 +
                                insertCounter*Settings.Default.SampleResolution);
                insertCounter++;
            } while (insertCounter <= numSamples);
            return resultDictionary;
        }
        /// <summary>
        /// Group delay function
        /// </summary>
        /// <param name="gain">gain</param>
        /// <param name="frequency">frequency</param>
        public override IDictionary<double, double> CalculateGroupDelay(double gain, double frequency)
        {
            var resultDictionary = new Dictionary<double, double>();
            var step = Settings.Default.StartFrequency;
            var insertCounter = 0;
            var numSamples = frequency < Settings.Default.ThresholdFrequency
                                 ? Settings.Default.NumSamplesBelowThresholdFrequency
                                 : Settings.Default.NumSamplesAboveThresholdFrequency;
            // Multiplying H's denominator by s²·R1R2C1C2 gives 1 + b1·s + b2·s² with these b1 and
            // b2. They are held as decimal, and a double outside decimal's range throws
            // OverflowException on the cast.
            var b1 = (decimal)(_r2hp.Resistance * (_c1hp.Capacitance + _c2hp.Capacitance) +
                       (1.0 - gain) * _r1hp.Resistance * _c2hp.Capacitance);
            var b2 = (decimal)(_r1hp.Resistance * _r2hp.Resistance * _c1hp.Capacitance * _c2hp.Capacitance);

            do
            {
                var wSquared = Math.Pow(2.0 * Math.PI * step, 2.0);
                var wSquaredB2 = (decimal)wSquared * b2;
                // The denominator (1 − ω²b2)²·(1 + ω²b1²/(1 − ω²b2)²) reduces to (1 − ω²b2)² +
                // ω²b1², so gd = b1(1 + ω²b2)/((1 − ω²b2)² + ω²b1²). At low frequency gd tends to
                // b1; for example, b1 = 2e-4 s stores 200 after the 1e6 scaling.
                var gd = (double)Math.Abs(b1 * (1 + wSquaredB2) / (decimal)(Math.Pow((1.0 - (double)wSquaredB2), 2.0) *
                    (1.0 + wSquared * (Math.Pow((double)b1, 2.0) / Math.Pow((1.0 - (double)wSquaredB2), 2.0)))));
                resultDictionary.Add(step, 1e6 * gd);
                step = Math.Pow(10, 1 +
                                insertCounter * Settings.Default.SampleResolution);
                insertCounter++;
            } while (insertCounter <= numSamples);
            return resultDictionary;
        }
        #endregion
    }
}
