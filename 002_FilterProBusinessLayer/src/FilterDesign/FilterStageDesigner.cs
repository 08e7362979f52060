/*
 * Picks the stage class for a filter type and uses it either to design a new stage or to refresh
 * the transfer function and group delay of an existing one. One constructor takes a fixed element
 * ID and value for design; the other takes an element list for recalculation.
 * DesignActiveFilterStage and RecalculateFilterStageParameters switch on the filter type and call
 * the matching private method. The bandpass and bandstop paths halve the spec's NumberOfPoles
 * while their stage object works and restore it afterwards. Filter types without a case throw
 * NotImplementedException.
 */
using System.Collections.Generic;

using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.BusinessLayer.FilterDesign.Allpass;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.BusinessLayer.FilterDesign.Highpass;
using FilterPro.BusinessLayer.FilterDesign.Bandpass;
using FilterPro.BusinessLayer.FilterDesign.Bandstop;

namespace FilterPro.BusinessLayer.FilterDesign
{
    /// <summary>
    /// Holds all inputs as fields; each public call builds a fresh stage object, so no stage state
    /// is kept between calls.
    /// </summary>
    public class FilterStageDesigner
    {
        private int _stageNumber;
        /// <summary>
        /// Set only by the second constructor, as is _elementValue; _elementList is set only by the
        /// first. The fields a constructor skips stay null or 0.
        /// </summary>
        private string _elementID;
        private double _elementValue;
        private double _stageGain;
        private FilterType _filterType;
        private FilterResponse _filterResponse;
        private FilterTopology _filterTopology;
        private FilterSpec _filterSpec;
        private StandardValuePrefferedValueSeries _resistorTol;
        private StandardValuePrefferedValueSeries _capacitorTol;
        private List<Element> _elementList;

        /// <summary>
        /// Recalculation constructor: the Rebuild paths read _elementList. Design calls on an
        /// instance made this way pass a null element ID and a value of 0.
        /// </summary>
        public FilterStageDesigner(int stageNumber, double stageGain, FilterType filterType, FilterResponse filterResponse, 
            FilterTopology filterTopology, FilterSpec filterSpec, 
            StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol,
            List<Element> elementList)
        {
            _stageNumber = stageNumber;
            _stageGain = stageGain; 
            _filterType = filterType;
            _filterResponse = filterResponse;
            _filterTopology = filterTopology;
            _filterSpec = filterSpec;
            _resistorTol = resistorTol;
            _capacitorTol = capacitorTol;
            _elementList = elementList;
        }

        /// <summary>
        /// Design constructor: the Design paths pass elementId and elementValue to
        /// BuildFilterStageParameters, while _elementList stays null.
        /// </summary>
        public FilterStageDesigner(int stageNumber, double stageGain, FilterType filterType, FilterResponse filterResponse,
            FilterTopology filterTopology, FilterSpec filterSpec,
            StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol, 
            string elementId, double elementValue)
        {
            _stageNumber = stageNumber;
            _stageGain = stageGain;
            _filterType = filterType;
            _filterResponse = filterResponse;
            _filterTopology = filterTopology;
            _filterSpec = filterSpec;
            _resistorTol = resistorTol;
            _capacitorTol = capacitorTol;
            _elementID = elementId;
            _elementValue = elementValue;
        }

        /// <summary>
        /// Design a filter stage with allotted Stage Number and Stage Gain
        /// </summary>
        public FilterStage DesignActiveFilterStage()
        {
            // Placeholder only: each handled case replaces it through the ref parameter with the
            // type-specific stage, and the default case throws before it could be returned.
            var filterStage = new FilterStage();

            switch (_filterType)
            {
                case FilterType.Lowpass:
                    this.DesignLowpassFilterStage(ref filterStage);
                    break;
                case FilterType.Highpass:
                    this.DesignHighpassFilterStage(ref filterStage);
                    break;
                case FilterType.Bandpass:
                    this.DesignBandpassFilterStage(ref filterStage);
                    break;
                case FilterType.Bandstop:
                    this.DesignBandstopFilterStage(ref filterStage);
                    break;
                case FilterType.Allpass:
                    this.DesignAllpassFilterStage(ref filterStage);
                    break;
                default:
                    throw new System.NotImplementedException();
            }

            return filterStage;
        }
        
        /// <summary>
        /// Recalculate the transfer function and group delay of a stage with allotted element list
        /// </summary>
        public void RecalculateFilterStageParameters(ref FilterStage partialFilterStage)
        {
            // Unlike design, the caller's stage object is kept, and only its TransferFunction and
            // GroupDelay are overwritten.
            switch (_filterType)
            {
                case FilterType.Lowpass:
                    this.RebuildLowpassFilterStage(ref partialFilterStage);
                    break;
                case FilterType.Highpass:
                    this.RebuildHighpassFilterStage(ref partialFilterStage);
                    break;
                case FilterType.Bandpass:
                    this.RebuildBandpassFilterStage(ref partialFilterStage);
                    break;
                case FilterType.Bandstop:
                    this.RebuildBandstopFilterStage(ref partialFilterStage);
                    break;
                case FilterType.Allpass:
                    this.RebuildAllpassFilterStage(ref partialFilterStage);
                    break;
                default:
                    throw new System.NotImplementedException();
            }
        }

        #region Design Lowpass Filter...

        private void DesignLowpassFilterStage(ref FilterStage newFilterStage)
        {
            var filterStage = new FilterStageLowpass(_stageNumber, _stageGain, _filterResponse, _filterTopology, 
                _filterSpec, _resistorTol, _capacitorTol);
            filterStage.BuildFilterStageParameters(_elementID, _elementValue);

            newFilterStage = filterStage;
        }

        #endregion

        #region Design Highpass Filter...

        private void DesignHighpassFilterStage(ref FilterStage newFilterStage)
        {
            var filterStage = new FilterStageHighpass(_stageNumber, _stageGain, _filterResponse, _filterTopology,
                _filterSpec, _resistorTol, _capacitorTol);
            filterStage.BuildFilterStageParameters(_elementID, _elementValue);

            newFilterStage = filterStage;
        }

        #endregion

        #region Design Bandpass Filter...

        private void DesignBandpassFilterStage(ref FilterStage newFilterStage)
        {
            // Bandpass stages are built with half the pole count, by integer division: 4 becomes 2
            // and 5 also becomes 2. The full count is saved first.
            var internalOrder = _filterSpec.NumberOfPoles;
            _filterSpec.NumberOfPoles = _filterSpec.NumberOfPoles / 2;

            var filterStage = new FilterStageBandpass(_stageNumber, _stageGain, _filterResponse, _filterTopology,
                _filterSpec, _resistorTol, _capacitorTol);
            filterStage.BuildFilterStageParameters(_elementID, _elementValue);

            newFilterStage = filterStage;

            // Restoring the saved order makes the next call halve from the full count again;
            // without it, repeated calls would go 8, 4, 2.
            _filterSpec.NumberOfPoles = internalOrder;
        }

        #endregion

        #region Design Bandstop Filter...

        private void DesignBandstopFilterStage(ref FilterStage newFilterStage)
        {
            // Same halving and restore as the bandpass path.
            var internalOrder = _filterSpec.NumberOfPoles;
            _filterSpec.NumberOfPoles = _filterSpec.NumberOfPoles / 2;

            var filterStage = new FilterStageBandstop(_stageNumber, _stageGain, _filterResponse, _filterTopology,
                _filterSpec, _resistorTol, _capacitorTol);
            filterStage.BuildFilterStageParameters(_elementID, _elementValue);

            newFilterStage = filterStage;

            _filterSpec.NumberOfPoles = internalOrder;
        }

        #endregion

        #region Design Allpass Filter...

        /// <summary>
        /// All-pass stages use the full pole count, which FilterStageAllpass reads to pick its
        /// coefficient set.
        /// </summary>
        private void DesignAllpassFilterStage(ref FilterStage newFilterStage)
        {
            var filterStage = new FilterStageAllpass(_stageNumber, _stageGain, _filterResponse, _filterTopology,
                _filterSpec, _resistorTol, _capacitorTol);
            filterStage.BuildFilterStageParameters(_elementID, _elementValue);

            newFilterStage = filterStage;
        }

        #endregion

        #region Rebuild Filter Stage...

        /// <summary>
        /// Each Rebuild method creates a throwaway stage of the matching type and lets it recompute
        /// from _elementList. It then copies just the two results into the caller's stage.
        /// </summary>
        private void RebuildLowpassFilterStage(ref FilterStage partialFilterStage)
        {
            var filterStage = new FilterStageLowpass(_stageNumber, _stageGain, _filterResponse, _filterTopology,
                _filterSpec, _resistorTol, _capacitorTol);
            filterStage.RecalculateFilterStageTransferFunctionAndGroupDelay(_elementList);

            partialFilterStage.TransferFunction = filterStage.TransferFunction;
            partialFilterStage.GroupDelay = filterStage.GroupDelay;
        }

        private void RebuildHighpassFilterStage(ref FilterStage partialFilterStage)
        {
            var filterStage = new FilterStageHighpass(_stageNumber, _stageGain, _filterResponse, _filterTopology,
                _filterSpec, _resistorTol, _capacitorTol);
            filterStage.RecalculateFilterStageTransferFunctionAndGroupDelay(_elementList);

            partialFilterStage.TransferFunction = filterStage.TransferFunction;
            partialFilterStage.GroupDelay = filterStage.GroupDelay;
        }

        private void RebuildBandpassFilterStage(ref FilterStage partialFilterStage)
        {
            var internalOrder = _filterSpec.NumberOfPoles;
            // Halved here as in design, so the recalculation sees the same order the stage was
            // built with.
            _filterSpec.NumberOfPoles = _filterSpec.NumberOfPoles / 2;

            var filterStage = new FilterStageBandpass(_stageNumber, _stageGain, _filterResponse, _filterTopology,
                _filterSpec, _resistorTol, _capacitorTol);
            filterStage.RecalculateFilterStageTransferFunctionAndGroupDelay(_elementList);

            partialFilterStage.TransferFunction = filterStage.TransferFunction;
            partialFilterStage.GroupDelay = filterStage.GroupDelay;
            
            _filterSpec.NumberOfPoles = internalOrder;
        }

        private void RebuildBandstopFilterStage(ref FilterStage partialFilterStage)
        {
            var internalOrder = _filterSpec.NumberOfPoles;
            _filterSpec.NumberOfPoles = _filterSpec.NumberOfPoles / 2;

            var filterStage = new FilterStageBandstop(_stageNumber, _stageGain, _filterResponse, _filterTopology,
                _filterSpec, _resistorTol, _capacitorTol);
            filterStage.RecalculateFilterStageTransferFunctionAndGroupDelay(_elementList);

            partialFilterStage.TransferFunction = filterStage.TransferFunction;
            partialFilterStage.GroupDelay = filterStage.GroupDelay;

            _filterSpec.NumberOfPoles = internalOrder;
        }

        /// <summary>
        /// The FilterStageAllpass constructor recomputes _DSF from the current spec before the
        /// element list is evaluated.
        /// </summary>
        private void RebuildAllpassFilterStage(ref FilterStage partialFilterStage)
        {
            var filterStage = new FilterStageAllpass(_stageNumber, _stageGain, _filterResponse, _filterTopology,
                _filterSpec, _resistorTol, _capacitorTol);
            filterStage.RecalculateFilterStageTransferFunctionAndGroupDelay(_elementList);

            partialFilterStage.TransferFunction = filterStage.TransferFunction;
            partialFilterStage.GroupDelay = filterStage.GroupDelay;
        }

        #endregion
    }
}
