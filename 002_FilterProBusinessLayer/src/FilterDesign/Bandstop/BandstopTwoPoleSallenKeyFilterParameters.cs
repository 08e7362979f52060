/*
 * Designs one bandstop Sallen-Key stage on top of the lowpass stage it extends. The base
 * constructor supplies the prototype pole (α, β), a BandstopTransform maps it to a notch frequency
 * and Q, and SetCalculationParameters copies the chosen fr and Qr into fields and derives the gain
 * Ar. The Calculate methods then size the capacitors and resistors from fr and from whichever
 * elements already exist. The two response methods sample the stage using R1 and C1. A constructor
 * or a CalcType change must run before any element is calculated, because each one clears the
 * resistors.
 */
#region using...
using System;
using System.Collections.Generic;
using FilterPro.BusinessLayer.FilterDesign.Highpass;
using FilterPro.BusinessLayer.FilterDesign.Lowpass;
using FilterPro.BusinessLayer.FilterDesign.Bandpass;
using FilterPro.BusinessLayer.Exceptions;
using FilterPro.Common;
using FilterPro.Common.Properties;
using Complex = FilterPro.Common.Mathematics.Complex;
using Capacitor = FilterPro.Common.Capacitor;
using Resistor = FilterPro.Common.Resistor;
using CalculationType = FilterPro.Common.Enumerations.CalculationType;
using StandardValueOptions = FilterPro.Common.Enumerations.StandardValueOptions;
using StandardValuePrefferedValueSeries = FilterPro.Common.Enumerations.StandardValuePrefferedValueSeries;
using FilterResponse = FilterPro.Common.Enumerations.FilterResponse;
using FilterPro.Common.Mathematics;
#endregion
namespace FilterPro.BusinessLayer.FilterDesign.Bandstop
{
  /// <summary>
  /// Bandstop two-pole Sallen-Key stage
  /// </summary>
  internal class BandstopTwoPoleSallenKeyFilterParameters : LowpassTwoPoleSallenKeyFilterParameters, IBandstopTwoPole
  {
    #region S-Plane Low Frequency Prototype Based Properties =======================
    /// <summary>
    /// Element values of the stage; each stays null until a Calculate method or a property setter
    /// fills it, and the Calculate methods test these fields to choose how to derive the others.
    /// </summary>
    private Resistor _r1br;
    private Resistor _r2br;
    private Resistor _r3br;
    private Resistor _r4br;
    private Resistor _r5br;
    private Capacitor _c1br;
    private Capacitor _c2br;
    private Capacitor _c3br;
    #endregion ===================================================================
    #region Parameters Used for Filter Design ======================
    /// <summary>
    /// fr and Qr are the notch frequency and quality factor taken from the transform by
    /// SetCalculationParameters; Ar is derived from Qr there, and Ao is then set equal to it.
    /// </summary>
    private double _fr;
    private double _Qr;
    private double _Ar;
    private double _Ao;
    private CalculationType _calcType;
    private IBandstopTransform _BandstopTransform;
    #endregion =========================================
    #region constructor ========================================
    public BandstopTwoPoleSallenKeyFilterParameters(
            FilterSpec filterSpec,
            int stage,
            FilterResponse FR,
            StandardValuePrefferedValueSeries resistorTol,
            StandardValuePrefferedValueSeries capacitorTol
            )
      : base(filterSpec, stage, FR, resistorTol, capacitorTol)//initiates all the characteristic parameters
    {
      // The transform gets the prototype pole from the base class and Qbr = centre frequency over
      // passband bandwidth before either Transform method runs; for example 1000 Hz over 100 Hz
      // gives Qbr = 10.
      _BandstopTransform = new BandstopTransform();
      _BandstopTransform.α = _α;
      _BandstopTransform.β = _β;
      _BandstopTransform.Qbr = filterSpec.CenterFrequency / filterSpec.PassbandBandwidth;
      _BandstopTransform.fo = filterSpec.CenterFrequency;

      //calculate Ao
      if (filterSpec.Gain > 1.0)
      {
        // Gain above 1 is spread evenly over the poles as the n-th root, so gain 16 over 4 poles
        // gives 2 per pole; a gain of 1 or less is kept as given.
        _Ao = Math.Pow(filterSpec.Gain, 1.0 / filterSpec.NumberOfPoles);
      }
      else
      {
        _Ao = filterSpec.Gain;
      }

      // A zero imaginary part marks a real prototype pole, so the real-pole transform runs and the
      // stage records CalculationType.Real.
      if (_β == 0.0)//this stage is a single pole
      {
        _BandstopTransform.TransformRealPole();
        _calcType = CalculationType.Real;
      }
      else //this stage is a pair of complex conjugate poles
      {
        _BandstopTransform.TransformComplexPole();
        _calcType = CalculationType.Complex;
      }
      // This runs last because it reads the transform results set just above, and it throws
      // GainBandwidthTooHighException when the derived Ar is 1 or less.
      SetCalculationParameters();
    }
    /// <summary>
    /// constructor that accepts a user-defined gain and calculation type
    /// </summary>
    public BandstopTwoPoleSallenKeyFilterParameters(
            FilterSpec filterSpec,
            int stage,
            FilterResponse FR,
            double Ao,
            CalculationType calcType,
            StandardValuePrefferedValueSeries resistorTol,
            StandardValuePrefferedValueSeries capacitorTol
            )
      : base(filterSpec, stage, FR, resistorTol, capacitorTol)//initiates all the characteristic parameters
    {
      _Ao = Ao;
      _calcType = calcType;
      _BandstopTransform = new BandstopTransform();
      _BandstopTransform.α = _α;
      _BandstopTransform.β = _β;
      _BandstopTransform.Qbr = filterSpec.CenterFrequency / filterSpec.PassbandBandwidth;
      _BandstopTransform.fo = filterSpec.CenterFrequency;

      // Here the caller's calcType picks the transform instead of β, so ComplexConj also takes the
      // complex branch.
      if (_calcType == CalculationType.Real)//this stage is a single pole
      {
        _BandstopTransform.TransformRealPole();
      }
      else //this stage is a pair of complex conjugate poles
      {
        _BandstopTransform.TransformComplexPole();
      }
      // This picks fr, fra or frb according to the caller's calcType, so ComplexConj reads frb
      // from the complex transform.
      SetCalculationParameters();
    }
    #endregion ======================================
    #region Properties  Circuit elements
    /// <summary>
    /// Storing a capacitor snaps its value to the closest standard value in the capacitor series,
    /// so the getter can return a different capacitance than the one passed in; C2br and C3br
    /// behave the same way.
    /// </summary>
    public Capacitor C1br
    {
      get { return _c1br; }
      set
      {
        _c1br = value;
        _c1br.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol, StandardValueOptions.Closest);
      }
    }
    public Capacitor C2br
    {
      get { return _c2br; }
      set
      {
        _c2br = value;
        _c2br.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol, StandardValueOptions.Closest);
      }
    }
    public Capacitor C3br
    {
      get { return _c3br; }
      set
      {
        _c3br = value;
        _c3br.Capacitance = StandardElementValue.FindStandardValueGeneric(value.Capacitance, _capacitorTol, StandardValueOptions.Closest);
      }
    }

    /// <summary>
    /// Resistor setters snap the stored value to the closest value of the resistor series; none of
    /// them clears or recomputes the other elements.
    /// </summary>
    public Resistor R1br
    {
      get { return _r1br; }
      set
      {
        _r1br = value;
        _r1br.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest);
      }
    }
    public Resistor R2br
    {
      get { return _r2br; }
      set
      {
        _r2br = value;
        _r2br.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest);
      }
    }
    public Resistor R3br
    {
      get { return _r3br; }
      set
      {
        _r3br = value;
        _r3br.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest);
      }
    }
    public Resistor R4br
    {
      get { return _r4br; }
      set
      {
        _r4br = value;
        _r4br.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest);
      }
    }
    public Resistor R5br
    {
      get { return _r5br; }
      set
      {
        _r5br = value;
        _r5br.Resistance = StandardElementValue.FindStandardValueGeneric(value.Resistance, _resistorTol, StandardValueOptions.Closest);
      }
    }

    #endregion ===============================================
    #region Properties  Parameters Used for Filter Design

    /// <summary>
    /// Setting the calculation type re-reads fr and Qr from the transform and clears R1 to R5, so
    /// the resistors must be recalculated afterwards; the capacitors are kept.
    /// </summary>
    public CalculationType CalcType
    {
      get { return _calcType; }
      set
      {
        _calcType = value;
        SetCalculationParameters();
      }
    }//end prop calcType

    /// <summary>
    /// Qr, Ao, Ar and fr are plain stores: changing them reruns nothing, and Ar and Ao are
    /// overwritten by the next SetCalculationParameters call.
    /// </summary>
    public double Qr
    {
      get { return _Qr; }
      set { _Qr = value; }
    }//end prop Qr

    public double Ao
    {
      get { return _Ao; }
      set { _Ao = value; }
    }//end prop Ao
    public double Ar
    {
      get { return _Ar; }
      set { _Ar = value; }
    }//end prop Ar

    public double fr
    {
      get { return _fr; }
      set { _fr = value; }
    }

    #endregion ===============================================
    #region Methods  Calculation of Circuit Elements

    /// <summary>
    /// C1 takes, in order of preference, C2's value unchanged, the capacitor that pairs with R1 at
    /// fr, half of C3, or a seed value for the centre frequency; every branch except the first
    /// snaps to the series. Example: fr = 1000 Hz and R1 = 10 kΩ give 1/(2π·1000·10000) ≈ 15.9 nF
    /// before snapping.
    /// </summary>
    public Capacitor CalculateCapacitorC1br(double centerFrequency)
    {
      if (_c2br != null)
      {
        return _c1br = new Capacitor("C1", _c2br.Capacitance);
      }
      else if (_r1br != null)
      {
        return _c1br = new Capacitor("C1", StandardElementValue.FindStandardValueGeneric(1.0 / (2.0 * Math.PI * _fr * _r1br.Resistance), _capacitorTol, StandardValueOptions.Closest));
      }
      else if (_c3br != null)
      {
        return _c1br = new Capacitor("C1", StandardElementValue.FindStandardValueGeneric(_c3br.Capacitance / 2.0, _capacitorTol, StandardValueOptions.Closest));
      }
      else
      {
        return _c1br = new Capacitor("C1", StandardElementValue.FindStandardValueGeneric(SeedCapacitance.GetSeedCapacitance(centerFrequency), _capacitorTol, StandardValueOptions.Closest));
      }
    }//end function CalculateCapacitorC1br

    /// <summary>
    /// This mirrors C1br with R2 in place of R1, so once the first of C1 and C2 is sized, the other
    /// simply copies it.
    /// </summary>
    public Capacitor CalculateCapacitorC2br(double centerFrequency)
    {
      if (_c1br != null)
      {
        return _c2br = new Capacitor("C2", _c1br.Capacitance);
      }
      else if (_r2br != null)
      {
        return _c2br = new Capacitor("C2", StandardElementValue.FindStandardValueGeneric(1.0 / (2.0 * Math.PI * _fr * _r2br.Resistance), _capacitorTol, StandardValueOptions.Closest));
      }
      else if (_c3br != null)
      {
        return _c2br = new Capacitor("C2", StandardElementValue.FindStandardValueGeneric(_c3br.Capacitance / 2.0, _capacitorTol, StandardValueOptions.Closest));
      }
      else
      {
        return _c2br = new Capacitor("C2", StandardElementValue.FindStandardValueGeneric(SeedCapacitance.GetSeedCapacitance(centerFrequency), _capacitorTol, StandardValueOptions.Closest));
      }
    }//end function CalculateCapacitorC2br
    /// <summary>
    /// C3 is twice C1 in every branch: C1 doubled without snapping, 1/(π·fr·R1) (twice the R1
    /// formula used for C1), or twice the seed. With fr = 1000 Hz and R1 = 10 kΩ that is about 31.8
    /// nF.
    /// </summary>
    public Capacitor CalculateCapacitorC3br(double centerFrequency)
    {
      if (_c1br != null)
      {
        return _c3br = new Capacitor("C3", 2.0 * _c1br.Capacitance);
      }
      else if (_r1br != null)
      {
        return _c3br = new Capacitor("C3", StandardElementValue.FindStandardValueGeneric(1.0 / (Math.PI * _fr * _r1br.Resistance), _capacitorTol, StandardValueOptions.Closest));
      }
      else
      {
        return _c3br = new Capacitor("C3", StandardElementValue.FindStandardValueGeneric(2.0 * SeedCapacitance.GetSeedCapacitance(centerFrequency), _capacitorTol, StandardValueOptions.Closest));
      }
    }//end function CalculateCapacitorC3br

    /// <summary>
    /// R1 follows R3 (halved in CalculateResistorR3br, doubled here), then R2, else 1/(2π·fr·C1);
    /// the last branch requires C1 to be set first.
    /// </summary>
    public Resistor CalculateResistorR1br()
    {
      if (_r3br != null)
      {
        return _r1br = new Resistor("R1", StandardElementValue.FindStandardValueGeneric(_r3br.Resistance * 2.0, _resistorTol, StandardValueOptions.Closest));
      }
      else if (_r2br != null)
      {
        return _r1br = new Resistor("R1", _r2br.Resistance);
      }
      else
      {
        // Example: fr = 1000 Hz and C1 = 10 nF give 1/(2π·1000·1e-8) ≈ 15.9 kΩ before snapping; a
        // null C1 here throws NullReferenceException.
        return _r1br = new Resistor("R1", StandardElementValue.FindStandardValueGeneric(1.0 / (2.0 * Math.PI * _fr * _c1br.Capacitance), _resistorTol, StandardValueOptions.Closest));
      }
    }//end function CalculateResistorR1br

    /// <summary>
    /// R2 always equals R1, and R1 is computed first when it is missing; with neither R3 nor R2
    /// set, that path needs C1.
    /// </summary>
    public Resistor CalculateResistorR2br()
    {
      if (_r1br == null)
      {
        _r1br = CalculateResistorR1br();
      }
      return _r2br = new Resistor("R2", _r1br.Resistance);
    }//end function CalculateResistorR2br
    /// <summary>
    /// R3 is half of R1, snapped; together with the doubling in CalculateResistorR1br this keeps R1
    /// ≈ 2·R3 whichever one is computed first.
    /// </summary>
    public Resistor CalculateResistorR3br()
    {
      if (_r1br == null)
      {
        _r1br = CalculateResistorR1br();
      }
      return _r3br = new Resistor("R3", StandardElementValue.FindStandardValueGeneric(_r1br.Resistance / 2.0, _resistorTol, StandardValueOptions.Closest));
    }//end function CalculateResistorR3br
    /// <summary>
    /// R4 sets the gain with R5 as R4 = R5/(Ao - 1): with Ao = 1.5 and the default R5 of 1000 Ω it
    /// gives 2000 Ω before snapping.
    /// </summary>
    public Resistor CalculateResistorR4br()
    {
      if (_r5br == null)
      {
        _r5br = CalculateResistorR5br();
      }
      return _r4br = new Resistor("R4", StandardElementValue.FindStandardValueGeneric(_r5br.Resistance / (_Ao - 1.0), _resistorTol, StandardValueOptions.Closest));
    }//end function CalculateResistorR4br
    /// <summary>
    /// R5 is derived from an existing R4 as R4·(Ar - 1); otherwise it is fixed at 1000 Ω. When Ar
    /// equals 1 exactly, it returns null without touching _r5br.
    /// </summary>
    public Resistor CalculateResistorR5br()
    {
      if (_Ar == 1.0)
      {
        return null;
      }
      else if (_r4br != null)
      {
        return _r5br = new Resistor("R5", StandardElementValue.FindStandardValueGeneric(_r4br.Resistance * (_Ar - 1.0), _resistorTol, StandardValueOptions.Closest));
      }
      else
      {
        return _r5br = new Resistor("R5", 1000.0);//arbitrary value
      }
    }//end function CalculateResistorR5br
    #endregion ===============================================

    /// <summary>
    /// The stage response is H(s) = Ao·(s² + ω0²)/(s² + s·(4 - 2Ao)·ω0 + ω0²) with ω0 = 1/(R1·C1),
    /// which is a notch at ω0. While Ao equals Ar = 2 - 1/(2Qr), the middle coefficient 4 - 2Ao
    /// reduces to 1/Qr; for example Qr = 2 gives Ar = 1.75 and 4 - 3.5 = 0.5. Frequency only picks
    /// the sample count.
    /// </summary>
    public override IDictionary<double, Complex> CalculateTransferFunction(double Gain, double Frequency)
    {
      Dictionary<double, Complex> data = new Dictionary<double, Complex>();
      // The first sample is at StartFrequency and every later one is at 10^(1 +
      // k·SampleResolution) for k from 0, giving endpoint + 1 samples in all. StartFrequency must
      // not equal any later sample, because Dictionary.Add throws on a duplicate key.
      double freq = Settings.Default.StartFrequency;
      int i = 0;
      int endpoint = Frequency < Settings.Default.ThresholdFrequency ? Settings.Default.NumSamplesBelowThresholdFrequency : Settings.Default.NumSamplesAboveThresholdFrequency;
      do
      {
        // jw is s = j·2π·f in rad/s, the same unit as ω0 = 1/(R1·C1).
        Complex jw = 2.0 * Math.PI * Complex.I * freq;
        data.Add(freq,
          _Ao *
          (Complex.Pow(jw, 2.0) + Math.Pow(1.0 / (R1br.Resistance * C1br.Capacitance), 2.0)) /
          (Complex.Pow(jw, 2.0) + jw * (4.0 - 2.0 * _Ao) / (C1br.Capacitance * R1br.Resistance) + 1.0 / Math.Pow((C1br.Capacitance * R1br.Resistance), 2.0))
        );
        freq = Math.Pow(10.0, 1.0 + i * Settings.Default.SampleResolution);
        ++i;
      }
      while (i <= endpoint);
      return data;
    }

    /// <summary>
    /// Returns the group delay as the derivative in w of the denominator's phase atan(fo·w/(fs² -
    /// w²)); the numerator is real, so only the denominator adds delay. Sampling matches
    /// CalculateTransferFunction.
    /// </summary>
    public override IDictionary<double, double> CalculateGroupDelay(double Gain, double Frequency)
    {
      Dictionary<double, double> data = new Dictionary<double, double>();
      double freq = Settings.Default.StartFrequency;
      int i = 0;
      int endpoint = Frequency < Settings.Default.ThresholdFrequency ? Settings.Default.NumSamplesBelowThresholdFrequency : Settings.Default.NumSamplesAboveThresholdFrequency;
      do
      {
        double w = 2.0 * Math.PI * freq;
        // The value named fo here is the damping coefficient 2·(2 - Ao)/(R1·C1) of the transfer
        // function.
        double fo = 2.0 * (2.0 - _Ao) / (R1br.Resistance * C1br.Capacitance);
        double fs = 1.0 / (R1br.Resistance * C1br.Capacitance);
        // With d = fs² - w², this is (2·fo·w²/d² + fo/d)/(1 + fo²·w²/d²); at w = fs exactly, d is
        // zero and the double arithmetic yields a non-finite value instead of an exception.
        double grp = (2.0 * fo * w * w / Math.Pow(fs * fs - w * w, 2.0) + fo / (fs * fs - w * w)) / (1.0 + fo * fo * w * w / Math.Pow(fs * fs - w * w, 2.0));
        data.Add(freq, grp * 1e6);//to microseconds
        freq = Math.Pow(10.0, 1.0 + i * Settings.Default.SampleResolution);
        ++i;
      }
      while (i <= endpoint);
      return data;
    }

    #region Private Methods
    /// <summary>
    /// populates the filter properties used during design production
    /// </summary>
    private void SetCalculationParameters()
    {
      // This does nothing while no transform exists. Otherwise it chooses the transform frequency
      // for the calculation type: fr for Real, fra for Complex, frb for ComplexConj; Qr is read
      // the same way in each branch.
      if (_BandstopTransform != null)
      {
        if (_calcType == CalculationType.Real)
        {
          _fr = _BandstopTransform.fr;
          _Qr = _BandstopTransform.Qr;
        }
        else if (_calcType == CalculationType.Complex)
        {
          _fr = _BandstopTransform.fra;
          _Qr = _BandstopTransform.Qr;
        }
        else if (_calcType == CalculationType.ComplexConj)
        {
          _fr = _BandstopTransform.frb;
          _Qr = _BandstopTransform.Qr;
        }
        // Ar = 2 - 1/(2Qr) is the gain that gives this Q: Qr = 2 gives 1.75, while Qr = 0.5 or
        // lower gives an Ar of 1 or less and the exception below.
        _Ar = 2.0 - 1.0 / (2.0 * _Qr);
        _Ao = _Ar;
        if (_Ar <= 1.0)
        {
          throw new GainBandwidthTooHighException();
        }
        // Resistors are cleared so the next Calculate calls rebuild them from the new fr and Ar;
        // capacitors are kept, so C1 and C2 still set R1 through fr.
        _r5br = null;
        _r1br = _r2br = _r3br = _r4br = null;
      }
    }
    #endregion
  }//end class
}//end namespace
