/*
 * Computes component values, stage metrics, transfer function and group delay for high-pass stages
 * by overriding the low-pass stage's hooks for first-order single-ended and differential stages
 * and for second-order multiple-feedback and Sallen-Key stages. Each Get method creates a
 * parameters calculator and fixes one element from the locked element, or from a seed capacitance
 * when no branch matches. It derives the remaining values through the calculator, then asks it for
 * the high-pass elements that go into ElementList. Every Get method also writes a capacitance into
 * the shared SeedCap setting, fills the stage Number, Q, Gain, Frequency, GBW and Topology
 * properties, and sets TransferFunction and GroupDelay. The Recalculate methods rebuild only
 * TransferFunction and GroupDelay from an edited element list, looking each element up by ID.
 */
using FilterPro.BusinessLayer.FilterDesign.Highpass;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using System;
using System.Collections.Generic;

namespace FilterPro.BusinessLayer.FilterDesign.Highpass
{
    /// <summary>
    /// The High Pass Filter Stage represents a first or second order high pass filter stage.  The idea behind this is that a filter is composed of
    /// multiple stages that may be of differing orders. This class builds on the low pass filter stage and supplies the high pass filter topologies.
    /// </summary>
    [Serializable]
    internal class FilterStageHighpass : FilterStageLowpass
    {
        /// <summary>
        /// Creates a stage with no design inputs and leaves all setup to the low-pass base's
        /// parameterless constructor.
        /// </summary>
        public FilterStageHighpass()
            : base()
        { }

        /// <summary>
        /// Forwards every design input to the low-pass base constructor; this class declares no
        /// fields, and its overrides read only the inherited _stageNumber, _stageGain,
        /// _filterResponse, _filterSpec and tolerance fields.
        /// </summary>
        public FilterStageHighpass(int stageNumber, double stageGain, FilterResponse filterResponse, FilterTopology filterTopology, FilterSpec filterSpec, 
            StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol)
            : base(stageNumber, stageGain, filterResponse, filterTopology, filterSpec, resistorTol, capacitorTol)
        {}

        /// <summary>
        /// Returns the element list that corresponds to a high pass first order single end filter.
        /// </summary>
        /// <param name="elementID">String that identifies which element the user locked for the calculation.</param>
        /// <param name="elementValue">Value of the element correspoding to the elementID</param>
        protected override void Get1PoleParameters(string elementID, double elementValue)
        {
            // The calculator keeps the values assigned to it, so each branch below assigns its
            // seed element before calling the Calculate methods that derive the other element from
            // it.
            IHighpassOnePole onePoleFilterParameters = new HighpassOnePoleFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);
            Capacitor C1;
            Resistor R1;

            if (elementID == "C1")
            {
                // Locking C1 turns its capacitance into an R1 equal to that capacitor's reactance
                // at the passband frequency, 1/(2πfC); for example f = 1000 Hz and C = 10 nF give
                // about 15.9 kΩ, from which the calculator then derives C1.
                R1 = new Resistor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                onePoleFilterParameters.R1 = R1;
                C1 = onePoleFilterParameters.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R1")
            {
                // The mirror case: a locked resistance R gives C1 = 1/(2πfR), so R = 10 kΩ at 1000
                // Hz gives about 15.9 nF before R1 is derived.
                C1 = new Capacitor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                onePoleFilterParameters.C1 = C1;
                R1 = onePoleFilterParameters.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
            }
            else
            {
                // Any other ID, including R2, R3 or an empty string, falls back to a seed
                // capacitance picked for the passband frequency, and R1 is derived from it.
                C1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandFrequency));
                onePoleFilterParameters.C1 = C1;
                R1 = onePoleFilterParameters.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
            } 

            // The elements that actually go into the list are computed after the branch, so they
            // reflect whichever pair the branch left on the calculator.
            Capacitor C1hp = onePoleFilterParameters.CalculateCapacitorC1hp(_filterSpec.PassbandFrequency);
            Resistor R1hp = onePoleFilterParameters.CalculateResistorR1hp(_filterSpec.PassbandFrequency);

            // Stores this stage's C1 in the shared SeedCap setting, so any code that later reads
            // that setting sees this capacitance.
            Common.Properties.Settings.Default.SeedCap = C1.Capacitance;
            FilterStageNumber = _stageNumber;
            // Q is fixed at 0.5 for a first-order stage instead of coming from the calculator, and
            // it feeds the GBW figure below.
            FilterStageQ = 0.5;
            FilterStageGain = Math.Round(_stageGain, 3);
            // Stage frequency is the passband frequency divided by the calculator's k, rounded to
            // three decimals; for example f = 1000 Hz with k = 0.8 gives 1250.
            FilterStageFrequency = Math.Round((1.0 / onePoleFilterParameters.k) * _filterSpec.PassbandFrequency, 3);
            // GBW uses the already rounded gain and frequency: gain 2, frequency 1250 and Q 0.5
            // give 2 × 1250 × 0.5 × 100 = 125000.
            FilterStageGBW = FilterStageGain * FilterStageFrequency * FilterStageQ * 100;
            FilterStageTopology = FilterTopology.Single_Pole1;

            // The list holds the two high-pass elements first, then any gain resistors, then the
            // amplifier; the Recalculate methods look elements up by ID, not by position.
            List<Element> tempElementList = new List<Element>();
            tempElementList.Add(R1hp);
            tempElementList.Add(C1hp);
            Resistor R2hp, R3hp;

            // Gain resistors are added only above unity gain, so at a gain of 1 or less the list
            // holds just the two high-pass elements and the op amp.
            if (_stageGain > 1)
            {
                // A locked R3 or R2 is used as given and the other is derived from the gain; any
                // other lock, including C1 or R1, starts from a default R3 of 1000 Ω.
                if (elementID == "R3")
                {
                    R3hp = new Resistor("R3", elementValue);
                    onePoleFilterParameters.R3 = R3hp;
                    R2hp = onePoleFilterParameters.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                }
                else if (elementID == "R2")
                {
                    R2hp = new Resistor("R2", elementValue);
                    onePoleFilterParameters.R2 = R2hp;
                    R3hp = onePoleFilterParameters.CalculateResistorR3(_stageGain);
                }
                else
                {
                    R3hp = new Resistor("R3", 1000.0);
                    onePoleFilterParameters.R3 = R3hp;
                    R2hp = onePoleFilterParameters.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                }
                tempElementList.Add(R2hp);
                tempElementList.Add(R3hp);
            }

            OpAmp op = new OpAmp("OpAmp");
            tempElementList.Add(op);
            ElementList = tempElementList;
            // Transfer function and group delay use the unrounded _stageGain together with the
            // calculator state set by all the steps above.
            TransferFunction = onePoleFilterParameters.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = onePoleFilterParameters.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// Returns the element list that corresponds to a high pass first order differential filter.
        /// </summary>
        /// <param name="elementID">String that identifies which element the user locked for the calculation.</param>
        /// <param name="elementValue">Value of the element correspoding to the elementID</param>
        protected override void Get1PoleDifferentialParameters(string elementID, double elementValue)
        {
            // Unlike the other Get methods, this one works through the concrete calculator type,
            // and each branch computes its own high-pass elements instead of sharing a step after
            // the branch.
            HighpassOnePoleDifferentialFilterParameters onePoleDiffFilterParameters = new HighpassOnePoleDifferentialFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);
            // The calculators receive the negated gain, while FilterStageGain below keeps the
            // unnegated rounded value; for example a _stageGain of 2 is passed as −2 but recorded
            // as 2.
            double stageGain = -_stageGain;
            Capacitor C1, C1hp;
            Resistor R1, R1hp, R2hp;

            if (elementID == "C1")
            {
                R1 = new Resistor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                onePoleDiffFilterParameters.R1 = R1;
                C1 = onePoleDiffFilterParameters.CalculateCapacitorC1(stageGain, _filterSpec.PassbandFrequency);
                C1hp = onePoleDiffFilterParameters.CalculateCapacitorC1hp(_filterSpec.PassbandFrequency);
                R1hp = onePoleDiffFilterParameters.CalculateResistorR1hp(_filterSpec.PassbandFrequency);
                R2hp = onePoleDiffFilterParameters.CalculateResistorR2hp(stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R1")
            {
                C1 = new Capacitor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                onePoleDiffFilterParameters.C1 = C1;
                R1 = onePoleDiffFilterParameters.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                C1hp = onePoleDiffFilterParameters.CalculateCapacitorC1hp(_filterSpec.PassbandFrequency);
                R1hp = onePoleDiffFilterParameters.CalculateResistorR1hp(_filterSpec.PassbandFrequency);
                R2hp = onePoleDiffFilterParameters.CalculateResistorR2hp(stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R2")
            {
                // A locked R2 is used directly and fixes R1hp through the gain-aware overload; C1
                // and R1 are not assigned on this path, so nothing after the branch can read them,
                // and SeedCap below takes C1hp instead.
                R2hp = new Resistor(elementID, elementValue);
                onePoleDiffFilterParameters.R2hp = R2hp;
                R1hp = onePoleDiffFilterParameters.CalculateResistorR1hp(stageGain, _filterSpec.PassbandFrequency);
                C1hp = onePoleDiffFilterParameters.CalculateCapacitorC1hp(_filterSpec.PassbandFrequency);
            }
            else
            {
                // Any other ID falls back to a seed capacitance for the passband frequency, the
                // same route an unmatched lock takes in the single-ended stage.
                C1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandFrequency));
                onePoleDiffFilterParameters.C1 = C1;
                R1 = onePoleDiffFilterParameters.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                C1hp = onePoleDiffFilterParameters.CalculateCapacitorC1hp(_filterSpec.PassbandFrequency);
                R1hp = onePoleDiffFilterParameters.CalculateResistorR1hp(_filterSpec.PassbandFrequency);
                R2hp = onePoleDiffFilterParameters.CalculateResistorR2hp(stageGain, _filterSpec.PassbandFrequency);
            }

            Common.Properties.Settings.Default.SeedCap = C1hp.Capacitance;
            FilterStageNumber = _stageNumber;
            FilterStageQ = 0.5;
            FilterStageGain = Math.Round(_stageGain, 3);
            // Same frequency rule as the single-ended stage: the passband frequency divided by k,
            // rounded to three decimals.
            FilterStageFrequency = Math.Round((1.0 / onePoleDiffFilterParameters.k) * _filterSpec.PassbandFrequency, 3);
            FilterStageGBW = FilterStageGain * FilterStageFrequency * FilterStageQ * 100;
            FilterStageTopology = FilterTopology.Single_Pole2;

            // The FDA stage lists each of the three high-pass elements twice: the originals, then
            // new objects with equal values under C1diff, R1diff and R2diff, so a later edit to
            // one copy leaves the other unchanged.
            List<Element> tempElementList = new List<Element>();
            tempElementList.Add(R1hp);
            tempElementList.Add(R2hp);
            tempElementList.Add(C1hp);
            tempElementList.Add(new Capacitor("C1diff", C1hp.Capacitance));
            tempElementList.Add(new Resistor("R1diff", R1hp.Resistance));
            tempElementList.Add(new Resistor("R2diff", R2hp.Resistance));
            OpAmp fda = new OpAmp("FDA");
            tempElementList.Add(fda);
            ElementList = tempElementList;
            TransferFunction = onePoleDiffFilterParameters.CalculateTransferFunction(stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = onePoleDiffFilterParameters.CalculateGroupDelay(stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// Returns the element list for both single end and differential Multiple Feedback Filter Topologies.
        /// </summary>
        /// <param name="elementID">String that identifies which element the user locked for the calculation.</param>
        /// <param name="elementValue">Value of the element correspoding to the elementID</param>
        /// <param name="isDifferential">Boolean that identifies whether or not the topology in question is differential. True=differential; False=single-end</param>
        protected override void Get2PoleMFBparameters(string elementID, double elementValue, bool isDifferential)
        {
            // A differential MFB stage scales values by 2 in two places, the locked-R2 conversion
            // and the final R2hp; a single-ended stage uses 1, which leaves both unchanged.
            double _differentialElementMultiplier = isDifferential ? 2.0 : 1.0;
            IHighpassTwoPoleMultipleFeedback twoPoleMFBParameters = new HighpassTwoPoleMultipleFeedbackFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);
            // The MFB stage is driven with the negated gain, as in the differential first-order
            // stage, while FilterStageGain keeps the unnegated rounded value.
            double stageGain = -_stageGain;
            Capacitor C1, C2, C1hp, C2hp, C3hp;
            Resistor R1, R2, R3, R1hp, R2hp;

            if (elementID == "C1")
            {
                R1 = new Resistor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                twoPoleMFBParameters.R1 = R1;
                R2 = twoPoleMFBParameters.CalculateResistorR2(stageGain, _filterSpec.PassbandFrequency);
                C1 = twoPoleMFBParameters.CalculateCapacitorC1(stageGain, _filterSpec.PassbandFrequency);
                // These casts call the ILowpassTwoPoleMultipleFeedback members on the same
                // calculator object, so R3 and C2 are computed from the values already assigned to
                // it.
                R3 = ((ILowpassTwoPoleMultipleFeedback)twoPoleMFBParameters).CalculateResistorR3(stageGain, _filterSpec.PassbandFrequency);
                C2 = ((ILowpassTwoPoleMultipleFeedback)twoPoleMFBParameters).CalculateCapacitorC2(stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R1")
            {
                C1 = new Capacitor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                twoPoleMFBParameters.C1 = C1;
                // With R1 locked, C2 uses the gain-only overload and R3 comes through
                // ILowpassOnePole with only the frequency, the same sequence as the default
                // branch.
                C2 = ((ILowpassTwoPoleMultipleFeedback)twoPoleMFBParameters).CalculateCapacitorC2(stageGain);
                R2 = twoPoleMFBParameters.CalculateResistorR2(stageGain, _filterSpec.PassbandFrequency);
                R1 = twoPoleMFBParameters.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                R3 = ((ILowpassOnePole)twoPoleMFBParameters).CalculateResistorR3(_filterSpec.PassbandFrequency);
            }
            else if (elementID == "C2")
            {
                R2 = new Resistor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                twoPoleMFBParameters.R2 = R2;
                R1 = twoPoleMFBParameters.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                C1 = twoPoleMFBParameters.CalculateCapacitorC1(stageGain, _filterSpec.PassbandFrequency);
                R3 = ((ILowpassTwoPoleMultipleFeedback)twoPoleMFBParameters).CalculateResistorR3(stageGain, _filterSpec.PassbandFrequency);
                C2 = ((ILowpassTwoPoleMultipleFeedback)twoPoleMFBParameters).CalculateCapacitorC2(stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R2")
            {
                // The locked resistance is divided by the multiplier before conversion, so a
                // differential stage gets twice the capacitance; for example 10 kΩ at 1000 Hz
                // gives about 15.9 nF single-ended and 31.8 nF differential.
                C2 = new Capacitor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue/_differentialElementMultiplier));
                twoPoleMFBParameters.C2 = C2;
                C1 = twoPoleMFBParameters.CalculateCapacitorC1(stageGain, _filterSpec.PassbandFrequency);
                R2 = twoPoleMFBParameters.CalculateResistorR2(stageGain, _filterSpec.PassbandFrequency);
                R1 = twoPoleMFBParameters.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                R3 = ((ILowpassOnePole)twoPoleMFBParameters).CalculateResistorR3(_filterSpec.PassbandFrequency);
            }
            else if (elementID == "C3")
            {
                // A locked C3 becomes R3 through the same reactance conversion, 1/(2πfC).
                R3 = new Resistor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                twoPoleMFBParameters.R3 = R3;
                // R2 is then fixed at twice R3, so R3 = 10 kΩ gives R2 = 20 kΩ, and R1, C1 and C2
                // are derived from that pair.
                R2 = new Resistor("R2", R3.Resistance * 2);
                twoPoleMFBParameters.R2 = R2;
                R1 = twoPoleMFBParameters.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                C1 = twoPoleMFBParameters.CalculateCapacitorC1(stageGain, _filterSpec.PassbandFrequency);
                C2 = ((ILowpassTwoPoleMultipleFeedback)twoPoleMFBParameters).CalculateCapacitorC2(stageGain, _filterSpec.PassbandFrequency);
            }
            else
            {
                // Any unmatched ID seeds C1 from the passband frequency and follows the same
                // derivation sequence as a locked R1.
                C1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandFrequency));
                twoPoleMFBParameters.C1 = C1;
                C2 = ((ILowpassTwoPoleMultipleFeedback)twoPoleMFBParameters).CalculateCapacitorC2(stageGain);
                R2 = twoPoleMFBParameters.CalculateResistorR2(stageGain, _filterSpec.PassbandFrequency);
                R1 = twoPoleMFBParameters.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                R3 = ((ILowpassOnePole)twoPoleMFBParameters).CalculateResistorR3(_filterSpec.PassbandFrequency);
            }

            // The five high-pass elements are computed only after the branch, from whichever
            // values it left on the calculator.
            C1hp = twoPoleMFBParameters.CalculateCapacitorC1hp(_filterSpec.PassbandFrequency);
            C2hp = twoPoleMFBParameters.CalculateCapacitorC2hp(_filterSpec.PassbandFrequency);
            C3hp = twoPoleMFBParameters.CalculateCapacitorC3hp(_filterSpec.PassbandFrequency);
            R1hp = twoPoleMFBParameters.CalculateResistorR1hp(_filterSpec.PassbandFrequency);
            R2hp = twoPoleMFBParameters.CalculateResistorR2hp(_filterSpec.PassbandFrequency);

            // SeedCap records C1 from the branch, not the listed C1hp.
            Common.Properties.Settings.Default.SeedCap = C1.Capacitance;
            FilterStageNumber = _stageNumber;
            // Unlike first-order stages, Q comes from the calculator, rounded to three decimals,
            // and it feeds GBW below.
            FilterStageQ = Math.Round(twoPoleMFBParameters.Q, 3);
            FilterStageGain = Math.Round(_stageGain, 3);
            FilterStageFrequency = Math.Round((1.0 / twoPoleMFBParameters.k) * _filterSpec.PassbandFrequency, 3);
            FilterStageGBW = FilterStageGain * FilterStageFrequency * FilterStageQ * 100;
            // Transfer function and group delay are taken before R2hp is rescaled below for the
            // differential case.
            TransferFunction = twoPoleMFBParameters.CalculateTransferFunction(stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = twoPoleMFBParameters.CalculateGroupDelay(stageGain, _filterSpec.PassbandFrequency);
            if (isDifferential)
            {
                FilterStageTopology = FilterTopology.Multiple_Feedback2;
                // For the FDA version R2hp is doubled and snapped to the closest standard value in
                // the resistor series; for example 10 kΩ becomes 20 kΩ when that value is in the
                // series, and Recalculate2PoleMFBTransferFunctionAndGroupDelay halves it again
                // before computing.
                R2hp.Resistance = StandardElementValue.FindStandardValueGeneric(R2hp.Resistance * _differentialElementMultiplier, _resistorTol, StandardValueOptions.Closest);
            }
            else { FilterStageTopology = FilterTopology.Multiple_Feedback1; }

            List<Element> tempElementList = new List<Element>();
            tempElementList.Add(R1hp);
            tempElementList.Add(R2hp);
            tempElementList.Add(C1hp);
            tempElementList.Add(C2hp);
            tempElementList.Add(C3hp);

            // Differential stages add new capacitors with equal values under C1diff, C2diff and
            // C3diff plus R1diff, and use an FDA in place of the op amp; R2hp appears once,
            // holding the doubled value.
            if (isDifferential)
            {
                tempElementList.Add(new Capacitor("C1diff", C1hp.Capacitance));
                tempElementList.Add(new Capacitor("C2diff", C2hp.Capacitance));
                tempElementList.Add(new Capacitor("C3diff", C3hp.Capacitance));
                tempElementList.Add(new Resistor("R1diff", R1hp.Resistance));
                OpAmp fda = new OpAmp("FDA");
                tempElementList.Add(fda);
            }
            else
            {
                OpAmp op = new OpAmp("OpAmp");
                tempElementList.Add(op);
            }
            ElementList = tempElementList;
        }
        /// <summary>
        /// Returns the element list that corresponds to a second order Sallen Key filter topology.
        /// </summary>
        /// <param name="elementID">String that identifies which element the user locked for the calculation.</param>
        /// <param name="elementValue">Value of the element correspoding to the elementID</param>
        protected override void Get2PoleSKparameters(string elementID, double elementValue)
        {
            // Every branch sets both resistors and both capacitors; locking a capacitor makes R1
            // and R2 equal, while locking a resistor, or nothing, derives both resistors from the
            // calculator.
            IHighpassTwoPoleSallenKey twoPoleSKParameters = new HighpassTwoPoleSallenKeyFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);
            Capacitor C1, C2;
            Resistor R1, R2; 

            if (elementID == "C1")
            {
                R1 = new Resistor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                twoPoleSKParameters.R1 = R1;
                // The locked C1's reactance sets both R1 and R2 to the same value before the two
                // capacitors are derived from them.
                R2 = new Resistor("R2", R1.Resistance);
                twoPoleSKParameters.R2 = R2;
                C1 = twoPoleSKParameters.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                C2 = twoPoleSKParameters.CalculateCapacitorC2(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R1")
            {
                C1 = new Capacitor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                twoPoleSKParameters.C1 = C1;
                C2 = twoPoleSKParameters.CalculateCapacitorC2(_stageGain, _filterSpec.PassbandFrequency);
                R1 = twoPoleSKParameters.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                R2 = twoPoleSKParameters.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "C2")
            {
                R2 = new Resistor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                twoPoleSKParameters.R2 = R2;
                // Locking C2 sets R2 first and copies its value into R1, the mirror of the C1
                // case.
                R1 = new Resistor("R1", R2.Resistance);
                twoPoleSKParameters.R1 = R1;
                C1 = twoPoleSKParameters.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                C2 = twoPoleSKParameters.CalculateCapacitorC2(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R2")
            {
                C2 = new Capacitor(elementID, 1.0 / (2.0 * Math.PI * _filterSpec.PassbandFrequency * elementValue));
                twoPoleSKParameters.C2 = C2;
                C1 = twoPoleSKParameters.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                R1 = twoPoleSKParameters.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                R2 = twoPoleSKParameters.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
            }
            else
            {
                // Any unmatched ID seeds C1 from the passband frequency, then derives C2, R1 and
                // R2 in the same order as a locked R1.
                C1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandFrequency));
                twoPoleSKParameters.C1 = C1;
                C2 = twoPoleSKParameters.CalculateCapacitorC2(_stageGain, _filterSpec.PassbandFrequency);
                R1 = twoPoleSKParameters.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                R2 = twoPoleSKParameters.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
            }

            // The high-pass elements are computed after the branch, from the values it assigned to
            // the calculator.
            Capacitor C1hp = twoPoleSKParameters.CalculateCapacitorC1hp(_filterSpec.PassbandFrequency);
            Capacitor C2hp = twoPoleSKParameters.CalculateCapacitorC2hp(_filterSpec.PassbandFrequency);
            Resistor R1hp = twoPoleSKParameters.CalculateResistorR1hp(_filterSpec.PassbandFrequency);
            Resistor R2hp = twoPoleSKParameters.CalculateResistorR2hp(_filterSpec.PassbandFrequency);

            Common.Properties.Settings.Default.SeedCap = C1.Capacitance;
            FilterStageNumber = _stageNumber;
            // Q comes from the calculator, rounded to three decimals, and it feeds GBW below.
            FilterStageQ = Math.Round(twoPoleSKParameters.Q, 3);
            FilterStageGain = Math.Round(_stageGain, 3);
            FilterStageFrequency = Math.Round((1.0 / twoPoleSKParameters.k) * _filterSpec.PassbandFrequency, 3);
            FilterStageGBW = FilterStageGain * FilterStageFrequency * FilterStageQ * 100;
            FilterStageTopology = FilterTopology.Active_Sallen_Key1;

            List<Element> tempElementList = new List<Element>();
            tempElementList.Add(R1hp);
            tempElementList.Add(R2hp);
            tempElementList.Add(C1hp);
            tempElementList.Add(C2hp);
            Resistor R3, R4;

            // Gain resistors are added only above unity gain; a locked R3 or R4 is used as given,
            // and otherwise R3 defaults to 2500 Ω, unlike the 1000 Ω default of the first-order
            // stage.
            if (_stageGain > 1)
            {
                if (elementID == "R3")
                {
                    R3 = new Resistor(elementID, elementValue);
                    twoPoleSKParameters.R3 = R3;
                    R4 = twoPoleSKParameters.CalculateResistorR4(_stageGain);
                }
                else if (elementID == "R4")
                {
                    R4 = new Resistor(elementID, elementValue);
                    twoPoleSKParameters.R4 = R4;
                    R3 = twoPoleSKParameters.CalculateResistorR3(_stageGain);
                }
                else
                {
                    R3 = new Resistor("R3", 2500.0);
                    twoPoleSKParameters.R3 = R3;
                    R4 = twoPoleSKParameters.CalculateResistorR4(_stageGain);
                }
                tempElementList.Add(R3);
                tempElementList.Add(R4);
            }

            OpAmp op = new OpAmp("OpAmp");
            tempElementList.Add(op);
            ElementList = tempElementList;
            // The Sallen-Key calculator gets the gain unnegated, unlike the MFB and differential
            // first-order stages.
            TransferFunction = twoPoleSKParameters.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = twoPoleSKParameters.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// Recalculate the transfer function and group delay based on a re-edited element list.
        /// </summary>
        /// <param name="elementList">The element list that represents a single pole filter</param>
        protected override void Recalculate1PoleTransferFunctionAndGroupDelay(List<Element> elementList)
        {
            // A fresh calculator is filled only from the edited list, so the result depends on the
            // listed values and not on any calculator state left by a Get method.
            IHighpassOnePole onePoleFilterParameters = new HighpassOnePoleFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);
            // List.Find returns null when no element has the ID, and that null is assigned
            // unchanged; a cast throws if an element with the ID has a different type.
            onePoleFilterParameters.C1hp = (Capacitor)elementList.Find(ele => ele.ID == "C1");
            onePoleFilterParameters.R1hp = (Resistor)elementList.Find(ele => ele.ID == "R1");
            onePoleFilterParameters.R2 = (Resistor)elementList.Find(ele => ele.ID == "R2");
            onePoleFilterParameters.R3 = (Resistor)elementList.Find(ele => ele.ID == "R3");
            TransferFunction = onePoleFilterParameters.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = onePoleFilterParameters.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// Recalculate the transfer function and group delay based on a re-edited element list.
        /// </summary>
        /// <param name="elementList">The element list that represents a single pole differential filter</param>
        protected override void Recalculate1PoleDifferentialTransferFunctionAndGroupDelay(List<Element> elementList)
        {
            // The fresh calculator receives only the listed values, so earlier Get calls leave no
            // state in it.
            HighpassOnePoleDifferentialFilterParameters onePoleDifferentialFilterParameters = new HighpassOnePoleDifferentialFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);
            // The gain is negated here exactly as in Get1PoleDifferentialParameters, so the
            // recomputed curve matches the one the stage was built with.
            double stageGain = -_stageGain;
            // Only the original C1, R1 and R2 are read; the copies carry different IDs, so Find
            // never returns them.
            onePoleDifferentialFilterParameters.C1hp = (Capacitor)elementList.Find(ele => ele.ID == "C1");
            onePoleDifferentialFilterParameters.R1hp = (Resistor)elementList.Find(ele => ele.ID == "R1");
            onePoleDifferentialFilterParameters.R2hp = (Resistor)elementList.Find(ele => ele.ID == "R2");
            TransferFunction = onePoleDifferentialFilterParameters.CalculateTransferFunction(stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = onePoleDifferentialFilterParameters.CalculateGroupDelay(stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// Recalculate the transfer function and group delay based on a re-edited element list.
        /// </summary>
        /// <param name="elementList">The element list that represents a two pole filter</param>
        /// <param name="isDifferential">Boolean that tells whether or not the filter is a differential filter. True=differential; False=single-end.</param>
        protected override void Recalculate2PoleMFBTransferFunctionAndGroupDelay(List<Element> elementList, bool isDifferential)
        {
            IHighpassTwoPoleMultipleFeedback twoPoleMFBParameters = new HighpassTwoPoleMultipleFeedbackFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol); //class used to calculate the new transfer function and group delay parameters.
            twoPoleMFBParameters.C1hp = (Capacitor)elementList.Find(ele => ele.ID == "C1"); //populates the class's member fiels with the respective component values.
            twoPoleMFBParameters.C2hp = (Capacitor)elementList.Find(ele => ele.ID == "C2");
            twoPoleMFBParameters.C3hp = (Capacitor)elementList.Find(ele => ele.ID == "C3");
            twoPoleMFBParameters.R1hp = (Resistor)elementList.Find(ele => ele.ID == "R1");
            twoPoleMFBParameters.R2hp = (Resistor)elementList.Find(ele => ele.ID == "R2");

            double diffR2hp = twoPoleMFBParameters.R2hp.Resistance; //Holder for R2 so it can be recalled after the non-standard resistor value is used.
            // Because Resistor is a class, R2hp is the same object stored in elementList, so the
            // temporary halving below changes the listed element until it is restored after the
            // calculation.
            if (isDifferential)
            {
                // Halving undoes the doubling in Get2PoleMFBparameters before snapping to the
                // closest standard value; for example 20 kΩ becomes 10 kΩ when that value is in
                // the series.
                twoPoleMFBParameters.R2hp.Resistance = StandardElementValue.FindStandardValueGeneric(twoPoleMFBParameters.R2hp.Resistance / 2.0, _resistorTol, StandardValueOptions.Closest);
            }
            TransferFunction = twoPoleMFBParameters.CalculateTransferFunction(-_stageGain, _filterSpec.PassbandFrequency);//creates the new transfer function and group delay properties for this stage.
            GroupDelay = twoPoleMFBParameters.CalculateGroupDelay(-_stageGain, _filterSpec.PassbandFrequency);
            if (isDifferential) { twoPoleMFBParameters.R2hp.Resistance = diffR2hp; } //set R2 back if it was a differential filter.
        }

        /// <summary>
        /// Recalculate the transfer function and group delay based on a re-edited element list.
        /// </summary>
        /// <param name="elementList">The element list that represents a two pole filter with Sallen Key Topology</param>
        protected override void Recalculate2PoleSKTransferFunctionAndGroupDelay(List<Element> elementList)
        {
            IHighpassTwoPoleSallenKey twoPoleSK = new HighpassTwoPoleSallenKeyFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol); //class used to calculate the new transfer function and group delay parameters.
            twoPoleSK.C1hp = (Capacitor)elementList.Find(ele => ele.ID == "C1"); //populates the class's member fiels with the respective component values.
            twoPoleSK.C2hp = (Capacitor)elementList.Find(ele => ele.ID == "C2");
            twoPoleSK.R1hp = (Resistor)elementList.Find(ele => ele.ID == "R1");
            twoPoleSK.R2hp = (Resistor)elementList.Find(ele => ele.ID == "R2");
            // Find yields null for R3 or R4 when no element has that ID, and the calculator
            // receives that null as it is.
            twoPoleSK.R3 = (Resistor)elementList.Find(ele => ele.ID == "R3");
            twoPoleSK.R4 = (Resistor)elementList.Find(ele => ele.ID == "R4");
            // The gain passes unnegated here, matching Get2PoleSKparameters.
            TransferFunction = twoPoleSK.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency); //creates the new transfer function and group delay properties for this stage.
            GroupDelay = twoPoleSK.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }
    }
}
