/*
 * Turns a lowpass filter specification into a list of cascaded stages, one for each stage number
 * from 1 to NumberOfStages. BuildFilterParameters chooses a builder for each stage: a one-pole
 * stage for stage 1 when the pole count is odd, otherwise a two-pole multiple-feedback or
 * Sallen-Key stage. Each builder seeds C1 from the passband frequency and hands it to a per-stage
 * parameters object, which derives the other parts in a fixed order. The builder then records Q,
 * gain, frequency and a bandwidth figure for the stage. Each stage's sampled transfer function and
 * group delay are also passed to the base class totals, so the stage list and those totals are
 * filled together.
 */
using System;
using System.Collections.Generic;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;
using Settings = FilterPro.Common.Properties.Settings;

namespace FilterPro.BusinessLayer.FilterDesign.Lowpass
{
   [Serializable]
   class FilterLowpass : Filter
   {
      /// <summary>
      /// Sets only the filter type, so the response, topology, spec and tolerances have to be
      /// assigned before BuildFilterParameters reads them.
      /// </summary>
      public FilterLowpass()
      {
         filterType = FilterType.Lowpass;
      }

      /// <summary>
      /// Passes every design input straight to the base constructor; the type argument is not
      /// forced to Lowpass here.
      /// </summary>
      public FilterLowpass(
         FilterType filterType,
         FilterResponse filterResponse,
         FilterTopology filterTopology,
         FilterSpec filterSpec,
         StandardValuePrefferedValueSeries resistorTolerance,
         StandardValuePrefferedValueSeries capacitorTolerance
         )
         : base(
         filterType,
         filterResponse,
         filterTopology,
         filterSpec,
         resistorTolerance,
         capacitorTolerance
         )
      {
      }

      /// <summary>
      /// Creates a new stage list on each call and fills it in stage order. Example: five poles
      /// over three stages with Butterworth and SallenKey gives a one-pole stage 1, followed by
      /// two-pole Sallen-Key stages 2 and 3.
      /// </summary>
      public override void BuildFilterParameters()
      {
         // Stage numbers are 1-based, and this number is what the odd-pole check and the
         // parameters classes' coefficient lookup receive.
         int sNum = 1;

         filterStageList = new List<FilterStage>();

         while (sNum <= filterSpec.NumberOfStages)
         {
            switch (filterResponse)
            {
               case FilterResponse.Bessel:
               case FilterResponse.Butterworth:
               case FilterResponse.Chebyshev05dB:
               case FilterResponse.Chebyshev1dB:
               case FilterResponse.Chebyshev2dB:
               case FilterResponse.Chebyshev3dB:
               case FilterResponse.Chebyshev:
               case FilterResponse.LinearPhase_005:
               case FilterResponse.LinearPhase_05:
               case FilterResponse.TransitionalGaussianToBessel:
               case FilterResponse.TransitionalGaussianTo12dB:
                  // With an odd pole count the single real pole goes in stage 1. Every later
                  // stage, and stage 1 of an even-order filter, is built as a two-pole section.
                  if (filterSpec.IsOddNumberedPoles && sNum == 1)
                  {
                     // DifferentialMF counts as differential here, while DifferentialNegFeedback is handled only for
                     // one-pole stages.
                     if (filterTopology == FilterTopology.DifferentialNegFeedback || filterTopology == FilterTopology.DifferentialMF)
                     {
                        Get1PoleDifferentialParameters(sNum);
                     }
                     else
                     {
                        Get1PoleParameters(sNum);
                     }
                  }
                  else
                  {
                     // A topology other than MultipleFeedback, DifferentialMF or SallenKey adds no
                     // stage for this stage number, and the loop still moves on to the next one.
                     if (filterTopology == FilterTopology.MultipleFeedback || filterTopology == FilterTopology.DifferentialMF)
                     {
                        Get2PoleMFBparameters(sNum,
                            filterTopology == FilterTopology.DifferentialMF);
                     }
                     else if (filterTopology == FilterTopology.SallenKey)
                     {
                        Get2PoleSKparameters(sNum);
                     }
                  }
                  break;
               // Any other response stops the build with NotImplementedException; stages already
               // added stay in the new list.
               default:
                  throw new NotImplementedException("Response not implemented");
            }

            sNum++;
         }
      }

      /// <summary>
      /// Builds the non-inverting single-pole stage. C1 is seeded and snapped, R1 follows from C1
      /// and the response's a coefficient, and R2 and R3 are added only when the gain exceeds 1.
      /// </summary>
      protected virtual void Get1PoleParameters(int stageNo)
      {
         // The total gain is shared evenly as the NumberOfStages-th root, rounded to 3 decimals.
         // Example: a total gain of 10 over 2 stages gives 10^0.5 = 3.162 per stage.
         double stageGain
            = Math.Round(Math.Pow(filterSpec.Gain, 1.0 / filterSpec.NumberOfStages), 3);

         ILowpassOnePole filterParameters
            = new LowpassOnePoleFilterParameters(
               filterSpec,
               stageNo,
               filterResponse,
               resistorTolerance,
               capacitorTolerance
               );

         Capacitor c1 = new Capacitor("C1"
            , SeedCapacitance.GetSeedCapacitance(filterSpec.PassbandFrequency)
            );

         // Assigning through C1 rewrites c1's own Capacitance to the nearest standard value. The
         // same object later placed in the element list therefore already carries the snapped
         // value, and R1 is computed from it.
         filterParameters.C1 = c1;

         Resistor r1 = filterParameters.CalculateResistorR1(stageGain, filterSpec.PassbandFrequency);

         FilterStage filterStage
            = new FilterStage();

         filterStage.FilterStageNumber = stageNo;
         filterStage.FilterStageQ = 0.5;
         filterStage.FilterStageGain = Math.Round(stageGain, 3);
         // Stage frequency is the passband frequency scaled by the coefficient k; for example, k
         // of 1.0 at 1000 Hz gives 1000.
         filterStage.FilterStageFrequency = Math.Round(filterParameters.k * filterSpec.PassbandFrequency, 3);
         // The gain-bandwidth figure is gain × frequency × Q × 100, computed from the already
         // rounded values. Example: gain 1, 1000 Hz and Q 0.5 give 50000.
         filterStage.FilterStageGBW = filterStage.FilterStageGain * filterStage.FilterStageFrequency * filterStage.FilterStageQ * 100;
         filterStage.FilterStageTopology = FilterTopology.SinglePole;  // Not really used, but required in this case where we use a common filter stage

         List<Element> elementList = new List<Element>();

         elementList.Add(r1);
         elementList.Add(c1);

         OpAmp opAmp = new OpAmp("OpAmp");
         elementList.Add(opAmp);

         // At unity gain only R1, C1 and the op amp are listed. Example: a stage gain of 2 with R3
         // = 1000 gives R2 = 1000 × (2 − 1) = 1000 before snapping.
         if (stageGain > 1)
         {
            Resistor r3 = new Resistor("R3"
               , 1000
               );

            // R3 has to be set before R2 is calculated, since R2 follows from it and the gain.
            filterParameters.R3 = r3;

            Resistor r2 = filterParameters.CalculateResistorR2(stageGain, filterSpec.PassbandFrequency);

            elementList.Add(r2);
            elementList.Add(r3);
         }

         filterStage.ElementList = elementList;

         // The transfer function and group delay read R1 and C1 inside the parameters object, so
         // they must come after both are set. The results go into this stage and into the running
         // totals.
         filterStage.TransferFunction = filterParameters.CalculateTransferFunction(stageGain, filterSpec.PassbandFrequency);
         AddToTotalTransferFunction(filterStage.TransferFunction);

         filterStage.GroupDelay = filterParameters.CalculateGroupDelay(stageGain, filterSpec.PassbandFrequency);
         AddToTotalGroupDelay(filterStage.GroupDelay);

         filterStageList.Add(filterStage);
      }

      /// <summary>
      /// Builds the one-pole stage for differential topologies with a negative stage gain. R2 is
      /// derived from C1 first and R1 from R2. Then C1, R1 and R2 are each listed a second time
      /// under a diff name with the same value, alongside a single element named FDA.
      /// </summary>
      protected virtual void Get1PoleDifferentialParameters(int stageNo)
      {
         // The negative sign lets the parameters object's R1 = −R2 / gain step yield a positive
         // resistance, and the stored stage gain flips it back. Example: total gain 4 in one stage
         // gives −4, so R2 = 8000 gives R1 = 2000 before snapping.
         double stageGain
            = -Math.Round(Math.Pow(filterSpec.Gain, 1.0 / filterSpec.NumberOfStages), 3);

         ILowpassOnePole filterParameters =
            new LowpassOnePoleDifferentialFilterParameters(
               filterSpec,
               stageNo,
               filterResponse,
               resistorTolerance,
               capacitorTolerance
               );

         Capacitor c1 = new Capacitor("C1"
            , SeedCapacitance.GetSeedCapacitance(filterSpec.PassbandFrequency)
            );

         filterParameters.C1 = c1;

         // R2 has to come first, since the differential CalculateResistorR1 divides R2 by the gain
         // and has no fallback when R2 is unset.
         Resistor r2 = filterParameters.CalculateResistorR2(stageGain, filterSpec.PassbandFrequency);

         Resistor r1 = filterParameters.CalculateResistorR1(stageGain, filterSpec.PassbandFrequency);

         FilterStage filterStage = new FilterStage();

         filterStage.FilterStageNumber = stageNo;
         filterStage.FilterStageQ = 0.5;
         filterStage.FilterStageGain = Math.Round(-stageGain, 3);
         filterStage.FilterStageFrequency = Math.Round(filterParameters.k * filterSpec.PassbandFrequency, 3);
         filterStage.FilterStageGBW = filterStage.FilterStageGain * filterStage.FilterStageFrequency * filterStage.FilterStageQ * 100;
         filterStage.FilterStageTopology = FilterTopology.DifferentialNegFeedback;

         List<Element> elementList = new List<Element>
         {
            c1,
            r1,
            r2, 
            new Capacitor("C1diff", c1.Capacitance),
            new Resistor("R1diff", r1.Resistance),
            new Resistor("R2diff", r2.Resistance),

            new OpAmp("FDA")
         };

         filterStage.ElementList = elementList;

         filterStage.TransferFunction = filterParameters.CalculateTransferFunction(stageGain, filterSpec.PassbandFrequency);
         AddToTotalTransferFunction(filterStage.TransferFunction);

         filterStage.GroupDelay = filterParameters.CalculateGroupDelay(stageGain, filterSpec.PassbandFrequency);
         AddToTotalGroupDelay(filterStage.GroupDelay);

         filterStageList.Add(filterStage);
      }

      /// <summary>
      /// Builds a two-pole multiple-feedback stage, single-ended or differential. Its gain is
      /// negative, as in the differential one-pole stage. The parameters object derives C2, R2, R1
      /// and R3 from the seeded C1, in that order.
      /// </summary>
      protected virtual void Get2PoleMFBparameters(
         int stageNo, 
         bool isDifferential)
      {
         double stageGain
            = -Math.Round(Math.Pow(filterSpec.Gain, 1.0 / filterSpec.NumberOfStages), 3);

         ILowpassTwoPoleMultipleFeedback filterParameters =
            new LowpassTwoPoleMultipleFeedbackFilterParameters(
               filterSpec,
               stageNo,
               filterResponse,
               resistorTolerance,
               capacitorTolerance
               );

         Capacitor c1 = new Capacitor("C1"
            , SeedCapacitance.GetSeedCapacitance(filterSpec.PassbandFrequency)
            );

         filterParameters.C1 = c1;

         Capacitor c2 = filterParameters.CalculateCapacitorC2(stageGain);

         Resistor r2 = filterParameters.CalculateResistorR2(stageGain, filterSpec.PassbandFrequency);

         Resistor r1 = filterParameters.CalculateResistorR1(stageGain, filterSpec.PassbandFrequency);

         Resistor r3 = filterParameters.CalculateResistorR3(filterSpec.PassbandFrequency);

         FilterStage filterStage = new FilterStage();

         filterStage.FilterStageNumber = stageNo;
         filterStage.FilterStageQ = Math.Round(filterParameters.Q, 3);
         filterStage.FilterStageGain = Math.Round(-stageGain, 3);
         filterStage.FilterStageFrequency = Math.Round(filterParameters.k * filterSpec.PassbandFrequency, 3);
         filterStage.FilterStageGBW = filterStage.FilterStageGain * filterStage.FilterStageFrequency * filterStage.FilterStageQ * 100;

         // The transfer function and group delay are computed before the differential change to C2
         // below, so they use the C2 value the parameters object produced.
         filterStage.TransferFunction = filterParameters.CalculateTransferFunction(stageGain, filterSpec.PassbandFrequency);
         AddToTotalTransferFunction(filterStage.TransferFunction);

         filterStage.GroupDelay = filterParameters.CalculateGroupDelay(stageGain, filterSpec.PassbandFrequency);
         AddToTotalGroupDelay(filterStage.GroupDelay);

         if (isDifferential)
         {
            filterStage.FilterStageTopology = FilterTopology.DifferentialMF;

            // For differential stages C2 is halved and snapped again to the capacitor series; for
            // example, 10 nF becomes the closest standard value to 5 nF.
            c2.Capacitance = StandardElementValue.FindStandardValueGeneric(
                  c2.Capacitance / 2
                  , capacitorTolerance
                  , StandardValueOptions.Closest);
         }
         else
         {
            filterStage.FilterStageTopology = FilterTopology.MultipleFeedback;
         }

         List<Element> elementList = new List<Element>
         {
            r1, 
            r2, 
            r3,
            c1, 
            c2
         };

         OpAmp opAmp;

         // The differential list adds diff copies of C1, R1, R2 and R3 with equal values, while C2
         // appears once at its halved value.
         if (isDifferential)
         {
            elementList.Add(new Capacitor("C1diff", c1.Capacitance));
            elementList.Add(new Resistor("R1diff", r1.Resistance));
            elementList.Add(new Resistor("R2diff", r2.Resistance));
            elementList.Add(new Resistor("R3diff", r3.Resistance));

            opAmp = new OpAmp("FDA");
         }
         else
         {
            opAmp = new OpAmp("OpAmp");
         }

         elementList.Add(opAmp);

         filterStage.ElementList = elementList;

         filterStageList.Add(filterStage);
      }

      /// <summary>
      /// Builds a non-inverting two-pole Sallen-Key stage. C2, R1 and R2 follow from the seeded C1
      /// in that order. The gain-setting resistors R3 and R4 are added only when the stage gain
      /// exceeds 1.
      /// </summary>
      protected virtual void Get2PoleSKparameters(int stageNo)
      {
         double stageGain
            = Math.Round(Math.Pow(filterSpec.Gain, 1.0 / filterSpec.NumberOfStages), 3);

         ILowpassTwoPoleSallenKey filterParameters
            = new LowpassTwoPoleSallenKeyFilterParameters(
               filterSpec,
               stageNo,
               filterResponse,
               resistorTolerance,
               capacitorTolerance
               );
         
         Capacitor c1 = new Capacitor("C1"
            , SeedCapacitance.GetSeedCapacitance(filterSpec.PassbandFrequency)
            );
         
         filterParameters.C1 = c1;

         Capacitor c2 = filterParameters.CalculateCapacitorC2(stageGain, filterSpec.PassbandFrequency);

         Resistor r1 = filterParameters.CalculateResistorR1(stageGain, filterSpec.PassbandFrequency);

         Resistor r2 = filterParameters.CalculateResistorR2(stageGain, filterSpec.PassbandFrequency);

         FilterStage filterStage
            = new FilterStage();

         filterStage.FilterStageNumber = stageNo;
         filterStage.FilterStageQ = Math.Round(filterParameters.Q, 3);
         filterStage.FilterStageGain = Math.Round(stageGain, 3);
         filterStage.FilterStageFrequency = Math.Round(filterParameters.k * filterSpec.PassbandFrequency, 3);
         filterStage.FilterStageGBW = filterStage.FilterStageGain * filterStage.FilterStageFrequency * filterStage.FilterStageQ * 100;
         filterStage.FilterStageTopology = FilterTopology.SallenKey;

         List<Element> elementList = new List<Element>
         {
            r1, 
            r2, 
            c1, 
            c2
         };

         // R3 is fixed at 2500 and assigned before R4 is calculated from it and the gain; at unity
         // gain neither resistor is listed.
         if (stageGain > 1)
         {
            Resistor r3
               = new Resistor("R3"
                  , 2500
                  );

            filterParameters.R3 = r3;

            Resistor r4 = filterParameters.CalculateResistorR4(stageGain);

            elementList.Add(r3);
            elementList.Add(r4);
         }

         OpAmp opAmp = new OpAmp("OpAmp");

         elementList.Add(opAmp);

         filterStage.ElementList = elementList;

         filterStage.TransferFunction = filterParameters.CalculateTransferFunction(stageGain, filterSpec.PassbandFrequency);
         AddToTotalTransferFunction(filterStage.TransferFunction);

         filterStage.GroupDelay = filterParameters.CalculateGroupDelay(stageGain, filterSpec.PassbandFrequency);
         AddToTotalGroupDelay(filterStage.GroupDelay);

         filterStageList.Add(filterStage);
      }

   }   //class FilterLowpass
}
