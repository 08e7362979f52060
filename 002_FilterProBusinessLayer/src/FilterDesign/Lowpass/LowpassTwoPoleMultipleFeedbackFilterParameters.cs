/*
 * Sizes the five parts of one inverting two-pole multiple-feedback lowpass stage (R1, R2, R3, C1
 * and C2) from the stage's coefficients a and b and a cutoff frequency, then samples the stage's
 * response and group delay. The stage's transfer function is −(R2/R1)/(1 + s·B1 + s²·B2), with B1
 * = C1(R2 + R3 + R2·R3/R1) and B2 = R2·R3·C1·C2. The sizing methods solve B1 = a/ωc and B2 = b/ωc²
 * for whichever part is still null. They share the component fields, fill missing parts by calling
 * each other, and round each result to the closest series value, so later parts are computed from
 * already-rounded earlier ones.
 */
using System;
using System.Collections.Generic;
using FilterPro.BusinessLayer.FilterResponses;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;
using FilterPro.Common.Properties;

namespace FilterPro.BusinessLayer.FilterDesign.Lowpass
{
    /// <summary>
    /// R1, R2, R3, C1, the coefficient fields and the tolerance series come from the base classes;
    /// only C2 is declared here.
    /// </summary>
    class LowpassTwoPoleMultipleFeedbackFilterParameters : LowpassOnePoleFilterParameters, ILowpassTwoPoleMultipleFeedback
    {
        protected Capacitor _c2;

        /// <summary>
        /// Sets no coefficients or tolerance series, so a and b keep their default values, which
        /// every sizing formula below uses.
        /// </summary>
        public LowpassTwoPoleMultipleFeedbackFilterParameters(){}

        public LowpassTwoPoleMultipleFeedbackFilterParameters(FilterSpec fs, int stage, FilterResponse FR,
                                                              StandardValuePrefferedValueSeries resistorTol,
                                                              StandardValuePrefferedValueSeries capactorTol)
        {
            this._order = fs.NumberOfPoles;           
            this._stage = stage;
            this._fresp = FR;
            this.FilterSpec = fs;
            this._resistorTol = resistorTol;
            this._capacitorTol = capactorTol;
            // Looks up this stage's coefficients by response, total pole count and stage index; a
            // and b drive the sizing, while q, k, α and β are only stored here.
            this.CoefficientParameters = GetFilterCoefficients.GetCoefficientsByResponse(this._fresp, this._order, this._stage, FilterSpec.PassbandRipple);

            this._a = CoefficientParameters.a;
            this._b = CoefficientParameters.b;
            this._q = CoefficientParameters.q;
            this._k = CoefficientParameters.k;
            this._α = CoefficientParameters.α;
            this._β = CoefficientParameters.β;
        }

        public Capacitor C2
        {
            get
            {
                return this._c2;
            }

            set
            {
                this._c2 = value;
                if (value != null)
                {
                    // The given object is kept, and its capacitance is rounded to the closest
                    // value in the capacitor series.
                    this._c2.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, this._capacitorTol, StandardValueOptions.Closest);
                }
            }
        }

        public virtual Capacitor CalculateCapacitorC2(double Gain)
        {
            this._c2 = new Capacitor("C2");
            // Sets C2 at the ratio where the R2 quadratic's discriminant a²C2² − 4b·C1·C2(1 −
            // Gain) is zero, i.e. C2 = 4b(1 − Gain)·C1/a². For example, a = 1.4142, b = 1 and Gain
            // = −1 give C2 = 4·C1 before rounding.
            this._c2.Capacitance = StandardElementValue.FindStandardValueGeneric(this._c1.Capacitance * 4 * this._b * (1 - Gain) / Math.Pow(this._a, 2), this._capacitorTol, StandardValueOptions.Closest);

            return this._c2;
        }


        public override Capacitor CalculateCapacitorC1(double Gain, double CutoffFrequency)
        {
            this._c1 = new Capacitor("C1");

            if (this._c2 != null)
            {
                // Inverts the C2 ratio, C1 = C2·a²/(4b(1 − Gain)), so the pair stays at the
                // zero-discriminant point.
                this._c1.Capacitance = StandardElementValue.FindStandardValueGeneric(
                    this._c2.Capacitance*Math.Pow(this._a, 2)/(4*this._b*(1 - Gain)), this._capacitorTol,
                    StandardValueOptions.Closest);
                return this._c1;
            }
            // If R2 is missing, it is computed first and the method continues on to R1, R3 and C1.
            // If R2 already exists, the method returns early, unless an R3 other than R2 is set
            // too: that pair takes the whole sum R2 + R3 + R2·R3/R1 below.
            if (this._r2 == null)
            {
                this._r2 = this.CalculateResistorR2(Gain, CutoffFrequency);
            }
            else if (this._r3 == null || this._r3.Resistance == this._r2.Resistance)
            {
                if (this._r3 != null && this._r3.Resistance == this._r2.Resistance)
                {
                    // With R3 = R2 and R1 = −R2/Gain, the sum R2 + R3 + R2·R3/R1 becomes R2(2 −
                    // Gain). C1 then follows from B1 = a/ωc.
                    this._c1.Capacitance = StandardElementValue.FindStandardValueGeneric(this._a/((2 - Gain)*2*Math.PI*CutoffFrequency*this._r2.Resistance),
                        this._capacitorTol, StandardValueOptions.Closest);
                        
                }
                else
                {
                    // With no R3 yet, the denominator sum is taken as 2·R2.
                    this._c1.Capacitance = StandardElementValue.FindStandardValueGeneric(this._a/(4*Math.PI*CutoffFrequency*this._r2.Resistance), this._capacitorTol,
                        StandardValueOptions.Closest);
                }
                return this._c1;
            }

            if (this._r1 == null)
                this._r1 = this.CalculateResistorR1(Gain, CutoffFrequency);
            if (this._r3 == null)
                this._r3 = this.CalculateResistorR3(CutoffFrequency);

            // Solves B1 = a/ωc for C1, using the current R1, R2 and R3.
            this._c1.Capacitance = StandardElementValue.FindStandardValueGeneric(
                this._a/
                (2*Math.PI*CutoffFrequency*(this._r2.Resistance + this._r3.Resistance + this._r2.Resistance*this._r3.Resistance/this._r1.Resistance)),
                this._capacitorTol, StandardValueOptions.Closest);

                return this._c1;
        }

        public override Resistor CalculateResistorR2(double Gain, double CutoffFrequency)
        {
            this._r2 = new Resistor("R2");
            if (this._r1 != null)
            {
                // R1 is known, so the gain alone fixes R2 = −R1·Gain. For example, R1 = 10 kΩ and
                // Gain = −2 give 20 kΩ.
                this._r2.Resistance = StandardElementValue.FindStandardValueGeneric(-this._r1.Resistance*Gain, this._resistorTol,
                    StandardValueOptions.Closest);
                return this._r2;
            }

            // R2 is the smaller root of C1·C2·ωc·R2² − a·C2·R2 + b(1 − Gain) = 0, where den equals
            // 2·C1·C2·ωc.
            double discriminant = Math.Pow(this._a*this._c2.Capacitance, 2) -
                         4*this._b*this._c1.Capacitance*this._c2.Capacitance*(1 - Gain);
            double den = 4*Math.PI*CutoffFrequency*this._c1.Capacitance*this._c2.Capacitance;
            // A non-negative discriminant gives the real root, and Abs keeps it positive. A
            // negative one, which can occur once rounded capacitors fall below the C2 ratio, gives
            // the modulus of the complex root, sqrt(a²C2² + |d|)/den.
            if (discriminant >= 0)
                
                this._r2.Resistance = StandardElementValue.FindStandardValueGeneric(
                    Math.Abs(this._a*this._c2.Capacitance - Math.Sqrt(discriminant))/den, this._resistorTol, StandardValueOptions.Closest);
            else
                this._r2.Resistance = StandardElementValue.FindStandardValueGeneric(Math.Sqrt(Math.Pow(this._a * this._c2.Capacitance, 2) + Math.Abs(discriminant)) / den, this._resistorTol, StandardValueOptions.Closest); 

            return this._r2;
        }

        public override Resistor CalculateResistorR1(double Gain, double CutoffFrequency)
        {
            this._r1 = new Resistor("R1");
            // Inverts R2 = −R1·Gain; a negative gain keeps R1 positive.
            this._r1.Resistance = StandardElementValue.FindStandardValueGeneric(-this._r2.Resistance/Gain, this._resistorTol,
                StandardValueOptions.Closest);
            return this._r1;
        }

        public override Resistor CalculateResistorR3(double CutoffFrequency)
        {
            this._r3 = new Resistor("R3");
            // Solves B2 = b/ωc² for R3, so it needs C1, C2 and R2 already set.
            this._r3.Resistance = StandardElementValue.FindStandardValueGeneric(this._b/
                (Math.Pow(2*Math.PI*CutoffFrequency, 2)*this._c1.Capacitance*this._c2.Capacitance*this._r2.Resistance),
                this._resistorTol, StandardValueOptions.Closest);

            return this._r3;
        }
        public virtual Resistor CalculateResistorR3(double Gain, double CutoffFrequency)
        {
            // C1 is filled first because the R3 formula below divides by it.
            if(this._c1 == null)
                this._c1 = this.CalculateCapacitorC1(Gain, CutoffFrequency);
            this._r3 = new Resistor("R3");
            // Because R1 = −R2/Gain, the sum in B1 is R2 + R3(1 − Gain). Solving C1·(R2 + R3(1 −
            // Gain)) = a/ωc gives this R3.
            this._r3.Resistance = StandardElementValue.FindStandardValueGeneric(1/(1-Gain) * (this._a/(2 * Math.PI*CutoffFrequency*this._c1.Capacitance) -this._r2.Resistance),
                this._resistorTol, StandardValueOptions.Closest);

            return this._r3;
        }

        public virtual Capacitor CalculateCapacitorC2(double Gain, double CutoffFrequency)
        {
            // The order matters: C1 first, then R2, then R3 (which reuses C1 and R2). C2 then
            // comes from B2 = b/ωc².
            if(this._c1 == null)
                this._c1 = this.CalculateCapacitorC1(Gain, CutoffFrequency);
            if(this._r2 == null)
                this._r2 = this.CalculateResistorR2(Gain, CutoffFrequency);
            if (this._r3 == null)
                this._r3 = this.CalculateResistorR3(Gain, CutoffFrequency);

            this._c2 = new Capacitor("C2");
            this._c2.Capacitance = StandardElementValue.FindStandardValueGeneric(this._b/ (Math.Pow(2*Math.PI*CutoffFrequency, 2)*this._c1.Capacitance*this._r2.Resistance*this._r3.Resistance),
                    this._capacitorTol, StandardValueOptions.Closest);
            return this._c2;
        }

        public override IDictionary<double, Complex> CalculateTransferFunction(double Gain, double Frequency)
        {
            IDictionary<double, Complex> transferFunction = new Dictionary<double, Complex>();
            double SF = Settings.Default.StartFrequency;
            int j = 0;

            // The Frequency argument only chooses how many samples to take, based on the threshold
            // setting.
            int ns = Frequency < Settings.Default.ThresholdFrequency ? Settings.Default.NumSamplesBelowThresholdFrequency : Settings.Default.NumSamplesAboveThresholdFrequency;
            
            // Runs ns + 1 times. The first key is StartFrequency, and the following keys are 10^(1
            // + m·SampleResolution) for m = 0 to ns − 1. If StartFrequency is 10, Add meets that
            // key twice and throws.
            do
            {
                Complex s = 2*Math.PI*Complex.I*SF;
                // Evaluates −(R2/R1)/(1 + s·B1 + s²·B2) at s = j·2π·SF. This requires all five
                // parts to be set.
                transferFunction.Add(SF, -(this._r2.Resistance / this._r1.Resistance) /
                    (1 + s * this._c1.Capacitance * (this._r2.Resistance + this._r3.Resistance + this._r2.Resistance * this._r3.Resistance / this._r1.Resistance) +
                     Complex.Pow(s, 2) * this._r2.Resistance * this._r3.Resistance * this._c1.Capacitance * this._c2.Capacitance));
                // After the first sample, spacing is logarithmic from 10 Hz, whatever the start
                // frequency is.
                SF = Math.Pow(10, 1 + j * Settings.Default.SampleResolution);
                j++;

            } while (j <= ns);
            return transferFunction;
        }

        public override IDictionary<double, double> CalculateGroupDelay(double Gain, double Frequency)
        {
            IDictionary<double, double> groupDelay = new Dictionary<double, double>();
            double SF = Settings.Default.StartFrequency;
            int j = 0;
            int ns = Frequency < Settings.Default.ThresholdFrequency ? Settings.Default.NumSamplesBelowThresholdFrequency : Settings.Default.NumSamplesAboveThresholdFrequency;
            // B1 and B2 are the same denominator coefficients as in the transfer function. They
            // are held as decimal for the ω²·B2 product and the final quotient.
            decimal B1 = (decimal)(this._c1.Capacitance * (this._r2.Resistance + this._r3.Resistance +
                                        this._r2.Resistance * this._r3.Resistance / this._r1.Resistance));
            decimal B2 = (decimal)(this._r2.Resistance * this._r3.Resistance * this._c1.Capacitance * this._c2.Capacitance);

            do
            {
                
                double F = Math.Pow(2 * Math.PI * SF, 2);
                decimal FB2 = (decimal) F*B2;                    
                // For H(s) = K/(1 + s·B1 + s²·B2), the group delay is B1(1 + ω²B2) / ((1 − ω²B2)²
                // + ω²B1²). Here numerator and denominator are both divided by (1 − ω²B2)², and
                // the result is taken as a magnitude in seconds. F holds ω², and FB2 holds ω²B2.
                double delay2 = (double)Math.Abs(B1*(FB2 + 1)/(decimal)(Math.Pow(1 - (double)FB2, 2)*(1 + F*(Math.Pow((double)B1, 2)/Math.Pow(1 - (double)FB2, 2)))));

                // The delay in seconds is scaled by 10⁶, so it is stored in microseconds under its
                // sample frequency.
                groupDelay.Add(SF, 1000000*delay2);
                SF = Math.Pow(10, 1 + j*Settings.Default.SampleResolution);
                j++;
            } while (j <= ns);
            return groupDelay;
        }
    }
}
