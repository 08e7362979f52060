/*
 * Turns a filter request into a designed filter. DesignActiveFilter first settles the pole count:
 * either the computed minimum, or the user's forced count checked against what an allpass needs.
 * It then limits the count to 1–10 and sets the stage count and odd-pole flag on the spec. Finally
 * it replaces the generic Filter with the type-specific subclass built from that spec, which
 * builds its own stages. Bandpass and bandstop counts are handled as prototype poles and are
 * doubled only after the build, just before total gain is recalculated.
 */
using System;
using System.Globalization;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.BusinessLayer.Exceptions;
using FilterPro.BusinessLayer.FilterDesign.Allpass;
using FilterPro.BusinessLayer.FilterDesign.Bandpass;
using FilterPro.BusinessLayer.FilterDesign.Bandstop;
using FilterPro.BusinessLayer.FilterDesign.Highpass;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.BusinessLayer.FilterResponses;

namespace FilterPro.BusinessLayer.FilterDesign
{
	/// <summary>
	/// Generic 2-stage Sallen-Key filter designer class
	/// </summary>
	public class FilterDesigner
	{
		private readonly FilterType _filterType;
		private readonly FilterResponse _filterResponse;
		private readonly FilterTopology _filterTopology;
		private readonly FilterSpec _filterSpec;
		private readonly StandardValuePrefferedValueSeries _resistorTol;
		private readonly StandardValuePrefferedValueSeries _capacitorTol;

		public FilterDesigner(FilterType filterType,
													FilterResponse filterResponse,
													FilterTopology filterTopology,
													FilterSpec filterSpec,
													StandardValuePrefferedValueSeries resistorTol,
													StandardValuePrefferedValueSeries capacitorTol)
		{
			_filterType = filterType;
			_filterResponse = filterResponse;
			_filterTopology = filterTopology;
			_filterSpec = filterSpec;
			_resistorTol = resistorTol;
			_capacitorTol = capacitorTol;
		}

		public Filter DesignActiveFilter()
		{
			Filter newFilter = new Filter(_filterType, _filterResponse, _filterTopology, _filterSpec, _resistorTol, _capacitorTol);
			// Without ForcePoles the order is computed from the response for most types, and from
			// phase delay and passband frequency for allpass.
			if (!_filterSpec.ForcePoles)
			{
				if (_filterType != FilterType.Allpass)
					newFilter.filterSpec.NumberOfPoles = DetermineMinimumFilterOrder.GetFilterOrderByResponse(_filterSpec, _filterResponse, _filterType);
				else
					newFilter.filterSpec.NumberOfPoles = DetermineMinimumFilterOrder.GetAllpassBesselFilterOrder(_filterSpec.PhaseDelay, _filterSpec.PassbandFrequency);
			}
			else   // user selected minimum filter order 
			{
				// A forced bandpass or bandstop count is halved to its prototype order by integer
				// division, so 6 becomes 3 and 5 becomes 2.
				if (newFilter.filterType == FilterType.Bandpass || newFilter.filterType == FilterType.Bandstop)
					newFilter.filterSpec.NumberOfPoles /= 2;  // since bp and bs will double the poles when designed, half it here.
				else if (newFilter.filterType == FilterType.Allpass)
						{
							// A forced allpass count must be at least the computed order n; an n
							// below 1 is reported with the same message as an out-of-range order.
							int n = DetermineMinimumFilterOrder.GetAllpassBesselFilterOrder(_filterSpec.PhaseDelay, _filterSpec.PassbandFrequency);
							if (n < 1)
								throw new FilterDesignerException(Properties.Resources.EXC_FILTERDESIGNER_ORDER_GREATERTHAN_TEN_1);
							if (n > _filterSpec.NumberOfPoles)
								throw new FilterDesignerException(string.Format(CultureInfo.InvariantCulture, Properties.Resources.EXC_FILTERDESIGNER_HIGHER_ORDER_NEEDED, n));
						}
			}//end of user option

			// check user selection for number of poles
			if (newFilter.filterSpec.NumberOfPoles < 1 || newFilter.filterSpec.NumberOfPoles > 10)
			{
				// The range check applies to the prototype order, so a bandpass or bandstop can
				// end up with up to 20 poles. Values below 1 get the generic message; values above
				// 10 have the count formatted into the second message.
				string msg = Properties.Resources.EXC_FILTERDESIGNER_ORDER_GREATERTHAN_TEN_1;
				if (newFilter.filterSpec.NumberOfPoles > 10)
					msg = string.Format(CultureInfo.InvariantCulture, Properties.Resources.EXC_FILTERDESIGNER_ORDER_GREATERTHAN_TEN_2,
															newFilter.filterSpec.NumberOfPoles);

				throw new FilterDesignerException(msg);
			}
			
			// Initialize building properties for creating 2-stage filter
			// Assume low or high pass filter
			newFilter.filterSpec.NumberOfStages = (int)Math.Ceiling(newFilter.filterSpec.NumberOfPoles / 2d);

			// Each ordinary stage holds up to two poles, so 5 poles give 3 stages with one odd
			// stage. Bandpass and bandstop never flag an odd pole because each prototype pole
			// becomes its own stage.
			if (newFilter.filterType == FilterType.Bandpass || newFilter.filterType == FilterType.Bandstop)
				newFilter.filterSpec.IsOddNumberedPoles = false;
			else
				newFilter.filterSpec.IsOddNumberedPoles = ((newFilter.filterSpec.NumberOfPoles % 2) == 1);

			//2 stage per pole pair
			switch (newFilter.filterType)
			{
				// Each case replaces newFilter (hence ref) with a subclass built from the adjusted
				// spec and tolerances, which then builds its stage parameters; any other type
				// throws NotImplementedException.
				case FilterType.Lowpass:
					DesignLowpassFilter(ref newFilter);
					break;
				case FilterType.Highpass:
					DesignHighpassFilter(ref newFilter);
					break;
				case FilterType.Bandpass:
					DesignBandpassFilter(ref newFilter);
					break;
				case FilterType.Bandstop:
					DesignBandstopFilter(ref newFilter);
					break;
				case FilterType.Allpass:
					DesignAllpassFilter(ref newFilter);
					break;
				default:
					throw new NotImplementedException();
			}//end switch		
			
			// After the build, a bandpass or bandstop gets one stage per prototype pole and twice
			// the poles; for example, a forced 6 becomes 3 prototype poles, then 3 stages and 6
			// poles.
			if (newFilter.filterType == FilterType.Bandpass || newFilter.filterType == FilterType.Bandstop)
			{
				newFilter.filterSpec.NumberOfStages = newFilter.filterSpec.NumberOfPoles;
				newFilter.filterSpec.NumberOfPoles = newFilter.filterSpec.NumberOfPoles * 2;
			}

			// Runs last so the total reflects the stages that the subclass built.
			newFilter.RecalculateTotalGainFromAllStages();
			return newFilter;
		}
		//end of DesignActiveFilter

		/// <summary>
		/// Build the 2-stage and n-stage lowpass Sallen-Key filter
		/// </summary>
		private static void DesignLowpassFilter(ref Filter newFilter)
		{
			// Copies type, response, topology, spec and tolerances into the subclass, and the
			// built subclass then replaces the caller's reference; the other Design helpers follow
			// the same pattern.
			Filter lowpassfilter = new Lowpass.FilterLowpass(newFilter.filterType, newFilter.filterResponse, newFilter.filterTopology, newFilter.filterSpec, newFilter.resistorTolerance, newFilter.capacitorTolerance);
			lowpassfilter.BuildFilterParameters();
			newFilter = lowpassfilter;
		}//end of DesignLowpassFilter

		/// <summary>
		/// Build the 2-stage and n-stage highpass Sallen-Key filter
		/// </summary>
		private static void DesignHighpassFilter(ref Filter newFilter)
		{
			Filter highpassfilter = new Highpass.FilterHighpass(newFilter.filterType, newFilter.filterResponse, newFilter.filterTopology, newFilter.filterSpec, newFilter.resistorTolerance, newFilter.capacitorTolerance);
			highpassfilter.BuildFilterParameters();
			newFilter = highpassfilter;
		}//end of DesignHighpassFilter

		/// <summary>
		/// Build the bandpass Sallen-Key filter
		/// </summary>
		private static void DesignBandpassFilter(ref Filter newFilter)
		{
			Filter bandpassfilter = new Bandpass.FilterBandpass(newFilter.filterType, newFilter.filterResponse, newFilter.filterTopology, newFilter.filterSpec, newFilter.resistorTolerance, newFilter.capacitorTolerance);
			bandpassfilter.BuildFilterParameters();
			newFilter = bandpassfilter;
		}//end of DesignBandpassFilter

		private static void DesignBandstopFilter(ref Filter newFilter)
		{
			Filter bandstopfilter = new Bandstop.FilterBandstop(newFilter.filterType, newFilter.filterResponse, newFilter.filterTopology, newFilter.filterSpec, newFilter.resistorTolerance, newFilter.capacitorTolerance);
			bandstopfilter.BuildFilterParameters();
			newFilter = bandstopfilter;
		}//end of DesignBandstopFilter

		private static void DesignAllpassFilter(ref Filter newFilter)
		{
			Filter allpassfilter = new Allpass.FilterAllpass(newFilter.filterType, newFilter.filterResponse, newFilter.filterTopology, newFilter.filterSpec, newFilter.resistorTolerance, newFilter.capacitorTolerance);
			allpassfilter.BuildFilterParameters();
			newFilter = allpassfilter;
		}//end of DesignAllpassFilter
	}//end of class
}//end of nameSpace
