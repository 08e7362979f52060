/*
 * Holds and computes the part values of a two-pole multiple feedback highpass stage, built on the
 * lowpass multiple feedback parameters it inherits. Each highpass capacitor and resistor is
 * derived at a cutoff frequency from the base part with the matching index, so the base parts must
 * exist first. Each stored value is replaced by a standard value from the inherited series. The
 * transfer function and group delay then sweep a logarithmic frequency grid using only the
 * highpass parts.
 */
using System;
using System.Collections.Generic;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;

namespace FilterPro.BusinessLayer.FilterDesign.Highpass
{
    internal class HighpassTwoPoleMultipleFeedbackFilterParameters : LowpassTwoPoleMultipleFeedbackFilterParameters, IHighpassTwoPoleMultipleFeedback
    {
        #region private fields
        private Resistor _r1hp;
        private Resistor _r2hp;
        private Capacitor _c1hp;
        private Capacitor _c2hp;
        private Capacitor _c3hp;
        #endregion
        #region constructors
        public HighpassTwoPoleMultipleFeedbackFilterParameters()
        {
        }
        public HighpassTwoPoleMultipleFeedbackFilterParameters(FilterSpec fs, int stage, FilterResponse FR, StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol) : base(fs, stage, FR, resistorTol, capacitorTol)
        {
        }
        #endregion
        #region public properties
        /// <summary>
        /// Stores the given part, then replaces its capacitance with the standard value
        /// FindStandardValueGeneric picks from the inherited capacitor series _capacitorTol; C2hp
        /// and C3hp do the same.
        /// </summary>
        public Capacitor C1hp
        {
            get { return _c1hp; }
            set
            {
                _c1hp = value;
                _c1hp.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol);
            }
        }
        public Capacitor C2hp
        {
            get { return _c2hp; }
            set
            {
                _c2hp = value;

                _c2hp.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol);
            }
        }
        public Capacitor C3hp
        {
            get { return _c3hp; }
            set
            {
                _c3hp = value;
                _c3hp.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol);
            }
        }
        /// <summary>
        /// Same rule for resistors, using the inherited resistor series _resistorTol; R2hp follows
        /// it too.
        /// </summary>
        public Resistor R1hp
        {
            get { return _r1hp; }
            set
            {
                _r1hp = value;
                _r1hp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol);
            }
        }
        public Resistor R2hp
        {
            get { return _r2hp; }
            set
            {
                _r2hp = value; _r2hp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol);
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Uses C = 1 / (2π f R) with the base R1: at 1000 Hz and R1 = 10000 this gives about
        /// 1.59e-8 before the standard-value step. The new part is both stored and returned; C2hp
        /// and C3hp follow the same rule with R2 and R3.
        /// </summary>
        public Capacitor CalculateCapacitorC1hp(double cutoffFrequency)
        {
            return _c1hp = new Capacitor("C1", StandardElementValue.FindStandardValueGeneric((1/(2*Math.PI*cutoffFrequency * R1.Resistance)),_capacitorTol));
        }
        public Capacitor CalculateCapacitorC2hp(double cutoffFrequency)
        {
            return _c2hp = new Capacitor("C2", StandardElementValue.FindStandardValueGeneric(1 / (2 * Math.PI * cutoffFrequency * R2.Resistance), _capacitorTol));
        }

        public Capacitor CalculateCapacitorC3hp(double cutoffFrequency)
        {
            return _c3hp = new Capacitor("C3", StandardElementValue.FindStandardValueGeneric(1 / (2 * Math.PI * cutoffFrequency * R3.Resistance), _capacitorTol));
        }
        /// <summary>
        /// Applies R = 1 / (2π f C) with the base C1, and with C2 for R2hp, then picks from the
        /// resistor series.
        /// </summary>
        public Resistor CalculateResistorR1hp(double cutoffFrequency)
        {
            return _r1hp = new Resistor("R1", StandardElementValue.FindStandardValueGeneric(1 / (2 * Math.PI * cutoffFrequency * C1.Capacitance), _resistorTol));
        }
        public Resistor CalculateResistorR2hp(double cutoffFrequency)
        {
            return _r2hp = new Resistor("R2", StandardElementValue.FindStandardValueGeneric(1 / (2 * Math.PI * cutoffFrequency * C2.Capacitance), _resistorTol));
        }
        #endregion
        #region Transfer and Group Delay

        /// <summary>
        /// Evaluates H(s) = −(C1/C2) / (1 + (C1 + C2 + C3) / (s R1 C2 C3) + 1 / (s² R1 R2 C2 C3))
        /// at s = j2πf with the highpass parts, which must all be set first. Frequency only picks
        /// the sample count, depending on which side of ThresholdFrequency it lies.
        /// </summary>
        public override IDictionary<double, Complex> CalculateTransferFunction(double Gain, double Frequency)
        {
            var transferFunction = new Dictionary<double, Complex>();
            double hz = FilterPro.Common.Properties.Settings.Default.StartFrequency;
            int i = 0;
            int upto = Frequency < FilterPro.Common.Properties.Settings.Default.ThresholdFrequency ? FilterPro.Common.Properties.Settings.Default.NumSamplesBelowThresholdFrequency : FilterPro.Common.Properties.Settings.Default.NumSamplesAboveThresholdFrequency;
            do
            {
                Complex s = (2 * Math.PI * Complex.I * hz);
                transferFunction.Add(hz, -((_c1hp.Capacitance / _c2hp.Capacitance) / (1 + ((1 / (s * _r1hp.Resistance)) * (_c1hp.Capacitance + _c2hp.Capacitance + _c3hp.Capacitance) / (_c2hp.Capacitance * _c3hp.Capacitance)) + (1 / (Complex.Pow(s, 2) * _r1hp.Resistance * _r2hp.Resistance * _c2hp.Capacitance * _c3hp.Capacitance)))));
                // The first point is StartFrequency; the next ones are 10^(1 + i·SampleResolution)
                // from i = 0, that is 10 Hz, then 10^(1 + r). For an upto of N the loop adds N + 1
                // points, the last at 10^(1 + (N − 1)·r).
                hz = Math.Pow(10, 1 + (i * FilterPro.Common.Properties.Settings.Default.SampleResolution));
                i++;
            } while (i <= upto);

            return transferFunction;
        }
        public override IDictionary<double, double> CalculateGroupDelay(double Gain, double Frequency)
        {
            var groupDelay = new Dictionary<double, double>();
            double hz = FilterPro.Common.Properties.Settings.Default.StartFrequency;
            int i = 0;
            int upto = Frequency < FilterPro.Common.Properties.Settings.Default.ThresholdFrequency ? FilterPro.Common.Properties.Settings.Default.NumSamplesBelowThresholdFrequency : FilterPro.Common.Properties.Settings.Default.NumSamplesAboveThresholdFrequency;
            do
            {
                // t is ω² = (2πf)². The delay expression g is in seconds when parts are in ohms
                // and farads, and multiplying by 10^6 stores microseconds. The grid matches the
                // one in CalculateTransferFunction.
                double t = Math.Pow(2 * Math.PI * hz, 2);
                double g = _r2hp.Resistance * (_c1hp.Capacitance + _c2hp.Capacitance + _c3hp.Capacitance) * (1 + t * _r1hp.Resistance * _r2hp.Resistance * _c2hp.Capacitance * _c3hp.Capacitance) / (Math.Pow(1 - t * _r1hp.Resistance * _r2hp.Resistance * _c2hp.Capacitance * _c3hp.Capacitance, 2) + t * _r2hp.Resistance * _r2hp.Resistance * Math.Pow((_c1hp.Capacitance + _c2hp.Capacitance + _c3hp.Capacitance), 2));
                groupDelay.Add(hz, 1000000 * g);
                hz = Math.Pow(10, 1 + (i * FilterPro.Common.Properties.Settings.Default.SampleResolution));
                i++;
            } while (i <= upto);

            return groupDelay;
        }
        #endregion
    }
}
