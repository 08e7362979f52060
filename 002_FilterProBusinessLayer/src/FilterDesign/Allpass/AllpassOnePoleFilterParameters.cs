/*
 * Sizes the resistors and capacitor of a one-pole allpass stage and samples its frequency
 * response. The constructor scales the pole value inherited from the lowpass base by dsf. The
 * components are then solved in pairs: R1 and C1 are tied by R1·C1 ≈ 1/αo′, and R2 and R3 by R2 =
 * R3·gain. Whichever member of a pair is calculated first fixes the other. Both sweeps read the
 * stored _r1 and _c1 fields, so both must be calculated before either sweep runs.
 */
using System.Collections.Generic;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using System;
using FilterPro.Common.Mathematics;
using FilterPro.Common.Properties;

namespace FilterPro.BusinessLayer.FilterDesign.Allpass
{
    /// <summary>
    /// Represents a 1 pole allpass filter
    /// </summary>
    public class AllpassOnePoleFilterParameters : LowpassOnePoleFilterParameters
    {
        //Allpass filter element values        
        /// <summary>
        /// Real part of pole, after transformation
        /// </summary>        
        private readonly double _αo_prime;
        private readonly double _DSF;

        /// <summary>
        /// The base class is always built with the Bessel response, whatever the caller intends.
        /// </summary>
        public AllpassOnePoleFilterParameters(FilterSpec fs, int stage, double dsf, StandardValuePrefferedValueSeries resistorTol,
            StandardValuePrefferedValueSeries capacitorTol) : base(fs, stage, FilterResponse.Bessel, resistorTol, capacitorTol)
        {
            _DSF = dsf;
            // The transformed pole is the base's _α times dsf; for example, _α = 0.8 and dsf =
            // 1.25 give αo′ = 1.0. It is fixed here, so every later R1/C1 calculation uses this
            // one value.
            _αo_prime = _α*dsf;
        }

        /// <summary>
        /// Calculates Resistor 1
        /// </summary>        
        public override Resistor CalculateResistorR1(double gain, double cutoffFrequency)
        {
            // C1 is needed in the formula below, so it is calculated first if missing. It comes
            // from an existing _r1 if one is set, and otherwise from the seed capacitance.
            if (_c1 == null)
            {
                _c1 = CalculateCapacitorC1(gain, cutoffFrequency);
            }
            // R1 = 1/(αo′·C1), rounded to the closest resistor-series value. Example: αo′ = 1000
            // and C1 = 10 nF give 1/(1000·1e-8) = 100 000 Ω. The result is also stored in _r1, so
            // a later C1 calculation derives from it.
            return _r1 = new Resistor("R1",
                    StandardElementValue.
                    FindStandardValueGeneric(1.0/(_αo_prime*_c1.Capacitance),
                    _resistorTol, StandardValueOptions.Closest));
        }        
        /// <summary>
        /// Calculates Capacitor 1
        /// </summary>        
        public override Capacitor CalculateCapacitorC1(double gain, double cutoffFrequency)
        {
            // With R1 known, C1 mirrors the R1 formula, so the product R1·C1 stays the same
            // whichever is calculated first, apart from standard-value rounding.
            if (_r1 != null)
            {
                return  _c1 = new Capacitor("C1", StandardElementValue.FindStandardValueGeneric(1.0/(_αo_prime*_r1.Resistance),
                            _capacitorTol, StandardValueOptions.Closest));
            }
            // Without R1, the capacitor is seeded from the cutoff frequency and rounded to the
            // capacitor series; R1 is later fitted to it.
            return _c1 = new Capacitor("C1", StandardElementValue.FindStandardValueGeneric(SeedCapacitance.GetSeedCapacitance(cutoffFrequency),
                            _capacitorTol, StandardValueOptions.Closest));
        }
        public override Resistor CalculateResistorR2(double gain, double cutoffFrequency)
        {
            // R2 is scaled from R3, so R3 is calculated first when missing.
            if (_r3 == null)
            {
                _r3 = CalculateResistorR3(gain);
            }
            // R2 = R3·gain before rounding; with the default R3 of 10 kΩ and gain 2, the target is
            // 20 kΩ.
            return _r2 = new Resistor("R2", StandardElementValue.FindStandardValueGeneric(_r3.Resistance*gain,
                    _resistorTol, StandardValueOptions.Closest));
        }
        public override Resistor CalculateResistorR3(double gain)
        {
            // Once R2 exists, R3 is back-derived as R2/gain; a gain of zero makes the target
            // infinite before it reaches the lookup.
            if (_r2 != null)
            {
                return _r3 = new Resistor("R3", StandardElementValue.
                    FindStandardValueGeneric(_r2.Resistance / gain, _resistorTol, StandardValueOptions.Closest));
            }
            // The 10 kΩ default is used as given, without rounding to the resistor series.
            return _r3 = new Resistor("R3", 10000);
        }
        public override IDictionary<double, Complex> CalculateTransferFunction(double gain, double frequency)
        {
            var resultDictionary = new Dictionary<double, Complex>();
            // Frequency grid shared with CalculateGroupDelay. The first key is StartFrequency;
            // after the k-th sample (k from 0), the next key is 10^(1 + k·SampleResolution), so
            // the second key is 10. Dictionary.Add throws on a repeated key, so StartFrequency
            // must differ from every grid point.
            var step = Settings.Default.StartFrequency;
            var insertCounter = 0;
            // The frequency argument only picks the sample count. The do-while adds numSamples + 1
            // points, so numSamples = 0 still yields the StartFrequency point.
            var numSamples = frequency < Settings.Default.ThresholdFrequency
                                 ? Settings.Default.NumSamplesBelowThresholdFrequency
                                 : Settings.Default.NumSamplesAboveThresholdFrequency;
            do
            {
                var ss = 2.0 * Math.PI * Complex.I * step;
                // H(s) = gain·(1 − sRC)/(1 + sRC) has magnitude |gain| at every frequency, while
                // the phase turns from 0 toward −180°. Where 2πf·RC = 1, (1 − j)/(1 + j) = −j, so
                // H = −j·gain.
                resultDictionary.Add(step, gain * (1.0 - ss * _c1.Capacitance * _r1.Resistance) /
                    (1.0 + ss * _c1.Capacitance * _r1.Resistance));
                step = Math.Pow(10, 1 + insertCounter * Settings.Default.SampleResolution);
                insertCounter++;
            } while (insertCounter <= numSamples);
            return resultDictionary;
        }

        public override IDictionary<double, double> CalculateGroupDelay(double gain, double frequency)
        {
            var resultDictionary = new Dictionary<double, double>();
            var step = Settings.Default.StartFrequency;
            var insertCounter = 0;
            var numSamples = frequency < Settings.Default.ThresholdFrequency
                                 ? Settings.Default.NumSamplesBelowThresholdFrequency
                                 : Settings.Default.NumSamplesAboveThresholdFrequency;
            do
            {
                // Group delay 2RC/(1 + (2πf·RC)²), scaled by 1e6 to microseconds. Example: RC =
                // 100 µs gives 200 at low frequency and 100 where 2πf·RC = 1.
                resultDictionary.Add(step, 1e6 * Math.Abs((2.0 * _r1.Resistance * _c1.Capacitance) /
                    (1 + Math.Pow(2.0 * Math.PI * step * _r1.Resistance * _c1.Capacitance, 2.0))));                
                step = Math.Pow(10, 1 + insertCounter * Settings.Default.SampleResolution);
                insertCounter++;
            } while (insertCounter <= numSamples);
            return resultDictionary;
        }
    }
}
