/*
 * Reworks the one-pole lowpass calculations for a differential stage, where C1 and R2 set the pole
 * and R1 only sets the gain through the R2 to R1 ratio. The calculations expect a negative gain,
 * as FilterLowpass passes, so −R1 × gain and −R2 / gain come out positive. R2 and C1 can each be
 * solved from the other or fall back on a seed value, but R1 needs R2 computed first.
 */
using System;
using System.Collections.Generic;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;
using Settings = FilterPro.Common.Properties.Settings;

namespace FilterPro.BusinessLayer.FilterDesign.Lowpass
{
   class LowpassOnePoleDifferentialFilterParameters : LowpassOnePoleFilterParameters
   {
      public LowpassOnePoleDifferentialFilterParameters()
      {
      }

      public LowpassOnePoleDifferentialFilterParameters(
         FilterSpec fs, 
         int stage, 
         FilterResponse FR,
         StandardValuePrefferedValueSeries resistorTol,
         StandardValuePrefferedValueSeries capacitorTol)
         : base(fs, stage, FR, resistorTol, capacitorTol)
      {
      }

      /// <summary>
      /// With R1 known, R2 = −R1 × gain; for example, R1 1000 and gain −3 give 3000. Otherwise R2 =
      /// a / (2π f C1), with C1 computed first if it is unset.
      /// </summary>
      public override Resistor CalculateResistorR2(
         double gain, 
         double cutoffFrequency)
      {
         if (_r1 != null)
         {
            return _r2 = new Resistor(
               "R2",
               StandardElementValue.FindStandardValueGeneric(
                  -_r1.Resistance * gain
                  , _resistorTol
                  , StandardValueOptions.Closest));
         }
         else
         {
            if (_c1 == null)
            {
               _c1 = CalculateCapacitorC1(gain, cutoffFrequency);
            }

            return _r2 = new Resistor(
               "R2",
               StandardElementValue.FindStandardValueGeneric(
                  _a / (2 * Math.PI * cutoffFrequency * _c1.Capacitance)
                  , _resistorTol
                  , StandardValueOptions.Closest));
         }
      }

      /// <summary>
      /// Solves C1 from R2 by the same a / (2π f R) relation when R2 exists; otherwise it snaps the
      /// seed capacitance for the cutoff frequency.
      /// </summary>
      public override Capacitor CalculateCapacitorC1(double gain, double cutoffFrequency)
      {
         if (_r2 != null)
         {
            return _c1 = new Capacitor(
               "C1",
               StandardElementValue.FindStandardValueGeneric(
                  _a / (2 * Math.PI * cutoffFrequency * _r2.Resistance)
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
      /// Needs R2 set already. Example: gain −2 with R2 at 4000 gives R1 = 2000 before snapping.
      /// </summary>
      public override Resistor CalculateResistorR1(double gain, double cutoffFrequency)
      {
         return _r1 = new Resistor(
            "R1",
            StandardElementValue.FindStandardValueGeneric(
               -_r2.Resistance / gain
               , _resistorTol
               , StandardValueOptions.Closest));
      }

      /// <summary>
      /// Uses the same frequency sweep as the base class, but the pole uses R2·C1 instead of R1·C1.
      /// The negative gain flips the sign of every sampled value.
      /// </summary>
      public override IDictionary<double, Complex> CalculateTransferFunction(double gain, double frequency)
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
            Complex j = 2 * Math.PI * Complex.I * sF;
            TF.Add(sF, gain / (1 + j * _c1.Capacitance * _r2.Resistance));

            sF = Math.Pow(10, 1 + (i * Settings.Default.SampleResolution));
         }

         return TF;
      }

      /// <summary>
      /// The group delay uses R2·C1 in place of R1·C1, with the same sweep, the 1E6 scaling and the
      /// absolute value.
      /// </summary>
      public override IDictionary<double, double> CalculateGroupDelay(double gain, double frequency)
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
               1E6 * Math.Abs(_r2.Resistance * _c1.Capacitance / (1 + Math.Pow(2 * Math.PI  * sF * _r2.Resistance * _c1.Capacitance, 2))));

            sF = Math.Pow(10, 1 + (i * Settings.Default.SampleResolution));
         }

         return TF;
      }
   }
}
