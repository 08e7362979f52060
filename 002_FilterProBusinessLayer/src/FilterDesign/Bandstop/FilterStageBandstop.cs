/*
 * Builds a bandstop filter stage on top of the bandpass stage logic. Multiple-feedback stages go
 * straight to the bandpass calculation, with Q-enhancement switched on for both single-ended and
 * differential multiple-feedback topologies, while Sallen-Key stages use a bandstop parameter
 * object. For a Sallen-Key stage the element the user adjusted is fixed first and the others are
 * requested from the parameter object in an order that depends on it. The stage's Q, gain,
 * frequency, gain-bandwidth figure, element list, transfer function and group delay are then
 * published through inherited properties. Recalculation instead loads every existing element by ID
 * and refreshes only the response curves.
 */
using System;
using System.Collections.Generic;
using FilterPro.BusinessLayer.FilterResponses;
using FilterPro.BusinessLayer.FilterResponses.Butterworth;
using FilterPro.BusinessLayer.FilterResponses.Chebyshev;
using FilterPro.BusinessLayer.FilterResponses.Bessel;
using FilterPro.BusinessLayer.FilterDesign.Bandpass;
using FilterPro.Common;
using FilterPro.Common.Mathematics;
using FilterPro.Common.Enumerations;

namespace FilterPro.BusinessLayer.FilterDesign.Bandstop
{
    /// <summary>
    /// Definition of the <c>FilterStageBandstop</c> class.
    /// Extends the <c>FilterStageBandpass</c> class
    /// </summary>
    [Serializable]
    internal class FilterStageBandstop : FilterStageBandpass
    {

        /// <summary>
        /// Constructor.
        /// Responsible for building the object for a particular stage
        /// </summary>
        /// <param name="stageNumber">Integer defining the stage number of the filter instance</param>
        /// <param name="stageGain">Gain of this stage</param>
        /// <param name="filterResponse">Definition of the filter response type for this filter</param>
        /// <param name="filterTopology">Definition of filter topology to be implemented for the filter</param>        
        /// <param name="filterSpec">Object containing the filter parameters required for the filter instance</param>
        /// <param name="resistorTol">Preferred value series for the resistors</param>
        /// <param name="capacitorTol">Preferred value series for the capacitors</param>
        public FilterStageBandstop(int stageNumber,
                                   double stageGain,
                                   FilterResponse filterResponse,
                                   FilterTopology filterTopology,
                                   FilterSpec filterSpec,
                                   StandardValuePrefferedValueSeries resistorTol,
                                   StandardValuePrefferedValueSeries capacitorTol)
            : base(stageNumber, stageGain, filterResponse, filterTopology, filterSpec, resistorTol, capacitorTol)
        {
            // Assigned after the base constructor returns, so any work done inside the base
            // constructor saw the earlier value; other topologies keep that value.
            if (filterTopology == FilterTopology.MultipleFeedback || filterTopology == FilterTopology.DifferentialMF)
            {
              Qenhancement = true;
            }
        }

        // 2-pole functions for Bandstop similar to bandpass

        protected override void Get2PoleMFBparameters(string elementID, double elementValue, bool isDifferential)
        {
            // Bandstop multiple-feedback stages are computed by the bandpass code, with the
            // Q-enhancement flag set by the constructor.
            base.Get2PoleMFBparameters(elementID, elementValue, isDifferential);
            return;
        }

        /// <summary>
        /// Calculates Sallen-Key bandstop filter parameters for filter
        /// </summary>
        /// <param name="elementID">Circuit element to adjust</param>
        /// <param name="elementValue">Proposed new manual adjustment value for circuit element</param>         
        protected override void Get2PoleSKparameters(string elementID, double elementValue)
        {
            // A fresh parameter object is built from the stage's spec, stage index, response, gain
            // and calculation type on each call, so no element values carry over from an earlier
            // adjustment.
            IBandstopTwoPole _2PoleBandstop = new BandstopTwoPoleSallenKeyFilterParameters(_filterSpec, _stageNoLP, _filterResponse, _stageGain, _cType, _resistorTol, _capacitorTol);
            
            // do the fancy manual adjust based on element ID returned
            Capacitor _c1;
            Capacitor _c2;
            Capacitor _c3;
            Resistor _r1;
            Resistor _r2;
            Resistor _r3;

            // The adjusted element is assigned first with the requested value, then the others are
            // requested in a fixed order for that branch; every branch fills all six of C1–C3 and
            // R1–R3.
            if (elementID == "C1")
            {
                _c1 = new Capacitor(elementID, elementValue);
                _2PoleBandstop.C1br = _c1;
                _c2 = _2PoleBandstop.CalculateCapacitorC2br(_filterSpec.CenterFrequency);
                _c3 = _2PoleBandstop.CalculateCapacitorC3br(_filterSpec.CenterFrequency);
                _r1 = _2PoleBandstop.CalculateResistorR1br();
                _r2 = _2PoleBandstop.CalculateResistorR2br();
                _r3 = _2PoleBandstop.CalculateResistorR3br();
            }
            else if (elementID == "R1")
            {
                _r1 = new Resistor(elementID, elementValue);
                _2PoleBandstop.R1br = _r1;
                _r2 = _2PoleBandstop.CalculateResistorR2br();
                _r3 = _2PoleBandstop.CalculateResistorR3br();
                _c1 = _2PoleBandstop.CalculateCapacitorC1br(_filterSpec.CenterFrequency);
                _c2 = _2PoleBandstop.CalculateCapacitorC2br(_filterSpec.CenterFrequency);
                _c3 = _2PoleBandstop.CalculateCapacitorC3br(_filterSpec.CenterFrequency);
            }
            else if (elementID == "C2")
            {
                _c2 = new Capacitor(elementID, elementValue);
                _2PoleBandstop.C2br = _c2;
                _c1 = _2PoleBandstop.CalculateCapacitorC1br(_filterSpec.CenterFrequency);
                _c3 = _2PoleBandstop.CalculateCapacitorC3br(_filterSpec.CenterFrequency);
                _r1 = _2PoleBandstop.CalculateResistorR1br();
                _r2 = _2PoleBandstop.CalculateResistorR2br();
                _r3 = _2PoleBandstop.CalculateResistorR3br();
            }
            else if (elementID == "R2")
            {
                _r2 = new Resistor(elementID, elementValue);
                _2PoleBandstop.R2br = _r2;
                _r1 = _2PoleBandstop.CalculateResistorR1br();
                _r3 = _2PoleBandstop.CalculateResistorR3br();
                _c1 = _2PoleBandstop.CalculateCapacitorC1br(_filterSpec.CenterFrequency);
                _c2 = _2PoleBandstop.CalculateCapacitorC2br(_filterSpec.CenterFrequency);
                _c3 = _2PoleBandstop.CalculateCapacitorC3br(_filterSpec.CenterFrequency);
            }
             else if (elementID == "C3")
            {
                _c3 = new Capacitor(elementID, elementValue);
                _2PoleBandstop.C3br = _c3;
                _c1 = _2PoleBandstop.CalculateCapacitorC1br(_filterSpec.CenterFrequency);
                _c2 = _2PoleBandstop.CalculateCapacitorC2br(_filterSpec.CenterFrequency);
                _r1 = _2PoleBandstop.CalculateResistorR1br();
                _r2 = _2PoleBandstop.CalculateResistorR2br();
                _r3 = _2PoleBandstop.CalculateResistorR3br();
            }
            else if (elementID == "R3")
            {
                _r3 = new Resistor(elementID, elementValue);
                _2PoleBandstop.R3br = _r3;
                _r1 = _2PoleBandstop.CalculateResistorR1br();
                _r2 = _2PoleBandstop.CalculateResistorR2br();
                _c1 = _2PoleBandstop.CalculateCapacitorC1br(_filterSpec.CenterFrequency);
                _c2 = _2PoleBandstop.CalculateCapacitorC2br(_filterSpec.CenterFrequency);
                _c3 = _2PoleBandstop.CalculateCapacitorC3br(_filterSpec.CenterFrequency);
            }

            else
            {
                // An ID that is none of those six, including R4 or R5, seeds C1 from
                // SeedCapacitance for the center frequency and derives the rest from it.
                _c1 = new Capacitor("C1", SeedCapacitance.GetSeedCapacitance(_filterSpec.CenterFrequency));
                _2PoleBandstop.C1br = _c1;
                _c2 = _2PoleBandstop.CalculateCapacitorC2br(_filterSpec.CenterFrequency);
                _c3 = _2PoleBandstop.CalculateCapacitorC3br(_filterSpec.CenterFrequency);
                _r1 = _2PoleBandstop.CalculateResistorR1br();
                _r2 = _2PoleBandstop.CalculateResistorR2br();
                _r3 = _2PoleBandstop.CalculateResistorR3br();
            }

            // Writes the chosen C1 into the application-wide SeedCap setting, which outlives this
            // stage.
            FilterPro.Common.Properties.Settings.Default.SeedCap = _c1.Capacitance;
            FilterStageNumber = _stageNumber;
            // Summary values are rounded to three decimals first, so the gain-bandwidth figure is
            // built from rounded numbers; e.g. gain 1, frequency 1000 and Q 0.707 give 1 × 1000 ×
            // 0.707 × 100 = 70,700.
            FilterStageQ = Math.Round(_2PoleBandstop.Qr, 3);
            FilterStageGain = Math.Round(_2PoleBandstop.Ar, 3);
            FilterStageFrequency = Math.Round(_2PoleBandstop.fr, 3);
            FilterStageGBW = FilterStageGain * FilterStageFrequency * FilterStageQ * 100;

             Resistor _r4;
             Resistor _r5;

            // R4 and R5 are handled after the main six: fixing one derives the other, and any
            // other ID derives R5 and then R4.
            if (elementID == "R4")
            {
                _r4 = new Resistor(elementID, elementValue);
                _2PoleBandstop.R4br = _r4;
                _r5 = _2PoleBandstop.CalculateResistorR5br();
            }
            else if (elementID == "R5")
            {
                _r5 = new Resistor(elementID, elementValue);
                _2PoleBandstop.R5br = _r5;
                _r4 = _2PoleBandstop.CalculateResistorR4br();
            }

            else
            {
                _r5 = _2PoleBandstop.CalculateResistorR5br();
                _r4 = _2PoleBandstop.CalculateResistorR4br();
            }

            // The list order is R1–R5, C1–C3, then a generic op amp.
            List<Element> _elementList = new List<Element>();
            _elementList.Add(_r1);
            _elementList.Add(_r2);
            _elementList.Add(_r3);
            _elementList.Add(_r4);
            _elementList.Add(_r5);
            _elementList.Add(_c1);
            _elementList.Add(_c2);
            _elementList.Add(_c3);
            OpAmp _op = new OpAmp("OpAmp");
            _elementList.Add(_op);
            ElementList = _elementList;

            // Both curves come from the parameter object's elements, passing the stage gain and
            // the center frequency.
            TransferFunction = _2PoleBandstop.CalculateTransferFunction(_stageGain, _filterSpec.CenterFrequency);
            GroupDelay = _2PoleBandstop.CalculateGroupDelay(_stageGain, _filterSpec.CenterFrequency);
        }

        /// <summary>
        /// Recalculates the Sallen-Key bandstop transfer function and group delay for filter
        /// </summary>
        /// <param name="elementList">Circuit elements of the stage</param>
        protected override void Recalculate2PoleSKTransferFunctionAndGroupDelay(List<Element> elementList)
        {
            // Rebuilds the parameter object and loads all eight passive elements by ID; List.Find
            // gives null for an ID that is absent.
            IBandstopTwoPole _2PoleBandstop = new BandstopTwoPoleSallenKeyFilterParameters(_filterSpec, _stageNoLP, _filterResponse, _stageGain, _cType, _resistorTol, _capacitorTol);
            _2PoleBandstop.C1br = (Capacitor)elementList.Find(ele => ele.ID == "C1");
            _2PoleBandstop.C2br = (Capacitor)elementList.Find(ele => ele.ID == "C2");
            _2PoleBandstop.C3br = (Capacitor)elementList.Find(ele => ele.ID == "C3");

            _2PoleBandstop.R1br = (Resistor)elementList.Find(ele => ele.ID == "R1");
            _2PoleBandstop.R2br = (Resistor)elementList.Find(ele => ele.ID == "R2");
            _2PoleBandstop.R3br = (Resistor)elementList.Find(ele => ele.ID == "R3");

            _2PoleBandstop.R4br = (Resistor)elementList.Find(ele => ele.ID == "R4");
            _2PoleBandstop.R5br = (Resistor)elementList.Find(ele => ele.ID == "R5");

            // Only the curves are refreshed here; the stage summary properties and the element
            // list are not touched.
            TransferFunction = _2PoleBandstop.CalculateTransferFunction(_stageGain, _filterSpec.CenterFrequency);
            GroupDelay = _2PoleBandstop.CalculateGroupDelay(_stageGain, _filterSpec.CenterFrequency);

        }

    }
}
