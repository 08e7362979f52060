using System;
using System.Collections.Generic;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;

namespace FilterPro.Common
{
    /// <summary>
    /// Defines a filter stage.
    /// </summary>
    [Serializable]
    public class FilterStage : ICloneable
    {
        #region Private Members

        /// <summary>
        /// Filter stage number
        /// </summary>
        private int _filterStageNumber;

        /// <summary>
        /// Filter Topology for current stage
        /// </summary>
        private FilterTopology _filterStageTopology;

        /// <summary>
        /// Stages Gain
        /// </summary>
        private double _filterStageGain;

        /// <summary>
        /// The Stages Q
        /// </summary>
        private double _filterStageQ;

        /// <summary>
        /// The Stages Frequency
        /// </summary>
        private double _filterStageFrequency;

        /// <summary>
        /// The Stages Bandwidth
        /// </summary>
        private double _filterStageBandwidth;

        /// <summary>
        /// The Stages GBW
        /// </summary>
        private double _filterStageGBW;

        /// <summary>
        /// The Stages Element List
        /// </summary>
        private List<Element> _elementList;

        /// <summary>
        /// The Stages Transfer Function
        /// </summary>
        [NonSerialized]
        private System.Collections.Generic.IDictionary<double, Complex> _transferFunction;

        /// <summary>
        /// The stages group delay
        /// </summary>
        [NonSerialized]
        private System.Collections.Generic.IDictionary<double, double> _groupDelay;
        #endregion

        #region Public Properties

        /// <summary>
        /// FilterStageNumber
        /// </summary>
        public int FilterStageNumber
        {
            get { return _filterStageNumber; }
            set { _filterStageNumber = value; }
        }

        /// <summary>
        /// FilterStageTopology
        /// </summary>
        public FilterTopology FilterStageTopology
        {
            get { return _filterStageTopology; }
            set { _filterStageTopology = value; }
        }

        /// <summary>
        /// FilterStageGain
        /// </summary>
        public double FilterStageGain
        {
            get { return _filterStageGain; }
            set { _filterStageGain = value; }
        }

        /// <summary>
        /// FilterStageQ
        /// </summary>
        public double FilterStageQ
        {
            get { return _filterStageQ; }
            set { _filterStageQ = value; }
        }

        /// <summary>
        /// FilterStageFrequency
        /// </summary>
        public double FilterStageFrequency
        {
            get { return _filterStageFrequency; }
            set { _filterStageFrequency = value; }
        }

        /// <summary>
        /// FilterStageBandwidth
        /// </summary>
        public double FilterStageBandwidth
        {
            get { return _filterStageBandwidth; }
            set { _filterStageBandwidth = value; }
        }

        /// <summary>
        /// FilterStageGBW
        /// </summary>
        public double FilterStageGBW
        {
            get { return _filterStageGBW; }
            set { _filterStageGBW = value; }
        }

        /// <summary>
        /// FilterStageElementsList
        /// </summary>
        public List<Element> ElementList
        {
            get { return _elementList; }
            set { _elementList = value; }
        }

        /// <summary>
        /// Achieved Transfer Function
        /// </summary>
        public IDictionary<double, Complex> TransferFunction
        {
            get { return _transferFunction; }
            set { _transferFunction = value; }
        }

        /// <summary>
        /// Achieved Group Delay
        /// </summary>
        public IDictionary<double, double> GroupDelay
        {
            get { return _groupDelay; }
            set { _groupDelay = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the element by I D.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public Element GetElementByID(string id)
        {
            // Returns null for an empty id or no list. A null id is not caught and searches for
            // elements whose ID is null; the first match wins when IDs repeat.
            return id == string.Empty || ElementList == null
                ? null : ElementList.Find(element => element.ID == id);
        }

        /// <summary>
        /// Recalculates the filter stage's transfer function and group delay.
        /// </summary>
        /// <param name="_elementList">The _element list.</param>
        public virtual void RecalculateFilterStageTransferFunctionAndGroupDelay(List<Element> _elementList)
        {
            // empty implementation
            return;
        }

        /// <summary>
        /// Builds the filter stage parameters.
        /// </summary>
        /// <param name="elementID">The element ID.</param>
        /// <param name="elementValue">The element value.</param>
        public virtual void BuildFilterStageParameters(string elementID, double elementValue)
        {
            // empty implementation
            return;
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Shallow copy: the clone shares ElementList and both dictionaries with the original,
            // so changing an element through either affects both.
            return this.MemberwiseClone();
        }

        #endregion
    }
}
