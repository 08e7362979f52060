namespace FilterPro.Presenter.Design
{
    using FilterPro.Common;
    /// <summary>
    /// Presenter exposes the business layer to the View
    /// </summary>
    interface IDesignPresenter
    {
        #region Member Functions

        /// <summary>
        /// Designs the single filter chosen in the view and replaces the view's filter.
        /// </summary>
        void BuildFilterParameters();
        /// <summary>
        /// Designs one candidate per response and posts them sorted by Q.
        /// </summary>
        void BuildFilterList();
        void RebuildFilterStageParameters(object sender, DataEventArgs<UIFilterDataChanged> e);
        /// <summary>
        /// Both tolerance setters take a series name and redesign the active filter.
        /// </summary>
        void SetResistorTolerance(string TolRes);
        void SetCapacitorTolerance(string TolCap);
        #endregion
    }
}
