using System;
using System.Diagnostics.CodeAnalysis;

namespace FilterPro.Common
{
    /// <summary>
    /// Base class for all filter elements.
    /// </summary>
    [Serializable]
    public class Element
    {
        #region Private Members

        /// <summary>
        /// The id
        /// </summary>
        protected string _id;

        /// <summary>
        /// The part number
        /// </summary>
        protected string _partNumber;

        /// <summary>
        /// The description
        /// </summary>
        protected string _description;

        /// <summary>
        /// The manufacturer
        /// </summary>
        protected string _manufacturer;

        /// <summary>
        /// The package
        /// </summary>
        protected string _package;

        /// <summary>
        /// The area
        /// </summary>
        protected double _area;

        /// <summary>
        /// The height
        /// </summary>
        protected double _height;

        /// <summary>
        /// Indicates whether the element is locked
        /// </summary>
        private bool isLocked;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>The ID.</value>
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets the part number.
        /// </summary>
        /// <value>The part number.</value>
        public string PartNumber
        {
            get { return _partNumber; }
            set { _partNumber = value; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Gets the manufacturer.
        /// </summary>
        /// <value>The manufacturer.</value>
        public string Manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }

        /// <summary>
        /// Gets the package.
        /// </summary>
        /// <value>The package.</value>
        public string Package
        {
            get { return _package; }
            set { _package = value; }
        }

        /// <summary>
        /// Gets the area.
        /// </summary>
        /// <value>The area.</value>
        public double Area
        {
            get { return _area; }
            set { _area = value; }
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Indicates whether the element is locked
        /// </summary>
        protected bool IsLocked
        {
            // Protected, so only derived elements can read or set the lock flag.
            get { return isLocked; }
            set { isLocked = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Element"/> class.
        /// </summary>
        public Element()
        {
            // GetType gives the runtime type, so a Resistor is described by its own full type
            // name, not as Element.
            _partNumber = "Standard";
            _description = this.GetType().ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Element"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public Element(string id)
        {
            // This overload sets the same defaults as the parameterless constructor, so a change
            // to one must be repeated in the other.
            _id = id;
            _partNumber = "Standard";
            _description = this.GetType().ToString();
        }

        #endregion
    }
}
