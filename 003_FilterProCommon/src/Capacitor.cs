using System;

namespace FilterPro.Common
{
    /// <summary>
    /// Defines a capacitor element.
    /// </summary>
    [Serializable]
    public class Capacitor : Element
    {
        #region Private Members

        /// <summary>
        /// The capacitance
        /// </summary>
        private double _capacitance;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the capacitance.
        /// </summary>
        /// <value>The capacitance.</value>
        public double Capacitance
        {
            get { return _capacitance; }
            set { _capacitance = value; }
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Capacitor"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public Capacitor(string id)
        {
            // The base parameterless constructor runs first, so PartNumber becomes "Standard" and
            // Description the full type name before the id is set.
            _id = id;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Capacitor"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="capacitance">The capacitance.</param>
        public Capacitor(string id, double capacitance)
        {
            _id = id;
            // Capacitance is stored as given, with no range check; Formatter treats values above
            // 100000 as an open circuit.
            _capacitance = capacitance;
        }

        #endregion

    }
}
