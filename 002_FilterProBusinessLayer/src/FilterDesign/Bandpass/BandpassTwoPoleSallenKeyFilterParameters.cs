/*
 * Sizes the resistors and capacitors of one Sallen-Key bandpass stage and computes that stage's
 * frequency and group-delay response. A constructor passes the inherited prototype pole (_α, _β),
 * the bandpass Q, the center frequency and a per-stage gain into a BandpassTransform.
 * SetCalculationParameters then copies the transform's resonant frequency, Q and gain for the
 * chosen calculation type into _fr, _Qr and _Ar, and clears the resistors. Parts are derived in
 * dependency order: capacitors and R3, then R1 and R2, then R5 (which resets _Ao), then R4. Every
 * computed or assigned part is snapped to the closest standard value of its tolerance series, and
 * both response methods need all seven parts set.
 */
using System;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.Common;
using FilterPro.Common.Enumerations;
using FilterPro.Common.Mathematics;

namespace FilterPro.BusinessLayer.FilterDesign.Bandpass
{
	/// <summary>
	/// Generate Two Pole Sallen-Key Bandpass Filter Parameters
	/// </summary>
	internal class BandpassTwoPoleSallenKeyFilterParameters : LowpassTwoPoleSallenKeyFilterParameters, IBandpassTwoPole
	{
		/// <summary>
		/// A null resistor means it has not yet been computed for the current _fr, _Qr and _Ar; the
		/// Calculate methods fill in missing parts on demand.
		/// </summary>
		private Resistor _r1bp;
		private Resistor _r2bp;
		private Resistor _r3bp;
		private Resistor _r4bp;
		private Resistor _r5bp;
		private Capacitor _c1bp;
		private Capacitor _c2bp;

		/// <summary>
		/// Stage targets loaded by SetCalculationParameters; _Ao starts as the per-stage gain and
		/// is overwritten by CalculateResistorR5bp.
		/// </summary>
		private double _fr;
		private double _Qr;
		private double _Ar;
		private double _Ao;
		private CalculationType _calcType;
		private IBandpassTransform _bandpassTransform;

		public BandpassTwoPoleSallenKeyFilterParameters(FilterSpec filterSpec, int stage, FilterResponse FR,
			StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol)
			: base(filterSpec, stage, FR, resistorTol, capacitorTol)
		{
			_bandpassTransform = new BandpassTransform();

			_bandpassTransform.α = _α;
			_bandpassTransform.β = _β;
			// For example, a center of 1000 with a bandwidth of 100 gives 10.
			_bandpassTransform.Qbp = filterSpec.CenterFrequency / filterSpec.PassbandBandwidth;
			_bandpassTransform.fo = filterSpec.CenterFrequency;

			// Distribute gain per stage nth root
			if (filterSpec.Gain > 1)
				_Ao = Math.Pow(filterSpec.Gain, (1 / (double)filterSpec.NumberOfPoles));
			else
				_Ao = filterSpec.Gain;

			// For example, a gain of 16 over 4 poles gives 16^(1/4) = 2 per stage; gains at or
			// below 1 pass through unchanged.
			_bandpassTransform.Ao = _Ao;

			// A zero imaginary part marks a real prototype pole, which transforms into a single
			// bandpass stage. A complex pole uses the "a" results here; the second stage of its
			// pair comes from the other constructor with ComplexConj.
			if (_β == 0)
			{
				_bandpassTransform.TransformRealPole();
				_calcType = CalculationType.Real;
			}
			else
			{
				_bandpassTransform.TransformComplexPole();
				_calcType = CalculationType.Complex;
			}

			SetCalculationParameters();

		}//end of BandpassTwoPoleSallenKeyFilterParameters

		/// <summary>
		/// Builds a further stage of the same pole. The caller supplies the already split gain and
		/// the calculation type, so ComplexConj still runs TransformComplexPole but then selects
		/// the transform's "b" results.
		/// </summary>
		public BandpassTwoPoleSallenKeyFilterParameters(FilterSpec filterSpec, int stage, FilterResponse FR, double Ao, CalculationType calcType,
			StandardValuePrefferedValueSeries resistorTol, StandardValuePrefferedValueSeries capacitorTol)
			: base(filterSpec, stage, FR, resistorTol, capacitorTol)
		{
			_Ao = Ao;
			_calcType = calcType;
			_bandpassTransform = new BandpassTransform();

			_bandpassTransform.α = _α;
			_bandpassTransform.β = _β;
			_bandpassTransform.Qbp = filterSpec.CenterFrequency / filterSpec.PassbandBandwidth;
			_bandpassTransform.fo = filterSpec.CenterFrequency;
			_bandpassTransform.Ao = _Ao;

			if (_calcType == CalculationType.Real)
				_bandpassTransform.TransformRealPole();
			else
				_bandpassTransform.TransformComplexPole();

			SetCalculationParameters();
		}

		public Capacitor C1bp
		{
			get { return _c1bp; }
			set
			{
				_c1bp = value;
				// The assigned value is snapped to the closest standard value; unlike CalcType,
				// setting a part neither clears nor recomputes the parts derived from it.
				_c1bp.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol, StandardValueOptions.Closest);
			}
		}

		public Capacitor C2bp
		{
			get { return _c2bp; }
			set
			{
				_c2bp = value;
				_c2bp.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol, StandardValueOptions.Closest);
			}
		}

		public Resistor R1bp
		{
			get { return _r1bp; }
			set
			{
				_r1bp = value;
				_r1bp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest);
			}
		}

		public Resistor R2bp
		{
			get { return _r2bp; }
			set
			{
				_r2bp = value;
				_r2bp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest);
			}
		}

		public Resistor R3bp
		{
			get { return _r3bp; }
			set { _r3bp = value; _r3bp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest); }
		}

		public Resistor R4bp
		{
			get { return _r4bp; }
			set { _r4bp = value; _r4bp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest); }
		}

		public Resistor R5bp
		{
			get { return _r5bp; }
			set { _r5bp = value; _r5bp.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest); }
		}

		public CalculationType CalcType
		{
			get { return _calcType; }
			set
			{
				_calcType = value;
				// Reloads _fr, _Qr and _Ar and clears every resistor, so the resistors must be
				// recalculated; the capacitors are kept.
				SetCalculationParameters();
			}
		}

		public double Qr
		{
			get { return _Qr; }
			set { _Qr = value; }
		}

		public double Ao
		{
			get { return _Ao; }
			set { _Ao = value; }
		}

		public double Ar
		{
			get { return _Ar; }
			set { _Ar = value; }
		}

		public double fr
		{
			get { return _fr; }
			set { _fr = value; }
		}

		/// <summary>
		/// Stores and returns C1. A present C2 is copied so both capacitors match; otherwise a
		/// present R1 gives 1/(209.45·R1); otherwise ten times the seed capacitance is used, which
		/// is the only path that reads centerFrequency.
		/// </summary>
		public Capacitor CalculateCapacitorC1bp(double centerFrequency)
		{
			if (_c2bp != null)
				return _c1bp = new Capacitor("C1", _c2bp.Capacitance);
			
			if (_r1bp != null)
				return _c1bp = new Capacitor("C1",
																		 StandardElementValue.FindStandardValueGeneric(1 / (209.45 * _r1bp.Resistance), _capacitorTol, StandardValueOptions.Closest));
			
			return _c1bp = new Capacitor("C1",
																	 StandardElementValue.FindStandardValueGeneric(SeedCapacitance.GetSeedCapacitance(centerFrequency) * 10.0, _capacitorTol,
																																								 StandardValueOptions.Closest));
		}

		/// <summary>
		/// Uses the same precedence as C1 plus one extra fallback: with no C1 or R1 but an R2, C2 =
		/// 1.035/(2π·fr·R2). The seed path matches C1's, so two fresh capacitors come out equal.
		/// </summary>
		public Capacitor CalculateCapacitorC2bp(double centerFrequency)
		{
			if (_c1bp != null)
				return _c2bp = new Capacitor("C2", _c1bp.Capacitance);
			
			if (_r1bp != null)
				return _c2bp = new Capacitor("C2",
																		 StandardElementValue.FindStandardValueGeneric(1 / (209.45 * _r1bp.Resistance), _capacitorTol, StandardValueOptions.Closest));
			
			if (_r2bp != null)
				return _c2bp = new Capacitor("C2",
																		 StandardElementValue.FindStandardValueGeneric(
																			 1.035 / ((2 * Math.PI * _fr) * _r2bp.Resistance), _capacitorTol, StandardValueOptions.Closest));
			
			return _c2bp = new Capacitor("C2",
																	 StandardElementValue.FindStandardValueGeneric(SeedCapacitance.GetSeedCapacitance(centerFrequency) * 10.0, _capacitorTol,
																																								 StandardValueOptions.Closest));
		}

		/// <summary>
		/// Fills C1, C2 and then R3 (R3 needs C1) before solving R1 for the stage's fr, Qr and Ar.
		/// </summary>
		public Resistor CalculateResistorR1bp()
		{
			double ωo = 2 * Math.PI * _fr;

			if (_c1bp == null)
				_c1bp = this.CalculateCapacitorC1bp(_fr);

			if (_c2bp == null)
				_c2bp = this.CalculateCapacitorC2bp(_fr);

			if (_r3bp == null)
				_r3bp = this.CalculateResistorR3bp();

			// With C1 = C2 = C and R3 = 1/(ωo·C), this reduces to (3·Qr + Ar − 1)/(Ar·ωo·C) before
			// snapping; for example, Qr = 5 and Ar = 2 give 16/(2·ωo·C), which is eight times R3.
			return _r1bp = new Resistor("R1",
																	StandardElementValue.FindStandardValueGeneric((1.0 / _r3bp.Resistance * (1 + _c1bp.Capacitance / _c2bp.Capacitance) + Math.Pow(ωo, 2) * _r3bp.Resistance * _c1bp.Capacitance * _c2bp.Capacitance + ωo * _c1bp.Capacitance / _Qr * (_Ar - 1)) *
																																								1 / ((_Ar / _Qr) * Math.Pow(ωo, 3) * Math.Pow(_c1bp.Capacitance, 2) * _r3bp.Resistance * _c2bp.Capacitance),
																																							_resistorTol, StandardValueOptions.Closest));
		}

		public Resistor CalculateResistorR2bp()
		{
			double ωo = 2 * Math.PI * _fr;
			if (_r1bp == null)
				_r1bp = this.CalculateResistorR1bp();

			if (_r3bp == null)
				_r3bp = this.CalculateResistorR3bp();

			if (_c1bp == null)
				_c1bp = this.CalculateCapacitorC1bp(_fr);

			if (_c2bp == null)
				_c2bp = this.CalculateCapacitorC2bp(_fr);

			// A positive result needs ωo²·R1·R3·C1·C2 to exceed 1. In the equal-capacitor case
			// that product is ωo·C·R1, so the example R1 = 8·R3 gives R2 = R1/7.
			return _r2bp = new Resistor("R2",
																	StandardElementValue.FindStandardValueGeneric(
																		_r1bp.Resistance / (Math.Pow(ωo, 2) * _r1bp.Resistance * _r3bp.Resistance * _c1bp.Capacitance * _c2bp.Capacitance -
																									1),
																		_resistorTol, StandardValueOptions.Closest));
		}

		public Resistor CalculateResistorR3bp()
		{
			if (_c1bp == null)
				_c1bp = this.CalculateCapacitorC1bp(_fr);

			// Sets R3 to C1's reactance at the stage frequency.
			return _r3bp = new Resistor("R3",
																	StandardElementValue.FindStandardValueGeneric(1.0 / (2 * Math.PI * _fr * _c1bp.Capacitance), _resistorTol,
																																								StandardValueOptions.Closest));
		}

		/// <summary>
		/// R5 comes first because that call sets _Ao; R4 = R5/(Ao − 1) then makes the amplifier
		/// gain 1 + R5/R4 equal Ao, so Ao must not be 1.
		/// </summary>
		public Resistor CalculateResistorR4bp()
		{
			if (_r5bp == null)
				_r5bp = this.CalculateResistorR5bp();

			return _r4bp = new Resistor("R4",
																	StandardElementValue.FindStandardValueGeneric(_r5bp.Resistance / (_Ao - 1), _resistorTol, StandardValueOptions.Closest));
		}

		public Resistor CalculateResistorR5bp()
		{
			double ωo = 2 * Math.PI * _fr;
			// R1 and C1 must already exist because this method does not compute them. In the
			// equal-capacitor case the new gain is 3 + (Ar − 1)/Qr, for example 3.2 for Qr = 5 and
			// Ar = 2.
			_Ao = _Ar * ωo * _r1bp.Resistance * _c1bp.Capacitance / _Qr;

			if (_r4bp != null)
				return _r5bp = new Resistor("R5",
																		StandardElementValue.FindStandardValueGeneric(_r4bp.Resistance * (_Ao - 1), _resistorTol, StandardValueOptions.Closest));

			// With no R4, R5 starts at 1000 snapped; CalculateResistorR4bp then gives 1000/2.2 ≈
			// 454.5 for a gain of 3.2.
			return _r5bp = new Resistor("R5", StandardElementValue.FindStandardValueGeneric(1000, _resistorTol, StandardValueOptions.Closest));
		}

		/// <summary>
		/// Evaluates H(s) = (1 + R5/R4)·(s/(R1·C1)) / (s² + s·x + y) over a log sweep keyed by
		/// frequency; Gain is unused and Frequency only picks the sample count.
		/// </summary>
		public override System.Collections.Generic.IDictionary<double, Complex> CalculateTransferFunction(double Gain, double Frequency)
		{
			System.Collections.Generic.IDictionary<double, Complex> tResp = new System.Collections.Generic.Dictionary<double, Complex>();

			// calculate response for every 1,000th frequency
			double ω = FilterPro.Common.Properties.Settings.Default.StartFrequency;

			int i = 0;

			Int32 numSamples = Frequency < FilterPro.Common.Properties.Settings.Default.ThresholdFrequency
													 ? FilterPro.Common.Properties.Settings.Default.NumSamplesBelowThresholdFrequency
													 : FilterPro.Common.Properties.Settings.Default.NumSamplesAboveThresholdFrequency;

			// Runs numSamples + 1 times. The first point is StartFrequency; the next is 10^1
			// because i is still 0 at the first update; each later point is SampleResolution
			// decades higher, so i = 100 at 0.01 gives 10^2. ω holds hertz, hence s = j·2π·ω.
			do
			{
				Complex s = 2 * Math.PI * Complex.I * ω;
				tResp.Add(ω, (1 + _r5bp.Resistance / _r4bp.Resistance) * (s / (_r1bp.Resistance * _c1bp.Capacitance)) /
										 (Complex.Pow(s, 2) + (s *
																					 (1 / (_r1bp.Resistance * _c1bp.Capacitance) + 1 / (_r3bp.Resistance * _c1bp.Capacitance) +
																						1 / (_r3bp.Resistance * _c2bp.Capacitance) -_r5bp.Resistance / (_r2bp.Resistance * _c1bp.Capacitance * _r4bp.Resistance))) +
											((_r1bp.Resistance + _r2bp.Resistance) / (_r1bp.Resistance * _r2bp.Resistance * _r3bp.Resistance * _c1bp.Capacitance * _c2bp.Capacitance))));

				// set next frequency to sample
				ω = Math.Pow(10, 1 + (i * FilterPro.Common.Properties.Settings.Default.SampleResolution));
				i++;

			} while (i <= numSamples);

			return tResp;

		}//end of CalculateTransferFunction

		public override System.Collections.Generic.IDictionary<double, double> CalculateGroupDelay(double Gain, double Frequency)
		{
			System.Collections.Generic.IDictionary<double, double> tResp = new System.Collections.Generic.Dictionary<double, double>();

			// calculate response for every 1,000th frequency
			double fs = FilterPro.Common.Properties.Settings.Default.StartFrequency;

			int i = 0;

			Int32 numSamples = Frequency < FilterPro.Common.Properties.Settings.Default.ThresholdFrequency
													 ? FilterPro.Common.Properties.Settings.Default.NumSamplesBelowThresholdFrequency
													 : FilterPro.Common.Properties.Settings.Default.NumSamplesAboveThresholdFrequency;

			// The s coefficient and constant term of the same denominator used by
			// CalculateTransferFunction, fixed across the sweep; Gain is unused here too.
			double x = 1 / (_r1bp.Resistance * _c1bp.Capacitance) + 1 / (_r3bp.Resistance * _c1bp.Capacitance) + 1 / (_r3bp.Resistance * _c2bp.Capacitance) - _r5bp.Resistance / (_r2bp.Resistance * _c1bp.Capacitance * _r4bp.Resistance);
			double y = (_r1bp.Resistance + _r2bp.Resistance) / (_r1bp.Resistance * _r2bp.Resistance * _r3bp.Resistance * _c1bp.Capacitance * _c2bp.Capacitance);
			do
			{
				double ωs = 2 * Math.PI * fs;
				double ωs2 = Math.Pow(ωs, 2);
				// Gives the group delay x(ω² + y)/((y − ω²)² + x²ω²) in seconds, scaled by 1e6 to
				// microseconds.
				tResp.Add(fs, 1e6 * Math.Abs(x * (ωs2 + y) / ((Math.Pow(y - ωs2, 2) + Math.Pow(x, 2) * ωs2))));

				// increment to next frequency
				fs = Math.Pow(10, 1 + (i * FilterPro.Common.Properties.Settings.Default.SampleResolution));
				i++;

			} while (i <= numSamples);

			return tResp;
		}//end of CalculateGroupDelay

		#region Private Helper Methods

		/// <summary>
		/// The null check makes this a no-op if it is reached before a constructor has built the
		/// transform.
		/// </summary>
		private void SetCalculationParameters()
		{
			// Now that α and β are known compute remaining filter parameters
			if (_bandpassTransform != null)
			{
				// Real poles take fr, Qr, Ar; complex poles take the "a" set and ComplexConj the "b"
				// set. Any other type leaves the values unchanged.
				if (_calcType == CalculationType.Real)
				{
					_fr = _bandpassTransform.fr;
					_Qr = _bandpassTransform.Qr;
					_Ar = _bandpassTransform.Ar;
				}
				else if (_calcType == CalculationType.Complex)
				{
					_fr = _bandpassTransform.fra;
					_Qr = _bandpassTransform.Qra;
					_Ar = _bandpassTransform.Ara;
				}
				else if (_calcType == CalculationType.ComplexConj)
				{
					_fr = _bandpassTransform.frb;
					_Qr = _bandpassTransform.Qrb;
					_Ar = _bandpassTransform.Arb;
				}

				// Initialize resistor values to null in case they set calculation type
				_r1bp = _r2bp = _r3bp = _r4bp = _r5bp = null;
				
			}
		}//end of SetCalculationParameters

		#endregion
	}//end of class
}//end of namespace
