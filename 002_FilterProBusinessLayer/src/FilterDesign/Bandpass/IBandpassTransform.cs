namespace FilterPro.BusinessLayer.FilterDesign.Bandpass
{
    /// <summary>
    /// Defines the contract for a transformer object performing complex plane transformation of a bandpass stage
    /// </summary>
    public interface IBandpassTransform
    {
        double α { set; }
        double β { set; }
        double Qbp { set; }
        double fo { set; }
        double Ao { get;set; }
        double fr{get;}
        double Qr{get;}
        double Ar{get;}
        double fra { get; }
        double Qra { get; }
        double Ara { get; }
        double frb { get; }
        double Qrb { get; }
        double Arb { get; }

        void TransformRealPole();
        void TransformComplexPole();
    }
}
