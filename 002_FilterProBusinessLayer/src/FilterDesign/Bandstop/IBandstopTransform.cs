/*
 * Contract for a bandstop pole transform: set α, β, Qbr and fo, call a transform, then read the
 * results.
 */
namespace FilterPro.BusinessLayer.FilterDesign.Bandstop
{
    public interface IBandstopTransform
    {
        double α { set; }
        double β { set; }
        double Qbr { set; }
        double fo { set; }
        double fr { get; }
        double Qr { get; }
        double fra { get; }
        double frb { get; }

        void TransformRealPole();
        void TransformComplexPole();
    }
}
