/*
 * Designs one bandpass stage of a cascade on top of the lowpass stage base class, for
 * multiple-feedback (single-ended or differential) and Sallen-Key circuits. The constructor maps
 * the stage number and pole count to a calculation type and a lowpass stage index, and both are
 * handed to every two-pole bandpass parameter object built later. The two design methods fix one
 * component (the one the user entered, or a seeded C1), derive the rest through that parameter
 * object and fill the base stage's Q, gain, frequency, bandwidth, GBW, transfer function, group
 * delay, topology and element list. Each design call also writes C1 to Settings.Default.SeedCap.
 * The two recalculate methods rebuild only the transfer function and group delay from an existing
 * element list.
 */
using System;
using System.Collections.Generic;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Properties;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.BusinessLayer.FilterDesign.Highpass;

namespace FilterPro.BusinessLayer.FilterDesign.Bandpass
{
    [Serializable()]
    internal class FilterStageBandpass : FilterStageLowpass
    {
        /// <summary>
        /// Chosen once in the constructor from the pole count and stage number, then passed
        /// unchanged to each parameter object.
        /// </summary>
        protected CalculationType _cType;
        /// <summary>
        /// Index of the lowpass stage this bandpass stage is computed from; apart from a
        /// first-order stage 1, two neighbouring bandpass stages share one index, once with Complex
        /// and once with ComplexConj.
        /// </summary>
        protected int _stageNoLP;
        /// <summary>
        /// Passed only to the multiple-feedback parameter object; the Sallen-Key methods never read
        /// it.
        /// </summary>
        private bool _qenhancement;
        #region Constructor(s)

        /// <summary>
        /// The branches below give, for 4 poles, stages 1..4 -&gt; (Complex,1), (ComplexConj,1),
        /// (Complex,2), (ComplexConj,2); for 5 poles, stages 1..5 -&gt; (Real,1), (Complex,2),
        /// (ComplexConj,2), (Complex,3), (ComplexConj,3).
        /// </summary>
        public FilterStageBandpass(int stageNumber, double stageGain, FilterResponse filterResponse, FilterTopology filterTopology,
          FilterSpec filterSpec, StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol)
            : base(stageNumber, stageGain, filterResponse, filterTopology, filterSpec, resistorTol, capacitorTol)
        {
            //set the calculation type depending on the filter type and stage number
            if (_filterSpec.NumberOfPoles % 2 == 0)
            {
                //even number of poles
                if (_stageNumber % 2 == 0)
                {
                    //if even stage number
                    _cType = CalculationType.ComplexConj;
                    // Example: stage 4 gives 4 / 2 = 2, the same index as stage 3.
                    _stageNoLP = stageNumber / 2;
                }
                else
                {
                    _cType = CalculationType.Complex;
                    // Integer division: stage 3 gives 3 / 2 + 1 = 2, pairing it with stage 4.
                    _stageNoLP = (stageNumber / 2) + 1;
                }

            }
            else
            {
                //odd number of poles
                if (_stageNumber == 1)
                {
                    //1st element which is a first order lowpass
                    _cType = CalculationType.Real;
                    // With an odd pole count, stage 1 alone uses the Real case and maps to lowpass
                    // stage 1.
                    _stageNoLP = _stageNumber;
                }
                else if (_stageNumber % 2 == 0)
                {
                    //if even stage number
                    _cType = CalculationType.Complex;
                    // Example: stage 2 gives 2 / 2 + 1 = 2 and stage 4 gives 3, so the index moves
                    // up by one from stage 1.
                    _stageNoLP = (stageNumber / 2) + 1;
                }
                else
                {
                    // Example: stage 3 gives 3 / 2 + 1 = 2, so it pairs with stage 2 before it,
                    // not with stage 4.
                    _cType = CalculationType.ComplexConj;
                    _stageNoLP = (stageNumber / 2) + 1;
                }
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Cascaded stage Q enhancement
        /// </summary>
        public bool Qenhancement
        {
            get { return _qenhancement; }
            // Set this before Get2PoleMFBparameters or
            // Recalculate2PoleMFBTransferFunctionAndGroupDelay; each builds a new parameter object
            // from the value current at call time.
            set { _qenhancement = value; }
        }
        #endregion

        #region Method(s)

        /// <summary>
        /// elementID names the component the user fixed and elementValue its value; every branch
        /// puts that one element on the parameter object first, then asks it for the other four.
        /// </summary>
        protected override void Get2PoleMFBparameters(string elementID, double elementValue, bool isDifferential)
        {
            // A differential stage splits R3 across both halves, so the user's R3 is halved before
            // the calculation and the calculated R3 is doubled again further down.
            double multiplier = isDifferential ? 2 : 1;
            //instantiate the IBandpass2Pole
            IBandpassTwoPole bandpass2Pole = new BandpassTwoPoleMultipleFeedbackFilterParameters(_filterSpec, _stageNoLP, _filterResponse, _qenhancement, _stageGain, _cType, _resistorTol, _capacitorTol);

            Capacitor C1, C2;
            Resistor R1, R2, R3;
            //here we check the user input for each element and verify it with the ones passed to constructor

            if (elementID == "C1")
            {
                // With C1 fixed, C2 is derived at the center frequency before the three resistors.
                C1 = new Capacitor(elementID, elementValue);
                bandpass2Pole.C1bp = C1;
                C2 = bandpass2Pole.CalculateCapacitorC2bp(_filterSpec.CenterFrequency);
                R2 = bandpass2Pole.CalculateResistorR2bp();
                R1 = bandpass2Pole.CalculateResistorR1bp();
                R3 = bandpass2Pole.CalculateResistorR3bp();

            }
            else if (elementID == "R1")
            {
                // With R1 fixed, the other resistors come first and both capacitors after, both at
                // the center frequency.
                R1 = new Resistor(elementID, elementValue);
                bandpass2Pole.R1bp = R1;
                R2 = bandpass2Pole.CalculateResistorR2bp();
                R3 = bandpass2Pole.CalculateResistorR3bp();
                C1 = bandpass2Pole.CalculateCapacitorC1bp(_filterSpec.CenterFrequency);
                C2 = bandpass2Pole.CalculateCapacitorC2bp(_filterSpec.CenterFrequency);
            }
            else if (elementID == "C2")
            {
                // With C2 fixed, C1 is derived first, then R2, R1 and R3.
                C2 = new Capacitor(elementID, elementValue);
                bandpass2Pole.C2bp = C2;
                C1 = bandpass2Pole.CalculateCapacitorC1bp(_filterSpec.CenterFrequency);
                R2 = bandpass2Pole.CalculateResistorR2bp();
                R1 = bandpass2Pole.CalculateResistorR1bp();
                R3 = bandpass2Pole.CalculateResistorR3bp();
            }
            else if (elementID == "R2")
            {
                // With R2 fixed, R1 and R3 come first and both capacitors after.
                R2 = new Resistor(elementID, elementValue);
                bandpass2Pole.R2bp = R2;
                R1 = bandpass2Pole.CalculateResistorR1bp();
                R3 = bandpass2Pole.CalculateResistorR3bp();
                C1 = bandpass2Pole.CalculateCapacitorC1bp(_filterSpec.CenterFrequency);
                C2 = bandpass2Pole.CalculateCapacitorC2bp(_filterSpec.CenterFrequency);
            }
            else if (elementID == "R3")
            {
                // Example: a differential design with R3 entered as 20 kΩ computes the other parts
                // with 10 kΩ.
                R3 = new Resistor(elementID, elementValue / multiplier);
                bandpass2Pole.R3bp = R3;
                R1 = bandpass2Pole.CalculateResistorR1bp();
                R2 = bandpass2Pole.CalculateResistorR2bp();
                C1 = bandpass2Pole.CalculateCapacitorC1bp(_filterSpec.CenterFrequency);
                C2 = bandpass2Pole.CalculateCapacitorC2bp(_filterSpec.CenterFrequency);
            }
            else
            {
                //this is the case of the user not providing any input in the component entry form
                C1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandBandwidth));
                // Any other elementID, including an empty one, lands here: C1 comes from
                // SeedCapacitance for the passband bandwidth and the rest are derived as in the C1
                // branch.
                bandpass2Pole.C1bp = C1;
                C2 = bandpass2Pole.CalculateCapacitorC2bp(_filterSpec.CenterFrequency);
                R2 = bandpass2Pole.CalculateResistorR2bp();
                R1 = bandpass2Pole.CalculateResistorR1bp();
                R3 = bandpass2Pole.CalculateResistorR3bp();
            }

            //save the cap as the new seed capacitance
            Settings.Default.SeedCap = C1.Capacitance;

            //stage number
            base.FilterStageNumber = _stageNumber;
            //set the values
            base.FilterStageQ = Math.Round(bandpass2Pole.Qr, 3);
            // Gain, Q and frequency are all rounded to three decimals, and the bandwidth and GBW
            // below are derived from those values.
            base.FilterStageGain = Math.Round(_stageGain, 3);
            base.FilterStageFrequency = Math.Round(bandpass2Pole.fr, 3);
            // Bandwidth is resonant frequency over Q, e.g. fr = 1000 and Qr = 5 give 200.
            base.FilterStageBandwidth = Math.Round(bandpass2Pole.fr / bandpass2Pole.Qr, 3);
            // Uses the rounded values: gain 1, frequency 1000 and Q 5 give 1 * 1000 * 5 * 100 =
            // 500000.
            base.FilterStageGBW = base.FilterStageGain * base.FilterStageFrequency * base.FilterStageQ * 100;
            //set the transfer function and group delay
            base.TransferFunction = bandpass2Pole.CalculateTransferFunction(_stageGain, _filterSpec.CenterFrequency);
            // Both the transfer function and the group delay are evaluated around the filter's
            // center frequency, not the stage's own resonant frequency.
            base.GroupDelay = bandpass2Pole.CalculateGroupDelay(_stageGain, _filterSpec.CenterFrequency);
            //topology
            if (isDifferential)
            {
                // In the differential case the next step doubles the calculated R3 and snaps it to
                // the closest value of the resistor series, undoing the halving applied on input.
                base.FilterStageTopology = FilterTopology.MFBDifferential;
                //standardize the value of the resistor
                R3.Resistance = StandardElementValue.FindStandardValueGeneric((R3.Resistance * 2), _resistorTol, StandardValueOptions.Closest);
            }
            else
            {
                base.FilterStageTopology = FilterTopology.MultipleFeedback;
            }

            //element list
            List<Element> elementList = new List<Element>();
            // Element order here is fixed, but the recalculate methods look elements up by ID, so
            // they do not depend on it.
            elementList.Add(R1);
            elementList.Add(R2);
            elementList.Add(R3);
            elementList.Add(C1);
            elementList.Add(C2);
            if (isDifferential)
            {
                // The differential circuit gets mirrored copies of C1, C2, R1 and R2 with equal
                // values; R3 is listed once, at its doubled value.
                elementList.Add(new Capacitor("C1diff", C1.Capacitance));
                elementList.Add(new Capacitor("C2diff", C2.Capacitance));

                elementList.Add(new Resistor("R1diff", R1.Resistance));
                elementList.Add(new Resistor("R2diff", R2.Resistance));
                // The amplifier ID is "FDA" for the differential circuit and "OpAmp" otherwise.
                OpAmp fda = new OpAmp("FDA");
                elementList.Add(fda);
            }
            else
            {
                OpAmp opamp = new OpAmp("OpAmp");
                elementList.Add(opamp);
            }

            // Replaces the base class element list each time a design is run.
            base.ElementList = elementList;
        }

        /// <summary>
        /// Same fixed-element scheme as the multiple-feedback method, with no differential form and
        /// no Q enhancement; R4 and R5 are handled after the other five components.
        /// </summary>
        protected override void Get2PoleSKparameters(string elementID, double elementValue)
        {
            //instantiate the IBandpass2Pole
            IBandpassTwoPole bandpass2Pole = new BandpassTwoPoleSallenKeyFilterParameters(_filterSpec, _stageNoLP, _filterResponse, _stageGain, _cType, _resistorTol, _capacitorTol);

            Capacitor C1, C2;
            Resistor R1, R2, R3, R4, R5;
            //here we check the user input for each element and verify it with the ones passed to constructor

            if (elementID == "C1")
            {
                C1 = new Capacitor(elementID, elementValue);
                bandpass2Pole.C1bp = C1;
                C2 = bandpass2Pole.CalculateCapacitorC2bp(_filterSpec.CenterFrequency);
                R2 = bandpass2Pole.CalculateResistorR2bp();
                R1 = bandpass2Pole.CalculateResistorR1bp();
                R3 = bandpass2Pole.CalculateResistorR3bp();
            }
            else if (elementID == "R1")
            {
                // With R1 fixed, both capacitors are derived before R3 and R2.
                R1 = new Resistor(elementID, elementValue);
                bandpass2Pole.R1bp = R1;
                C1 = bandpass2Pole.CalculateCapacitorC1bp(_filterSpec.CenterFrequency);
                C2 = bandpass2Pole.CalculateCapacitorC2bp(_filterSpec.CenterFrequency);
                R3 = bandpass2Pole.CalculateResistorR3bp();
                R2 = bandpass2Pole.CalculateResistorR2bp();
            }
            else if (elementID == "C2")
            {
                C2 = new Capacitor(elementID, elementValue);
                bandpass2Pole.C2bp = C2;
                C1 = bandpass2Pole.CalculateCapacitorC1bp(_filterSpec.CenterFrequency);
                R2 = bandpass2Pole.CalculateResistorR2bp();
                R1 = bandpass2Pole.CalculateResistorR1bp();
                R3 = bandpass2Pole.CalculateResistorR3bp();
            }
            else if (elementID == "R2")
            {
                // With R2 fixed, C2 comes before C1, then R3 and R1.
                R2 = new Resistor(elementID, elementValue);
                bandpass2Pole.R2bp = R2;
                C2 = bandpass2Pole.CalculateCapacitorC2bp(_filterSpec.CenterFrequency);
                C1 = bandpass2Pole.CalculateCapacitorC1bp(_filterSpec.CenterFrequency);
                R3 = bandpass2Pole.CalculateResistorR3bp();
                R1 = bandpass2Pole.CalculateResistorR1bp();
            }
            else if (elementID == "R3")
            {
                // With R3 fixed, both capacitors come first, then R1 and R2.
                R3 = new Resistor(elementID, elementValue);
                bandpass2Pole.R3bp = R3;
                C1 = bandpass2Pole.CalculateCapacitorC1bp(_filterSpec.CenterFrequency);
                C2 = bandpass2Pole.CalculateCapacitorC2bp(_filterSpec.CenterFrequency);
                R1 = bandpass2Pole.CalculateResistorR1bp();
                R2 = bandpass2Pole.CalculateResistorR2bp();
            }
            else
            {
                //this is the case of the user not providing any input in the component entry form
                C1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandBandwidth));
                // An elementID of "R4" or "R5" also lands here, so C1 to R3 are derived from the
                // seed and the fixed R4 or R5 is applied afterwards.
                bandpass2Pole.C1bp = C1;
                C2 = bandpass2Pole.CalculateCapacitorC2bp(_filterSpec.CenterFrequency);
                R1 = bandpass2Pole.CalculateResistorR1bp();
                R2 = bandpass2Pole.CalculateResistorR2bp();
                R3 = bandpass2Pole.CalculateResistorR3bp();
            }

            //save the cap as the new seed capacitance
            Settings.Default.SeedCap = C1.Capacitance;

            //stage number
            base.FilterStageNumber = _stageNumber;
            //set the values
            base.FilterStageQ = Math.Round(bandpass2Pole.Qr, 3);
            base.FilterStageGain = Math.Round(_stageGain, 3);
            base.FilterStageFrequency = Math.Round(bandpass2Pole.fr, 3);
            base.FilterStageBandwidth = Math.Round(bandpass2Pole.fr / bandpass2Pole.Qr, 3);
            // Same GBW formula as the multiple-feedback design, applied to the rounded values.
            base.FilterStageGBW = base.FilterStageGain * base.FilterStageFrequency * base.FilterStageQ * 100;
            //topology
            base.FilterStageTopology = FilterTopology.SallenKey;
            //increased parameter count
            if (elementID == "R4")
            {
                // With R4 fixed, only R5 is derived from it.
                R4 = new Resistor(elementID, elementValue);
                bandpass2Pole.R4bp = R4;
                R5 = bandpass2Pole.CalculateResistorR5bp();
            }
            else if (elementID == "R5")
            {
                // With R5 fixed, only R4 is derived from it.
                R5 = new Resistor(elementID, elementValue);
                bandpass2Pole.R5bp = R5;
                R4 = bandpass2Pole.CalculateResistorR4bp();
            }
            else
            {
                // Neither was fixed, so R5 is calculated before R4.
                R5 = bandpass2Pole.CalculateResistorR5bp();
                R4 = bandpass2Pole.CalculateResistorR4bp();
            }
            //element list
            List<Element> elementList = new List<Element>();
            elementList.Add(R1);
            elementList.Add(R2);
            elementList.Add(R3);
            elementList.Add(R4);
            elementList.Add(R5);
            elementList.Add(C1);
            elementList.Add(C2);
            OpAmp opamp = new OpAmp("OpAmp");
            elementList.Add(opamp);

            // All seven components are on the parameter object by now; the transfer function and
            // group delay are computed only after R4 and R5 are set.
            base.ElementList = elementList;
            //set the transfer function and group delay
            base.TransferFunction = bandpass2Pole.CalculateTransferFunction(_stageGain, _filterSpec.CenterFrequency);
            base.GroupDelay = bandpass2Pole.CalculateGroupDelay(_stageGain, _filterSpec.CenterFrequency);
        }

        /// <summary>
        /// Rebuilds the parameter object from an existing element list instead of designing new
        /// values; C1, C2, R1, R2 and R3 are looked up by ID, so list order does not matter.
        /// </summary>
        protected override void Recalculate2PoleMFBTransferFunctionAndGroupDelay(List<Element> elementList, bool isDifferential)
        {
            //instantiate the IBandpass2Pole
            IBandpassTwoPole bandpass2Pole = new BandpassTwoPoleMultipleFeedbackFilterParameters(_filterSpec, _stageNoLP, _filterResponse, _qenhancement, _stageGain, _cType, _resistorTol, _capacitorTol);

            //load the values from the element list collection
            bandpass2Pole.C1bp = (Capacitor)elementList.Find(ele => ele.ID == "C1");
            bandpass2Pole.C2bp = (Capacitor)elementList.Find(ele => ele.ID == "C2");
            bandpass2Pole.R1bp = (Resistor)elementList.Find(ele => ele.ID == "R1");
            bandpass2Pole.R2bp = (Resistor)elementList.Find(ele => ele.ID == "R2");
            bandpass2Pole.R3bp = (Resistor)elementList.Find(ele => ele.ID == "R3");
            // Keeps the stored R3 so the temporary halving below can be put back once the curves
            // are computed.
            double r3 = bandpass2Pole.R3bp.Resistance;
            if (isDifferential)
            {
                // Matches the halved R3 used when the stage was designed, e.g. a stored 20 kΩ
                // becomes the closest standard value to 10 kΩ.
                bandpass2Pole.R3bp.Resistance = StandardElementValue.FindStandardValueGeneric((bandpass2Pole.R3bp.Resistance / 2), _resistorTol, StandardValueOptions.Closest);
            }
            //set the transfer function and group delay
            base.TransferFunction = bandpass2Pole.CalculateTransferFunction(_stageGain, _filterSpec.CenterFrequency);
            base.GroupDelay = bandpass2Pole.CalculateGroupDelay(_stageGain, _filterSpec.CenterFrequency);
            if (isDifferential)
            {
                // Puts the stored value back so R3 keeps its doubled differential value after the
                // curves are computed.
                bandpass2Pole.R3bp.Resistance = r3;
            }
        }

        /// <summary>
        /// Sallen-Key form of the recalculation: all seven components are read by ID, with no
        /// differential adjustment and no Q enhancement.
        /// </summary>
        protected override void Recalculate2PoleSKTransferFunctionAndGroupDelay(List<Element> elementList)
        {
            //instantiate the IBandpass2Pole
            IBandpassTwoPole bandpass2Pole = new BandpassTwoPoleSallenKeyFilterParameters(_filterSpec, _stageNoLP, _filterResponse, _stageGain, _cType, _resistorTol, _capacitorTol);

            //load the values from the element list collection
            bandpass2Pole.C1bp = (Capacitor)elementList.Find(ele => ele.ID == "C1");
            bandpass2Pole.C2bp = (Capacitor)elementList.Find(ele => ele.ID == "C2");
            bandpass2Pole.R1bp = (Resistor)elementList.Find(ele => ele.ID == "R1");
            bandpass2Pole.R2bp = (Resistor)elementList.Find(ele => ele.ID == "R2");
            bandpass2Pole.R3bp = (Resistor)elementList.Find(ele => ele.ID == "R3");
            bandpass2Pole.R4bp = (Resistor)elementList.Find(ele => ele.ID == "R4");
            bandpass2Pole.R5bp = (Resistor)elementList.Find(ele => ele.ID == "R5");

            //set the transfer function and group delay
            base.TransferFunction = bandpass2Pole.CalculateTransferFunction(_stageGain, _filterSpec.CenterFrequency);
            base.GroupDelay = bandpass2Pole.CalculateGroupDelay(_stageGain, _filterSpec.CenterFrequency);
        }

        #endregion
    }
}
