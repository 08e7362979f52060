using System;

namespace FilterPro.Common
{
    /// <summary>
    /// Defines a resistor element.
    /// </summary>
    [Serializable]
    public class Resistor : Element
    {
        #region Private Members

        /// <summary>
        /// The Resistance
        /// </summary>
        private double _resistance;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the resistance.
        /// </summary>
        /// <value>The resistance.</value>
        public double Resistance
        {
            get { return _resistance; }
            set { _resistance = value; }
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Resistor"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public Resistor(string id)
        {
            // Resistance stays 0 until set; the base constructor has already set PartNumber and
            // Description.
            _id = id;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Resistor"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="resistance">The resistance.</param>
        public Resistor(string id, double resistance)
        {
            _id = id;
            // No range check is made; Formatter shows values under 1e-4, including zero and
            // negatives, in micro-ohms.
            _resistance = resistance;
        }

        #endregion
    }
}
