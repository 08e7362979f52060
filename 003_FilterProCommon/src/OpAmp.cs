using System;

namespace FilterPro.Common
{
    /// <summary>
    /// Defines an op amp element.
    /// </summary>
    [Serializable]
    public class OpAmp : Element
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpAmp"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public OpAmp(string id)
        {
            _id = id;
        }

        #endregion
    }
}
