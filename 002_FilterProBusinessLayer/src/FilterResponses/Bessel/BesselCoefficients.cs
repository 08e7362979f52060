/*
 * Holds Bessel stage coefficients for filter orders 1 to 10 as fixed eight-column rows whose
 * columns are named in title, and returns one row for a given order and stage. Orders 1 and 2 have
 * a single row each. Higher orders keep one row per stage in a jagged array indexed by stage - 1.
 */
#region using...
#endregion
namespace FilterPro.BusinessLayer.FilterResponses.Bessel
{
  public static class BesselCoefficients
  {
    /// <summary>
    /// Column labels for every row: order n, stage i, then a_i, b_i, k_i, Q_i, α_i and β_i;
    /// GetCoefficientsByOrderAndStage does not read this array.
    /// </summary>
    private static readonly string[] title = new string[]{
       "n","i","a_i","b_i","k_i=fc_i/fc","Q_i","α_i","β_i"    
      };
    #region The 10 coefficient groups
    /// <summary>
    /// Rows with b_i and β_i both zero describe a single-pole stage, which is how odd orders mark
    /// their extra stage, as in stage 1 of orders 3, 5, 7 and 9.
    /// </summary>
    private static readonly double[] n1 = new double[] {
       1.0000, 1.0000, 1.0000, 0.0000, 1.0000, 0.0000, 1.0000, 0.0000 
      };
    private static readonly double[] n2 = new double[] {
        2.0000, 1.0000, 1.3599, 0.6165, 1.2740, 0.5800 , 1.1030, 0.6368 
    };
    /// <summary>
    /// An odd order n holds (n + 1)/2 rows and an even order n holds n/2, so order 7 has stages 1
    /// to 4.
    /// </summary>
    private static readonly double[][] n3 = new double[2][] {
      new double[] { 3.0000, 1.0000, 0.7536, 0.0000, 1.3270, 0.0000, 1.3270, 0.0000 },
      new double[] { 3.0000, 2.0000, 0.9964, 0.4741, 1.4520, 0.6900, 1.0509, 1.0025 }};
    private static readonly double[][] n4 = new double[2][] {
      new double[] { 4.0000, 1.0000, 1.3500, 0.4965, 1.4190, 0.5200 , 1.3596, 0.4071 },
      new double[] { 4.0000, 2.0000, 0.7802, 0.3949, 1.5910, 0.8100 , 0.9877, 1.2476 }};
    private static readonly double[][] n5 = new double[3][] { 
      new double[] { 5.0000, 1.0000, 0.6636, 0.0000, 1.5070, 0.0000 , 1.5069, 0.0000 },
      new double[] { 5.0000, 2.0000, 1.1367, 0.4103, 1.5610, 0.5600 , 1.3851, 0.7201 },
      new double[] { 5.0000, 3.0000, 0.6197, 0.3226, 1.7610, 0.9200 , 0.9606, 1.4756 }};
    private static readonly double[][] n6 = new double[3][] { 
      new double[] { 6.0000, 1.0000, 1.2202, 0.3877, 1.6060, 0.5100 , 1.5735, 0.3213 },
      new double[] { 6.0000, 2.0000, 0.9674, 0.3496, 1.6910, 0.6100 , 1.3836, 0.9727 },
      new double[] { 6.0000, 3.0000, 0.5124, 0.2749, 1.9070, 1.0200 , 0.9320, 1.6641 }};
    private static readonly double[][] n7 = new double[4][] {
      new double[] { 7.0000, 1.0000, 0.5934, 0.0000, 1.6850, 0.0000 , 1.6853, 0.0000 },
      new double[] { 7.0000, 2.0000, 1.0938, 0.3391, 1.7170, 0.5300 , 1.6130, 0.5896 },
      new double[] { 7.0000, 3.0000, 0.8299, 0.3007, 1.8230, 0.6600 , 1.3797, 1.1923 },
      new double[] { 7.0000, 4.0000, 0.4330, 0.2378, 2.0510, 1.1300, 0.9104, 1.8375}};
    private static readonly double[][] n8 = new double[4][] {
      new double[] { 8.0000, 1.0000, 1.1079, 0.3143, 1.7840, 0.5100 , 1.7627, 0.2744 },
      new double[] { 8.0000, 2.0000, 0.9724, 0.2961, 1.8380, 0.5600 , 1.6419, 0.8253 },
      new double[] { 8.0000, 3.0000, 0.7180, 0.2605, 1.9590, 0.7100 , 1.3780, 1.3926 },
      new double[] { 8.0000, 4.0000, 0.3716, 0.2075, 2.1950, 1.2300 , 0.8955, 2.0044}};
    private static readonly double[][] n9 = new double[5][] {
      new double[] { 9.0000, 1.0000, 0.5384, 0.0000, 1.8580, 0.0000, 1.8575, 0.0000 },
      new double[] { 9.0000, 2.0000, 1.0238, 0.2831, 1.8790, 0.5200, 1.8081, 0.5126 },
      new double[] { 9.0000, 3.0000, 0.8706, 0.2633, 1.9490, 0.5900, 1.6532, 1.0319 },
      new double[] { 9.0000, 4.0000, 0.6317, 0.2308, 2.0810, 0.7600, 1.3683, 1.5685 },
      new double[] { 9.0000, 5.0000, 0.3256, 0.1852, 2.3240, 1.3200, 0.8788, 2.1509}};
    private static readonly double[][] n10 = new double[5][] {
      new double[] { 10.0000, 1.0000, 1.0184, 0.2634, 1.9490, 0.5000, 1.9335, 0.2423 },
      new double[] { 10.0000, 2.0000, 0.9364, 0.2534, 1.9870, 0.5400, 1.8478, 0.7296 },
      new double[] { 10.0000, 3.0000, 0.7792, 0.2338, 2.0680, 0.6200, 1.6667, 1.2248 },
      new double[] { 10.0000, 4.0000, 0.5584, 0.2045, 2.2110, 0.8100, 1.3650, 1.7395 },
      new double[] { 10.0000, 5.0000, 0.2874, 0.1654, 2.4590, 1.4200 , 0.8688, 2.3003}};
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
      // Orders 1 and 2 return their only row whatever stage is passed. For higher orders, a stage
      // below 1 or above the row count throws IndexOutOfRangeException. Example: order 5, stage 3
      // returns n5[2], the row with a_i = 0.6197.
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
        // Any order outside 1 to 10 returns null, so callers must check the result.
        default: array = null; break;
      }//end switch statement
      // The shared static row itself is returned, not a copy; readonly only fixes the field, so
      // writes to the returned array change every later lookup.
      return array;
    }//end method
  }//end class
}//end namespace
