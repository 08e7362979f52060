/*
 * Connects the design views to the business-layer designers. One constructor stores an
 * IDesignView, which the list and single-filter design paths use; the other stores an IMainView,
 * which the active-design paths use (rebuild, stage edit, tolerance change, save, load, migrate).
 * MainView can also be set after construction. Results never return to the caller: each path posts
 * them by assigning a view property (filter, filterList or ActiveFilter). Loading a saved design
 * refuses files from a newer business layer, then recalculates every stage from its stored
 * elements before the filter is published.
 */
namespace FilterPro.Presenter.Design
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using FilterPro.BusinessLayer.DesignMigration;
    using FilterPro.BusinessLayer.FilterDesign;
    using FilterPro.Common;
    using FilterPro.Common.Enumerations;
    using FilterPro.Common.Mathematics;
    using FilterPro.DataAccessLayer;
    using FilterPro.Presenter.Properties;
    public class DesignPresenter : IDesignPresenter
    {
        #region Data Members

        /// <summary>
        /// Set only by the IDesignView constructor and null otherwise, which is why the validation
        /// methods test it before showing an error.
        /// </summary>
        private readonly IDesignView _view;
        /// <summary>
        /// Writable through MainView, so a presenter built around a design view can be given a main
        /// view later.
        /// </summary>
        private IMainView _mainView;

        #endregion

        #region Public Properties

        public IDesignView View
        {
            get
            {
                return this._view;
            }
        }

        public IMainView MainView
        {
            get
            {
                return this._mainView;
            }
            set
            {
                this._mainView = value;
            }
        }
        #endregion

        #region Public Methods

        public DesignPresenter(IDesignView view)
        {
            this._view = view;
        }

        public DesignPresenter(IMainView view)
        {
            this._mainView = view;
        }

        /// <summary>
        /// Designs one filter from the view's selected type, response, topology and spec, and
        /// replaces view.filter with it. The tolerances are read from the current view.filter, so
        /// that property must already hold a filter.
        /// </summary>
        public void BuildFilterParameters()
        {
            FilterDesigner filterDesigner = new FilterDesigner(this._view.filterType,
                this._view.filterResponse, this._view.filterTopology, this._view.filterSpec, this._view.filter.resistorTolerance, this._view.filter.capacitorTolerance);
            this._view.filter = filterDesigner.DesignActiveFilter();
        }

        // build filters for all filter responses for the given specifications and post them into the view
        public void BuildFilterList()
        {
            // Counts every enum value visited, including skipped ones. On the last iteration it
            // therefore equals the number of responses, which the catch block compares with the
            // collection count.
            int filterCount = 0;
            List<Filter> filterList = new List<Filter>();
            int noOfPoles;
            // Visits every FilterResponse value in declaration order, and tries to design one
            // filter for each response that survives the skip checks.
            foreach (FilterResponse filterResponse in Enum.GetValues(typeof(FilterResponse)))
            {
                ++filterCount;

                // all pass filters use the Bessel response only
                if (this._view.filterType == FilterType.Allpass && filterResponse.ToString().ToUpperInvariant() != "BESSEL")
                    continue;

                // skip Chebyshev for ripple larger than pass band ripple
                // filters with 1/2db, 1db, 2db, 3db are skipped too as poles calculations fail.
                double passbandRipple;
                if (filterResponse.ToString().ToUpperInvariant().Contains("CHEBYSHEV"))
                {
                    // A spec ripple of zero or less drops every Chebyshev variant before its text
                    // is even looked up.
                    if (this._view.filterSpec.PassbandRipple <= 0)
                        continue;
                    string chebyshevText;
                    if (FilterPro.Common.CommonUtils.FilterResponseCollection.TryGetValue(filterResponse, out chebyshevText))
                    {
                        // Turns the display text into a bare number, putting the spec ripple in
                        // place of the %ripple% token; the generic Chebyshev entry thus parses to
                        // the user's own ripple. The texts and the parse use the current culture.
                        String ripple = chebyshevText.Replace("Chebyshev", "").Replace(" dB", "").Replace("%ripple%", this._view.filterSpec.PassbandRipple.ToString(CultureInfo.CurrentCulture));
                        // For a text of the form "Chebyshev 1 dB", both removals leave " 1", which
                        // parses to 1. If the parse fails, the response is not skipped.
                        if (double.TryParse(ripple, out passbandRipple))
                        {
                            // Example: with a spec ripple of 0.5, a 1 dB variant is skipped
                            // because 1 > 0.5, and the generic entry resolves to 0.5 and is
                            // skipped by the second test. With a spec ripple of 0.25, the generic
                            // entry resolves to 0.25 and is kept.
                            if ((passbandRipple > this._view.filterSpec.PassbandRipple) ||
                                ((filterResponse == FilterResponse.Chebyshev) && (passbandRipple == 0.5 || passbandRipple == 1 || passbandRipple == 2 || passbandRipple == 3)))
                            {
                                continue;
                            }
                        }
                    }
                }

                // Gaussian responses are only designed when the forced pole count gives at least
                // 3. Bandpass and bandstop halve the count first: for example, 4 poles gives 2 and
                // is skipped, while 6 gives 3 and is kept. noOfPoles serves only this test.
                if (this._view.filterSpec.ForcePoles)
                {
                    if (filterResponse.ToString().ToUpperInvariant().Contains("GAUSSIAN"))
                    {
                        if (this._view.filterType == FilterType.Bandpass || this._view.filterType == FilterType.Bandstop)
                        {
                            noOfPoles = this._view.filterSpec.NumberOfPoles / 2;
                        }
                        else
                        {
                            noOfPoles = this._view.filterSpec.NumberOfPoles;
                        }
                        if (noOfPoles < 3)
                        {
                            continue;
                        }
                    }
                }
                // Every filter in the list uses multiple feedback, whatever topology the view has
                // selected.
                FilterTopology filterTopology = FilterTopology.MultipleFeedback;

                FilterDesigner filterDesigner = new FilterDesigner(this._view.filterType, filterResponse, filterTopology, this._view.filterSpec, this._view.filter.resistorTolerance,
                    this._view.filter.capacitorTolerance);
                // A design failure is caught per response, so one failing response does not stop
                // the rest of the list from being built.
                try
                {
                    Filter filter = filterDesigner.DesignActiveFilter();
                    filterList.Add(filter);
                }
                catch (Exception ex)
                {
                    // Only show the error for all pass filters, or when no filter could be designed
                    // and it was actually the last check (i.e. last iteration)
                    if (this._view.filterType == FilterType.Allpass || (filterList.Count == 0 && filterCount == FilterPro.Common.CommonUtils.FilterResponseCollection.Count))
                    {
                        this._view.ShowErrorMessage(ex.Message, Resources.ERROR_OCCURRED);
                    }
                }
            }


            // sort the list by Q
            filterList.Sort((F1, F2) => F1.filterMaxQ.CompareTo(F2.filterMaxQ));

            // The list may be empty. It has already been sorted in ascending order of filterMaxQ.
            this._view.filterList = filterList;
        }

        /// <summary>
        /// Redesigns the active filter from its own type, response, topology, spec and tolerances.
        /// The new object replaces ActiveFilter, and only the disk location is carried over by
        /// hand. ActiveFilter must be non-null.
        /// </summary>
        public void RebuildFilterParameters()
        {
            String fileLocation = this._mainView.ActiveFilter.DiskLocation;
            FilterDesigner filterDesigner = new FilterDesigner(this._mainView.ActiveFilter.filterType,
                this._mainView.ActiveFilter.filterResponse, this._mainView.ActiveFilter.filterTopology, this._mainView.ActiveFilter.filterSpec, this._mainView.ActiveFilter.resistorTolerance,
                                                                this._mainView.ActiveFilter.capacitorTolerance);
            Filter selectedFilter = filterDesigner.DesignActiveFilter();
            selectedFilter.DiskLocation = fileLocation;
            this._mainView.ActiveFilter = selectedFilter;
        }

        /// <summary>
        /// Handles an edit to one element of one stage. The work is done on a clone, so
        /// ActiveFilter stays as it was until the last line. If the clone is not a Filter, the
        /// method returns without any change.
        /// </summary>
        public void RebuildFilterStageParameters(object sender, DataEventArgs<UIFilterDataChanged> e)
        {
            // get the changed data
            int stageNumber = e.Value.StageNumber;
            string elementID = e.Value.ElementID;
            double newValue = e.Value.NewValue;
            double stageGain = e.Value.Gain;
            FilterResponse filterResponse = e.Value.Response;
            FilterTopology filterTopology = e.Value.Topology;


            Filter filter = this._mainView.ActiveFilter.Clone() as Filter;
            if (filter == null)
            {
                return;
            }
            // The old stage with this number is removed, and a newly designed one is added in its
            // place.
            filter.filterStageList.Remove(filter.GetFilterStageByNumber(stageNumber));

            // Passing elementID and newValue makes the designer build the stage around the user's
            // edited element value.
            FilterStageDesigner filterStageDesigner = new FilterStageDesigner(stageNumber, stageGain, filter.filterType, filterResponse,
                                                                                filterTopology, filter.filterSpec, filter.resistorTolerance, filter.capacitorTolerance, elementID, newValue);
            FilterStage stage = filterStageDesigner.DesignActiveFilterStage();
            filter.filterStageList.Add(stage);
            // All three totals depend on every stage, so they must be recalculated after the stage
            // swap.
            filter.RecalculateTotalTransferFunctionFromAllStages();
            filter.RecalculateTotalGroupDelayFromAllStages();
            filter.RecalculateTotalGainFromAllStages();

            bool isDifferential = filter.filterTopology == FilterTopology.DifferentialMF;
            if ((filter.filterType == FilterType.Bandstop) && (filter.filterTopology == FilterTopology.MultipleFeedback || isDifferential))
            {
                // Only the stage numbered NumberOfPoles / 2 is touched here; with 8 poles that is
                // stage 4. The freshly designed stage lacks the summing elements, so they are
                // added back.
                if (stageNumber == (filter.filterSpec.NumberOfPoles / 2))
                {
                    // Takes the stage by its list position, stageNumber - 1.
                    FilterStage intStage = filter.filterStageList[stageNumber - 1];
                    OpAmp opampAdder = new OpAmp(isDifferential ? "FDAadder" : "OpAmpAdder");
                    intStage.ElementList.Add(opampAdder);

                    // R4 and R5 are fixed at 10 kΩ. R6 is the standard value nearest to stageGain
                    // × 10 kΩ in the resistor series; a stage gain of 2, for example, targets 20
                    // kΩ.
                    Resistor Rup = new Resistor("R4", 10000);
                    Resistor Rdn = new Resistor("R5", Rup.Resistance);
                    Resistor Rp = new Resistor("R6", StandardElementValue.FindStandardValueGeneric(stageGain * Rup.Resistance, filter.resistorTolerance, StandardValueOptions.Closest));
                    intStage.ElementList.Add(Rup);
                    intStage.ElementList.Add(Rdn);
                    intStage.ElementList.Add(Rp);
                    if (isDifferential)
                    {
                        // The differential topology gets a second resistor with the same value for
                        // each of R4, R5 and R6.
                        intStage.ElementList.Add(new Resistor("R4diff", Rup.Resistance));
                        intStage.ElementList.Add(new Resistor("R5diff", Rdn.Resistance));
                        intStage.ElementList.Add(new Resistor("R6diff", Rp.Resistance));
                    }
                    // The summing stage carries the overall spec gain.
                    intStage.FilterStageGain = filter.filterSpec.Gain;

                    // An even number of stages adds one more 10 kΩ resistor, R7, doubled for the
                    // differential topology.
                    if ((filter.filterSpec.NumberOfStages % 2) == 0)
                    {
                        Resistor R = new Resistor("R7", Rup.Resistance);
                        intStage.ElementList.Add(R);
                        if (isDifferential)
                        {
                            intStage.ElementList.Add(new Resistor("R7diff", R.Resistance));
                        }
                    }

                }


                /* Adjust Transfer Function of Bandstop filters
                 * even numbered stages: -(Vout/Vin)
                 * odd numbered stages : 1
                 * Bandstop = 1 + BP (-1)^nStages
                 */
                if ((filter.filterSpec.NumberOfStages % 2) == 0)
                {
                    // Even stage count: (H − 1) × (−Gain) = Gain × (1 − H). This is always scaled,
                    // even when Gain is 1 or less.
                    filter.AddToTotalTransferFunction(-1);
                    filter.MultiplyTotalTransferFunctionByConstant((-filter.filterSpec.Gain));
                }
                else
                {
                    // Odd stage count: the result is 1 + H, multiplied by Gain only when Gain
                    // exceeds 1.
                    filter.AddToTotalTransferFunction(1);
                    if (filter.filterSpec.Gain > 1)
                    {
                        filter.MultiplyTotalTransferFunctionByConstant(filter.filterSpec.Gain);
                    }
                }
            }

            // Marks the edited design as unsaved before publishing it as the active filter.
            filter.IsFilterSaved = false;
            this._mainView.ActiveFilter = filter;
        }

        /// <summary>
        /// The name is matched case-insensitively. An unknown name makes Enum.Parse throw before
        /// the tolerance changes. A valid name triggers a full redesign.
        /// </summary>
        public void SetResistorTolerance(string TolRes)
        {
            this._mainView.ActiveFilter.resistorTolerance = (StandardValuePrefferedValueSeries)Enum.Parse(typeof(StandardValuePrefferedValueSeries), TolRes, true);
            this.RebuildFilterParameters();
        }

        /// <summary>
        /// Works like SetResistorTolerance, but for the capacitor series.
        /// </summary>
        public void SetCapacitorTolerance(string TolCap)
        {
            this._mainView.ActiveFilter.capacitorTolerance = (StandardValuePrefferedValueSeries)Enum.Parse(typeof(StandardValuePrefferedValueSeries), TolCap, true);
            this.RebuildFilterParameters();
        }

        /// <summary>
        /// Writes the active filter to fileName. DiskLocation and IsFilterSaved are left as they
        /// are.
        /// </summary>
        public void SerializeDesignToDisk(String fileName)
        {
            FilterSerializer filterSerializer = new FilterSerializer();
            filterSerializer.SerializeToDisk(this._mainView.ActiveFilter, fileName);
        }

        /// <summary>
        /// Loads a design, checks its version, recalculates its stages and bandstop totals, and
        /// then makes it the active filter.
        /// </summary>
        public void DeserializeDesignFromDisk(string fullFilePath)
        {
            Filter filter = null;
            FilterProFileAttributes fileAttribute = null;
            FilterSerializer filterSerializer = new FilterSerializer();
            filterSerializer.DeserializeFromDisk(fullFilePath, ref filter, ref fileAttribute);

            // A freshly constructed attributes object supplies the version of the running business
            // layer.
            FilterProFileAttributes attribute = new FilterProFileAttributes();

            // Only major and minor are compared. A file at 2.1.5 against a running 2.1.0 compares
            // as 2.1 = 2.1 and opens.
            Version currentVer = new Version(attribute.FilterProBusinessLayerVersion.Major + "." + attribute.FilterProBusinessLayerVersion.Minor);
            Version fileVer = new Version(fileAttribute.FilterProBusinessLayerVersion.Major + "." + fileAttribute.FilterProBusinessLayerVersion.Minor);
            // A newer file is not opened. The user is told, and any open design is closed.
            if (fileVer > currentVer)
            {
                this._mainView.ShowMessage(String.Format(CultureInfo.CurrentUICulture, Resources.CANNOT_OPEN_DESIGN, fullFilePath) + "\n" +
                    String.Format(CultureInfo.CurrentUICulture, Resources.MSG_DESIGN_FILE_VERSION, fileAttribute.FilterProBusinessLayerVersion.ToString()), Resources.CAPTION_DESIGN_FILE_VERSION, true);
                //close active design if any
                this._mainView.ActiveFilter = null;
                return;
            }
            Filter dFilter = filter.Clone() as Filter;
            if (dFilter == null)
            {
                return;
            }
            dFilter.DiskLocation = fullFilePath;
            // Marked saved because it matches the file it was just read from.
            dFilter.IsFilterSaved = true;

            // The loop enumerates a copy, because it removes and adds entries in
            // dFilter.filterStageList.
            foreach (FilterStage stage in new List<FilterStage>(dFilter.filterStageList))
            {
                // Each stage is cloned, recalculated from its saved element list, and then swapped
                // in for the original.
                FilterStage tempFStage = stage.Clone() as FilterStage;
                FilterStageDesigner newStageDesigner = new FilterStageDesigner(stage.FilterStageNumber, stage.FilterStageGain, dFilter.filterType,
                                    dFilter.filterResponse, dFilter.filterTopology, dFilter.filterSpec, dFilter.resistorTolerance,
                                    dFilter.capacitorTolerance, stage.ElementList);
                newStageDesigner.RecalculateFilterStageParameters(ref tempFStage);
                dFilter.filterStageList.Remove(dFilter.GetFilterStageByNumber(stage.FilterStageNumber));
                dFilter.filterStageList.Add(tempFStage);
            }

            dFilter.RecalculateTotalTransferFunctionFromAllStages();

            // Bandstop totals: an even stage count gives 1 − H and an odd count gives 1 + H.
            // Either result is scaled by Gain only when Gain exceeds 1.
            if ((dFilter.filterType == FilterType.Bandstop) && (dFilter.filterTopology == FilterTopology.MultipleFeedback || dFilter.filterTopology == FilterTopology.DifferentialMF))
            {
                if (dFilter.filterSpec.NumberOfStages % 2 == 0)
                {
                    dFilter.MultiplyTotalTransferFunctionByConstant(-1);
                    dFilter.AddToTotalTransferFunction(1);
                    if (dFilter.filterSpec.Gain > 1)
                    {
                        dFilter.MultiplyTotalTransferFunctionByConstant(dFilter.filterSpec.Gain);
                    }
                }
                else
                {
                    dFilter.AddToTotalTransferFunction(1);
                    if (dFilter.filterSpec.Gain > 1)
                    {
                        dFilter.MultiplyTotalTransferFunctionByConstant(dFilter.filterSpec.Gain);
                    }
                }
            }

            dFilter.RecalculateTotalGroupDelayFromAllStages();
            this._mainView.ActiveFilter = dFilter;
        }
        #region DataValidation

        #region Input
        /// <summary>
        /// gain keeps the converted value even when false is returned. A converted value of 0 gets
        /// the generic out-of-range message before the range test.
        /// </summary>
        public bool IsValidGain(string inputGain, out double gain)
        {
            gain = DeFormatter.ConvertFromUserFriendlyValue(inputGain);
            if (gain == 0)
            {
                if (this._view != null)
                {
                    this._view.ShowErrorMessage(Resources.VALUE_OUT_OF_RANGE, Resources.ERROR_OCCURRED);
                }
                return false;
            }
            // Valid gain is Gmin to Gmax inclusive, 1 to 1000 by default.
            if (gain < Settings.Default.Gmin || gain > Settings.Default.Gmax)
            {
                if (this._view != null)
                {
                    this._view.ShowErrorMessage(Resources.VALID_GAIN_RANGE, Resources.ERROR_OCCURRED);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Zero is reported with the generic message. Otherwise the accepted range is 1 to
        /// 100000000, inclusive.
        /// </summary>
        public bool IsValidFrequency(string inputFrequency)
        {
            double cutOffFrequency = DeFormatter.ConvertFromUserFriendlyValue(inputFrequency);
            if (cutOffFrequency == 0)
            {
                if (this._view != null)
                {
                    this._view.ShowErrorMessage(Resources.VALUE_OUT_OF_RANGE, Resources.ERROR_OCCURRED);
                }
                return false;
            }
            if (cutOffFrequency < 1 || cutOffFrequency > 100000000)
            {
                if (this._view != null)
                {
                    this._view.ShowErrorMessage(Resources.VALID_FREQUENCY_RANGE, Resources.ERROR_OCCURRED);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// The upper bound is three periods of the cutoff: at 1000 the maximum delay is 0.003. Zero
        /// and negative delays are rejected. The phase shift returned is rounded to 3 decimals.
        /// </summary>
        public bool IsValidPhaseDelay(string phaseDelay, string cutoffFrequency, out double correspondingPhaseShift)
        {
            double delay = DeFormatter.ConvertFromUserFriendlyValue(phaseDelay);
            double cutOffFreq = DeFormatter.ConvertFromUserFriendlyValue(cutoffFrequency);

            // max phase delay correspond to a shift of 1080 deg
            double maxDelay = 3 / cutOffFreq;

            correspondingPhaseShift = 0.0;
            if (delay == 0)
            {
                if (this._view != null)
                {
                    this._view.ShowErrorMessage(Resources.VALUE_OUT_OF_RANGE, Resources.ERROR_OCCURRED);
                }
                return false;
            }
            if (delay < 0.0 || delay > maxDelay)
            {
                string errMsg = String.Format(CultureInfo.CurrentUICulture, Resources.MAX_VALUE, maxDelay);
                if (this._view != null)
                {
                    this._view.ShowErrorMessage(String.Format(CultureInfo.CurrentUICulture, "{0}\n{1}", Resources.VALID_TIMEDELAY_RANGE, errMsg), Resources.ERROR_OCCURRED);
                }
                return false;
            }
            correspondingPhaseShift = Math.Round(PhaseShiftDelayConverter.ConvertDelayToShift(cutOffFreq, delay), 3);
            return true;
        }

        /// <summary>
        /// The accepted shift is −1080 up to, but not including, 0, since zero is rejected first
        /// and positive values are rejected after it. For example, −90 passes. The delay returned
        /// is not rounded.
        /// </summary>
        public bool IsValidPhaseShift(string phaseShift, string cutoffFrequency, out double correspondingPhaseDelay)
        {
            double shift = DeFormatter.ConvertFromUserFriendlyValue(phaseShift);
            double cutOffFreq = DeFormatter.ConvertFromUserFriendlyValue(cutoffFrequency);

            correspondingPhaseDelay = 0.0;
            if (shift == 0)
            {
                if (this._view != null)
                {
                    this._view.ShowErrorMessage(Resources.VALUE_OUT_OF_RANGE, Resources.ERROR_OCCURRED);
                }
                return false;
            }

            if (shift > 0 || shift < -1080)
            {
                string errMsg = String.Format(CultureInfo.CurrentUICulture, Resources.MIN_VALUE, -1080d);
                if (this._view != null)
                {
                    this._view.ShowErrorMessage(String.Format(CultureInfo.CurrentUICulture, "{0}\n{1}", Resources.VALID_PHASESHIFT_RANGE, errMsg), Resources.ERROR_OCCURRED);
                }
                return false;
            }

            correspondingPhaseDelay = PhaseShiftDelayConverter.ConvertShiftToDelay(cutOffFreq, shift);
            return true;

        }
        #endregion
        #endregion

        /// <summary>
        /// Chooses a migrator by the filter type read from the file. On failure, the migrator's
        /// result text is shown and ActiveFilter stays as it was. Types other than the four handled
        /// get a generic message.
        /// </summary>
        public void Migrate20DesignFile(String filePath)
        {
            String migrationResult = string.Empty;
            Filter migratedFilter = null;

            // low pass or High pass
            if (MigrationBase.GetFilterType(filePath) == FilterType.Lowpass ||
                MigrationBase.GetFilterType(filePath) == FilterType.Highpass)
            {
                MigrateLowpassOrHighpass migrateLowpassOrHighpassFile = new MigrateLowpassOrHighpass();
                if (migrateLowpassOrHighpassFile.Migrate20LowpassOrHighpassDesignFiles(filePath, ref migrationResult, ref migratedFilter) == false)
                {
                    this._mainView.ShowMessage(migrationResult, Resources.CAPTION_DESIGN_FILE_VERSION, false);
                    return;
                }
                this._mainView.ActiveFilter = migratedFilter;
            }
            //band pass or band stop
            else if (MigrationBase.GetFilterType(filePath) == FilterType.Bandpass ||
                MigrationBase.GetFilterType(filePath) == FilterType.Bandstop)
            {
                MigrateBandpassOrBandstop migrateBandpassOrBandstopFile = new MigrateBandpassOrBandstop();
                if (migrateBandpassOrBandstopFile.Migrate20BandpassOrBandstopDesignFiles(filePath, ref migrationResult, ref migratedFilter) == false)
                {
                    this._mainView.ShowMessage(migrationResult, Resources.CAPTION_DESIGN_FILE_VERSION, false);
                    return;
                }
                this._mainView.ActiveFilter = migratedFilter;
            }
            else
            {
                this._mainView.ShowMessage(Resources.MSG_DESIGN_FILES_MIGRATION, Resources.CAPTION_DESIGN_FILE_VERSION, false);
            }
        }
        #endregion
    }
}
