/*
 * Builds fixed lookup tables once, mapping filter enumerations to display text or to integer pole
 * counts, and exposes them through static getter-only properties. It also holds small helpers that
 * find the largest or smallest value in a list of doubles, and one that works out the attenuation
 * expected at a filter's corner frequency from its gain and response. The tables are filled in the
 * static constructor before any property is first read. The attenuation helper reads a Filter's
 * spec and response and turns its linear gain into decibels through DecibelsConverter.
 */
using System;
using System.Collections.Generic;

using System.Globalization;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;

namespace FilterPro.Common
{
    public class CommonUtils
    {
        private static IDictionary<FilterPro.Common.Enumerations.Ripple, string> _passbandRippleCol;
        private static IDictionary<FilterPro.Common.Enumerations.FilterOrder, int> _filterOrderCol;
        private static IDictionary<FilterPro.Common.Enumerations.FilterOrder, int> _filterEvenOrderCol;
        private static IDictionary<FilterPro.Common.Enumerations.FilterResponse, string> _filterResponseCol;
        private static IDictionary<FilterPro.Common.Enumerations.FilterTopology, string> _filterTopologyCol;
        private static IDictionary<FilterPro.Common.Enumerations.StandardValuePrefferedValueSeries, string> _elementToleranceCol;

        /// <summary>
        /// Runs once, before the first use of any member, so the tables are ready whenever a
        /// property is read. Numbers with a fractional part are formatted with the current culture,
        /// so their text follows the user's decimal separator, for example "0,5 dB" where a comma
        /// is used. The whole-number labels are plain literals.
        /// </summary>
        static CommonUtils()
        {
            Dictionary<Ripple, string> _prC = new Dictionary<Ripple, string>();
            _prC.Add(Ripple._0dB, "0 dB");
            _prC.Add(Ripple._0_5dB, (0.5).ToString(CultureInfo.CurrentCulture) + " dB");
            _prC.Add(Ripple._1dB, "1 dB");
            _prC.Add(Ripple._2dB, "2 dB");
            _prC.Add(Ripple._3dB, "3 dB");
            _passbandRippleCol = _prC;

            _filterOrderCol = new Dictionary<FilterOrder, int>()
            {
                {FilterOrder.One, 1},
                {FilterOrder.Two, 2},
                {FilterOrder.Three, 3},
                {FilterOrder.Four, 4},
                {FilterOrder.Five, 5},
                {FilterOrder.Six, 6},
                {FilterOrder.Seven, 7},
                {FilterOrder.Eight, 8},
                {FilterOrder.Nine, 9},
                {FilterOrder.Ten, 10}
            };

            // Holds only the even orders from 2 to 20, so a lookup of an odd order such as
            // FilterOrder.Three finds no entry here. FilterOrderCollection covers orders 1 to 10
            // instead.
            _filterEvenOrderCol = new Dictionary<FilterOrder, int>()
            {
                {FilterOrder.Two, 2},
                {FilterOrder.Four, 4},
                {FilterOrder.Six, 6},
                {FilterOrder.Eight, 8},
                {FilterOrder.Ten, 10},
                {FilterOrder.Twelve, 12},
                {FilterOrder.Fourteen, 14},
                {FilterOrder.Sixteen, 16},
                {FilterOrder.Eighteen, 18},
                {FilterOrder.Twenty, 20}
            };

            Dictionary<FilterResponse, string> _frC = new Dictionary<FilterResponse, string>();
            _frC.Add(FilterResponse.Bessel, "Bessel");
            _frC.Add(FilterResponse.Butterworth, "Butterworth");
            _frC.Add(FilterResponse.Chebyshev05dB, "Chebyshev " + (0.5).ToString(CultureInfo.CurrentCulture) + " dB");
            _frC.Add(FilterResponse.Chebyshev1dB, "Chebyshev 1 dB");
            _frC.Add(FilterResponse.Chebyshev2dB, "Chebyshev 2 dB");
            _frC.Add(FilterResponse.Chebyshev3dB, "Chebyshev 3 dB");
            _frC.Add(FilterResponse.TransitionalGaussianToBessel, "Gaussian to 6 dB");
            _frC.Add(FilterResponse.TransitionalGaussianTo12dB, "Gaussian to 12 dB");
            _frC.Add(FilterResponse.LinearPhase_005, "Linear Phase " + (0.05).ToString(CultureInfo.CurrentCulture) + "\u00B0");
            _frC.Add(FilterResponse.LinearPhase_05, "Linear Phase " + (0.5).ToString(CultureInfo.CurrentCulture) + "\u00B0");
            // The %ripple% placeholder is kept in the text; Filter.filterName replaces it with the
            // spec's passband ripple when it builds a default name.
            _frC.Add(FilterResponse.Chebyshev, "Chebyshev %ripple% dB");
            _filterResponseCol = _frC;

            _filterTopologyCol = new Dictionary<FilterTopology, string>()
            {
                {FilterTopology.Real_Pole, "Real Pole"},
                {FilterTopology.SallenKey, "Sallen Key"},
                {FilterTopology.MultipleFeedback, "Multiple Feedback"},
                {FilterTopology.DifferentialMF, "Multiple Feedback Fully Differential"},
                {FilterTopology.Low_Sensitivity, "Exemplar Proprietary Low Sensitivity"},
                {FilterTopology.DifferentialNegFeedback, "Real Pole Fully Differential"}
            };

           

            Dictionary<StandardValuePrefferedValueSeries, string> _etC = new Dictionary<StandardValuePrefferedValueSeries, string>()
            {
                {StandardValuePrefferedValueSeries.Exact, "Exact: 0" + '%'},
                {StandardValuePrefferedValueSeries.E192, "E192: " + (0.5).ToString(CultureInfo.CurrentCulture) + '%'+ " or lower"},
                {StandardValuePrefferedValueSeries.E96, "E96: 1" + '%'},
                {StandardValuePrefferedValueSeries.E48, "E48: 2" + '%'},
                {StandardValuePrefferedValueSeries.E24, "E24: 5" + '%'},
                {StandardValuePrefferedValueSeries.E12, "E12: 10" + '%'},
                {StandardValuePrefferedValueSeries.E6, "E6: 20" + '%'}
            };
            _elementToleranceCol = _etC;
        }

        /// <summary>
        /// Each property returns the shared dictionary itself, not a copy. An entry added or
        /// removed through it is therefore seen by every later caller, Filter.filterName included.
        /// </summary>
        public static IDictionary<Ripple, string> PassbandRippleCollection
        {
            get
            {
                return _passbandRippleCol;
            }
        }
        public static IDictionary<FilterOrder, int> FilterOrderCollection
        {
            get
            {
                return _filterOrderCol;
            }
        }
        public static IDictionary<FilterOrder, int> FilterEvenOrderCollection
        {
            get
            {
                return _filterEvenOrderCol;
            }
        }
        public static IDictionary<FilterResponse, string> FilterResponseCollection
        {
            get
            {
                return _filterResponseCol;
            }
        }
        public static IDictionary<FilterTopology, string> FilterTopologyCollection
        {
            get
            {
                return _filterTopologyCol;
            }
        }
        public static IDictionary<StandardValuePrefferedValueSeries, string> ElementToleranceCollection
        {
            get
            {
                return _elementToleranceCol;
            }
        }

        /// <summary>
        /// Seeds the running maximum with the first element, so an empty array throws
        /// IndexOutOfRangeException before the loop starts. For example, {3, 7, 5} gives 7. A NaN
        /// item never compares greater and is passed over, but a NaN in the first slot is returned
        /// as is.
        /// </summary>
        public static double GetMax(double[] DoubleCollection)
        {
            double _max = DoubleCollection[0];
            foreach (double item in DoubleCollection)
            {
                if (item > _max)
                    _max = item;
            }
            return _max;
        }
        /// <summary>
        /// Does the same scan as the array overload. An empty Collection throws
        /// ArgumentOutOfRangeException from the read at index 0.
        /// </summary>
        public static double GetMax(System.Collections.ObjectModel.Collection<double> DoubleCollection)
        {
            double _max = DoubleCollection[0];
            foreach (double item in DoubleCollection)
            {
                if (item > _max)
                    _max = item;
            }
            return _max;
        }
        /// <summary>
        /// Mirrors GetMax with the comparison reversed, so {3, 7, 5} gives 3. The same empty-input
        /// and NaN behaviour applies.
        /// </summary>
        public static double GetMin(double[] DoubleCollection)
        {
            double _min = DoubleCollection[0];
            foreach (double item in DoubleCollection)
            {
                if (item < _min)
                    _min = item;
            }
            return _min;
        }
        public static double GetMin(System.Collections.ObjectModel.Collection<double> DoubleCollection)
        {
            double _min = DoubleCollection[0];
            foreach (double item in DoubleCollection)
            {
                if (item < _min)
                    _min = item;
            }
            return _min;
        }

        /// <summary>
        /// Returns the attenuation in dB expected at the corner frequency. This is the filter's
        /// gain converted to dB through DecibelsConverter and rounded to three decimals, minus an
        /// offset chosen by pole parity and response. The gain is passed in as text built with the
        /// current culture. Example: if the gain converts to 20 dB, an odd-order Chebyshev 1 dB
        /// filter gives 19, an even-order one gives 20, and a Butterworth of either parity gives
        /// 17.
        /// </summary>
        public static double CalculateCornerFrequencyAttenuation(Filter activeFilter)
        {
            double _cFA = activeFilter.filterSpec.CornerFrequencyAttenuation;
            // With an odd pole count, a Chebyshev response subtracts its ripple in dB. The generic
            // one uses the spec's PassbandRipple, and the 0.5, 1 and 2 dB ones use their fixed
            // values.
            if (activeFilter.filterSpec.IsOddNumberedPoles)
            {
                switch (activeFilter.filterResponse)
                {
                    case FilterResponse.Chebyshev:
                        _cFA = Math.Round(DecibelsConverter.ConvertDecToDB(activeFilter.filterSpec.Gain.ToString()), 3) - activeFilter.filterSpec.PassbandRipple;
                        break;
                    case FilterResponse.Chebyshev05dB:
                        _cFA = Math.Round(DecibelsConverter.ConvertDecToDB(activeFilter.filterSpec.Gain.ToString()), 3) - 0.5;
                        break;
                    case FilterResponse.Chebyshev1dB:
                        _cFA = Math.Round(DecibelsConverter.ConvertDecToDB(activeFilter.filterSpec.Gain.ToString()), 3) - 1.0;
                        break;
                    case FilterResponse.Chebyshev2dB:
                        _cFA = Math.Round(DecibelsConverter.ConvertDecToDB(activeFilter.filterSpec.Gain.ToString()), 3) - 2.0;
                        break;
                    // Chebyshev3dB has no case of its own and lands here, where its 3 dB ripple
                    // matches the 3 dB point used for every non-Chebyshev response.
                    default:
                        _cFA = Math.Round(DecibelsConverter.ConvertDecToDB(activeFilter.filterSpec.Gain.ToString()), 3) - 3.0;
                        break;
                }
            }
            else
            {
                // With an even pole count, every Chebyshev response, the generic one included,
                // gets no offset, while all other responses still subtract 3 dB.
                switch (activeFilter.filterResponse)
                {
                    case FilterResponse.Chebyshev05dB:
                    case FilterResponse.Chebyshev1dB:
                    case FilterResponse.Chebyshev2dB:
                    case FilterResponse.Chebyshev3dB:
                    case FilterResponse.Chebyshev:
                        _cFA = Math.Round(DecibelsConverter.ConvertDecToDB(activeFilter.filterSpec.Gain.ToString()), 3);
                        break;
                    default:
                        _cFA = Math.Round(DecibelsConverter.ConvertDecToDB(activeFilter.filterSpec.Gain.ToString()), 3) - 3.0;
                        break;
                }
            }
            return _cFA;
        }
    }
}
