/*
 * Holds the parts and response coefficients for one single-pole lowpass stage and derives the part
 * values from each other. The constructor looks up coefficients once, from the response, the total
 * pole count and the stage number. The Calculate methods solve R1 and C1 from each other through
 * the a coefficient and set gain with R2 and R3, snapping each result to the chosen standard value
 * series. Each result is cached in the protected fields, so the order of calls decides which value
 * is solved from which. The sampled transfer function and group delay read the cached R1 and C1.
 */
using System;
using System.Collections.Generic;
using FilterPro.BusinessLayer.FilterResponses;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;
using Settings = FilterPro.Common.Properties.Settings;

namespace FilterPro.BusinessLayer.FilterDesign.Lowpass
{
   public class LowpassOnePoleFilterParameters : ILowpassOnePole
   {
      protected Resistor _r1, _r2, _r3;
      protected Capacitor _c1;
      /// <summary>
      /// Copied from the coefficient lookup; _a ties R1·C1 to the cutoff frequency, while _q and _k
      /// back the Q and k properties.
      /// </summary>
      protected double _α, _β, _a, _b, _q, _k;
      private CoefficientParameters coefficientParameters;
      protected int _order, _stage;
      protected FilterResponse _fresp;
      private FilterSpec _filterSpec;

      protected StandardValuePrefferedValueSeries _resistorTol;
      protected StandardValuePrefferedValueSeries _capacitorTol;

      public double Q
      {
         get 
         { 
            return _q;
         }
         set
         { 
            _q = value;
         }
      }

      public double k
      {
         get 
         {
            return _k; 
         }
         set
         {
            _k = value; 
         }
      }

      public FilterSpec FilterSpec
      {
         get
         {
            return _filterSpec;
         }
         set
         {
            _filterSpec = value;
         }
      }

      public CoefficientParameters CoefficientParameters
      {
         get 
         {
            return coefficientParameters;
         }
         set
         {
            coefficientParameters = value;
         }
      }

      public LowpassOnePoleFilterParameters()
      {
      }

      public LowpassOnePoleFilterParameters(
         FilterSpec fs, 
         int stage, 
         FilterResponse fr,
         StandardValuePrefferedValueSeries resistorTol,
         StandardValuePrefferedValueSeries capacitorTol
         )
      {
         // _order is the pole count of the whole filter, not of this stage; it goes to the
         // coefficient lookup together with the stage number.
         _order = fs.NumberOfPoles;
         _stage = stage;
         _fresp = fr;
         _filterSpec = fs;

         _resistorTol = resistorTol;
         _capacitorTol = capacitorTol;

         coefficientParameters = GetFilterCoefficients.GetCoefficientsByResponse(_fresp, _order, _stage, _filterSpec.PassbandRipple);

         _a = coefficientParameters.a;
         _b = coefficientParameters.b;
         _q = coefficientParameters.q;
         _k = coefficientParameters.k;
         _α = coefficientParameters.α;
         _β = coefficientParameters.β;
      }

      /// <summary>
      /// Setting C1 stores the caller's object and rewrites its Capacitance to the closest standard
      /// value, so the caller sees the snapped value too; null is stored as given.
      /// </summary>
      public Capacitor C1
      {
         get
         {
            return _c1;
         }
         set
         {
            _c1 = value;

            if (value != null)
            {
               _c1.Capacitance = StandardElementValue.FindStandardValueGeneric(
                  value.Capacitance
                  , _capacitorTol
                  , StandardValueOptions.Closest);
            }
         }
      }

      /// <summary>
      /// Uses the same in-place snapping as C1, but on the resistor series; R2 and R3 below follow
      /// the same rule.
      /// </summary>
      public Resistor R1
      {
         get
         {
            return _r1;
         }
         set
         {
            _r1 = value;
            
            if (value != null)
            {
               _r1.Resistance = StandardElementValue.FindStandardValueGeneric(
                  value.Resistance
                  , _resistorTol
                  , StandardValueOptions.Closest);
            }
         }
      }

      public Resistor R2
      {
         get
         {
            return _r2;
         }
         set
         {
            _r2 = value;

            if (value != null)
            {
               _r2.Resistance = StandardElementValue.FindStandardValueGeneric(
                  value.Resistance
                  , _resistorTol
                  , StandardValueOptions.Closest);
            }
         }
      }

      public Resistor R3
      {
         get
         {
            return _r3;
         }
         set
         {
            _r3 = value;

            if (value != null)
            {
               _r3.Resistance = StandardElementValue.FindStandardValueGeneric(
                  value.Resistance
                  , _resistorTol
                  , StandardValueOptions.Closest);
            }
         }
      }

      /// <summary>
      /// R1 = a / (2π f C1), with C1 computed first when unset. Example: a 1, 1000 Hz and C1 10 nF
      /// give about 15915 Ω before snapping, which puts the pole at f / a.
      /// </summary>
      public virtual Resistor CalculateResistorR1(
         double gain, 
         double cutoffFrequency)
      {
         if (_c1 == null)
         {
            _c1 = CalculateCapacitorC1(gain, cutoffFrequency);
         }

         return _r1 = new Resistor(
            "R1",
            StandardElementValue.FindStandardValueGeneric(
               _a / (2 * Math.PI * cutoffFrequency * _c1.Capacitance)
               , _resistorTol
               , StandardValueOptions.Closest));
      }

      /// <summary>
      /// With R1 known, C1 is solved from it by the same relation; otherwise the seed capacitance
      /// for the frequency is snapped and used.
      /// </summary>
      public virtual Capacitor CalculateCapacitorC1(
         double gain, 
         double cutoffFrequency)
      {
         if (_r1 != null)
         {
            return _c1 = new Capacitor(
               "C1",
               StandardElementValue.FindStandardValueGeneric(
                  _a / (2 * Math.PI * cutoffFrequency * _r1.Resistance)
                  , _capacitorTol
                  , StandardValueOptions.Closest));
         }
         else
         {
            return _c1 = new Capacitor(
               "C1",
               StandardElementValue.FindStandardValueGeneric(
                  SeedCapacitance.GetSeedCapacitance(cutoffFrequency)
                  , _capacitorTol
                  , StandardValueOptions.Closest));
         }
      }

      /// <summary>
      /// R2 = R3 × (gain − 1), with R3 made first if it is unset. For example, R3 1000 and gain 3
      /// give 2000, while a gain of 1 gives 0.
      /// </summary>
      public virtual Resistor CalculateResistorR2(
         double gain, 
         double cutoffFrequency)
      {
         if (_r3 == null)
         {
            _r3 = CalculateResistorR3(gain);
         }

         return _r2 = new Resistor(
            "R2",
            StandardElementValue.FindStandardValueGeneric(
               _r3.Resistance * (gain - 1)
               , _resistorTol
               , StandardValueOptions.Closest));
      }

      public virtual Resistor CalculateResistorR3(double gain)
      {
         // With R2 unset, R3 takes the 1000 ohms that the stages start from.
         if (_r2 == null)
         {
            return _r3 = new Resistor("R3", 1000);
         }

         // Otherwise R3 = R2 / (gain − 1), the inverse of the R2 rule; for example, R2 2000 and
         // gain 3 give 1000.
         return _r3 = new Resistor(
            "R3",
            StandardElementValue.FindStandardValueGeneric(
               _r2.Resistance / (gain - 1)
               , _resistorTol
               , StandardValueOptions.Closest));
      }

      /// <summary>
      /// Samples gain / (1 + jωR1C1) over a log sweep. The first point is StartFrequency; after
      /// sample i the next point is 10^(1 + i × SampleResolution), so the second point is 10 Hz.
      /// The point count is one more than the sample setting chosen by comparing the frequency
      /// argument with ThresholdFrequency.
      /// </summary>
      public virtual IDictionary<double, Complex> CalculateTransferFunction(
         double gain, 
         double frequency)
      {
         IDictionary<double, Complex> TF = new Dictionary<double, Complex>();

         double sF = Settings.Default.StartFrequency;

         for (
            int i = 0; 
            i <= (frequency < Settings.Default.ThresholdFrequency ?
               Settings.Default.NumSamplesBelowThresholdFrequency : 
               Settings.Default.NumSamplesAboveThresholdFrequency); 
            i++)
         {
            // j holds jω for the current point, not the imaginary unit alone.
            Complex j = 2 * Math.PI * Complex.I * sF;
            TF.Add(sF, gain / (1 + j * _c1.Capacitance * _r1.Resistance));

            sF = Math.Pow(
               10, 
               1 + (i * Settings.Default.SampleResolution));
         }

         return TF;
      }

      /// <summary>
      /// Group delay of the single pole, RC / (1 + (ωRC)²), multiplied by 1E6 to turn seconds into
      /// microseconds. At low frequency it approaches RC; for example, 15915 Ω and 10 nF give about
      /// 159 µs.
      /// </summary>
      public virtual IDictionary<double, double> CalculateGroupDelay(
         double gain, 
         double frequency)
      {
         IDictionary<double, double> TF = new Dictionary<double, double>();

         double sF = Settings.Default.StartFrequency;

         for (
            int i = 0; 
            i <= (frequency < Settings.Default.ThresholdFrequency ?
               Settings.Default.NumSamplesBelowThresholdFrequency :
               Settings.Default.NumSamplesAboveThresholdFrequency); 
            i++)
         {
            TF.Add(
               sF, 
               1E6 * Math.Abs(_r1.Resistance * _c1.Capacitance / (1 + Math.Pow(2 * Math.PI  * sF * _r1.Resistance * _c1.Capacitance, 2))));

            sF = Math.Pow(
               10, 
               1 + (i * Settings.Default.SampleResolution));
         }

         return TF;
      }
   }
}
