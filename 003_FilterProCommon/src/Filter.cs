/*
 * Models one designed filter: its type, response and topology, a FilterSpec, an ordered list of
 * FilterStage objects, and frequency-keyed curves for the combined transfer function and group
 * delay. The combined curves are built from the stages. Complex responses are multiplied per
 * frequency and group delays are added, either one stage at a time through the Add methods or all
 * at once by the Recalculate methods, which reset the total and walk the stage list. The Add and
 * Subtract methods expect every curve to share one set of frequency keys. Clone gives a copy with
 * its own spec, stages and curves, and two small data carriers for change notifications follow the
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;

namespace FilterPro.Common
{
    [System.Serializable]
    public class Filter : ICloneable
    {
        /// <summary>
        /// Left out of serialization, so the file location and saved flag of a loaded filter are
        /// not restored from the stream.
        /// </summary>
        [NonSerialized]
        private string diskLocation = string.Empty;
        [NonSerialized]
        private bool isFilterSaved;
        private string _notes = string.Empty;
        private FilterType _filterType;
        private FilterResponse _filterResponse;
        private FilterTopology _filterTopology;
        private FilterSpec _filterSpec;
        private List<FilterStage> _filterStageList;
        /// <summary>
        /// The combined curves are not serialized either. After loading, they can be rebuilt from
        /// the stages with the Recalculate methods.
        /// </summary>
        [NonSerialized]
        private IDictionary<double, Complex> _transferFunction;
        [NonSerialized]
        private IDictionary<double, double> _groupDelay;
        private string _filterName;
        private string _filterNotes;
        private double _filterMaxQ;
        private StandardValuePrefferedValueSeries _resistorTolerance;
        private StandardValuePrefferedValueSeries _capacitorTolerance;

        public string DiskLocation
        {
            get
            {
                return diskLocation;
            }
            set
            {
                diskLocation = value;
            }
        }
        public bool IsFilterSaved
        {
            get
            {
                return isFilterSaved;
            }
            set
            {
                isFilterSaved = value;
            }
        }
        public string Notes
        {
            get
            {
                return _notes;
            }
            set
            {
                _notes = value;
            }
        }
        public FilterType filterType
        {
            get
            {
                return _filterType;
            }
            set
            {
                _filterType = value;
            }
        }
        public FilterResponse filterResponse
        {
            get
            {
                return _filterResponse;
            }
            set
            {
                _filterResponse = value;
            }
        }
        public FilterTopology filterTopology
        {
            get
            {
                return _filterTopology;
            }
            set
            {
                _filterTopology = value;
            }
        }
        public FilterSpec filterSpec
        {
            get
            {
                return _filterSpec;
            }
            set
            {
                _filterSpec = value;
            }
        }
        public List<FilterStage> filterStageList
        {
            get
            {
                return _filterStageList;
            }
            set
            {
                _filterStageList = value;
            }
        }
        public IDictionary<double, Complex> TransferFunction
        {
            get
            {
                return _transferFunction;
            }
            set
            {
                _transferFunction = value;
            }
        }
        public IDictionary<double, double> GroupDelay
        {
            get
            {
                return _groupDelay;
            }
            set
            {
                _groupDelay = value;
            }
        }
        /// <summary>
        /// A non-empty stored name is returned as is. An empty or null one makes the getter build
        /// "type, topology, response", using the CommonUtils display text where an entry exists and
        /// the enum name otherwise. Example: a lowpass Sallen Key generic Chebyshev filter with
        /// ripple 0.25 reads "Lowpass, Sallen Key, Chebyshev 0.25 dB".
        /// </summary>
        public string filterName
        {
            get
            {
                if (!string.IsNullOrEmpty(_filterName))
                    return _filterName;

                string topologyName;
                if (!CommonUtils.FilterTopologyCollection.TryGetValue(_filterTopology, out topologyName))
                    topologyName = _filterTopology.ToString();
                string responseName;

                if (!CommonUtils.FilterResponseCollection.TryGetValue(_filterResponse, out responseName))
                    responseName = _filterResponse.ToString();

                // Without a spec, the placeholder text is left in the name unchanged.
                if (_filterSpec != null)
                    responseName = responseName.Replace("%ripple%", _filterSpec.PassbandRipple.ToString());

                return _filterType.ToString() + ", " + topologyName + ", " + responseName;
            }
            set
            {
                _filterName = value;
            }
        }
        public string filterNotes
        {
            get
            {
                return _filterNotes;
            }
            set
            {
                _filterNotes = value;
            }
        }
        /// <summary>
        /// The getter works the value out from the stage list through GetMaxQ on every read.
        /// </summary>
        public double filterMaxQ
        {
            get
            {
                return GetMaxQ();
            }
            set
            {
                _filterMaxQ = value;
            }
        }
        public StandardValuePrefferedValueSeries resistorTolerance
        {
            get
            {
                return _resistorTolerance;
            }
            set
            {
                _resistorTolerance = value;
            }
        }
        public StandardValuePrefferedValueSeries capacitorTolerance
        {
            get
            {
                return _capacitorTolerance;
            }
            set
            {
                _capacitorTolerance = value;
            }
        }

        /// <summary>
        /// Defaults to a lowpass Butterworth Sallen Key filter with a new spec, an empty stage list
        /// and exact component values.
        /// </summary>
        public Filter()
        {
            _filterType = FilterType.Lowpass;
            _filterResponse = FilterResponse.Butterworth;
            _filterTopology = FilterTopology.SallenKey;
            _filterSpec = new FilterSpec();
            _filterStageList = new List<FilterStage>();
            _resistorTolerance = StandardValuePrefferedValueSeries.Exact;
            _capacitorTolerance = StandardValuePrefferedValueSeries.Exact;
        }
        /// <summary>
        /// Stores the object returned by filterSpec.Clone() rather than the caller's spec, so the
        /// caller's instance is not held. A null filterSpec throws NullReferenceException, and both
        /// tolerances default to Exact.
        /// </summary>
        public Filter(FilterType filterType, FilterResponse filterResponse, FilterTopology filterTopology, FilterSpec filterSpec)
        {
            _filterType = filterType;
            _filterResponse = filterResponse;
            _filterTopology = filterTopology;
            _filterSpec = filterSpec.Clone() as FilterSpec;
            _filterStageList = new List<FilterStage>();
            _resistorTolerance = StandardValuePrefferedValueSeries.Exact;
            _capacitorTolerance = StandardValuePrefferedValueSeries.Exact;
        }


        public Filter(FilterType filterType, FilterResponse filterResponse, FilterTopology filterTopology, FilterSpec filterSpec, StandardValuePrefferedValueSeries resistorTolerance, StandardValuePrefferedValueSeries capacitorTolerance)
        {
            _filterType = filterType;
            _filterResponse = filterResponse;
            _filterTopology = filterTopology;
            _filterSpec = filterSpec.Clone() as FilterSpec;
            _filterStageList = new List<FilterStage>();
            _resistorTolerance = resistorTolerance;
            _capacitorTolerance = capacitorTolerance;
        }

        /// <summary>
        /// Returns the FilterStage from the _filterStageList at the index location specified by the user.
        /// If no FilterStage is found then a null is returned.
        /// </summary>
        /// <param name="stageNo">Stage index location (which should be at least 1).</param>
        /// <returns></returns>
        public FilterStage GetFilterStageByNumber(int stageNo)
        {
            // Stage numbers start at 1 and are matched against FilterStageNumber, not the list
            // position, so stage 2 need not sit at index 1. A number of 0, an unknown number or a
            // missing list all give null.
            if (stageNo == 0 || filterStageList == null)
                return null;
            return filterStageList.Find(fStage => fStage.FilterStageNumber == stageNo);
        }

        /// <summary>
        /// Adds the FilterStage's Transfer Function to the Active Filter's Total Transfer Function...
        /// The dictionary that accepts only the Frequency as key is used...if (fA, vA) & (fB, vB) are 2 points on the filter transfer function...they
        /// right way to combine them is (fA, vA * vB)...
        /// The Dictionary is only allowed to accept non-repeating frequencies for this totaling to work properly...
        /// The stageTF here is the TransferFunction property of the FilterStage...
        /// </summary>
        /// <param name="stageTF"></param>
        public void AddToTotalTransferFunction(IDictionary<double, Complex> stageTF)
        {
            // The first stage curve seeds the total as a copy, so a null stageTF at that point
            // throws ArgumentNullException. Later stages multiply into it point by point: a total
            // of 0.5 at 1 kHz times a stage value of 2 gives 1.0. A frequency in stageTF that the
            // total lacks throws KeyNotFoundException, so every stage must be sampled at the same
            // frequencies.
            if (_transferFunction == null)
                _transferFunction = new Dictionary<double, Complex>(stageTF);
            else
            {
                if (stageTF == null)
                    return;
                foreach (KeyValuePair<double, Complex> kvp in stageTF)
                    _transferFunction[kvp.Key] = _transferFunction[kvp.Key] * kvp.Value;
            }
       }
        //Add Constant value to the Transfer-Function values:
        public void AddToTotalTransferFunction(double constVal)
        {
            if (_transferFunction == null)
                return;

            // Adding zero would leave every point unchanged, so the method returns early.
            if (constVal == 0)
                return;

            // Enumerates a copy so that the total can be written through its indexer inside the
            // loop.
            foreach (KeyValuePair<double, Complex> _pairC in new Dictionary<double, Complex>(_transferFunction))
                _transferFunction[_pairC.Key] = _transferFunction[_pairC.Key] + constVal;
        }
        //Add Constant value to the Transfer-Function values:
        public void AddToTotalTransferFunction(Complex constVal)
        {
            if (_transferFunction == null)
                return;

            if (constVal == Complex.Zero)
                return;

            foreach (KeyValuePair<double, Complex> _pairC in new Dictionary<double, Complex>(_transferFunction))
                _transferFunction[_pairC.Key] = _transferFunction[_pairC.Key] + constVal;
        }

        /// <summary>
        /// Scales every point of the total with no early return, so a constant of 0 sets all points
        /// to zero. A null total is left as is.
        /// </summary>
        public void MultiplyTotalTransferFunctionByConstant(double constVal)
        {
            if (_transferFunction == null)
                return;

            foreach (KeyValuePair<double, Complex> _pairC in new Dictionary<double, Complex>(_transferFunction))
                _transferFunction[_pairC.Key] = _transferFunction[_pairC.Key] * constVal;
        }



        /// <summary>
        /// Subtracts the Transfer-Function of the new given FilterStage from the Transfer-Function of the Active Filter...
        /// </summary>
        /// <param name="stageTF"></param>
        public void SubtractFromTotalTransferFunction(IDictionary<double, Complex> stageTF)
        {
            // When there is no total yet, the stage curve is divided out of unity, so the total
            // becomes its reciprocal; where the stage is exactly zero the total stays 1.
            if (_transferFunction == null)
                _transferFunction = stageTF.ToDictionary(kvp => kvp.Key, kvp => kvp.Value == Complex.Zero ? new Complex(1) : 1 / kvp.Value);
            else
            {
                if (stageTF == null)
                    return;
                // Divides each point of the total by the stage value at the same frequency, which
                // undoes an earlier AddToTotalTransferFunction: 1.0 divided by 2 gives 0.5. Points
                // where the stage is exactly zero are left unchanged. A total frequency absent
                // from stageTF throws KeyNotFoundException.
                foreach (KeyValuePair<double, Complex> kvp in new Dictionary<double, Complex>(_transferFunction))
                {
                    if (stageTF[kvp.Key] == Complex.Zero)
                        continue;
                    else
                        _transferFunction[kvp.Key] = _transferFunction[kvp.Key] / stageTF[kvp.Key];
                }
            }
        }
        /// <summary>
        /// Recalculate Total TransferFunction from All Stages...
        /// </summary>
        public void RecalculateTotalTransferFunctionFromAllStages()
        {
            // Clearing the total first lets the first stage's curve seed it by copy. With no
            // stages the total stays null, and a first stage with a null curve throws.
            _transferFunction = null;
            foreach (FilterStage _FilterStage in _filterStageList)
                AddToTotalTransferFunction(_FilterStage.TransferFunction);
        }
        public void RecalculateTotalGroupDelayFromAllStages()
        {
            // Runs the same rebuild for group delay, where stage values add rather than multiply,
            // because the delays of stages in series sum.
            _groupDelay = null;
            foreach (FilterStage _FilterStage in _filterStageList)
                AddToTotalGroupDelay(_FilterStage.GroupDelay);
        }


        public void AddToTotalGroupDelay(IDictionary<double, double> stageGD)
        {
            // Seeds the total by copying the first stage's delays, so a null stageGD here throws.
            // Later stages add per frequency, for example 1 ms and 2 ms at the same point give 3
            // ms, and they must share the total's frequency keys.
            if (_groupDelay == null)
                _groupDelay = new Dictionary<double, double>(stageGD);
            else
            {
                if (stageGD == null)
                    return;
                foreach (KeyValuePair<double, double> kvp in stageGD)
                    _groupDelay[kvp.Key] = _groupDelay[kvp.Key] + kvp.Value;
            }
        }
        /// <summary>
        /// Like the transfer-function version, every point is scaled, a constant of 0 included, and
        /// a null total is left untouched.
        /// </summary>
        public void MultiplyTotalGroupDelayByConstant(double constVal)
        {
            if (_groupDelay == null)
                return;

            foreach (KeyValuePair<double, double> _pairC in new Dictionary<double, double>(_groupDelay))
                _groupDelay[_pairC.Key] = _groupDelay[_pairC.Key] * constVal;
        }

        public void RecalculateTotalGainFromAllStages()
        {
            // The total gain is rebuilt as the product of the stage gains, so stages of 2 and 5
            // give 10. An empty stage list leaves the gain at 1.
            _filterSpec.Gain = 1;
            foreach (FilterStage _FilterStage in _filterStageList)
                _filterSpec.Gain *= _FilterStage.FilterStageGain;
        }
        public double GetMaxQ()
        {
            // Returns the Q of the last stage in the list rather than scanning all stages. The
            // result is therefore the largest Q only when stages are stored in rising Q order. An
            // empty list throws ArgumentOutOfRangeException.
            return _filterStageList[_filterStageList.Count - 1].FilterStageQ;
        }
        #region ICloneable Members
        public override string ToString()
        {
            StringBuilder _SB = new StringBuilder();
            _SB.Append("Filter Type: " + filterType.ToString());
            _SB.Append("\n");
            _SB.Append("Filter Response: " + filterResponse.ToString());
            _SB.Append("\n");
            _SB.Append("Filter Topology: " + filterTopology.ToString());
            _SB.Append("\n");
            _SB.Append("Filter Specifications: " + "\n" +
                        "\t" + "Gain: " + filterSpec.Gain + "\n" +
                        "\t" + "No. of Poles: " + filterSpec.NumberOfPoles + "\n" +
                        "\t" + "Passband Ripple: " + filterSpec.PassbandRipple + "\n" +
                        "\t" + "Cutoff Frequency: " + filterSpec.PassbandFrequency + "\n" +
                        "\t" + "Center Frequency: " + filterSpec.CenterFrequency + "\n" +
                        "\t" + "Passband Bandwidth: " + filterSpec.StopbandAttenuation + "\n" +
                        "\t" + "Stopband Bandwidth: " + filterSpec.StopbandFrequency + "\n" +
                        "\t" + "Cursor Frequency: " + filterSpec.CursorFrequency + "\n");

            // Lists each stage by its number, followed by the IDs of its elements on indented
            // lines.
            if (filterStageList != null)
            {
                foreach (FilterStage filStage in filterStageList)
                {
                    _SB.Append("\nFilter Stage: " + filStage.FilterStageNumber);
                    if (filStage.ElementList != null)
                    {
                        foreach (Element elm in filStage.ElementList)
                            _SB.Append("\n\t" + elm.ID);
                    }
                }
            }
            return _SB.ToString();
        }

        /// <summary>
        /// An empty hook that derived filter classes can override; calling it on a plain Filter
        /// does nothing.
        /// </summary>
        public virtual void BuildFilterParameters()
        {

        }
        public object Clone()
        {
            // MemberwiseClone shares the list, the spec and the curves, so all are replaced with
            // copies.
            Filter _f = MemberwiseClone() as Filter;
            _f._filterSpec = _filterSpec.Clone() as FilterSpec;
            if (_transferFunction != null)
                _f._transferFunction = new Dictionary<double, Complex>(_transferFunction);
            if (_groupDelay != null)
                _f._groupDelay = new Dictionary<double, double>(_groupDelay);
            // Each stage is cloned into a new list, so replacing or editing a stage of the copy
            // goes through FilterStage.Clone's own copy rather than this filter's stage objects.
            _f._filterStageList = new List<FilterStage>();
            foreach (FilterStage _fs in _filterStageList)
                _f._filterStageList.Add(_fs.Clone() as FilterStage);
            return _f;
        }
        #endregion



    }

    #region Global Constants Delegate Event and Args
    /// <summary>
    /// Event arguments that carry one value of any type, fixed at construction and read through
    /// Value.
    /// </summary>
    public class DataEventArgs<TData> : EventArgs
    {
        private readonly TData _value;
        public DataEventArgs(TData value)
        {
            _value = value;
        }
        public TData Value
        {
            get
            {
                return _value;
            }
        }
    }
    /// <summary>
    /// An immutable set of fields describing one change made in the user interface: which element
    /// of which stage took which new value, together with a gain, a response and a topology.
    /// </summary>
    public class UIFilterDataChanged
    {
        public readonly string ElementID;
        public readonly double NewValue;
        public readonly int StageNumber;
        public readonly double Gain;
        public readonly FilterResponse Response;
        public readonly FilterTopology Topology;
        public UIFilterDataChanged(string elementID, double newValue, int stageNumber, double gain, FilterResponse response, FilterTopology topology)
        {
            ElementID = elementID;
            NewValue = newValue;
            StageNumber = stageNumber;
            Gain = gain;
            Response = response;
            Topology = topology;
        }
    }
    #endregion
}
