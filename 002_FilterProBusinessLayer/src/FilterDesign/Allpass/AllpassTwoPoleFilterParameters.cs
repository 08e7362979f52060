/*
 * Works out the parts of a two-pole allpass stage built on the multiple-feedback lowpass
 * parameters, then samples the stage's response over frequency. The constructor fixes a scaled
 * pole frequency from the stage's α and β. The component methods fill each other in on demand: the
 * capacitors come from each other, from R2 or from a seed value; R1 and R2 come from each other
 * through 4q²; R3 and R4 are derived from R5, which falls back to 10 kΩ. The response methods read
 * the stored parts directly, so every part they use must be calculated first.
 */
using System;
using FilterPro.Common;
using FilterPro.Common.Mathematics;
using FilterPro.Common.Enumerations;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using System.Collections.Generic;

namespace FilterPro.BusinessLayer.FilterDesign.Allpass
{
    class AllpassTwoPoleFilterParameters :
            LowpassTwoPoleMultipleFeedbackFilterParameters
    {
        private Resistor _r4;
        private Resistor _r5;
        /// <summary>
        /// The pole magnitude √(α² + β²) times DSF, set once in the constructor; for example α =
        /// 0.5, β = 0.5 and DSF = 2 give about 1.414. The C1, C2 and R2 formulas divide by it.
        /// </summary>
        private double _w_r;
        private double _DSF;

        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        public AllpassTwoPoleFilterParameters(FilterSpec fs, int stage, double DSF,
            StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol) :
            base(fs, stage, FilterResponse.Butterworth, resistorTol, capacitorTol)
        {
            //DeNormalized frequency
            this._DSF = DSF;
            // The response passed to the base is fixed to Butterworth here, whatever the spec
            // holds.
            this._w_r = DSF * Math.Sqrt(_α * _α + _β * _β);
        }
        #endregion Constructors
        #region Properties

        public Resistor R4
        {
            get { return _r4; }
            set { _r4 = value; }
        }

        public Resistor R5
        {
            get { return _r5; }
            set { _r5 = value; }
        }

        #endregion Properties

        // Frequency_Normalized apr. = DSF * Abs(α, β)

        #region Abstract Methods

        public override Capacitor CalculateCapacitorC1(double gain, double cutoffFrequency)
        {
            //c1 = 2q/(w_r * r2)

            if (this._c2 != null)
            {
                // C1 copies C2 when C2 exists, and C2 copies C1 in the mirror method, so the pair
                // stays equal; the transfer function depends on this because it uses C1² for the
                // C1·C2 product.
                return this._c1 = new Capacitor("C1", this._c2.Capacitance);
            }
            else if (this._r2 != null)
            {
                // Example: q = 0.5, _w_r = 1000 and R2 = 10 kΩ give 2·0.5/(1000·10⁴) = 100 nF,
                // which is then rounded up to the next value in the capacitor series.
                return this._c1 = new Capacitor("C1", StandardElementValue.FindStandardValueGeneric(
                    2.0 * _q / (this._w_r * this._r2.Resistance), this._capacitorTol, StandardValueOptions.Next));
            }
            else
            {
                // With neither C2 nor R2 known, a seed capacitance for the cutoff frequency,
                // rounded up, starts the chain of dependent values.
                return this._c1 = new Capacitor("C1", StandardElementValue.FindStandardValueGeneric(
                      SeedCapacitance.GetSeedCapacitance(cutoffFrequency), this._capacitorTol, StandardValueOptions.Next));
            }
        }

        public override Capacitor CalculateCapacitorC2(double cutoffFrequency)
        {
            //c2 = 2q/(w_r * r2)

            if (this._c1 != null)
            {
                // Same three-way choice as for C1, so whichever capacitor is calculated second
                // matches the first.
                return this._c2 = new Capacitor("C2", this._c1.Capacitance);
            }
            else if (this._r2 != null)
            {
                return this._c2 = new Capacitor("C2", StandardElementValue.FindStandardValueGeneric(
                    2.0 * _q / (this._w_r * this._r2.Resistance), this._capacitorTol, StandardValueOptions.Next));
            }
            else
            {
                return this._c2 = new Capacitor("C2", StandardElementValue.FindStandardValueGeneric(
                     SeedCapacitance.GetSeedCapacitance(cutoffFrequency), this._capacitorTol, StandardValueOptions.Next));
            }
        }

        public override Resistor CalculateResistorR1(double gain, double cutoffFrequency)
        {
            // If R2 is missing it is calculated first, which needs C1, C2 or R1 to be set already.
            if (this._r2 == null)
            {
                this.CalculateResistorR2(gain, cutoffFrequency);
            }
            // With R1 = R2/(4q²), the numerator's s term 2R1 − R2/q² becomes −2R1, the negative of
            // the denominator's 2R1, so the magnitude stays flat before rounding. Example: q = 0.5
            // and R2 = 10 kΩ give R1 = 10 kΩ.
            return this._r1 = new Resistor("R1", StandardElementValue.FindStandardValueGeneric(
                this._r2.Resistance / (4.0 * Math.Pow(_q, 2.0)), this._resistorTol, StandardValueOptions.Next));
        }

        public override Resistor CalculateResistorR2(double gain, double cutoffFrequency)
        {

            // C1 is preferred over C2. The last branch inverts the R1 rule and reads R1, so when
            // neither capacitor is set R1 must already hold a value.
            if (_c1 != null)
            {
                return this._r2 = new Resistor("R2", StandardElementValue.FindStandardValueGeneric(
                    2.0 * _q / (this._w_r * this._c1.Capacitance), this._resistorTol, StandardValueOptions.Next));
            }
            else if (_c2 != null)
            {

                return this._r2 = new Resistor("R2", StandardElementValue.FindStandardValueGeneric(
                         2.0 * _q / (this._w_r * this._c2.Capacitance), this._resistorTol, StandardValueOptions.Next));
            }
            else
            {
                return this._r2 = new Resistor("R2", StandardElementValue.FindStandardValueGeneric(
                       4.0 * Math.Pow(_q, 2.0) * this._r1.Resistance, this._resistorTol, StandardValueOptions.Next));
            }

        }

        public override Resistor CalculateResistorR3(double Gain, double cutoffFrequency)
        {
            // The R5 call stores _r5 itself. R3 = q²·R5, so q = 2 and R5 = 10 kΩ give 40 kΩ before
            // rounding up.
            if (this._r5 == null)
            {
                this.CalculateResistorR5(Gain);
            }
            return this._r3 = new Resistor("R3", StandardElementValue.FindStandardValueGeneric(
                this._r5.Resistance * Math.Pow(_q, 2.0), this._resistorTol, StandardValueOptions.Next));
        }

        public Resistor CalculateResistorR4(double Gain)
        {
            //R4 = A * R5
            if (this._r5 == null)
            {
                // R4 = Gain·R5 sets the gain; with Gain = 2 and the 10 kΩ fallback for R5, R4 is
                // 20 kΩ.
                this._r5 = this.CalculateResistorR5(Gain);
            }

            return this._r4 = new Resistor("R4", StandardElementValue.FindStandardValueGeneric(
                this._r5.Resistance * Gain, this._resistorTol, StandardValueOptions.Next));
        }

        public Resistor CalculateResistorR5(double Gain)
        {
            //R5 = R4 / A

            if (this._r4 != null)
            {
                // R4 takes precedence over R3.
                return this._r5 = new Resistor("R5", StandardElementValue.FindStandardValueGeneric(
                    this._r4.Resistance / Gain, this._resistorTol, StandardValueOptions.Next));
            }
            else if (this._r3 != null)
            {
                return this._r5 = new Resistor("R5", StandardElementValue.FindStandardValueGeneric(
                    this._r3.Resistance / Math.Pow(_q, 2.0), this._resistorTol, StandardValueOptions.Next));
            }
            else
            {
                // This fixed value is used as it is, without snapping it to the resistor series.
                return this._r5 = new Resistor("R5", 1e4);
            }
        }

        #endregion Abstract Methods

        #region Response Methods

        public override IDictionary<double, Complex> CalculateTransferFunction(double Gain, double Frequency)
        {


            IDictionary<double, Complex> transferfunction = new Dictionary<double, Complex>();

            // The first sample uses StartFrequency. Later keys are 10^(1 + i·SampleResolution) for
            // i = 0 … cnt − 1, so cnt + 1 points are added; resolution 0.01 and cnt 3 give
            // StartFrequency, 10, 10.23 and 10.47.
            double jwf = FilterPro.Common.Properties.Settings.Default.StartFrequency;
            int i = 0;
            // The cutoff frequency only decides which of the two configured sample counts is used.
            int cnt = Frequency < FilterPro.Common.Properties.Settings.Default.ThresholdFrequency ? FilterPro.Common.Properties.Settings.Default.NumSamplesBelowThresholdFrequency : FilterPro.Common.Properties.Settings.Default.NumSamplesAboveThresholdFrequency; // get sample count
            do
            {
                Complex wft = 2 * Math.PI * Complex.I * jwf;
                // This computes −Gain·(1 + s(2R1 − R2/q²)C1 + s²R1R2C1²)/(1 + 2sR1C1 + s²R1R2C1²)
                // with s = j2πf.
                transferfunction.Add(jwf,
                    (-Gain * (1.0 + (wft) * ((2.0 * this._r1.Resistance) - (1.0 / Math.Pow(_q, 2.0) * this._r2.Resistance)) *
                    this._c1.Capacitance + Complex.Pow(wft, 2.0) * this._r1.Resistance * this._r2.Resistance *
                    Math.Pow(this._c1.Capacitance, 2.0)) /
                    (1.0 + (2.0 * wft * this._r1.Resistance * this._c1.Capacitance) + Complex.Pow(wft, 2.0) * this._r1.Resistance * this._r2.Resistance *
                    Math.Pow(this._c1.Capacitance, 2.0))));

                jwf = Math.Pow(10.0, 1 + (i * FilterPro.Common.Properties.Settings.Default.SampleResolution));
                ++i;
            } while (i <= cnt);
            return transferfunction;
        }


        public override IDictionary<double, double> CalculateGroupDelay(double Gain, double Frequency)
        {


            IDictionary<double, double> groupdelay = new Dictionary<double, double>();

            double jwf = FilterPro.Common.Properties.Settings.Default.StartFrequency;
            int i = 0;
            int cnt = Frequency < FilterPro.Common.Properties.Settings.Default.ThresholdFrequency ? FilterPro.Common.Properties.Settings.Default.NumSamplesBelowThresholdFrequency : FilterPro.Common.Properties.Settings.Default.NumSamplesAboveThresholdFrequency; // get sample count

            // N is the numerator's s coefficient. When R3 = q²·R5, the term R5·R2/R3 reduces to
            // R2/q², as in the transfer function. M and L are the denominator's s and s²
            // coefficients, and L uses C1·C2.
            double N = ((2.0 * _r1.Resistance) -
                    (_r5.Resistance * _r2.Resistance / _r3.Resistance)) * _c1.Capacitance;
            double M = 2.0 * _r1.Resistance * _c1.Capacitance;
            double L = _r1.Resistance * _r2.Resistance * _c1.Capacitance * _c2.Capacitance;
            do
            {
                double w_squared = Math.Pow(2.0 * Math.PI * jwf, 2.0);

                // Each phase slope has the form k(1 + ω²L)/((1 − ω²L)² + ω²k²). The delay is the
                // denominator's slope (k = M) minus the numerator's (k = N); its absolute value is
                // scaled by 1e6, which gives microseconds when the values are in ohms and farads.
                groupdelay.Add(jwf, 1.0e6 * Math.Abs(
                                       (M * (1.0 + w_squared * L)) / (Math.Pow(1.0 - w_squared * L, 2.0) *
                                       (1.0 + w_squared * (Math.Pow(M, 2.0) / Math.Pow(1.0 - w_squared * L, 2.0)))) -
                    (N * (1.0 + w_squared * L)) / (Math.Pow(1.0 - w_squared * L, 2.0) *
                    (1.0 + w_squared * (Math.Pow(N, 2.0) / Math.Pow(1.0 - w_squared * L, 2.0))))));

                jwf = Math.Pow(10.0, 1 + (i * FilterPro.Common.Properties.Settings.Default.SampleResolution));
                ++i;
            } while (i <= cnt);
            return groupdelay;
        }

        #endregion Response Methods
    }
}
