/*
 * Designs allpass filters by reusing the lowpass stage-building flow and overriding its one-pole
 * and two-pole stage builders. The constructor reads the Tgd(DC) value for the requested pole
 * count and divides it by the requested phase delay, giving a scale factor that both stage
 * builders pass to their parameter objects. Each builder splits the overall gain evenly across
 * stages, fixes C1 and one resistor, asks the parameter object for the remaining component values,
 * and records the stage's Q, gain, frequency and gain-bandwidth figure. It then adds the stage's
 * transfer function and group delay to the running totals and appends the stage to the list. A
 * Sallen-Key request is built as a multiple-feedback stage.
 */
using System;
using System.Collections.Generic;

using FilterPro.BusinessLayer.FilterDesign;

using FilterPro.Common;
using FilterPro.Common.Enumerations;


using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.BusinessLayer.FilterDesign.Bandpass;
using FilterPro.BusinessLayer.FilterDesign.Highpass;
using FilterPro.BusinessLayer.FilterResponses.Allpass;

namespace FilterPro.BusinessLayer.FilterDesign.Allpass
{
    /// <summary>
    /// This class provides function to design allpass filter.
    /// </summary>
    [Serializable()]
    class FilterAllpass : FilterLowpass
    {
        /// <summary>
        /// Scale factor set in the constructor as Tgd(DC) divided by the requested phase delay;
        /// both stage parameter classes receive it.
        /// </summary>
        private double _DSF;
        /// <summary>
        /// Tgd(DC) value for the filter order, taken from index 7 of the coefficient row.
        /// </summary>
        private double _TgdDC;


        public FilterAllpass(FilterType filterType, FilterResponse filterResponse, FilterTopology filterTopology, FilterSpec filterSpec, StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol) :
            base(filterType, filterResponse, filterTopology, filterSpec, resistorTol, capacitorTol)
        {
            // Index 7 is the Tgd(DC) column, which is the same in every row of an order, so the
            // first row is enough. For 4 poles it is 4.26, and a phase delay of 2 gives _DSF =
            // 2.13. NumberOfPoles must be 1 to 10, because other orders make the lookup return
            // null.
            _TgdDC = AllpassCoefficients.GetCoefficientsByOrder(filterSpec.NumberOfPoles)[7];
            _DSF = _TgdDC / filterSpec.PhaseDelay;
        }

        protected override void Get1PoleParameters(int stageNo)
        {
            // Per-stage gain is the NumberOfStages-th root of the total gain, rounded to three
            // decimals; a gain of 10 over 3 stages gives 2.154.
            double gain = System.Math.Round(
                System.Math.Pow(filterSpec.Gain, 1 / (double)filterSpec.NumberOfStages), 3);

            ILowpassOnePole onePoleFilterParams = new AllpassOnePoleFilterParameters(filterSpec, stageNo, _DSF, resistorTolerance, capacitorTolerance);

            // C1 is fixed to a seed chosen from the passband frequency and stored on the parameter
            // object before R1 is calculated from that object.
            Capacitor c1Seed = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(filterSpec.PassbandFrequency));
            onePoleFilterParams.C1 = c1Seed;

            Resistor r1Std = onePoleFilterParams.CalculateResistorR1(filterSpec.PassbandFrequency, gain);


            FilterStage filterStage = new FilterStage();
            filterStage.FilterStageNumber = stageNo;
            // A one-pole stage is always recorded with Q 0.5.
            filterStage.FilterStageQ = 0.5;
            filterStage.FilterStageGain = Math.Round(gain, 3);
            filterStage.FilterStageFrequency = Math.Round(onePoleFilterParams.k * filterSpec.PassbandFrequency, 3);
            // The gain-bandwidth figure is gain × stage frequency × Q × 100; gain 1 at 1000 with Q
            // 0.5 gives 50000.
            filterStage.FilterStageGBW = filterStage.FilterStageGain * filterStage.FilterStageFrequency * filterStage.FilterStageQ * 100;
            filterStage.FilterStageTopology = FilterTopology.NoninvertingFDA;

            // R3 is fixed at 10 kΩ and stored on the parameter object before R2 is calculated.
            Resistor r3Ser = new Resistor("R3", 10000);
            onePoleFilterParams.R3 = r3Ser;
            Resistor r2Std = onePoleFilterParams.CalculateResistorR2(gain, filterSpec.PassbandFrequency);

            List<Element> listElements = new List<Element>();

            listElements.Add(r1Std);
            listElements.Add(r2Std);
            listElements.Add(r3Ser);
            listElements.Add(c1Seed);

            OpAmp opa = new OpAmp("OpAmp");
            listElements.Add(opa);

            filterStage.ElementList = listElements;

            filterStage.TransferFunction = onePoleFilterParams.CalculateTransferFunction(gain, filterSpec.PassbandFrequency);
            AddToTotalTransferFunction(filterStage.TransferFunction);


            filterStage.GroupDelay = onePoleFilterParams.CalculateGroupDelay(gain, filterSpec.PassbandFrequency);
            AddToTotalGroupDelay(filterStage.GroupDelay);

            filterStageList.Add(filterStage);
        }


        protected override void Get2PoleMFBparameters(int stageNo, bool isDifferential)
        {
            double gain = System.Math.Round(
                System.Math.Pow(filterSpec.Gain, 1 / (double)filterSpec.NumberOfStages), 3);

            AllpassTwoPoleFilterParameters twoPoleFilterParams = new AllpassTwoPoleFilterParameters(filterSpec, stageNo, _DSF, resistorTolerance, capacitorTolerance);

            Capacitor c1Seed = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(filterSpec.PassbandFrequency));
            twoPoleFilterParams.C1 = c1Seed;
            // R5 is fixed at 10 kΩ, and both it and C1 are stored before C2 and R1 to R4 are
            // calculated.
            Resistor r5Par = new Resistor("R5", 10000);
            twoPoleFilterParams.R5 = r5Par;

            Capacitor c2Std = twoPoleFilterParams.CalculateCapacitorC2(filterSpec.PassbandFrequency);

            Resistor r2Std = twoPoleFilterParams.CalculateResistorR2(gain, filterSpec.PassbandFrequency);
            Resistor r1Std = twoPoleFilterParams.CalculateResistorR1(gain, filterSpec.PassbandFrequency);
            Resistor r3Std = twoPoleFilterParams.CalculateResistorR3(gain, filterSpec.PassbandFrequency);
            Resistor r4Std = twoPoleFilterParams.CalculateResistorR4(gain);

            FilterStage filterStage = new FilterStage();
            filterStage.FilterStageNumber = stageNo;
            filterStage.FilterStageQ = Math.Round(twoPoleFilterParams.Q, 3);
            filterStage.FilterStageGain = Math.Round(gain, 3);
            filterStage.FilterStageFrequency = Math.Round(twoPoleFilterParams.k * filterSpec.PassbandFrequency, 3);
            filterStage.FilterStageGBW = filterStage.FilterStageGain * filterStage.FilterStageFrequency * filterStage.FilterStageQ * 100;
            filterStage.FilterStageTopology = FilterTopology.MultipleFeedback;

            List<Element> listElements = new List<Element>();

            listElements.Add(r1Std);
            listElements.Add(r2Std);
            listElements.Add(r3Std);
            listElements.Add(r4Std);
            listElements.Add(r5Par);
            listElements.Add(c1Seed);
            listElements.Add(c2Std);

            OpAmp opa = new OpAmp("OpAmp");
            listElements.Add(opa);

            // A second op amp, named as an adder, is listed alongside the filter op amp.
            OpAmp opa2 = new OpAmp("OpAmpAdder");
            listElements.Add(opa2);

            filterStage.ElementList = listElements;

            filterStage.TransferFunction = twoPoleFilterParams.CalculateTransferFunction(gain, filterSpec.PassbandFrequency);
            AddToTotalTransferFunction(filterStage.TransferFunction);


            filterStage.GroupDelay = twoPoleFilterParams.CalculateGroupDelay(gain, filterSpec.PassbandFrequency);
            AddToTotalGroupDelay(filterStage.GroupDelay);

            filterStageList.Add(filterStage);
        }

        protected override void Get2PoleSKparameters(int stageNo)
        {
            // Sallen-Key requests run the multiple-feedback builder with isDifferential false, so
            // the stage is recorded with MultipleFeedback topology.
            Get2PoleMFBparameters(stageNo, false);
        }
    }
}
