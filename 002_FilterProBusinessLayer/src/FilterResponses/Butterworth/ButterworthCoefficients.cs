/*
 * Supplies the Butterworth counterpart of the Bessel lookup: fixed eight-column coefficient rows
 * for orders 1 to 10, one row per stage, selected by order and stage with the same indexing rules.
 */
#region using...
#endregion
namespace FilterPro.BusinessLayer.FilterResponses.Butterworth
{
  public static class ButterworthCoefficients
  {
    /// <summary>
    /// Labels the eight columns shared by every row; the lookup below never reads it.
    /// </summary>
    private static readonly string[] title = new string[]{
       "n","i","a_i","b_i","k_i=fc_i/fc","Q_i","α_i","β_i"    
      };
    #region The 10 coefficient groups
    /// <summary>
    /// In this table k_i is 1 in every row, so by the title label each stage's fc_i equals fc.
    /// Two-pole rows all have b_i = 1, and single-pole rows have b_i = 0 and β_i = 0.
    /// </summary>
    private static readonly double[] n1 = new double[]{
       1.0, 1.0, 1.0000, 0.0000, 1.0, 0.00 , 1.0000, 0.0000
      };
    private static readonly double[] n2 = new double[] { 
      2.0 , 1.0 , 1.4142, 1.0000, 1.0000, 0.71 , 0.7071, 0.7071
    };
    /// <summary>
    /// Stage i of order n sits at index i - 1, and odd orders put their single-pole stage first, as
    /// in n3[0].
    /// </summary>
    private static readonly double[][] n3 = new double[2][] {
      new double[] { 3.0 , 1.0 , 1.0000, 0.0000 , 1.0000, 0.00 , 1.0000, 0.0000 },
      new double[] { 3.0 , 2.0 , 1.0000, 1.0000 , 1.0000, 1.00 , 0.5000, 0.8660 }};
    private static readonly double[][] n4 = new double[2][] {
      new double[] { 4.0 , 1.0 , 1.8478, 1.0000 , 1.0000 , 0.54 , 0.9239, 0.3827 },
      new double[] { 4.0 , 2.0 , 0.7653, 1.0000 , 1.0000 , 1.31 , 0.3827, 0.9239 }};
    private static readonly double[][] n5 = new double[3][] {
      new double[] { 5.0 , 1.0 , 1.0000, 0.0000 , 1.0000, 0.0000 , 1.0000, 0.0000 },
      new double[] { 5.0 , 2.0 , 1.6180, 1.0000 , 1.0000, 0.62 , 0.8090, 0.5878 },
      new double[] { 5.0 , 3.0 , 0.6179, 1.0000 , 1.0000, 1.62 , 0.3090, 0.9511 }};
    private static readonly double[][] n6 = new double[3][] {
      new double[] { 6.0 , 1.0 , 1.9318, 1.0000 , 1.0000 , 0.52 , 0.9659, 0.2588 },
      new double[] { 6.0 , 2.0 , 1.4142, 1.0000 , 1.0000 , 0.71 , 0.7071, 0.7071 },
      new double[] { 6.0 , 3.0 , 0.5177, 1.0000 , 1.0000 , 1.93 , 0.2589, 0.9659 }};
    private static readonly double[][] n7 = new double[4][] {
      new double[] { 7.0 , 1.0 , 1.0000, 0.0000 , 1.0000 , 0.0000 , 1.0000, 0.0000 },
      new double[] { 7.0 , 2.0 , 1.8019, 1.0000 , 1.0000 , 0.55 , 0.9010, 0.4339 },
      new double[] { 7.0 , 3.0 , 1.2470, 1.0000 , 1.0000 , 0.80 , 0.6235, 0.7818 },
      new double[] { 7.0 , 4.0 , 0.4450, 1.0000 , 1.0000 , 2.25 , 0.2225, 0.9749}};
    private static readonly double[][] n8 = new double[4][] {
      new double[] { 8.0 , 1.0 , 1.9615, 1.0000 , 1.0000 , 0.51 , 0.9808, 0.1951 },
      new double[] { 8.0 , 2.0 , 1.6629, 1.0000 , 1.0000 , 0.60 , 0.8315, 0.5556 },
      new double[] { 8.0 , 3.0 , 1.1111, 1.0000 , 1.0000 , 0.90 , 0.5556, 0.8315 },
      new double[] { 8.0 , 4.0 , 0.3902, 1.0000 , 1.0000 , 2.56 , 0.1951, 0.9808}};
    private static readonly double[][] n9 = new double[5][] {
      new double[] { 9.0 , 1.0 , 1.0000, 0.0000 , 1.0000, 0.0000, 1.0000, 0.0000 },
      new double[] { 9.0 , 2.0 , 1.8794, 1.0000 , 1.0000, 0.53 , 0.9397, 0.3420 },
      new double[] { 9.0 , 3.0 , 1.5321, 1.0000 , 1.0000, 0.65 , 0.7660, 0.6428 },
      new double[] { 9.0 , 4.0 , 1.0000, 1.0000 , 1.0000, 1.00 , 0.5000, 0.8660 },
      new double[] { 9.0 , 5.0 , 0.3474, 1.0000 , 1.0000, 2.88 , 0.1737, 0.9848}};
    private static readonly double[][] n10 = new double[5][] {
      new double[] { 10.0 , 1.0 , 1.9754, 1.0000 , 1.0000 , 0.51 , 0.9877, 0.1564 },
      new double[] { 10.0 , 2.0 , 1.7820, 1.0000 , 1.0000 , 0.56 , 0.8910, 0.4540 },
      new double[] { 10.0 , 3.0 , 1.4142, 1.0000 , 1.0000 , 0.71 , 0.7071, 0.7071 },
      new double[] { 10.0 , 4.0 , 0.9080, 1.0000 , 1.0000 , 1.10 , 0.4540, 0.8910 },
      new double[] { 10.0 , 5.0 , 0.3128, 1.0000 , 1.0000 , 3.20 , 0.1564, 0.9877}};
    #endregion
    /// <summary>
    /// Used to retrieve Sallen-Key stage coefficients
    /// </summary>
    /// <param name="order">The filter order (i.e., total number of poles)</param>
    /// <param name="stage">The particular Sallen-Key stage, starting with 1</param>
    /// <returns></returns>
    public static double[] GetCoefficientsByOrderAndStage(int order, int stage)
    {
      double[] array = new double[] { -1, -1 };
      // Selection matches the Bessel lookup: the stage is ignored for orders 1 and 2 and indexes
      // the jagged arrays otherwise. For example, order 4, stage 2 yields n4[1] with a_i = 0.7653,
      // and a stage outside the row range throws IndexOutOfRangeException.
      switch (order)
      {
        case 1: array = n1; break;
        case 2: array = n2; break;
        case 3: array = n3[stage - 1]; break;
        case 4: array = n4[stage - 1]; break;
        case 5: array = n5[stage - 1]; break;
        case 6: array = n6[stage - 1]; break;
        case 7: array = n7[stage - 1]; break;
        case 8: array = n8[stage - 1]; break;
        case 9: array = n9[stage - 1]; break;
        case 10: array = n10[stage - 1]; break;
        // Orders outside 1 to 10 give null rather than an exception.
        default: array = null; break;
      }//end switch statement
      // The returned array is the stored row, so modifying it alters the table for all later
      // callers.
      return array;
    }//end method
  }//end class
}//end namespace
