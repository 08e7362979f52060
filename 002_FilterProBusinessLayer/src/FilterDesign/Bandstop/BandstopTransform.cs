/*
 * Converts one lowpass prototype pole into bandstop stage values. Callers set α, β, Qbr and fo
 * through write-only properties, call one transform, then read its results. The real-pole
 * transform sets only fr and Qr; the complex-pole transform sets only fra, frb and Qr.
 */
using System;

namespace FilterPro.BusinessLayer.FilterDesign.Bandstop
{
    /// <summary>
    /// Performs complex plane transformation of a lowpass prototype direct-feedback bandpass stage to bandstop.
    /// </summary>
    public class BandstopTransform : IBandstopTransform
    {
        #region private fields declaration
        private double _α;
        private double _β;
        private double _Qbr;
        private double _fo;
        private double _fr;
        private double _Qr;
        private double _fra;
        private double _frb;
        #endregion
        #region public proeprties declaration
        public double α
        {
            set { _α = value; }
        }
        public double β
        {
            set { _β = value; }
        }
        public double Qbr
        {
            set { _Qbr = value; }
        }
        public double fo
        {
            set { _fo = value; }
        }
        public double fr { get { return _fr; } }
        public double Qr { get { return _Qr; } }
        public double fra { get { return _fra; } }
        public double frb { get { return _frb; } }

        #endregion

        #region public methods
        public void TransformRealPole()
        {
            _Qr = _Qbr * _α;
            _fr = _fo;
        }
        /// <summary>
        /// Splits the pole into two stages placed symmetrically around fo, since fra × frb = fo².
        /// With α = 1, β = 0 and Qbr = 1: a = 1, x = 3, y = √3, z = 0, fc = 0.5 × √4 = 1. So fra =
        /// frb = fo and Qr = 1.
        /// </summary>
        public void TransformComplexPole()
        {
            double D = (Math.Pow(_α, 2) + Math.Pow(_β, 2));
            double a = _α / (_Qbr * D);
            double b = _β / (_Qbr * D);
            double x = Math.Pow(b, 2) - Math.Pow(a, 2) + 4;
            double y = Math.Sqrt((x / 2) + Math.Sqrt(Math.Pow(x, 2) / 4 + Math.Pow(a * b, 2)));
            double z = a * b / y;
            double fc = 0.5 * Math.Sqrt(Math.Pow(a + z, 2) + Math.Pow(b + y, 2));
            _Qr = fc / (a + z);
            _fra = _fo / fc;
            _frb = fc * _fo;

        }
        #endregion
    }
}
