/*
 * Designs one lowpass filter stage from a stage number, gain, response, topology, filter spec and
 * two preferred-value series fixed at construction. BuildFilterStageParameters picks a one-pole or
 * two-pole circuit and a builder. The builder sizes the components around the one element the
 * caller fixed, or around a seed C1, and publishes Q, gain, frequency, GBW, topology, the element
 * list, the transfer function and the group delay through base-class properties.
 * RecalculateFilterStageTransferFunctionAndGroupDelay branches the same way on an edited element
 * list and recomputes only the two curves. Every call builds a fresh parameter object, so the only
 * state shared between calls is the constructor's fields and the SeedCap application setting.
 */
using System;
using System.Collections.Generic;
using FilterPro.Common;
using Enumerations = FilterPro.Common.Enumerations;

namespace FilterPro.BusinessLayer.FilterDesign.Lowpass
{
    /// <summary>
    /// Stage 1 of a spec with an odd pole count takes the single real pole; every other stage is a
    /// two-pole section.
    /// </summary>
    [Serializable]
    internal class FilterStageLowpass : FilterStage
    {
        /// <summary>
        /// Compared with 1 to decide whether this stage takes the odd pole, and passed to every
        /// parameter object.
        /// </summary>
        protected int _stageNumber;
        /// <summary>
        /// Stored positive and reported as FilterStageGain, but the MFB and differential one-pole
        /// paths negate it before the calculations; above 1 it adds gain resistors to the
        /// single-ended one-pole and Sallen-Key circuits.
        /// </summary>
        protected double _stageGain;
        protected Enumerations.FilterResponse _filterResponse;
        protected Enumerations.FilterTopology _filterTopology;
        /// <summary>
        /// Supplies PassbandFrequency to every calculation and IsOddNumberedPoles, which selects
        /// the one-pole path for stage 1.
        /// </summary>
        protected FilterSpec _filterSpec;
        /// <summary>
        /// Both series go to each parameter object; _capacitorTol is also used here to snap the
        /// differential MFB C2 to a standard value.
        /// </summary>
        protected Enumerations.StandardValuePrefferedValueSeries _resistorTol;
        protected Enumerations.StandardValuePrefferedValueSeries _capacitorTol;        

        #region Constructor

        /// <summary>
        /// Leaves every field at its default, so _filterSpec is null and the recalculation method
        /// throws on its first check until the fields are given values.
        /// </summary>
        public FilterStageLowpass()
            : base()
        { }

        /// <summary>
        /// Stores the arguments unchanged; nothing is computed until one of the two public methods
        /// runs.
        /// </summary>
        public FilterStageLowpass(int stageNumber, double stageGain, Enumerations.FilterResponse filterResponse,
            Enumerations.FilterTopology filterTopology, FilterSpec filterSpec,
            Enumerations.StandardValuePrefferedValueSeries resistorTol, Enumerations.StandardValuePrefferedValueSeries capacitorTol)
        {
            _stageNumber = stageNumber;
            _stageGain = stageGain;
            _filterResponse = filterResponse;
            _filterTopology = filterTopology;
            _filterSpec = filterSpec;
            _resistorTol = resistorTol;
            _capacitorTol = capacitorTol;
        }

        #endregion

        /// <summary>
        /// elementID names the component the caller fixed and elementValue its value. Any ID the
        /// chosen builder does not test for, empty included, makes it start from a seed C1 instead.
        /// Results reach callers only through the properties the builder sets.
        /// </summary>
        public override void BuildFilterStageParameters(string elementID, double elementValue)
        {
            switch (_filterResponse)
            {
                // All listed responses share one path; the response only reaches the parameter
                // objects' own calculations.
                case Enumerations.FilterResponse.Bessel:                
                case Enumerations.FilterResponse.Butterworth:
                case Enumerations.FilterResponse.Chebyshev:
                case Enumerations.FilterResponse.Chebyshev05dB:
                case Enumerations.FilterResponse.Chebyshev1dB:
                case Enumerations.FilterResponse.Chebyshev2dB:
                case Enumerations.FilterResponse.Chebyshev3dB:
                case Enumerations.FilterResponse.LinearPhase_005:
                case Enumerations.FilterResponse.LinearPhase_05: 
                case Enumerations.FilterResponse.TransitionalGaussianToBessel:
                case Enumerations.FilterResponse.TransitionalGaussianTo12dB:

                    if (_filterSpec.IsOddNumberedPoles && _stageNumber == 1) //only odd poles, and it is the first stage
                    {
                        // An odd first stage of a DifferentialMF design is built by the
                        // differential one-pole builder and so reports DifferentialNegFeedback as
                        // its topology.
                        if (_filterTopology == Enumerations.FilterTopology.DifferentialNegFeedback || _filterTopology == Enumerations.FilterTopology.DifferentialMF)
                        {
                            Get1PoleDifferentialParameters(elementID, elementValue); 
                        }
                        else
                        {
                            // Every non-differential topology, SallenKey and MultipleFeedback
                            // included, gets the single-ended one-pole circuit, which reports
                            // InstAmp.
                            Get1PoleParameters(elementID, elementValue);
                        }
                    }
                    else
                    {
                        // Only MultipleFeedback, DifferentialMF and SallenKey are built as
                        // two-pole stages; any other topology, such as DifferentialNegFeedback
                        // beyond stage 1, matches neither branch and leaves every stage property
                        // as it was.
                        if (_filterTopology == Enumerations.FilterTopology.MultipleFeedback ||
                            _filterTopology == Enumerations.FilterTopology.DifferentialMF)
                        {
                            Get2PoleMFBparameters(elementID, elementValue, _filterTopology == Enumerations.FilterTopology.DifferentialMF);
                        }
                        else if (_filterTopology == Enumerations.FilterTopology.SallenKey)
                        {
                            Get2PoleSKparameters(elementID, elementValue);                            
                        }
                    }
                    break;

                default:
                    // A response not in the list stops the build here before any property is set.
                    throw new System.NotImplementedException("Response not implemented");
            }                       
        }

        /// <summary>
        /// Recomputes only TransferFunction and GroupDelay from the caller's edited elements, found
        /// by ID; Q, gain, frequency, GBW, topology and ElementList are left alone. It does not
        /// check the response, and its two-pole branch sends every topology other than the two MFB
        /// ones to the Sallen-Key calculation.
        /// </summary>
        public override void RecalculateFilterStageTransferFunctionAndGroupDelay(List<Common.Element> elementList)
        {
            if (_filterSpec.IsOddNumberedPoles && _stageNumber == 1) //only odd poles, and it is the first stage
            {
                // As in BuildFilterStageParameters, a DifferentialMF first stage takes the
                // differential one-pole path.
                if (_filterTopology == Enumerations.FilterTopology.DifferentialNegFeedback || _filterTopology == Enumerations.FilterTopology.DifferentialMF)
                {
                    Recalculate1PoleDifferentialTransferFunctionAndGroupDelay(elementList); 
                }
                else
                {
                    Recalculate1PoleTransferFunctionAndGroupDelay(elementList);
                }
            }
            else
            {
                if (_filterTopology == Enumerations.FilterTopology.MultipleFeedback ||
                    _filterTopology == Enumerations.FilterTopology.DifferentialMF)
                {
                    Recalculate2PoleMFBTransferFunctionAndGroupDelay(elementList, _filterTopology == Enumerations.FilterTopology.DifferentialMF);
                }
                else
                {
                    Recalculate2PoleSKTransferFunctionAndGroupDelay(elementList);
                }
            }
        }


        /// <summary>
        /// Sizes the single-ended one-pole stage: C1 or R1 comes from the caller and the other is
        /// computed, with C1 seeded from the passband frequency when neither was fixed. Above unity
        /// gain R2 and R3 are added from a second choice of fixed element. List order is R1, C1,
        /// then R2 and R3 if present, then the op amp.
        /// </summary>
        protected virtual void Get1PoleParameters(string elementID, double elementValue)
        {
            // 1-pole Fs I/NI filter
            ILowpassOnePole param = new LowpassOnePoleFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);

            #region  Calculate Parameters
            Common.Capacitor capacitor;
            Common.Resistor resistor;
            if (elementID == "C1")
            {
                capacitor = new Common.Capacitor(elementID, elementValue);
                param.C1 = capacitor;
                resistor = param.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R1")
            {
                resistor = new Common.Resistor(elementID, elementValue);
                param.R1 = resistor;
                capacitor = param.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
            }
            else
            {
                // Any other ID, R2 and R3 included, lands here, so editing a gain resistor also
                // reseeds C1 and recomputes R1.
                capacitor = new Common.Capacitor("C1", Common.SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandFrequency));
                param.C1 = capacitor;
                resistor = param.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
            }
            // Each builder writes its C1 capacitance to the shared application settings as
            // SeedCap, so after a build the setting holds this stage's C1.
            Common.Properties.Settings.Default.SeedCap = capacitor.Capacitance; 
            #endregion

            #region Stage Number, Q etc.
            FilterStageNumber = _stageNumber;
            // Fixed at 0.5 for a one-pole stage instead of being read from param as the two-pole
            // builders do.
            FilterStageQ = 0.5;
            FilterStageGain = System.Math.Round(_stageGain, 3);
            // param.k scales the passband frequency to the stage frequency: k = 1.2 with a 1000 Hz
            // passband gives 1200 Hz, rounded to three decimals.
            FilterStageFrequency = System.Math.Round(param.k * _filterSpec.PassbandFrequency, 3);
            // Built from the already rounded values, here and in every builder: gain 2, 1200 Hz
            // and Q 0.5 give 2 × 1200 × 0.5 × 100 = 120000.
            FilterStageGBW = FilterStageGain * FilterStageFrequency * FilterStageQ * 100;
            FilterStageTopology = Enumerations.FilterTopology.InstAmp;
            #endregion

            #region Element List

            List<Common.Element> elementList = new List<Common.Element>();
            elementList.Add(resistor);
            elementList.Add(capacitor);
            // At gain 1 or below only R1, C1 and the op amp are listed, and a fixed R2 or R3 value
            // is not used.
            if (_stageGain > 1)
            {
                Common.Resistor resistorR2, resistorR3;
                // The second fixed-element choice is between R3 and R2; when neither was edited R3
                // defaults to 1000 and R2 is derived from it.
                if (elementID == "R3")
                {
                    resistorR3 = new Common.Resistor("R3", elementValue);
                    param.R3 = resistorR3;
                    resistorR2 = param.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                }
                else if (elementID == "R2")
                {
                    resistorR2 = new Common.Resistor("R2", elementValue);
                    param.R2 = resistorR2;
                    resistorR3 = param.CalculateResistorR3(_stageGain);
                }
                else
                {
                    resistorR3 = new Common.Resistor("R3", 1000);
                    param.R3 = resistorR3;
                    resistorR2 = param.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
                }
                elementList.Add(resistorR2);
                elementList.Add(resistorR3);
            }
            Common.OpAmp opamp = new Common.OpAmp("OpAmp");
            elementList.Add(opamp);

            ElementList = elementList;
            #endregion

            // Runs after the gain resistors have been set on param, so they are in place when both
            // curves are calculated.
            TransferFunction = param.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = param.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// Sizes the fully differential one-pole stage from a fixed C1, R1 or R2 or from a seed C1.
        /// Every calculation receives the negated gain, while FilterStageGain reports the positive
        /// value. No gain resistors are added at any gain; instead R1, R2 and C1 get mirrored
        /// copies and the amplifier is listed as FDA.
        /// </summary>
        protected virtual void Get1PoleDifferentialParameters(string elementID, double elementValue)
        {
            // 1-pole Fs ultra-DFA filter
            ILowpassOnePole param = new LowpassOnePoleDifferentialFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);
            //assume the stage is not mono

            double stageGain = -_stageGain;
            #region  Calculate Parameters
            Common.Capacitor capacitor;
            Common.Resistor resistor, resistorR2;
            if (elementID == "C1")
            {
                capacitor = new Common.Capacitor(elementID, elementValue);
                param.C1 = capacitor;
                resistorR2 = param.CalculateResistorR2(stageGain, _filterSpec.PassbandFrequency);
                resistor = param.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R1")
            {
                resistor = new Common.Resistor(elementID, elementValue);
                param.R1 = resistor;
                resistorR2 = param.CalculateResistorR2(stageGain, _filterSpec.PassbandFrequency);
                capacitor = param.CalculateCapacitorC1(stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R2")
            {
                resistorR2 = new Common.Resistor(elementID, elementValue);
                param.R2 = resistorR2;
                capacitor = param.CalculateCapacitorC1(stageGain, _filterSpec.PassbandFrequency);
                resistor = param.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
            }
            else
            {
                capacitor = new Common.Capacitor("C1", Common.SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandFrequency));
                param.C1 = capacitor;
                resistorR2 = param.CalculateResistorR2(stageGain, _filterSpec.PassbandFrequency);
                resistor = param.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
            }
            Common.Properties.Settings.Default.SeedCap = capacitor.Capacitance; 
            #endregion

            #region Stage Number, Q etc.
            FilterStageNumber = _stageNumber;
            FilterStageQ = 0.5;
            FilterStageGain = System.Math.Round(_stageGain, 3);
            FilterStageFrequency = System.Math.Round(param.k * _filterSpec.PassbandFrequency, 3);
            FilterStageGBW = FilterStageGain * FilterStageFrequency * FilterStageQ * 100;
            FilterStageTopology = Enumerations.FilterTopology.DifferentialNegFeedback;
            #endregion

            #region Element List

            // List order is R1, R2, C1, then the copies C1diff, R1diff, R2diff, then the FDA.
            List<Common.Element> elementList = new List<Common.Element>();
            elementList.Add(resistor);
            elementList.Add(resistorR2);
            elementList.Add(capacitor);
            // Each copy is a new element built from the value, so later edits to C1, R1 or R2 do
            // not change their diff copies.
            elementList.Add(new Common.Capacitor("C1diff", capacitor.Capacitance));
            elementList.Add(new Common.Resistor("R1diff", resistor.Resistance));
            elementList.Add(new Common.Resistor("R2diff", resistorR2.Resistance));

            Common.OpAmp opamp = new Common.OpAmp("FDA");
            elementList.Add(opamp);

            ElementList = elementList;
            #endregion

            TransferFunction = param.CalculateTransferFunction(stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = param.CalculateGroupDelay(stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// Sizes a two-pole multiple-feedback stage, fully differential when isDifferential is set.
        /// The calculations always receive the negated gain and work with a single-ended C2: a
        /// differential C2 entered by the caller is doubled first, and the listed C2 is halved and
        /// snapped to a standard value only after the curves are computed. The differential list
        /// adds C1diff, R1diff, R2diff and R3diff, with no copy of C2, and uses an FDA instead of
        /// an op amp.
        /// </summary>
        protected virtual void Get2PoleMFBparameters(string elementID, double elementValue, bool isDifferential)
        {
            //2-pole mfb I/NI and Fs I/NI filter
            double gainMultiplicationFactor;
            // 2 for a differential stage, 1 otherwise; it only scales C2 into and out of the
            // calculations.
            gainMultiplicationFactor = (isDifferential) ? 2 : 1;

            ILowpassTwoPoleMultipleFeedback param = new LowpassTwoPoleMultipleFeedbackFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);
            double stageGain = -_stageGain;

            #region  Calculate Parameters
            
            Common.Capacitor capacitor1, capacitor2;
            Common.Resistor resistor1, resistor2, resistor3;
            if (elementID == "C1")
            {
                capacitor1 = new Common.Capacitor(elementID, elementValue);
                param.C1 = capacitor1;
                // With C1 fixed, C2 comes from the overload taking only the gain and R3 from the
                // one taking only the frequency; the R1, R2 and R3 branches use the two-argument
                // overloads.
                capacitor2 = param.CalculateCapacitorC2(stageGain);
                resistor2 = param.CalculateResistorR2(stageGain, _filterSpec.PassbandFrequency);
                resistor1 = param.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                resistor3 = param.CalculateResistorR3(_filterSpec.PassbandFrequency);
            }
            else if (elementID == "C2")
            {
                // A differential C2 of 10 nF is stored here as 20 nF, so C1, R1, R2 and R3 are
                // derived as for a single-ended stage with 20 nF.
                capacitor2 = new Common.Capacitor(elementID, elementValue * gainMultiplicationFactor);
                param.C2 = capacitor2;
                capacitor1 = param.CalculateCapacitorC1(stageGain, _filterSpec.PassbandFrequency);
                resistor2 = param.CalculateResistorR2(stageGain, _filterSpec.PassbandFrequency);
                resistor1 = param.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                resistor3 = param.CalculateResistorR3(_filterSpec.PassbandFrequency);
            }
            else if (elementID == "R1")
            {
                resistor1 = new Common.Resistor(elementID, elementValue);
                param.R1 = resistor1;
                resistor2 = param.CalculateResistorR2(stageGain, _filterSpec.PassbandFrequency);
                capacitor1 = param.CalculateCapacitorC1(stageGain, _filterSpec.PassbandFrequency);
                resistor3 = param.CalculateResistorR3(stageGain, _filterSpec.PassbandFrequency);
                capacitor2 = param.CalculateCapacitorC2(stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R2")
            {
                resistor2 = new Common.Resistor(elementID, elementValue);
                param.R2 = resistor2;
                resistor1 = param.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                capacitor1 = param.CalculateCapacitorC1(stageGain, _filterSpec.PassbandFrequency);
                resistor3 = param.CalculateResistorR3(stageGain, _filterSpec.PassbandFrequency);
                capacitor2 = param.CalculateCapacitorC2(stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R3")
            {
                resistor3 = new Common.Resistor(elementID, elementValue);
                param.R3 = resistor3;
                // Fixing R3 sets R2 to twice its value, so R3 = 5 kΩ gives R2 = 10 kΩ before R1,
                // C1 and C2 are derived.
                resistor2 = new Common.Resistor("R2", resistor3.Resistance * 2);
                param.R2 = resistor2;
                resistor1 = param.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                capacitor1 = param.CalculateCapacitorC1(stageGain, _filterSpec.PassbandFrequency);
                capacitor2 = param.CalculateCapacitorC2(stageGain, _filterSpec.PassbandFrequency);
            }
            else
            {
                // Same path as a fixed C1, with C1 seeded from the passband frequency instead.
                capacitor1 = new Common.Capacitor("C1", Common.SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandFrequency));
                param.C1 = capacitor1;
                capacitor2 = param.CalculateCapacitorC2(stageGain);
                resistor2 = param.CalculateResistorR2(stageGain, _filterSpec.PassbandFrequency);
                resistor1 = param.CalculateResistorR1(stageGain, _filterSpec.PassbandFrequency);
                resistor3 = param.CalculateResistorR3(_filterSpec.PassbandFrequency);
            }
            Common.Properties.Settings.Default.SeedCap = capacitor1.Capacitance; 
            #endregion

            #region Stage Number, Q etc.
            FilterStageNumber = _stageNumber;
            // Two-pole stages take Q from the parameter object, rounded to three decimals.
            FilterStageQ = System.Math.Round(param.Q, 3);
            FilterStageGain = System.Math.Round(_stageGain, 3);
            FilterStageFrequency = System.Math.Round(param.k * _filterSpec.PassbandFrequency, 3);
            FilterStageGBW = FilterStageGain * FilterStageFrequency * FilterStageQ * 100;

            // These run before the differential adjustment below and so use the single-ended C2;
            // moving them after it would compute the curves from the halved value.
            TransferFunction = param.CalculateTransferFunction(stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = param.CalculateGroupDelay(stageGain, _filterSpec.PassbandFrequency);

            #region - differences for the differential filter
            if (isDifferential)
            {
                FilterStageTopology = Enumerations.FilterTopology.DifferentialMF;
                // Halves C2 and snaps it to the closest value in the _capacitorTol series, so a 20
                // nF working C2 is listed as the standard value nearest 10 nF.
                capacitor2.Capacitance = Common.StandardElementValue.FindStandardValueGeneric(capacitor2.Capacitance / gainMultiplicationFactor, _capacitorTol, Enumerations.StandardValueOptions.Closest);
            }
            else
            {
                FilterStageTopology = Enumerations.FilterTopology.MultipleFeedback;
            }
            #endregion
            #endregion

            #region Element List

            List<Common.Element> elementList = new List<Common.Element>();
            elementList.Add(resistor1);
            elementList.Add(resistor2);
            elementList.Add(resistor3);
            elementList.Add(capacitor1);
            elementList.Add(capacitor2);

            #region - differential capacitor and resistors
            if (isDifferential)
            {
                elementList.Add(new Common.Capacitor("C1diff", capacitor1.Capacitance));
                elementList.Add(new Common.Resistor("R1diff", resistor1.Resistance));
                elementList.Add(new Common.Resistor("R2diff", resistor2.Resistance));
                elementList.Add(new Common.Resistor("R3diff", resistor3.Resistance));
            }
            #endregion

            Common.OpAmp opamp;
            opamp = (isDifferential) ? new Common.OpAmp("FDA") : new Common.OpAmp("OpAmp");
            elementList.Add(opamp);

            ElementList = elementList;

            #endregion
        }

        /// <summary>
        /// Sizes a two-pole Sallen-Key stage, passing the gain unchanged. One of C1, C2, R1 or R2
        /// is fixed and the other three computed, or C1 is seeded from the passband frequency;
        /// above unity gain R3 and R4 are added from a second choice. List order is R1, R2, C1, C2,
        /// then R3 and R4 if present, then the op amp.
        /// </summary>
        protected virtual void Get2PoleSKparameters(string elementID, double elementValue)
        {
            //2-pole Sk filter
            ILowpassTwoPoleSallenKey param = new LowpassTwoPoleSallenKeyFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);

            #region  Elements
            Common.Capacitor capacitor1, capacitor2;
            Common.Resistor resistor1, resistor2;
            if (elementID == "C1")
            {
                capacitor1 = new Common.Capacitor(elementID, elementValue);
                param.C1 = capacitor1;
                capacitor2 = param.CalculateCapacitorC2(_stageGain, _filterSpec.PassbandFrequency);
                resistor1 = param.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                resistor2 = param.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "C2")
            {
                capacitor2 = new Common.Capacitor(elementID, elementValue);
                param.C2 = capacitor2;
                capacitor1 = param.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                resistor1 = param.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                resistor2 = param.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R1")
            {
                resistor1 = new Common.Resistor(elementID, elementValue);
                param.R1 = resistor1;
                capacitor1 = param.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                capacitor2 = param.CalculateCapacitorC2(_stageGain, _filterSpec.PassbandFrequency);
                resistor2 = param.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
            }
            else if (elementID == "R2")
            {
                resistor2 = new Common.Resistor(elementID, elementValue);
                param.R2 = resistor2;
                capacitor1 = param.CalculateCapacitorC1(_stageGain, _filterSpec.PassbandFrequency);
                capacitor2 = param.CalculateCapacitorC2(_stageGain, _filterSpec.PassbandFrequency);
                resistor1 = param.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
            }
            else
            {
                // IDs R3 and R4 also land here, so editing a gain resistor reseeds C1 and
                // recomputes C2, R1 and R2.
                capacitor1 = new Common.Capacitor("C1", Common.SeedCapacitance.GetSeedCapacitance(_filterSpec.PassbandFrequency));
                param.C1 = capacitor1;
                capacitor2 = param.CalculateCapacitorC2(_stageGain, _filterSpec.PassbandFrequency);
                resistor1 = param.CalculateResistorR1(_stageGain, _filterSpec.PassbandFrequency);
                resistor2 = param.CalculateResistorR2(_stageGain, _filterSpec.PassbandFrequency);
            }
            Common.Properties.Settings.Default.SeedCap = capacitor1.Capacitance;
            #endregion

            #region Stage Number, Q etc.
            FilterStageNumber = _stageNumber;
            FilterStageQ = System.Math.Round(param.Q, 3);
            FilterStageGain = System.Math.Round(_stageGain, 3);
            FilterStageFrequency = System.Math.Round(param.k * _filterSpec.PassbandFrequency, 3);
            FilterStageGBW = FilterStageGain * FilterStageFrequency * FilterStageQ * 100;
            FilterStageTopology = Enumerations.FilterTopology.SallenKey;
            #endregion
            
            #region Element List

            List<Common.Element> elementList = new List<Common.Element>();
            elementList.Add(resistor1);
            elementList.Add(resistor2);
            elementList.Add(capacitor1);
            elementList.Add(capacitor2);

            // At gain 1 or below R3 and R4 are left out, and a fixed value for either is not used.
            if (_stageGain > 1)
            {
                Common.Resistor resistorR3, resistorR4;
                if (elementID == "R3")
                {
                    resistorR3 = new Common.Resistor(elementID, elementValue);
                    param.R3 = resistorR3;
                    resistorR4 = param.CalculateResistorR4(_stageGain);
                }
                else if (elementID == "R4")
                {
                    resistorR4 = new Common.Resistor(elementID, elementValue);
                    param.R4 = resistorR4;
                    resistorR3 = param.CalculateResistorR3(_stageGain);
                }
                else
                {
                    // Default R3 of 2500 when neither gain resistor was fixed; R4 is then derived
                    // from it and the gain.
                    resistorR3 = new Common.Resistor("R3", 2500);
                    param.R3 = resistorR3;
                    resistorR4 = param.CalculateResistorR4(_stageGain);
                }
                elementList.Add(resistorR3);
                elementList.Add(resistorR4);
            }

            Common.OpAmp opamp = new Common.OpAmp("OpAmp");
            elementList.Add(opamp);


            ElementList = elementList;
            #endregion

            // Computed last so that R3 and R4, when present, are already set on param.
            TransferFunction = param.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = param.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// R2 and R3 appear in the list only when the stage was built with a gain above 1;
        /// otherwise Find returns null and null is assigned to them.
        /// </summary>
        protected virtual void Recalculate1PoleTransferFunctionAndGroupDelay(List<Common.Element> elementList)
        {
            ILowpassOnePole param = new LowpassOnePoleFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);

            #region Get Parameters
            param.C1 = (Common.Capacitor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "C1"; });
            param.R1 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R1"; });
            param.R2 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R2"; });
            param.R3 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R3"; });
            #endregion

            TransferFunction = param.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = param.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// Reads only C1, R1 and R2, so the diff copies in the list have no effect on the
        /// recomputed curves.
        /// </summary>
        protected virtual void Recalculate1PoleDifferentialTransferFunctionAndGroupDelay(List<Common.Element> elementList)
        {
            // 1-pole Fs ultra-DFA filter
            ILowpassOnePole param = new LowpassOnePoleDifferentialFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);
            //assume the stage is not mono
            
            #region Get Parameters
            param.C1 = (Common.Capacitor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "C1"; });
            param.R1 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R1"; });
            param.R2 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R2"; });
            #endregion

            // Negated as in Get1PoleDifferentialParameters, which passes the same negated gain to
            // these calculations.
            double stageGain = -_stageGain;
            TransferFunction = param.CalculateTransferFunction(stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = param.CalculateGroupDelay(stageGain, _filterSpec.PassbandFrequency);
        }

        /// <summary>
        /// The list holds the halved, snapped C2 of a differential stage, so here C2 is doubled and
        /// snapped for the calculations and then set back. A listed 10 nF is used as the standard
        /// value closest to 20 nF.
        /// </summary>
        protected virtual void Recalculate2PoleMFBTransferFunctionAndGroupDelay(List<Common.Element> elementList, bool isDifferential)
        {
            ILowpassTwoPoleMultipleFeedback param = new LowpassTwoPoleMultipleFeedbackFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);

            #region Get Parameters
            param.C1 = (Common.Capacitor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "C1"; });
            param.C2 = (Common.Capacitor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "C2"; });
            // Saved before any change so the doubling can be undone; if the list has no C2 this
            // read throws a NullReferenceException.
            double formerCapacitor = param.C2.Capacitance;
            param.R1 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R1"; });
            param.R2 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R2"; });
            param.R3 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R3"; });
            #endregion

            if (isDifferential)
            {
                // Snapping means the working value is the standard value closest to twice the
                // listed one, which need not equal the C2 the builder computed.
                param.C2.Capacitance = Common.StandardElementValue.FindStandardValueGeneric(param.C2.Capacitance*2, _capacitorTol, Enumerations.StandardValueOptions.Closest);
            }

            // Negated, as Get2PoleMFBparameters passes it to the same calculations.
            TransferFunction = param.CalculateTransferFunction(-_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = param.CalculateGroupDelay(-_stageGain, _filterSpec.PassbandFrequency);

            #region restore formerCapacitor
            if (isDifferential)
            {
                // Puts the saved capacitance back on param.C2 after both calculations.
                param.C2.Capacitance = formerCapacitor;
            }
            #endregion
        }

        /// <summary>
        /// R3 and R4 are null when the stage was built at gain 1 or below; the gain is passed
        /// unchanged, as in Get2PoleSKparameters.
        /// </summary>
        protected virtual void Recalculate2PoleSKTransferFunctionAndGroupDelay(List<Common.Element> elementList)
        {
            ILowpassTwoPoleSallenKey param = new LowpassTwoPoleSallenKeyFilterParameters(_filterSpec, _stageNumber, _filterResponse, _resistorTol, _capacitorTol);

            #region Get Parameters
            param.C1 = (Common.Capacitor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "C1"; });
            param.C2 = (Common.Capacitor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "C2"; });
            param.R1 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R1"; });
            param.R2 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R2"; });
            param.R3 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R3"; });
            param.R4 = (Common.Resistor)elementList.Find(delegate(Common.Element ele) { return ele.ID == "R4"; });
            #endregion

            TransferFunction = param.CalculateTransferFunction(_stageGain, _filterSpec.PassbandFrequency);
            GroupDelay = param.CalculateGroupDelay(_stageGain, _filterSpec.PassbandFrequency);
        }  
    }
}
