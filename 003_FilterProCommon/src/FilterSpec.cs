using System;

namespace FilterPro.Common
{
    /// <summary>
    /// Defines a filter specification.
    /// </summary>
    [Serializable]
    public class FilterSpec : ICloneable
    {
        #region Private Members

        /// <summary>
        /// The gain
        /// </summary>
        private double _gain;

        /// <summary>
        /// The number of poles
        /// </summary>
        private int _numberOfPoles;

        /// <summary>
        /// The force poles
        /// </summary>
        private bool _forcePoles;

        /// <summary>
        /// The passband ripple
        /// </summary>
        private double _passbandRipple;

        /// <summary>
        /// The passband frequency
        /// </summary>
        private double _passbandFrequency;

        /// <summary>
        /// The center frequency
        /// </summary>
        private double _centerFrequency;

        /// <summary>
        /// The corner frequency attenuation
        /// </summary>
        private double _cornerFrequencyAttenuation;

        /// <summary>
        /// The stopband attenuation
        /// </summary>
        private double _stopbandAttenuation;

        /// <summary>
        /// The stopband frequency
        /// </summary>
        private double _stopbandFrequency;

        /// <summary>
        /// The cursor frequency
        /// </summary>
        private double _cursorFrequency;

        /// <summary>
        /// The passband bandwidth
        /// </summary>
        private double _passbandBandwidth;

        /// <summary>
        /// The stopband bandwidth
        /// </summary>
        private double _stopbandBandwidth;

        /// <summary>
        /// The phase delay
        /// </summary>
        private double _phaseDelay;

        /// <summary>
        /// The phase shift
        /// </summary>
        private double _phaseShift;

        /// <summary>
        /// The number of stages
        /// </summary>
        private int _numberOfStages;

        /// <summary>
        /// Indicates whether there are an odd number of poles
        /// </summary>
        private bool _isOddNumberedPoles;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gain
        /// </summary>
        public double Gain
        {
            get { return _gain; }
            set { _gain = value; }
        }

        /// <summary>
        /// NumberOfPoles
        /// </summary>
        public int NumberOfPoles
        {
            // No check ties this to IsOddNumberedPoles; callers must keep the two consistent.
            get { return _numberOfPoles; }
            set { _numberOfPoles = value; }
        }

        /// <summary>
        /// ForcePoles
        /// </summary>
        public bool ForcePoles
        {
            get { return _forcePoles; }
            set { _forcePoles = value; }
        }

        /// <summary>
        /// PassbandRipple
        /// </summary>
        public double PassbandRipple
        {
            get { return _passbandRipple; }
            set { _passbandRipple = value; }
        }

        /// <summary>
        /// PassbandFrequency
        /// </summary>
        public double PassbandFrequency
        {
            get { return _passbandFrequency; }
            set { _passbandFrequency = value; }
        }

        /// <summary>
        /// CenterFrequency
        /// </summary>
        public double CenterFrequency
        {
            get { return _centerFrequency; }
            set { _centerFrequency = value; }
        }

        /// <summary>
        /// CornerFrequencyAttenuation
        /// </summary>
        public double CornerFrequencyAttenuation
        {
            get { return _cornerFrequencyAttenuation; }
            set { _cornerFrequencyAttenuation = value; }
        }

        /// <summary>
        /// StopbandAttenuation
        /// </summary>
        public double StopbandAttenuation
        {
            get { return _stopbandAttenuation; }
            set { _stopbandAttenuation = value; }
        }

        /// <summary>
        /// StopbandFrequency
        /// </summary>
        public double StopbandFrequency
        {
            get { return _stopbandFrequency; }
            set { _stopbandFrequency = value; }
        }

        /// <summary>
        /// CursorFrequency
        /// </summary>
        public double CursorFrequency
        {
            get { return _cursorFrequency; }
            set { _cursorFrequency = value; }
        }

        /// <summary>
        /// PassbandBandwidth
        /// </summary>
        public double PassbandBandwidth
        {
            get { return _passbandBandwidth; }
            set { _passbandBandwidth = value; }
        }

        /// <summary>
        /// StopbandBandwidth
        /// </summary>
        public double StopbandBandwidth
        {
            get { return _stopbandBandwidth; }
            set { _stopbandBandwidth = value; }
        }

        /// <summary>
        /// PhaseDelay
        /// </summary>
        public double PhaseDelay
        {
            get { return _phaseDelay; }
            set { _phaseDelay = value; }
        }

        /// <summary>
        /// PhaseShift
        /// </summary>
        public double PhaseShift
        {
            get { return _phaseShift; }
            set { _phaseShift = value; }
        }

        /// <summary>
        /// NumberOfStages
        /// </summary>
        public int NumberOfStages
        {
            get { return _numberOfStages; }
            set { _numberOfStages = value; }
        }

        /// <summary>
        /// IsOddNumberedPoles
        /// </summary>
        public bool IsOddNumberedPoles
        {
            get { return _isOddNumberedPoles; }
            set { _isOddNumberedPoles = value; }
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterSpec"/> class.
        /// </summary>
        public FilterSpec()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterSpec"/> class.
        /// </summary>
        /// <param name="gain">The gain.</param>
        /// <param name="numberOfPoles">The number of poles.</param>
        /// <param name="forcePoles">if set to <c>true</c> [force poles].</param>
        /// <param name="passbandRipple">The passband ripple.</param>
        /// <param name="passbandFrequency">The passband frequency.</param>
        /// <param name="centerFrequency">The center frequency.</param>
        /// <param name="cornerFrequencyAttenuation">The corner frequency attenuation.</param>
        /// <param name="stopbandAttenuation">The stopband attenuation.</param>
        /// <param name="stopbandFrequency">The stopband frequency.</param>
        /// <param name="cursorFrequency">The cursor frequency.</param>
        /// <param name="passbandBandwidth">The passband bandwidth.</param>
        /// <param name="stopbandBandwidth">The stopband bandwidth.</param>
        /// <param name="phaseDelay">The phase delay.</param>
        /// <param name="phaseShift">The phase shift.</param>
        public FilterSpec(double gain, int numberOfPoles, bool forcePoles, double passbandRipple,
            double passbandFrequency, double centerFrequency, double cornerFrequencyAttenuation,
            double stopbandAttenuation, double stopbandFrequency, double cursorFrequency,
            double passbandBandwidth, double stopbandBandwidth, double phaseDelay, double phaseShift)
        {
            // The constructor does not set NumberOfStages or IsOddNumberedPoles; they stay 0 and
            // false until assigned, and nothing here derives them from numberOfPoles.
            _gain = gain;
            _numberOfPoles = numberOfPoles;
            _forcePoles = forcePoles;
            _passbandRipple = passbandRipple;
            _passbandFrequency = passbandFrequency;
            _centerFrequency = centerFrequency;
            _cornerFrequencyAttenuation = cornerFrequencyAttenuation;
            _stopbandAttenuation = stopbandAttenuation;
            _stopbandFrequency = stopbandFrequency;
            _cursorFrequency = cursorFrequency;
            _passbandBandwidth = passbandBandwidth;
            _stopbandBandwidth = stopbandBandwidth;
            _phaseDelay = phaseDelay;
            _phaseShift = phaseShift;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a new FilterSpec instance and copies all of the property values
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every field is a value type, so this shallow copy is fully independent of the
            // original.
            return this.MemberwiseClone();
        }

        #endregion

    }
}
