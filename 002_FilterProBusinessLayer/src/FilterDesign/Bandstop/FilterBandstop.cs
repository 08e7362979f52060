/*
 * Designs bandstop filters on top of the bandpass designer, with two ways to build stages. The
 * multiple-feedback path turns on Qenhancement and lets the bandpass base build the stage. When
 * the final stage number is reached, it attaches a summing network to the stage at index bpStageNo
 * - 1 and reshapes the accumulated transfer function into 1 − H or 1 + H, scaled by the overall
 * gain. The Sallen-Key path builds its own stages and numbers them with a private counter. It adds
 * a second stage that reuses the same capacitors when the parameter object's calculation type is
 * not Real, and each of these stages adds its transfer function and group delay to the running
 * totals.
 */
using System;
using System.Collections.Generic;

using FilterPro.BusinessLayer.FilterDesign;

using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.BusinessLayer.FilterDesign.Bandpass;


namespace FilterPro.BusinessLayer.FilterDesign.Bandstop
{
    [Serializable()]
    class FilterBandstop : FilterBandpass
    {
        /// <summary>
        /// Counter for Sallen-Key stage numbers. Both constructors set it to 0, and it is
        /// incremented before each stage is numbered, so the first stage gets 1.
        /// </summary>
        private int bsStageNo;

        public FilterBandstop()
        {
            // The parameterless constructor passes nothing to the base, so it sets the filter type
            // itself.
            filterType = FilterType.Bandstop;
            bsStageNo = 0;
        }

        public FilterBandstop(FilterType filterType, FilterResponse filterResponse, FilterTopology filterTopology,
            FilterSpec filterSpec, StandardValuePrefferedValueSeries resistorTolerance, StandardValuePrefferedValueSeries capacitorTolerance)
            : base(filterType, filterResponse, filterTopology, filterSpec, resistorTolerance, capacitorTolerance)
        {
            bsStageNo = 0;

        } //public FilterBandstop()

        protected override void Get2PoleMFBparameters(int stageNo, bool isDifferential)
        {
            // Set on every call, ahead of the base stage build.
            Qenhancement = true;

            base.Get2PoleMFBparameters(stageNo, isDifferential);

            // Only the call whose stageNo equals NumberOfStages adds the summing network and
            // reshapes the total transfer function.
            if (stageNo == filterSpec.NumberOfStages)
            {
                FilterStage filterStage = filterStageList[bpStageNo - 1];

                // R4 and R5 are both 10 kΩ. R6 is the standard value in the resistor series
                // nearest to Gain × 10 kΩ, so a gain of 2 targets 20 kΩ.
                Resistor rL = new Resistor("R4", 10000); //gain = 1(Low Gain)

                Resistor rH = new Resistor("R5", rL.Resistance);

                Resistor rG = new Resistor("R6", StandardElementValue.FindStandardValueGeneric(filterSpec.Gain * rL.Resistance, resistorTolerance, StandardValueOptions.Closest));

                filterStage.ElementList.Add(rL);
                filterStage.ElementList.Add(rH);
                filterStage.ElementList.Add(rG);
                
                OpAmp opa3;
                // A differential design duplicates R4 to R6 under "diff" names and uses an FDA
                // adder instead of the single-ended adder.
                if (isDifferential)
                {
                    filterStage.ElementList.Add(new Resistor("R4diff", rL.Resistance));
                    filterStage.ElementList.Add(new Resistor("R5diff", rH.Resistance));
                    filterStage.ElementList.Add(new Resistor("R6diff", rG.Resistance));

                    opa3 = new OpAmp("FDAadder");
                }
                else
                {
                    opa3 = new OpAmp("OpAmpAdder");
                }

                filterStage.ElementList.Add(opa3);
                // The stage gain is overwritten with the full, unrounded overall filter gain.
                filterStage.FilterStageGain = filterSpec.Gain;

                // The parity of bpStageNo selects the combination. An even value adds R7 and turns
                // the total H into 1 − H, and an odd value gives 1 + H. Either result is
                // multiplied by Gain only when Gain exceeds 1, so Gain 2 with an even count gives
                // 2(1 − H), while a Gain of 1 or less leaves it unscaled.
                if (bpStageNo % 2 == 0)
                {
                    Resistor rSign = new Resistor("R7", rL.Resistance);
                    filterStage.ElementList.Add(rSign);

                    if (isDifferential)
                    {
                        filterStage.ElementList.Add(new Resistor("R7diff", rSign.Resistance));
                    }

                    // Negating first and then adding 1 is what yields 1 − H; the reverse order
                    // would give −(H + 1).
                    MultiplyTotalTransferFunctionByConstant(-1);
                    AddToTotalTransferFunction(1);

                    if (filterSpec.Gain > 1)
                        MultiplyTotalTransferFunctionByConstant(filterSpec.Gain);
                }
                else
                {
                    AddToTotalTransferFunction(1);
                    if (filterSpec.Gain > 1)
                        MultiplyTotalTransferFunctionByConstant(filterSpec.Gain);
                }
            }
        }

        protected override void Get2PoleSKparameters(int stageNo)
        {
            // Root of the overall gain taken over NumberOfPoles rather than stages, and not
            // rounded; Gain 4 with 4 poles gives 1.414. It is used only for the transfer function
            // and group delay, while the recorded stage gain comes from Ar.
            double gain = System.Math.Pow(filterSpec.Gain, 1 / (double)filterSpec.NumberOfPoles);

            IBandstopTwoPole twoPoleFilterParams = new BandstopTwoPoleSallenKeyFilterParameters(filterSpec, stageNo, filterResponse, resistorTolerance, capacitorTolerance);

            // C1 is seeded from the centre frequency and stored first; C2 and C3 are calculated
            // next, then R1 to R3.
            Capacitor c1Seed = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(filterSpec.CenterFrequency));
            twoPoleFilterParams.C1br = c1Seed;

            Capacitor c2Std = twoPoleFilterParams.CalculateCapacitorC2br(filterSpec.CenterFrequency);

            Capacitor c3Std = twoPoleFilterParams.CalculateCapacitorC3br(filterSpec.CenterFrequency);

            Resistor r1Std = twoPoleFilterParams.CalculateResistorR1br();
            Resistor r2Std = twoPoleFilterParams.CalculateResistorR2br();
            Resistor r3Std = twoPoleFilterParams.CalculateResistorR3br();

            FilterStage filterStage = new FilterStage();
            // Stage numbers come from bsStageNo, not stageNo, so a call that also builds the twin
            // stage uses two consecutive numbers, such as 1 and 2.
            filterStage.FilterStageNumber = ++bsStageNo;
            // Qr, Ar and fr are read after the resistor calculations, under the parameter object's
            // current calculation type.
            filterStage.FilterStageQ = Math.Round(twoPoleFilterParams.Qr, 3);
            filterStage.FilterStageGain = Math.Round(twoPoleFilterParams.Ar, 3);
            filterStage.FilterStageFrequency = Math.Round(twoPoleFilterParams.fr, 3);
            filterStage.FilterStageGBW = filterStage.FilterStageGain * filterStage.FilterStageFrequency * filterStage.FilterStageQ * 100;
            filterStage.FilterStageTopology = FilterTopology.KRCH;

            // R4 is fixed at 2 kΩ and stored on the parameter object before R5 is calculated.
            Resistor r4Std = new Resistor("R4", 2000);

            twoPoleFilterParams.R4br = r4Std;
            Resistor r5Std = twoPoleFilterParams.CalculateResistorR5br();

            List<Element> listElements = new List<Element>();

            listElements.Add(r1Std);
            listElements.Add(r2Std);
            listElements.Add(r3Std);
            listElements.Add(r4Std);
            listElements.Add(r5Std);
            listElements.Add(c1Seed);
            listElements.Add(c2Std);
            listElements.Add(c3Std);

            OpAmp opa = new OpAmp("OpAmp");
            listElements.Add(opa);

            filterStage.ElementList = listElements;

            filterStage.TransferFunction = twoPoleFilterParams.CalculateTransferFunction(gain, filterSpec.CenterFrequency);
            AddToTotalTransferFunction(filterStage.TransferFunction);


            filterStage.GroupDelay = twoPoleFilterParams.CalculateGroupDelay(gain, filterSpec.CenterFrequency);
            AddToTotalGroupDelay(filterStage.GroupDelay);

            filterStageList.Add(filterStage);

            //////TWIN
            if (twoPoleFilterParams.CalcType == CalculationType.Real)
                return;

            // When the calculation type is not Real, a second stage is built: the type switches to
            // ComplexConj, and R1 to R5, Qr, Ar and fr are recalculated under it.
            twoPoleFilterParams.CalcType = CalculationType.ComplexConj;

            r1Std = twoPoleFilterParams.CalculateResistorR1br();
            r2Std = twoPoleFilterParams.CalculateResistorR2br();
            r3Std = twoPoleFilterParams.CalculateResistorR3br();

            filterStage = new FilterStage();
            filterStage.FilterStageNumber = ++bsStageNo;
            filterStage.FilterStageQ = Math.Round(twoPoleFilterParams.Qr, 3);
            filterStage.FilterStageGain = Math.Round(twoPoleFilterParams.Ar, 3);
            filterStage.FilterStageFrequency = Math.Round(twoPoleFilterParams.fr, 3);
            filterStage.FilterStageGBW = filterStage.FilterStageGain * filterStage.FilterStageFrequency * filterStage.FilterStageQ * 100;
            filterStage.FilterStageTopology = FilterTopology.KRCH;

            r4Std = new Resistor("R4", 2000);
            twoPoleFilterParams.R4br = r4Std;
            r5Std = twoPoleFilterParams.CalculateResistorR5br();

            listElements = new List<Element>();

            listElements.Add(r1Std);
            listElements.Add(r2Std);
            listElements.Add(r3Std);
            listElements.Add(r4Std);
            listElements.Add(r5Std);
            // The twin stage lists the same C1, C2 and C3 objects as the first stage; only the
            // resistors are recalculated.
            listElements.Add(c1Seed);
            listElements.Add(c2Std);
            listElements.Add(c3Std);

            opa = new OpAmp("OpAmp");
            listElements.Add(opa);

            filterStage.ElementList = listElements;
            filterStage.TransferFunction = twoPoleFilterParams.CalculateTransferFunction(gain, filterSpec.CenterFrequency);
            AddToTotalTransferFunction(filterStage.TransferFunction);

            filterStage.GroupDelay = twoPoleFilterParams.CalculateGroupDelay(gain, filterSpec.CenterFrequency);
            AddToTotalGroupDelay(filterStage.GroupDelay);

            filterStageList.Add(filterStage);
        }
    }
}
