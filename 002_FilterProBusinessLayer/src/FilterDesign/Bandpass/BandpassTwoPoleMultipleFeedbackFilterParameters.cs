/*
 * Computes component values and frequency responses for one two-pole bandpass stage of a
 * three-resistor, two-capacitor multiple-feedback circuit. It reuses the lowpass multiple-feedback
 * base for the prototype pole (α, β) and the preferred value series. A constructor feeds the pole,
 * the bandpass Q (center frequency over bandwidth) and the stage gain into a bandpass transform.
 * SetCalculationParameters then copies the transformed frequency, Q and gain for the selected
 * section into _fr, _Qr and _Ar and clears the resistors. The Calculate methods read whichever
 * shared element fields are already set, so the order of calls decides the results. The transfer
 * function and group delay read all five elements, so each must be set first.
 */
using System.Collections.Generic;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;
using FilterPro.Common.Properties;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.BusinessLayer.Exceptions;
using System;
using FilterPro.BusinessLayer.FilterDesign;

namespace FilterPro.BusinessLayer.FilterDesign.Bandpass
{
    /// <summary>
    /// Definition of the bandpass filter two pole 
    /// Multiple Feedback (MFB) parameter class.
    /// Extends the <c>LowpassTwoPoleMultipleFeedbackFilterParameters</c> class
    /// and implements the <c>IBandpassTwoPole</c> interface.
    /// </summary>
    internal class BandpassTwoPoleMultipleFeedbackFilterParameters :
        LowpassTwoPoleMultipleFeedbackFilterParameters, IBandpassTwoPole
    {
        #region Fields

        /// <summary>
        /// Element fields shared by the setters and the Calculate methods; a null resistor means it
        /// is still to be derived, and SetCalculationParameters resets all three to null.
        /// </summary>
        protected Resistor _r1bp;
        protected Resistor _r2bp;
        protected Resistor _r3bp;

        /// <summary>
        /// Capacitors are not cleared by SetCalculationParameters, so a value set or computed
        /// earlier survives a change of CalcType.
        /// </summary>
        protected Capacitor _c1bp;
        protected Capacitor _c2bp;

        /// <summary>
        /// Target frequency, Q and gain of this section after the bandpass transform, copied from
        /// it by SetCalculationParameters; every element formula reads them.
        /// </summary>
        private double _fr;
        private double _Qr;
        private double _Ar;
        /// <summary>
        /// Gain handed to the transform before it runs; later writes through the Ao property do not
        /// re-run the transform.
        /// </summary>
        private double _Ao;
        /// <summary>
        /// Selects which transformed section (Real, Complex or ComplexConj) supplies _fr, _Qr and
        /// _Ar.
        /// </summary>
        private CalculationType _calcType;

        private IBandpassTransform _bandpassTransform;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// Responsible for building the object for the current stage.
        /// </summary>
        /// <param name="Qenhancement">Boolean defining if Q-enhancement is to be implemented.</param>
        /// <param name="FR">Definition of the filter response type for this filter.</param>
        /// <param name="stage">Integer defining the stage number of the filter instance.</param>
        public BandpassTwoPoleMultipleFeedbackFilterParameters(FilterSpec filterSpec,
                                                           int stage,
                                                           FilterResponse FR,
                                                           bool Qenhancement,
                                                           StandardValuePrefferedValueSeries resistorTol,
                                                           StandardValuePrefferedValueSeries capacitorTol)
            : base(filterSpec, stage, FR, resistorTol, capacitorTol)
        {

            // Qbp is center frequency over passband bandwidth, e.g. 1000 Hz over 100 Hz gives 10;
            // α and β are the prototype pole values held by the base class.
            _bandpassTransform = new BandpassTransform() { α = _α, β = _β, Qbp = filterSpec.CenterFrequency / filterSpec.PassbandBandwidth };
            // With Q-enhancement the stage gain is forced to 1; otherwise a gain above 1 is split
            // evenly over the poles as an nth root, e.g. gain 4 with 2 poles gives 4^(1/2) = 2,
            // and a gain of 1 or less is used unchanged.
            if (Qenhancement)
            {
                _Ao = 1.0D;
            }
            else if (filterSpec.Gain > 1.0D)
            {
                _Ao = Math.Pow(filterSpec.Gain, 1.0D / filterSpec.NumberOfPoles);
            }
            else
            {
                _Ao = filterSpec.Gain;
            }
            
            _bandpassTransform.fo = filterSpec.CenterFrequency;
            _bandpassTransform.Ao = _Ao;
            // A zero imaginary part means a real prototype pole and takes the real-pole transform;
            // any other β takes the complex transform and starts on the Complex section.
            if (_β == 0)
            {
                _bandpassTransform.TransformRealPole();
                _calcType = CalculationType.Real;
            }
            else
            {
                _bandpassTransform.TransformComplexPole();
                _calcType = CalculationType.Complex;
            }

            // Must run after the transform so its outputs exist; it throws
            // GainBandwidthTooHighException when the chosen section cannot be built.
            SetCalculationParameters();            
        }

        /// <summary>
        /// Constructor.
        /// Responsible for building the object for the current stage.
        /// </summary>
        /// <param name="Qenhancement">Boolean defining if Q-enhancement is to be implemented.</param>
        /// <param name="FR">Definition of the filter response type for this filter.</param>
        /// <param name="stage">Integer defining the stage number of the filter instance.</param>        
        public BandpassTwoPoleMultipleFeedbackFilterParameters(FilterSpec filterSpec, 
                                                           int stage, 
                                                           FilterResponse FR,
                                                           bool Qenhancement,                                                          
                                                           double Ao,
                                                           CalculationType calcType,
                                                           StandardValuePrefferedValueSeries resistorTol,
                                                           StandardValuePrefferedValueSeries capacitorTol)
            : base(filterSpec, stage, FR, resistorTol, capacitorTol)
        {
            // The caller chooses gain and section directly, so no root of the spec gain is taken
            // here, and ComplexConj can be requested to get the second section of a complex pair.
            _Ao = Ao;
            _calcType = calcType;

            _bandpassTransform = new BandpassTransform() { α = _α, β = _β, Qbp = filterSpec.CenterFrequency / filterSpec.PassbandBandwidth };
            // Q-enhancement still overrides the supplied gain with 1.
            if (Qenhancement)
            {
                _Ao = 1.0D;
            }
            _bandpassTransform.fo = filterSpec.CenterFrequency;
            _bandpassTransform.Ao = _Ao;
            // Complex and ComplexConj both run the complex-pole transform;
            // SetCalculationParameters then picks the a or b outputs.
            if (_calcType == CalculationType.Real)
            {
                _bandpassTransform.TransformRealPole();
            }
            else
            {
                _bandpassTransform.TransformComplexPole();
            }
            
            SetCalculationParameters();
        }

        #endregion 

        #region IBandpassTwoPole Implementation

        public Capacitor C1bp
        {
            get
            {
                return _c1bp;                
            }
            set
            {                
                // The element is stored and its capacitance replaced by the closest value in the
                // capacitor series, so later formulas use the snapped value.
                _c1bp = value;
                _c1bp.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol, 
                                                                                  StandardValueOptions.Closest);
            }
        }
        public Capacitor C2bp
        {
            get
            {
                return _c2bp;  
            }
            set
            {
                _c2bp = value;
                _c2bp.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol,
                                                                                  StandardValueOptions.Closest);
            }
        }

        public Resistor R1bp
        {
            get
            {
                return _r1bp;
            }
            set
            {
                // Resistors are snapped to the closest value in the resistor series in the same
                // way.
                _r1bp = value;
                _r1bp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol,
                                                                                 StandardValueOptions.Closest);
            }
        }
        public Resistor R2bp
        {
            get
            {
                return _r2bp;
            }
            set
            {
                _r2bp = value;
                _r2bp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol,
                                                                                 StandardValueOptions.Closest); 
            }
        }
        public Resistor R3bp
        {
            get
            {
                return _r3bp;
            }
            set
            {
                _r3bp = value;
                _r3bp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol,
                                                                                 StandardValueOptions.Closest);
            }
        }
        /// <summary>
        /// This topology has only R1 to R3, so the R4 and R5 members throw NotSupportedException.
        /// </summary>
        public Resistor CalculateResistorR4bp()
        {
            throw new System.NotSupportedException();
        }
        public Resistor CalculateResistorR5bp()
        {
            throw new System.NotSupportedException();
        }

        public CalculationType CalcType
        {
            get
            {
                return _calcType;
            }
            set
            {
                // Changing the section reloads _fr, _Qr and _Ar and clears all three resistors, so
                // they must be recalculated afterwards; it can also throw
                // GainBandwidthTooHighException.
                _calcType = value;
                SetCalculationParameters();
            }
        }
        /// <summary>
        /// Direct writes to Qr, Ar or fr change later element formulas but skip the 2Qr² − Ar check
        /// made in SetCalculationParameters.
        /// </summary>
        public double Qr
        {
            get
            {
                return _Qr;
            }
            set
            {
                _Qr = value;
            }
        }
        public double Ao
        {
            get
            {
                return _Ao;
            }
            set
            {
                _Ao = value;
            }
        }
        public double Ar
        {
            get
            {
                return _Ar;
            }
            set
            {
                _Ar = value;
            }
        }
        public double fr
        {
            get
            {
                return _fr;
            }
            set
            {
                _fr = value;
            }
        }
        /// <summary>
        /// Priority: copy an existing C2 (equal capacitors), else derive Qr / (π·fr·R2), else seed
        /// from the center frequency; each result is snapped and stored in _c1bp. Example: Qr 5, fr
        /// 1000 Hz, R2 159 kΩ gives about 10 nF.
        /// </summary>
        public Capacitor CalculateCapacitorC1bp(double centerFrequency)
        {
            if (_c2bp != null)
            {
                return _c1bp = new Capacitor("C1", _c2bp.Capacitance);
            }
            else if (_r2bp != null)
            {
                return _c1bp = new Capacitor("C1", StandardElementValue.FindStandardValueGeneric(_Qr / (Math.PI * _fr * _r2bp.Resistance),
                                              _capacitorTol, StandardValueOptions.Closest));
            }
            return _c1bp = new Capacitor("C1", StandardElementValue.FindStandardValueGeneric(SeedCapacitance.GetSeedCapacitance(centerFrequency),
                                          _capacitorTol, StandardValueOptions.Closest));
        }

        /// <summary>
        /// Mirrors CalculateCapacitorC1bp with C1 and C2 swapped, so whichever capacitor is
        /// computed second copies the first.
        /// </summary>
        public Capacitor CalculateCapacitorC2bp(double centerFrequency)
        {
            if (_c1bp != null)
            {
                return _c2bp = new Capacitor("C2", _c1bp.Capacitance);
            }
            else if (_r2bp != null)
            {
                return _c2bp = new Capacitor("C2", StandardElementValue.FindStandardValueGeneric(_Qr / (Math.PI * _fr * _r2bp.Resistance),
                                              _capacitorTol, StandardValueOptions.Closest));
            }
            return _c2bp = new Capacitor("C2", StandardElementValue.FindStandardValueGeneric(SeedCapacitance.GetSeedCapacitance(centerFrequency),
                                          _capacitorTol, StandardValueOptions.Closest));
        }
        
        /// <summary>
        /// With R3 known, R1 = R3·(2Qr² − Ar)/Ar, e.g. R3 1.66 kΩ, Qr 5, Ar 2 gives 1.66k·48/2 ≈
        /// 39.8 kΩ; otherwise R2 is computed if missing and R1 = R2/(2·Ar).
        /// </summary>
        public Resistor CalculateResistorR1bp()
        {
            if (_r3bp != null)
            {
                return _r1bp = new Resistor("R1", StandardElementValue.FindStandardValueGeneric((_r3bp.Resistance * ((2.0D * Math.Pow(_Qr, 2.0D)) - _Ar)) / _Ar,
                                                _resistorTol, StandardValueOptions.Closest));
            }
            else if (_r2bp == null)
            {
                // The nested call stores R2 in _r2bp; with no R1 present it derives R2 from C1,
                // which must already be set.
                _r2bp = CalculateResistorR2bp();
            }
            return _r1bp = new Resistor("R1", StandardElementValue.FindStandardValueGeneric(_r2bp.Resistance / (2.0D * _Ar),
                                            _resistorTol, StandardValueOptions.Closest));
        }

        /// <summary>
        /// R2 = 2·Ar·R1 when R1 is known, else Qr / (π·fr·C1), which needs C1 set first. Example:
        /// Qr 5, fr 1000 Hz, C1 10 nF gives 5 / (π·1000·1e-8) ≈ 159 kΩ before snapping.
        /// </summary>
        public Resistor CalculateResistorR2bp()
        {
            if (_r1bp != null)
            {
                return _r2bp = new Resistor("R2", StandardElementValue.FindStandardValueGeneric((2.0D * _Ar) * _r1bp.Resistance,
                                                 _resistorTol, StandardValueOptions.Closest));
            }
            return _r2bp = new Resistor("R2", StandardElementValue.FindStandardValueGeneric(_Qr / (Math.PI * _fr * _c1bp.Capacitance),
                                                _resistorTol, StandardValueOptions.Closest));
        }

        /// <summary>
        /// R3 = R2 / 2 / (2Qr² − Ar), e.g. R2 159 kΩ, Qr 5, Ar 2 gives 79.6k / 48 ≈ 1.66 kΩ;
        /// SetCalculationParameters rejects a non-positive divisor.
        /// </summary>
        public Resistor CalculateResistorR3bp()
        {
            if (_r2bp == null)
            {
                _r2bp = CalculateResistorR2bp();
            }
            return _r3bp = new Resistor("R3", StandardElementValue.FindStandardValueGeneric(_r2bp.Resistance / 2.0D / ((2.0D * Math.Pow(_Qr, 2.0D)) - _Ar),
                                           _resistorTol, StandardValueOptions.Closest));
        }
        #endregion

        #region IFilterParameters Implementation

        /// <summary>
        /// Samples H = −jω·R2·C2 / ((jω)²·R1·R2·C2² + 2jω·R1·C1 + 1 + R1/R3) over a logarithmic
        /// frequency sweep, keyed by frequency in hertz.
        /// </summary>
        public override IDictionary<double, Complex> CalculateTransferFunction(double gain, double frequency)
        {
            IDictionary<double, Complex> transferFunctionList = new Dictionary<double, Complex>();

            double w = Settings.Default.StartFrequency;
            Complex j_w;

            // The sample count depends on whether the given frequency is below the threshold
            // setting; the <= bound yields count + 1 points.
            for (int i = 0; i <= (frequency < Settings.Default.ThresholdFrequency ?
                Settings.Default.NumSamplesBelowThresholdFrequency :
                Settings.Default.NumSamplesAboveThresholdFrequency);
                i++)
            {
                // ω is 2π·w with w in hertz; the leading minus in the numerator makes the response
                // inverting.
                j_w = ((2.0D * Complex.I) * System.Math.PI) * w;
                transferFunctionList.Add(w, -(j_w * _r2bp.Resistance * _c2bp.Capacitance) /
                    ((Complex.Pow(j_w, 2.0D) * _r1bp.Resistance * _r2bp.Resistance * Math.Pow(_c2bp.Capacitance, 2.0D))
                     + (2.0D * j_w * _r1bp.Resistance * _c1bp.Capacitance)
                     + (1.0D + (_r1bp.Resistance / _r3bp.Resistance))));
                // After the first point at StartFrequency, w becomes 10^(1 + i·SampleResolution),
                // so the second point is 10 Hz; e.g. resolution 0.01 puts 100 steps in each
                // decade.
                w = Math.Pow(10.0D, 1 + (i * Settings.Default.SampleResolution));
            }
            return transferFunctionList;
        }

        /// <summary>
        /// Uses the same sweep as CalculateTransferFunction and stores the delay magnitude scaled
        /// by 1e6, which turns seconds into microseconds when elements are in ohms and farads.
        /// </summary>
        public override IDictionary<double, double> CalculateGroupDelay(double gain, double frequency)
        {
            IDictionary<double, double> groupDelayList = new Dictionary<double, double>();

            double w = Settings.Default.StartFrequency;
            double w2;
            double w_2;

            for (int i = 0; i <= (frequency < Settings.Default.ThresholdFrequency ?
                Settings.Default.NumSamplesBelowThresholdFrequency :
                Settings.Default.NumSamplesAboveThresholdFrequency);
                i++)
            {
                w2 = Math.Pow((2.0D * System.Math.PI) * w, 2.0D);
                // num = 2·R1·C1·R3/(R1+R3) and denom = R1·R2·R3·C1·C2/(R1+R3); casting to Decimal
                // throws OverflowException beyond its range and rounds values below its 28 decimal
                // places.
                Decimal num = (Decimal)((2.0D * _r1bp.Resistance) * _c1bp.Capacitance * _r3bp.Resistance) / 
                    (Decimal)(_r1bp.Resistance + _r3bp.Resistance);
                Decimal denom = (Decimal)((_r1bp.Resistance * _r2bp.Resistance * _r3bp.Resistance) * _c1bp.Capacitance * _c2bp.Capacitance) /
                    (Decimal)(_r1bp.Resistance + _r3bp.Resistance);
                w_2 = (double)System.Math.Abs(num * (decimal)(1 + w2 * (double)denom) / (decimal)(System.Math.Pow(1 - w2 * (double)denom, 2.0D) *
                    (1 + w2 * (System.Math.Pow((double)num, 2.0D) / System.Math.Pow(1 - w2 * (double)denom, 2.0D)))));
                groupDelayList.Add(w, (1.0E+6 * w_2));
                w = Math.Pow(10.0D, 1 + (i * Settings.Default.SampleResolution));
            }
            return groupDelayList;
        }

        #endregion

        #region Utility Functions

        /// <summary>
        /// Copies the section chosen by _calcType out of the transform; the null check skips all of
        /// it while the transform is not yet built.
        /// </summary>
        private void SetCalculationParameters()
        {
            if (_bandpassTransform != null)
            {
                if (_calcType == CalculationType.Real)
                {
                    _fr = _bandpassTransform.fr;
                    _Qr = _bandpassTransform.Qr;
                    _Ar = _bandpassTransform.Ar;
                }
                else if (_calcType == CalculationType.Complex)
                {
                    _fr = _bandpassTransform.fra;
                    _Qr = _bandpassTransform.Qra;
                    _Ar = _bandpassTransform.Ara;
                }
                else if (_calcType == CalculationType.ComplexConj)
                {
                    _fr = _bandpassTransform.frb;
                    _Qr = _bandpassTransform.Qrb;
                    _Ar = _bandpassTransform.Arb;
                }
                // Resistors are cleared so the Calculate methods derive them from the new targets
                // instead of reusing values from another section.
                _r3bp = _r2bp = _r1bp = null;
                // The R1 and R3 formulas need 2Qr² − Ar > 0; e.g. Qr 1 with Ar 2 gives 0 and is
                // rejected.
                if (((2.0 * Math.Pow(_Qr, 2.0) - _Ar)) <= 0)
                {
                    throw new GainBandwidthTooHighException();
                }
            }
        }
        #endregion 


        /// <summary>
        /// Required by the interface but not available in this three-resistor circuit; any read or
        /// write throws.
        /// </summary>
        public FilterPro.Common.Resistor R4bp
        {
            get
            {
                throw new System.NotSupportedException();
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }       
        public FilterPro.Common.Resistor R5bp
        {
            get
            {
                throw new System.NotSupportedException();
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

    }
}
