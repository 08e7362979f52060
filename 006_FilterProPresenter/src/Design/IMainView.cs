/*
 * Main window contract: holds the active design, and shows messages flagged as errors or not.
 */
using System;
using FilterPro.Common;

namespace FilterPro.Presenter.Design
{
    public interface IMainView
    {
        #region Properties

        Filter ActiveFilter { get; set; }

        #endregion

        #region Member Functions
        void ShowMessage(String message, String title, Boolean isError);
        #endregion
    }
}
