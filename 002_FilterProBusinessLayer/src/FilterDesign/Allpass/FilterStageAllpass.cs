/*
 * Sizes the components of one all-pass filter stage and computes its transfer function and group
 * delay. There are two stage shapes: a one-pole section (topology AllpassPassive1Pole) and a
 * two-pole multiple-feedback section with an adder op amp. The class reuses the low-pass stage
 * machinery and overrides only the per-topology hooks. The constructor derives _DSF once from the
 * spec, and every hook hands it to a fresh parameter object. The Get hooks start from one fixed
 * element, solve the rest, and fill the stage's summary fields and element list. The Recalculate
 * hooks take an existing element list and refresh only TransferFunction and GroupDelay.
 */
using System;
using System.Collections.Generic;

using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Properties;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.BusinessLayer.FilterResponses.Allpass;

namespace FilterPro.BusinessLayer.FilterDesign.Allpass
{
    [Serializable]
    internal class FilterStageAllpass : FilterStageLowpass
    {
        /// <summary>
        /// _TgdDC divided by the spec's PhaseDelay; this is the only value from the constructor
        /// that the parameter objects receive.
        /// </summary>
        private double _DSF;
        /// <summary>
        /// Coefficient at index 7 of the set for the spec's NumberOfPoles; after construction it is
        /// used only to derive _DSF.
        /// </summary>
        private double _TgdDC;

        public FilterStageAllpass(int stageNumber, double stageGain, 
            FilterResponse filterResponse, FilterTopology filterTopology, FilterSpec filterSpec, 
            StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol)
            : base(stageNumber, stageGain, filterResponse, filterTopology, filterSpec, resistorTol, capacitorTol)
        {
            // The set returned for this order needs at least eight entries, or the indexing
            // throws.
            _TgdDC = AllpassCoefficients.GetCoefficientsByOrder(filterSpec.NumberOfPoles)[7];
            // Example: a coefficient of 2.0 and a PhaseDelay of 0.001 give _DSF = 2000. Both are
            // doubles, so a PhaseDelay of 0 yields infinity (or NaN if the coefficient is also 0)
            // instead of an exception.
            _DSF = _TgdDC / filterSpec.PhaseDelay;
        }

        #region FilterStageBase implementations...

        /// <summary>
        /// elementID names the component the user fixed at elementValue. That component is set on
        /// the parameter object, and the remaining ones are calculated from stage gain and passband
        /// frequency. Any other ID, including null, takes the last branch, which seeds C1 and
        /// ignores elementValue.
        /// </summary>
        protected override void Get1PoleParameters(string elementID, double elementValue)
        {
			ILowpassOnePole filterParams = new AllpassOnePoleFilterParameters(
                _filterSpec, 
                _stageNumber, 
                _DSF, 
                _resistorTol, 
                _capacitorTol);

            Capacitor c1 = null;
            Resistor r1 = null;
            Resistor r2 = null;
            Resistor r3 = null;

            // IDs are compared exactly, so a differently cased or padded ID such as "c1" falls
            // through to the seeding branch.
            if (elementID == "C1")
            {
                c1 = new Capacitor(elementID, elementValue);
                filterParams.C1 = c1;

                r1 = filterParams.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                r3 = filterParams.CalculateResistorR3(_stageGain);
                r2 = filterParams.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R1")
            {
                r1 = new Resistor(elementID, elementValue);
                filterParams.R1 = r1;

                c1 = filterParams.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                r3 = filterParams.CalculateResistorR3(_stageGain);
                r2 = filterParams.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R2")
            {
                r2 = new Resistor(elementID, elementValue);     
                filterParams.R2 = r2;

                r3 = filterParams.CalculateResistorR3(_stageGain);
                c1 = filterParams.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                r1 = filterParams.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R3")
            {
                r3 = new Resistor(elementID, elementValue);
                filterParams.R3 = r3;

                r2 = filterParams.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                c1 = filterParams.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                r1 = filterParams.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
            }      
            else
            {
                // Fallback: C1 gets the seed value for the passband frequency and always carries
                // the ID "C1", whatever elementID was.
                c1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandFrequency));
                filterParams.C1 = c1;

                r1 = filterParams.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                r3 = filterParams.CalculateResistorR3(_stageGain);
                r2 = filterParams.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
            }

            // Every branch assigns c1, so the C1 value used here is written to the application
            // setting SeedCap on each build.
            Settings.Default.SeedCap = c1.Capacitance;

            FilterStageNumber = _stageNumber;
            // The one-pole section uses a fixed Q of 0.5.
            FilterStageQ = 0.5;
            FilterStageGain = Math.Round(_stageGain, 3);
            // Stage frequency is k times the passband frequency, rounded to 3 decimals: k = 1.2
            // and a passband of 1000 give 1200.
            FilterStageFrequency = Math.Round(filterParams.k * _filterSpec.PassbandFrequency, 3);
            // GBW uses the already rounded values: gain 1, frequency 1200 and Q 0.5 give 1 × 1200
            // × 0.5 × 100 = 60000.
            FilterStageGBW = FilterStageGain * FilterStageFrequency * FilterStageQ * 100;
            FilterStageTopology = FilterTopology.AllpassPassive1Pole;

            // List order is R1, R2, R3, C1, then the op amp; the Recalculate hook finds elements
            // by ID, not by position.
            var elementList = new List<Element>();
            elementList.Add(r1);
            elementList.Add(r2);
            elementList.Add(r3);
            elementList.Add(c1);

            var opAmp = new OpAmp("OpAmp");
            elementList.Add(opAmp);
            ElementList = elementList;

            TransferFunction = filterParams.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = filterParams.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// Same scheme as the one-pole hook, with five resistors and two capacitors: the named
        /// element is fixed, the rest are calculated, and an unknown ID seeds C1. Q comes from the
        /// parameter object here, and two op amps are listed.
        /// </summary>
        protected override void Get2PoleMFBparameters(string elementID, double elementValue, bool isDifferential)
        {
            var filterParams = new AllpassTwoPoleFilterParameters(
                _filterSpec,
                _stageNumber,
                _DSF,
                _resistorTol,
                _capacitorTol);

            Capacitor c1 = null;
            Capacitor c2 = null;
            Resistor r1 = null;
            Resistor r2 = null;
            Resistor r3 = null;
            Resistor r4 = null;
            Resistor r5 = null;

            // CalculateCapacitorC2 takes only the passband frequency, and R4 and R5 take only the
            // stage gain; the other calculations take both.
            if (elementID == "C1")
            {
                c1 = new Capacitor(elementID, elementValue);
                filterParams.C1 = c1;

                c2 = filterParams.CalculateCapacitorC2(_filterSpec.PassbandFrequency);
                r2 = filterParams.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                r1 = filterParams.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                r5 = filterParams.CalculateResistorR5(_stageGain);
                r3 = filterParams.CalculateResistorR3(_stageGain, _filterSpec.PassbandFrequency);
                r4 = filterParams.CalculateResistorR4(_stageGain);
            }        
            else if (elementID == "R1")
            {
                r1 = new Resistor(elementID, elementValue);
                filterParams.R1 = r1;

                c1 = filterParams.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                c2 = filterParams.CalculateCapacitorC2(_filterSpec.PassbandFrequency);
                r2 = filterParams.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                r5 = filterParams.CalculateResistorR5(_stageGain);
                r3 = filterParams.CalculateResistorR3(_stageGain, _filterSpec.PassbandFrequency);
                r4 = filterParams.CalculateResistorR4(_stageGain);
            }
            else if (elementID == "C2")
            {
                c2 = new Capacitor(elementID, elementValue);
                filterParams.C2 = c2;

                c1 = filterParams.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                r2 = filterParams.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                r1 = filterParams.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                r5 = filterParams.CalculateResistorR5(_stageGain);
                r3 = filterParams.CalculateResistorR3(_stageGain, _filterSpec.PassbandFrequency);
                r4 = filterParams.CalculateResistorR4(_stageGain);
            }
            else if (elementID == "R2")
            {
                r2 = new Resistor(elementID, elementValue);
                filterParams.R2 = r2;

                r1 = filterParams.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                c1 = filterParams.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                c2 = filterParams.CalculateCapacitorC2(_filterSpec.PassbandFrequency);
                r5 = filterParams.CalculateResistorR5(_stageGain);
                r3 = filterParams.CalculateResistorR3(_stageGain, _filterSpec.PassbandFrequency);
                r4 = filterParams.CalculateResistorR4(_stageGain);
            }
            else if (elementID == "R3")
            {
                // When R3, R4 or R5 is fixed, that resistor group is completed before the
                // capacitors and R1/R2. The other branches do the capacitors and R1/R2 first.
                r3 = new Resistor(elementID, elementValue);
                filterParams.R3 = r3;

                r5 = filterParams.CalculateResistorR5(_stageGain);
                r4 = filterParams.CalculateResistorR4(_stageGain);
                c1 = filterParams.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                c2 = filterParams.CalculateCapacitorC2(_filterSpec.PassbandFrequency);
                r2 = filterParams.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                r1 = filterParams.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R4")
            {
                r4 = new Resistor(elementID, elementValue);
                filterParams.R4 = r4;

                r5 = filterParams.CalculateResistorR5(_stageGain);
                r3 = filterParams.CalculateResistorR3(_stageGain, _filterSpec.PassbandFrequency);
                c1 = filterParams.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                c2 = filterParams.CalculateCapacitorC2(_filterSpec.PassbandFrequency);
                r2 = filterParams.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                r1 = filterParams.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R5")
            {
                r5 = new Resistor(elementID, elementValue);
                filterParams.R5 = r5;

                r4 = filterParams.CalculateResistorR4(_stageGain);
                r3 = filterParams.CalculateResistorR3(_stageGain, _filterSpec.PassbandFrequency);
                c1 = filterParams.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                c2 = filterParams.CalculateCapacitorC2(_filterSpec.PassbandFrequency);
                r2 = filterParams.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                r1 = filterParams.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
            }
            else
            {
                // Seeds C1 as in the one-pole fallback, then follows the same sequence as the C1
                // branch.
                c1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandFrequency));             
                filterParams.C1 = c1;

                c2 = filterParams.CalculateCapacitorC2(_filterSpec.PassbandFrequency);
                r2 = filterParams.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                r1 = filterParams.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                r5 = filterParams.CalculateResistorR5(_stageGain);

                r3 = filterParams.CalculateResistorR3(_stageGain, _filterSpec.PassbandFrequency);
                r4 = filterParams.CalculateResistorR4(_stageGain);
            }

            Settings.Default.SeedCap = c1.Capacitance;

            FilterStageNumber = _stageNumber;
            // Q is rounded to 3 decimals before it enters the GBW product below.
            FilterStageQ = Math.Round(filterParams.Q, 3);
            FilterStageGain = Math.Round(_stageGain, 3);
            FilterStageFrequency = Math.Round(filterParams.k * _filterSpec.PassbandFrequency, 3);
            FilterStageGBW = FilterStageGain * FilterStageFrequency * FilterStageQ * 100;
            FilterStageTopology = FilterTopology.AllpassActive2PoleMFB;

            // Order is R1 to R5, C1, C2, then the feedback op amp "OpAmp" and the adder
            // "OpAmpAdder".
            var elementList = new List<Element>();
            elementList.Add(r1);
            elementList.Add(r2);
            elementList.Add(r3);
            elementList.Add(r4);
            elementList.Add(r5);
            elementList.Add(c1);
            elementList.Add(c2);

            var opAmpMFB = new OpAmp("OpAmp");
            elementList.Add(opAmpMFB);
            var opAmpAdder = new OpAmp("OpAmpAdder");
            elementList.Add(opAmpAdder);
            ElementList = elementList;

            TransferFunction = filterParams.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = filterParams.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// No Sallen-Key all-pass stage exists; any build request for that topology throws
        /// NotImplementedException.
        /// </summary>
        protected override void Get2PoleSKparameters(string elementID, double elementValue)
        {
            throw new NotImplementedException("Sallen-Key All-pass filter is not implemented!");
        }

        /// <summary>
        /// Rebuilds the parameter object from the components found by ID in elementList. Component
        /// values, summary fields and SeedCap are left as they are.
        /// </summary>
        protected override void Recalculate1PoleTransferFunctionAndGroupDelay(List<Element> elementList)
        {
            var filterParams = new AllpassOnePoleFilterParameters(
                _filterSpec,
                _stageNumber,
                _DSF,
                _resistorTol,
                _capacitorTol);

            // List.Find returns the first element with the ID, or null if none has it. An element
            // with the ID but of another type makes the cast throw InvalidCastException.
            filterParams.C1 = (Capacitor)elementList.Find(delegate(Element ele){return ele.ID == "C1";});
            filterParams.R1 = (Resistor)elementList.Find(delegate(Element ele){return ele.ID == "R1";});
            filterParams.R2 = (Resistor)elementList.Find(delegate(Element ele){return ele.ID == "R2";});
            filterParams.R3 = (Resistor)elementList.Find(delegate(Element ele){return ele.ID == "R3";});

            TransferFunction = filterParams.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = filterParams.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }

        protected override void Recalculate2PoleMFBTransferFunctionAndGroupDelay(List<Element> elementList, bool isDifferential)
        {
            var filterParams = new AllpassTwoPoleFilterParameters(
                _filterSpec,
                _stageNumber,
                _DSF,
                _resistorTol,
                _capacitorTol);

            // Same lookup for all seven components; the op amps in the list are not read.
            filterParams.C1 = (Capacitor)elementList.Find(delegate(Element ele) { return ele.ID == "C1"; });
            filterParams.C2 = (Capacitor)elementList.Find(delegate(Element ele) { return ele.ID == "C2"; });
            filterParams.R1 = (Resistor)elementList.Find(delegate(Element ele) { return ele.ID == "R1"; });
            filterParams.R2 = (Resistor)elementList.Find(delegate(Element ele) { return ele.ID == "R2"; });
            filterParams.R3 = (Resistor)elementList.Find(delegate(Element ele) { return ele.ID == "R3"; });
            filterParams.R4 = (Resistor)elementList.Find(delegate(Element ele) { return ele.ID == "R4"; });
            filterParams.R5 = (Resistor)elementList.Find(delegate(Element ele) { return ele.ID == "R5"; });
                                    
            TransferFunction = filterParams.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = filterParams.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// Sallen-Key recalculation is routed to the MFB computation with isDifferential false. The
        /// list is therefore evaluated with the two-pole MFB parameter object, although building
        /// that topology throws.
        /// </summary>
        protected override void Recalculate2PoleSKTransferFunctionAndGroupDelay(List<Element> elementList)
        {
            Recalculate2PoleMFBTransferFunctionAndGroupDelay(elementList, false);
        }

        #endregion
    }
}
