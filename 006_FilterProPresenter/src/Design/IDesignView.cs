/*
 * Contract for the design form. The presenter reads the chosen type, response, topology and spec
 * from it, writes back the designed filter or the Q-sorted candidate list, and reports errors
 * through it.
 */
using System;
using System.Collections.Generic;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using System.Diagnostics.CodeAnalysis;

namespace FilterPro.Presenter.Design
{    
    /// <summary>
    /// Summary description for Design.
    /// </summary>
    public interface IDesignView
    {
        #region Properties

        FilterType filterType { get;}

        FilterResponse filterResponse { get;}

        FilterTopology filterTopology { get; }

        FilterSpec filterSpec { get; }

        /// <summary>
        /// Read for its tolerances before it is replaced, so it must hold a filter before the
        /// presenter designs.
        /// </summary>
        Filter filter { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "List of filters will be designed in the presenter and then assigned back to the view where IList may still be uninitialized")]
        IList<Filter> filterList { get; set; }

        #endregion

        #region Member Functions
        void ShowErrorMessage(String message, String title);

        #endregion 
    }
}
