/*
 * Works out the parts of a Sallen-Key two-pole lowpass stage and samples its response. The
 * constructor loads the coefficients a, b, q, k, α and β for the chosen response, order, stage and
 * ripple. One capacitor is derived from the other or from a resistor. R1 and R2 are then the two
 * roots of a quadratic that depends on both capacitors, and R3 and R4 split the gain as R4/R3 = G
 * − 1. The transfer function and group delay read R1, R2, C1 and C2, so those must be calculated
 * or set beforehand.
 */
using System;
using System.Collections.Generic;
using FilterPro.Common;
using FilterPro.BusinessLayer.FilterResponses;
using FilterPro.Common.Mathematics;
using FilterPro.Common.Properties;
using FilterPro.Common.Enumerations;
using LS = FilterPro.Common.Properties.Settings;

namespace FilterPro.BusinessLayer.FilterDesign.Lowpass
{
    class LowpassTwoPoleSallenKeyFilterParameters :
        LowpassOnePoleFilterParameters,     // base class for single pole op amps
        ILowpassTwoPoleSallenKey            // Interface - properties
    {
                    //Vo            1
        // Voltage Transfer Function ===   -------------------------
        //                              1 + sCαb + (sCαa)R + s^2CαbCαa(R^2)

        private Resistor _r4;
        private Capacitor _c2;

        #region Constructors
        public LowpassTwoPoleSallenKeyFilterParameters()
        { }

        #region New Constructor
        public LowpassTwoPoleSallenKeyFilterParameters(FilterSpec fs, int stage, FilterResponse FR,
            StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol)
        {
            _order = fs.NumberOfPoles;
            _stage = stage;
            _fresp = FR;
            this.FilterSpec = fs;
            this._resistorTol = resistorTol;
            this._capacitorTol = capacitorTol;
            // The coefficients are looked up from the response, the total pole count, the stage
            // and the passband ripple. Every component formula below reads a and b.
            this.CoefficientParameters = GetFilterCoefficients.GetCoefficientsByResponse(this._fresp, this._order, _stage,
                fs.PassbandRipple);
            this._a = this.CoefficientParameters.a;
            this._b = this.CoefficientParameters.b;
            this._q = this.CoefficientParameters.q;
            this._k = this.CoefficientParameters.k;
            this._α = this.CoefficientParameters.α;
            this._β = this.CoefficientParameters.β;

        }
        #endregion

        #endregion

        #region properties

        public Capacitor C2
        {
            get { return this._c2; }
            set
            {
              this._c2 = value;

              // A null value clears C2 without any rounding. Otherwise the stored capacitance is
              // rounded up to the next value in the capacitor series.
              if (value != null)
              {
                _c2.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, this._capacitorTol, StandardValueOptions.Next);
              }  
            }
        }

        public Resistor R4
        {
            get { return this._r4; }
            set
            {
                this._r4 = value;

                // Like C2, a null value clears R4, and anything else is rounded up to the next
                // value in the resistor series.
                if (value != null)
                {
                    this._r4.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, this._resistorTol, StandardValueOptions.Next);
                }
            }
        }

        #endregion // properties

        # region Sallen-Key Two Pole Component Equations

        public Capacitor CalculateCapacitorC2(double Gain, double CutoffFrequency)
        {
            //                              1

            // Voltage Transfer Function = -------------------------
            //                              1 + sCαb + (sCαa)R + s^2CαbCαa(R^2)



            
            
            //C1:          C2 = 4 b C1 / (a^2 - 4b + 4 Gb)
            //R1, R:     C2 = 2 b / (w a R1)
            //R2, R:     C2 = 2 a b / ( R2 * 2 PI f (a^2 - 4b + 4 Gb) )

            this._c2 = new Capacitor("C2");

            // C2 has just been replaced by a new capacitor. When none of C1, R1 or R2 is set, the
            // method returns it with its capacitance never assigned.
            if (this._c1 != null)
            {

                // Rounding up here to the next standard value keeps C2 at or above the ratio C2/C1
                // = 4b / (a² − 4b + 4Gb). That ratio is needed for a real solution of R1 and R2.
                // R1 also needs C1 > (G − 1)·C2; where the next value breaks that, the previous
                // one is taken instead.
                double idealC2 = 4.0 * this._c1.Capacitance * this._b / (Math.Pow(this._a, 2.0) - 4.0 * this._b + 4.0 * Gain * this._b);
                // Example: a = √2, b = 1 and G = 1 give a denominator of 2 − 4 + 4 = 2, so idealC2
                // = 2·C1; C1 = 10 nF gives 20 nF, rounded up. With G = 1 the check below compares
                // C1 against zero and keeps this value.
                this._c2.Capacitance = StandardElementValue.FindStandardValueGeneric(idealC2, this._capacitorTol, StandardValueOptions.Next);
                if (this._c1.Capacitance <= (Gain - 1.0) * this._c2.Capacitance)
                    this._c2.Capacitance = StandardElementValue.FindStandardValueGeneric(idealC2, this._capacitorTol, StandardValueOptions.Previous);
                return this._c2;
            }
            else if (this._r1 != null)
            {
                // From R1 the ideal C2 is rounded to the closest value in the series.
                this._c2.Capacitance = StandardElementValue.FindStandardValueGeneric(2.0 * this._b / (2.0 * Math.PI * CutoffFrequency * this._a * this._r1.Resistance),
                    this._capacitorTol, StandardValueOptions.Closest);
                return this._c2;
            }
            else if (this._r2 != null)
            {
                // From R2 the ideal C2 is rounded down, to the previous value in the series.
                this._c2.Capacitance = StandardElementValue.FindStandardValueGeneric(2.0 * this._a * this._b / (this._r2.Resistance * 2.0 * Math.PI * CutoffFrequency * (Math.Pow(this._a, 2.0) - 4.0 * this._b + 4.0 * Gain * this._b)),
                    this._capacitorTol, StandardValueOptions.Previous);
                return this._c2;
            }
            else
            {
                return this._c2;
            }
        }

        /// <summary>
        /// Non-Inverting Amplifier Config Only
        /// </summary>
        public override Capacitor CalculateCapacitorC1(double Gain, double CutoffFrequency)
        {
            //                              1

            // Voltage Transfer Function = -------------------------
            //                              1 + sCαb + (sCαa)R + s^2CαbCαa(R^2)



            
            //C1(or C2):    C1 = C2 * (a^2 - 4b + 4Gb) / (4b)
            //R1, R:        C1  = (a^2 - 4b + 4 G b) / ( 4 PI f a R1 )
            //R2, R:        C*R2 =  C1= a / ( 4 PI f R2 )  where C is the larger cap

            this._c1 = new Capacitor("C1");

            // C1 has just been replaced by a new capacitor, so with no C2, R1 or R2 it returns
            // unset.
            if (this._c2 != null)
            {

                // This is the inverse of the C2-from-C1 ratio, rounded down to the previous standard
                // value so that C1 stays at or below it. Where that leaves C1 at or below (G − 1)·C2,
                // which gives R1 no positive value, it is rounded to the nearest value instead.
                double idealC1 = this._c2.Capacitance * (Math.Pow(this._a, 2.0) - 4.0 * this._b + 4.0 * Gain * this._b) / (4.0 * this._b);
                this._c1.Capacitance = StandardElementValue.FindStandardValueGeneric(idealC1, this._capacitorTol, StandardValueOptions.Previous);
                if (this._c1.Capacitance <= (Gain - 1.0) * this._c2.Capacitance)
                    this._c1.Capacitance = StandardElementValue.FindStandardValueGeneric(idealC1, this._capacitorTol, StandardValueOptions.Closest);

                return this._c1;
            }
            else if (this._r1 != null)
            {
                this._c1.Capacitance = StandardElementValue.FindStandardValueGeneric((Math.Pow(this._a, 2.0) - 4.0 * this._b + 4.0 * Gain * this._b) /
                    (4.0 * Math.PI * CutoffFrequency * this._a * this._r1.Resistance), this._capacitorTol, StandardValueOptions.Next);

                return this._c1;
            }
            else if (this._r2 != null)
            {
                // The expression reduces to a/(4π·f·R2), rounded up.
                this._c1.Capacitance = StandardElementValue.FindStandardValueGeneric((this._a) / (2.0 * Math.PI * 2 * CutoffFrequency * this._r2.Resistance),
                    this._capacitorTol, StandardValueOptions.Next);
                return this._c1;
            }
            else
            {
                return this._c1;
            }
        }

        /// <summary>
        /// R2 has higher impedance
        /// </summary>
        public override Resistor CalculateResistorR2(double Gain, double CutoffFrequency)
        {
            // f_o holds the angular frequency ω = 2πf.
            double f_o = 2.0 * Math.PI * CutoffFrequency;
            this._r2 = new Resistor("R2");

            // R2 = (a + √D)/(2·C1·ω), where D = a² − 4b(1 − G + C1/C2). When D ≤ 0 only the first
            // term is used. Example: a = √2, b = 1, G = 1 and C2 = 2·C1 give D = 0; C1 = 10 nF at
            // 1 kHz then gives about 11.25 kΩ, rounded up.
            double r_1 = this._a / (2.0 * this._c1.Capacitance * f_o);
            double result = -(4.0 * this._c1.Capacitance * this._b - this._c2.Capacitance * Math.Pow(this._a, 2.0) + 4.0 * this._c2.Capacitance *
                this._b - 4 * Gain * this._c2.Capacitance * this._b) / this._c2.Capacitance;
            if (result > 0)
            {
                r_1 += Math.Sqrt(result) / (2.0 * this._c1.Capacitance * 2.0 * Math.PI * CutoffFrequency);
            }

            this._r2.Resistance = StandardElementValue.FindStandardValueGeneric(r_1, this._resistorTol, StandardValueOptions.Next);

            return this._r2;
        }
        /// <summary>
        /// R1 has lower impedance
        /// </summary>
        public override Resistor CalculateResistorR1(double Gain, double CutoffFrequency)
        {
            double f_o = 2.0 * Math.PI * CutoffFrequency;
            this._r1 = new Resistor("R1");

            // R1 = (a − √D)/(2ω(C1 + C2 − G·C2)), the other root, with the same D as R2. The
            // denominator stays positive only while C1 > (G − 1)·C2. In the R2 example it reduces
            // to 2ω·C1, so R1 is also about 11.25 kΩ, and R1·R2·C1·C2 ≈ 2.53·10⁻⁸ = b/ω². Both
            // resistors read C1 and C2, so the capacitors must be set first.
            double r_1 = this._a / 2.0 / (this._c1.Capacitance * f_o + this._c2.Capacitance * f_o - Gain * this._c2.Capacitance * f_o);
            double result = -(4.0 * this._c1.Capacitance * this._b - this._c2.Capacitance * Math.Pow(this._a, 2.0) + 4.0 * this._c2.Capacitance *
                this._b - 4 * Gain * this._c2.Capacitance * this._b) / this._c2.Capacitance;
            if (result > 0)
            {
                r_1 -= Math.Sqrt(result) / 2.0 / (this._c1.Capacitance * 2.0 * Math.PI * CutoffFrequency + this._c2.Capacitance * 2.0 * Math.PI * CutoffFrequency - Gain * this._c2.Capacitance * 2.0 * Math.PI * CutoffFrequency);
            }

            this._r1.Resistance = StandardElementValue.FindStandardValueGeneric(r_1, this._resistorTol, StandardValueOptions.Next);

            return _r1;
        }

        public override Resistor CalculateResistorR3(double Gain)
        {
            //R4 / R3 = A - 1, non-inverting config only
            if (Gain <= 1.0)
            {
                return null;
            }
            this.R3 = new Resistor("R3");
            // This reads R4, so R4 must already be set. Example: G = 2 and R4 = 10 kΩ give R3 = 10
            // kΩ.
            this.R3.Resistance = StandardElementValue.FindStandardValueGeneric(this.R4.Resistance / (Gain - 1), this._resistorTol, StandardValueOptions.Next);
            return this.R3;
        }

        public Resistor CalculateResistorR4(double Gain)
        {
            //R4 / R3 = A - 1, non-inverting config only
            if (Gain <= 1.0)
            {
                return null;
            }

            // R3 and R4 each read the other, so one of them must be set some other way first.
            // Example: G = 3 and R3 = 10 kΩ give R4 = 20 kΩ.
            this.R4 = new Resistor("R4");
            
            //R4 = R3 * (G-1)
            this.R4.Resistance = StandardElementValue.FindStandardValueGeneric(this.R3.Resistance * (Gain - 1), this._resistorTol, StandardValueOptions.Next);
            return this.R4;
        }

        public override IDictionary<double, Complex> CalculateTransferFunction(double Gain, double Frequency)
        {
            //                              A

         // Voltage Transfer Function = -------------------------
            //                              1 + sCαb + (sCαa)R + s^2CαbCαa(R^2)


            IDictionary<double, Complex> transferfunction = new Dictionary<double, Complex>();
            
            // This is the same sweep as in the allpass stage: StartFrequency first, then 10^(1 +
            // i·SampleResolution), with cnt + 1 points in all.
            double jwf = LS.Default.StartFrequency;
            int i = 0;
            int cnt = Frequency < LS.Default.ThresholdFrequency ? LS.Default.NumSamplesBelowThresholdFrequency : LS.Default.NumSamplesAboveThresholdFrequency; // get sample count
            do
            {
                Complex wft = 2.0 * Math.PI * Complex.I * jwf;
                // This computes G/(1 + s(C1(R1 + R2) + (1 − G)R1C2) + s²R1R2C1C2) with s = j2πf,
                // which tends to G as f approaches 0.
                transferfunction.Add(jwf,
                    Gain / (1.0 + wft * (this._c1.Capacitance * (this._r1.Resistance + this._r2.Resistance) +
                    (1.0 - Gain) * this._r1.Resistance * this._c2.Capacitance) + Complex.Pow(wft, 2.0) * (this._r1.Resistance * this._r2.Resistance * this._c1.Capacitance * this._c2.Capacitance)));

                jwf = Math.Pow(10.0, 1 + (i * LS.Default.SampleResolution));
                ++i;
            } while (i <= cnt);
            return transferfunction;
        }


        public override IDictionary<double, double> CalculateGroupDelay(double Gain, double Frequency)
        {

            
            IDictionary<double, double> groupdelay = new Dictionary<double, double>();

            double jwf = LS.Default.StartFrequency;
            int i = 0;
            int cnt = Frequency < LS.Default.ThresholdFrequency ? LS.Default.NumSamplesBelowThresholdFrequency : LS.Default.NumSamplesAboveThresholdFrequency; // get sample count

            // N is the denominator's s coefficient and M its s² coefficient; both are held as
            // decimals.
            decimal N = (decimal)(this._c1.Capacitance * (this._r1.Resistance + this._r2.Resistance) +
                                (1.0 - Gain) * this._r1.Resistance * this._c2.Capacitance);

            decimal M =  (decimal)(
                this._r1.Resistance * this._r2.Resistance * this._c1.Capacitance * this._c2.Capacitance);

            do
            {
                double w_squared = Math.Pow(2.0 * Math.PI * jwf, 2.0);

                decimal x = unchecked((decimal)w_squared * M);

                // The phase slope of the denominator is N(1 + x)/((1 − x)² + ω²N²) with x = ω²M.
                // No numerator term is subtracted because the numerator is the constant G.
                double y = (double)Math.Abs(N * (x + 1) / (decimal)(Math.Pow( 1.0 - (double)x,2) *
                    (1.0 + w_squared * (Math.Pow((double)N,2.0) / Math.Pow((1.0 - (double)x),2.0)))));

                 // The delay is scaled by 1e6, which gives microseconds when the values are in
                 // ohms and farads.
                 groupdelay.Add(jwf,  1.0e6 * y );                

                jwf = Math.Pow(10.0, 1 + (i * LS.Default.SampleResolution));
                ++i;
            } while (i <= cnt);
            return groupdelay;
        }

        #endregion

    }
}
