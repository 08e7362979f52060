/*
 * Designs highpass filter stages by reusing the lowpass design flow and overriding each per-stage
 * builder: one-pole, one-pole differential, two-pole multiple feedback and two-pole Sallen-Key.
 * Each builder takes the Nth root of the overall gain as the stage gain. It seeds C1 from the
 * passband frequency and has a stage-specific parameter object compute the prototype values and
 * then the highpass components. C1 is always assigned before any Calculate call, and the highpass
 * conversions come after the prototype ones. Every stage adds its transfer function and group
 * delay to running totals through base helpers, then is appended to filterStageList.
 */
using System;
using System.Collections.Generic;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.Common;
using FilterPro.Common.Enumerations;

namespace FilterPro.BusinessLayer.FilterDesign.Highpass
{
    [Serializable]
    class FilterHighpass : FilterLowpass
    {
        /// <summary>
        /// The base constructor runs first, so this assignment overrides any value it leaves in
        /// filterType.
        /// </summary>
        public FilterHighpass() : base()
        {
            filterType = FilterType.Highpass;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this passes the given filterType through unchanged
        /// and does not force Highpass.
        /// </summary>
        public FilterHighpass(FilterType filterType, FilterResponse filterResponse,
                              FilterTopology filterTopology, FilterSpec filterSpec,
                              StandardValuePrefferedValueSeries resistorTolerance,
                              StandardValuePrefferedValueSeries capacitorTolerance)
            : base(filterType, filterResponse, filterTopology, filterSpec, resistorTolerance, capacitorTolerance)
        {
        }

        protected override void Get1PoleParameters(int stageNo)
        {
            // Per-stage gain is the Nth root of the total, rounded to 3 decimals; for example,
            // Gain 4 over 2 stages gives 4^(1/2) = 2. The double cast makes 1/N a floating
            // division; with integer division 1/2 would be 0 and every stage gain would be 1.
            double gain = Math.Round(Math.Pow(filterSpec.Gain, 1 / (double)filterSpec.NumberOfStages), 3);

            IHighpassOnePole onePole = new HighpassOnePoleFilterParameters(filterSpec, stageNo, filterResponse, resistorTolerance, capacitorTolerance);

            // The seed capacitance depends only on the passband frequency and must be on onePole
            // before any resistor is calculated.
            Capacitor C1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(filterSpec.PassbandFrequency));

            onePole.C1 = C1;
            // The return value is not kept here; R1 is computed before the highpass C1hp and R1hp
            // are requested.
            onePole.CalculateResistorR1(gain, filterSpec.PassbandFrequency);
            Capacitor C1hp = onePole.CalculateCapacitorC1hp(filterSpec.PassbandFrequency);
            Resistor R1hp = onePole.CalculateResistorR1hp(filterSpec.PassbandFrequency);

            FilterStage fs = new FilterStage();
            fs.FilterStageNumber = stageNo;
            // A single-pole stage is reported with a fixed Q of 0.5.
            fs.FilterStageQ = 0.5;
            fs.FilterStageGain = Math.Round(gain, 3);
            // Stage frequency is the passband divided by k; for example, 1000 Hz with k = 2 gives
            // 500 Hz.
            fs.FilterStageFrequency = Math.Round((1 / (onePole.k) * filterSpec.PassbandFrequency), 3);
            // Required gain-bandwidth is gain × frequency × Q × 100; for example, 2 × 1000 × 0.5 ×
            // 100 = 100000.
            fs.FilterStageGBW = fs.FilterStageGain * fs.FilterStageFrequency * fs.FilterStageQ * 100;
            fs.FilterStageTopology = FilterTopology.HighPassAK;
            List<Element> elementList = new List<Element>();
            elementList.Add(R1hp);
            elementList.Add(C1hp);
            // This tests the overall spec gain, not the per-stage gain. At Gain 1 the stage has no
            // R2/R3, only R1hp, C1hp and the op amp.
            if (filterSpec.Gain > 1)
            {
                // R3 is fixed at 1000 ohms and assigned to onePole before R2 is calculated from
                // the gain.
                Resistor R3 = new Resistor("R3", 1000);
                onePole.R3 = R3;
                Resistor R2 = onePole.CalculateResistorR2(gain, filterSpec.PassbandFrequency);
                elementList.Add(R2);
                elementList.Add(R3);
            }
            OpAmp opAmp = new OpAmp("OpAmp");
            elementList.Add(opAmp);
            fs.ElementList = elementList;
            fs.TransferFunction = onePole.CalculateTransferFunction(gain, filterSpec.PassbandFrequency);
            AddToTotalTransferFunction(fs.TransferFunction);
            fs.GroupDelay = onePole.CalculateGroupDelay(gain, filterSpec.PassbandFrequency);
            AddToTotalGroupDelay(fs.GroupDelay);
            filterStageList.Add(fs);
        }
        protected override void Get1PoleDifferentialParameters(int stageNo)
        {
            // The gain is negated for the differential stage's calculations. The stage record
            // stores -gain, so the reported gain is positive.
            double gain = -Math.Round(Math.Pow(filterSpec.Gain, 1 / (double)filterSpec.NumberOfStages), 3);

            HighpassOnePoleDifferentialFilterParameters onePole = new HighpassOnePoleDifferentialFilterParameters(filterSpec, stageNo, filterResponse, resistorTolerance, capacitorTolerance);

            Capacitor C1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(filterSpec.PassbandFrequency));

            onePole.C1 = C1;
            onePole.CalculateResistorR1(gain, filterSpec.PassbandFrequency);
            Capacitor C1hp = onePole.CalculateCapacitorC1hp(filterSpec.PassbandFrequency);
            Resistor R1hp = onePole.CalculateResistorR1hp(filterSpec.PassbandFrequency);
            Resistor R2hp = onePole.CalculateResistorR2hp(gain, filterSpec.PassbandFrequency);

            FilterStage fs = new FilterStage();
            fs.FilterStageNumber = stageNo;
            fs.FilterStageQ = 0.5;
            fs.FilterStageGain = Math.Round(-gain, 3);
            fs.FilterStageFrequency = Math.Round((1 / (onePole.k) * filterSpec.PassbandFrequency), 3);
            fs.FilterStageGBW = fs.FilterStageGain * fs.FilterStageFrequency * fs.FilterStageQ * 100;
            fs.FilterStageTopology = FilterTopology.HighPassDAK;
            List<Element> elementList = new List<Element>();
            elementList.Add(R1hp);
            elementList.Add(R2hp);
            elementList.Add(C1hp);
            // These are mirrored copies with the same values as C1hp, R1hp and R2hp, for the
            // second half of the differential circuit.
            elementList.Add(new Capacitor("C1diff", C1hp.Capacitance));
            elementList.Add(new Resistor("R1diff", R1hp.Resistance));
            elementList.Add(new Resistor("R2diff", R2hp.Resistance));
            // The differential stage lists an amplifier named "FDA" instead of "OpAmp".
            OpAmp diffAmp = new OpAmp("FDA");
            elementList.Add(diffAmp);
            fs.ElementList = elementList;
            fs.TransferFunction = onePole.CalculateTransferFunction(gain, filterSpec.PassbandFrequency);
            AddToTotalTransferFunction(fs.TransferFunction);
            fs.GroupDelay = onePole.CalculateGroupDelay(gain, filterSpec.PassbandFrequency);
            AddToTotalGroupDelay(fs.GroupDelay);
            filterStageList.Add(fs);
        }

        protected override void Get2PoleMFBparameters(int stageNo, bool isDifferential)
        {
            // The multiple-feedback stage is computed with a negative gain. FilterStageGain again
            // stores its negation.
            double gain = -Math.Round(Math.Pow(filterSpec.Gain, 1 / (double)filterSpec.NumberOfStages), 3);

            IHighpassTwoPoleMultipleFeedback twoPoleMFB = new HighpassTwoPoleMultipleFeedbackFilterParameters(filterSpec, stageNo, filterResponse, resistorTolerance, capacitorTolerance);

            Capacitor C1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(filterSpec.PassbandFrequency));

            twoPoleMFB.C1 = C1;
            ((ILowpassTwoPoleMultipleFeedback)twoPoleMFB).CalculateCapacitorC2(gain);
            twoPoleMFB.CalculateResistorR2(gain, filterSpec.PassbandFrequency);
            twoPoleMFB.CalculateResistorR1(gain, filterSpec.PassbandFrequency);
            ((ILowpassOnePole)twoPoleMFB).CalculateResistorR3(filterSpec.PassbandFrequency);
            Capacitor C1hp = twoPoleMFB.CalculateCapacitorC1hp(filterSpec.PassbandFrequency);
            Capacitor C2hp = twoPoleMFB.CalculateCapacitorC2hp(filterSpec.PassbandFrequency);
            Capacitor C3hp = twoPoleMFB.CalculateCapacitorC3hp(filterSpec.PassbandFrequency);
            Resistor R1hp = twoPoleMFB.CalculateResistorR1hp(filterSpec.PassbandFrequency);
            Resistor R2hp = twoPoleMFB.CalculateResistorR2hp(filterSpec.PassbandFrequency);

            FilterStage fs = new FilterStage();

            fs.FilterStageNumber = stageNo;
            // Q comes from the parameter object and is rounded to 3 decimals before the GBW
            // product uses it.
            fs.FilterStageQ = Math.Round(twoPoleMFB.Q, 3);
            fs.FilterStageGain = Math.Round(-gain, 3);
            fs.FilterStageFrequency = Math.Round((1 / (twoPoleMFB.k) * filterSpec.PassbandFrequency), 3);
            fs.FilterStageGBW = fs.FilterStageGain * fs.FilterStageFrequency * fs.FilterStageQ * 100;
            fs.TransferFunction = twoPoleMFB.CalculateTransferFunction(gain, filterSpec.PassbandFrequency);
            AddToTotalTransferFunction(fs.TransferFunction);
            fs.GroupDelay = twoPoleMFB.CalculateGroupDelay(gain, filterSpec.PassbandFrequency);
            AddToTotalGroupDelay(fs.GroupDelay);

            // The transfer function and group delay above are already computed, so the
            // differential adjustment to R2hp below does not affect them.
            if (isDifferential)
            {
                fs.FilterStageTopology = FilterTopology.HighPass2p1zMFBDifferential;
                // R2hp becomes the closest standard value to twice its resistance in the resistor
                // series; for example, 10 kΩ is replaced by the closest standard value to 20 kΩ.
                R2hp.Resistance = StandardElementValue.FindStandardValueGeneric(R2hp.Resistance * 2, resistorTolerance, StandardValueOptions.Closest);
            }
            else
            {
                fs.FilterStageTopology = FilterTopology.HighPass2p1zMFB;
            }

            List<Element> elementList = new List<Element>();
            elementList.Add(R1hp);
            elementList.Add(R2hp);
            elementList.Add(C1hp);
            elementList.Add(C2hp);
            elementList.Add(C3hp);
            OpAmp amplifier;
            if (isDifferential)
            {
                // Only C1–C3 and R1 get mirrored copies; the doubled R2hp appears once in the
                // list.
                elementList.Add(new Capacitor("C1diff", C1hp.Capacitance));
                elementList.Add(new Capacitor("C2diff", C2hp.Capacitance));
                elementList.Add(new Capacitor("C3diff", C3hp.Capacitance));
                elementList.Add(new Resistor("R1diff", R1hp.Resistance));
                amplifier = new OpAmp("FDA");
            }
            else
                amplifier = new OpAmp("OpAmp");
            elementList.Add(amplifier);
            fs.ElementList = elementList;

            filterStageList.Add(fs);
        } // function Get2PoleMFBparameters

        protected override void Get2PoleSKparameters(int stageNo)
        {
            // The Sallen-Key stage uses a positive gain, so its stage gain is stored without
            // negation.
            double gain = Math.Round(Math.Pow(filterSpec.Gain, 1 / (double)filterSpec.NumberOfStages), 3);

            IHighpassTwoPoleSallenKey sk = new HighpassTwoPoleSallenKeyFilterParameters(filterSpec, stageNo, filterResponse, resistorTolerance, capacitorTolerance);

            Capacitor C1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(filterSpec.PassbandFrequency));

            sk.C1 = C1;
            // C2 is calculated after C1 is set, and the resistors R1 and R2 follow in that order
            // before the highpass conversions.
            sk.CalculateCapacitorC2(gain, filterSpec.PassbandFrequency);
            sk.CalculateResistorR1(gain, filterSpec.PassbandFrequency);
            sk.CalculateResistorR2(gain, filterSpec.PassbandFrequency);

            Capacitor C1hp = sk.CalculateCapacitorC1hp(filterSpec.PassbandFrequency);
            Capacitor C2hp = sk.CalculateCapacitorC2hp(filterSpec.PassbandFrequency);
            Resistor R1hp = sk.CalculateResistorR1hp(filterSpec.PassbandFrequency);
            Resistor R2hp = sk.CalculateResistorR2hp(filterSpec.PassbandFrequency);

            FilterStage fs = new FilterStage();
            fs.FilterStageNumber = stageNo;
            fs.FilterStageQ = Math.Round(sk.Q, 3);
            fs.FilterStageGain = Math.Round(gain, 3);
            fs.FilterStageFrequency = Math.Round((1 / (sk.k) * filterSpec.PassbandFrequency), 3);
            fs.FilterStageGBW = fs.FilterStageGain * fs.FilterStageFrequency * fs.FilterStageQ * 100;
            fs.FilterStageTopology = FilterTopology.HighPassSK;
            List<Element> elementList = new List<Element>();
            elementList.Add(R1hp);
            elementList.Add(R2hp);
            elementList.Add(C1hp);
            elementList.Add(C2hp);
            // This tests the per-stage gain, unlike the one-pole builder. At a stage gain of 1 the
            // stage is a follower without R3/R4.
            if (gain > 1)
            {
                // R3 is fixed at 2500 ohms and assigned to sk before R4 is calculated from the
                // gain.
                Resistor R3 = new Resistor("R3", 2500);
                sk.R3 = R3;
                Resistor R4 = sk.CalculateResistorR4(gain);
                elementList.Add(R3);
                elementList.Add(R4);
            }
            OpAmp opAmp = new OpAmp("OpAmp");
            elementList.Add(opAmp);
            fs.ElementList = elementList;
            // The stage transfer function and group delay are added to the filter totals before
            // the stage is appended.
            fs.TransferFunction = sk.CalculateTransferFunction(gain, filterSpec.PassbandFrequency);
            AddToTotalTransferFunction(fs.TransferFunction);
            fs.GroupDelay = sk.CalculateGroupDelay(gain, filterSpec.PassbandFrequency);
            AddToTotalGroupDelay(fs.GroupDelay);
            filterStageList.Add(fs);
        }
    }
}
