/*
 * Turns a lowpass pole (α, plus β for a complex pair) into bandpass stage parameters around centre
 * frequency fo. Callers assign α, β, Qbp, fo and Ao through the setters, call TransformRealPole or
 * TransformComplexPole, then read fr/Qr/Ar or the a/b pair results. Outputs stay zero until the
 * matching transform runs.
 */
using System;

namespace FilterPro.BusinessLayer.FilterDesign.Bandpass
{
    /// <summary>
    /// Provides functions to transform a lowpass to a bandpass filter
    /// </summary>
    public class BandpassTransform : IBandpassTransform
    {
        #region Class members/Fields

        private double _α;
        private double _β;
        private double _Qbp;
        private double _fo;
        private double _Ao;
        private double _fr;
        private double _Qr;
        private double _Ar;
        private double _fra;
        private double _Qra;
        private double _Ara;
        private double _frb;
        private double _Qrb;
        private double _Arb;

        #endregion

        #region Interface Implementations

        public double α
        {
            set { _α = value; }
        }
        public double β
        {
            set { _β = value; }
        }
        public double Qbp
        {
            set { _Qbp = value; }
        }
        public double fo
        {
            set { _fo = value; }
        }
        public double Ao
        {
            get { return _Ao; }
            set { _Ao = value; }
        }

        public double fr { get { return _fr; } }
        public double Qr { get { return _Qr; } }
        public double Ar { get { return _Ar; } }
        public double fra { get { return _fra; } }        
        public double Qra { get { return _Qra; } }
        public double Ara { get { return _Ara; } }        
        public double frb { get { return _frb; } }        
        public double Qrb { get { return _Qrb; } }
        public double Arb { get { return _Arb; } }

        #endregion

        /// <summary>
        /// Transforms a real lowpass pole to a bandpass pole
        /// </summary>        
        public void TransformRealPole()
        {
            // A real pole becomes one stage centred on fo with Qr = Qbp/α; for example, Qbp = 10
            // and α = 0.5 give Qr = 20. Because fr equals fo, the bracket is zero and Ar equals
            // Ao.
            _Qr = _Qbp / _α;
            _fr = _fo;
            _Ar = _Ao * Math.Sqrt(1.0 + Math.Pow(_Qr * (_fo / _fr - _fr / _fo), 2.0));
        }
     
        /// <summary>
        /// Transforms a complex lowpass poles to a bandpass poles
        /// </summary>
        public void TransformComplexPole()
        {
            // A complex pair splits into two stages with equal Q, using a = 2α/Qbp and b = (α² +
            // β²)/Qbp² + 4 to solve for Qra.
            var α2β2 = Math.Pow(_α, 2.0) + Math.Pow(_β, 2.0);
            var a = 2.0 * _α / _Qbp;
            var b = α2β2 / Math.Pow(_Qbp, 2.0) + 4.0;
            var c = Math.Sqrt(Math.Pow(b, 2) - 4.0 * Math.Pow(a, 2.0));
            _Qra = _Qrb = Math.Sqrt((b + c) / (2.0 * Math.Pow(a, 2.0)));
            var ααQbp = _α * _Qra / _Qbp;
            // If α·Qra/Qbp is below 1, Math.Sqrt returns NaN here and it spreads to every pair
            // output.
            var d = ααQbp + Math.Sqrt(Math.Pow(ααQbp, 2.0) - 1.0);
            // The stages sit at fo/d and fo·d, so their centre frequencies are geometrically
            // symmetric about fo: fra·frb = fo².
            _fra = _fo / d;
            _frb = d * _fo;
            // Each stage gain is Ao times sqrt(1 + (Q(fo/f − f/fo))²), the factor by which a stage
            // with that Q and centre is down at fo.
            _Ara = _Ao*Math.Sqrt(1.0 + Math.Pow(_Qra*(_fo/_fra - _fra/_fo), 2.0));
            _Arb = _Ao*Math.Sqrt(1.0 + Math.Pow(_Qrb*(_fo/_frb - _frb/_fo), 2.0));
        }
    }
}
