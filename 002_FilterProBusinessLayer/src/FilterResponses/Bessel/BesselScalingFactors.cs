/*
 * Returns a per-order scaling factor for Bessel responses from a fixed table indexed directly by
 * pole count.
 */
using FilterPro.Common.Enumerations;

namespace FilterPro.BusinessLayer.FilterResponses.Bessel
{
   public static class BesselScalingFactors
   {
      /// <summary>
      /// Entry 0 fills the slot for order 0 so that the index equals the order; the rest cover
      /// orders 1 to 10.
      /// </summary>
      private static readonly double[] Ω = 
                                       { 
                                          0.0
                                        , 1.0               // 1 pole filter
                                        , 1.36165412871613  // 2 pole filter
                                        , 1.75567236868121  // 3 pole filter
                                        , 2.11391767490422  // 4 pole filter
                                        , 2.42741070215263  // 5 pole filter
                                        , 2.70339506120292  // 6 pole filter
                                        , 2.95172214703872  // 7 pole filter
                                        , 3.17961723751065  // 8 pole filter
                                        , 3.39169313891166  // 9 pole filter
                                        , 3.59098059456916  // 10 pole filter
                                       };

      /// <summary>
      /// Order 0 returns 0.0, and an order above 10 or below 0 throws IndexOutOfRangeException.
      /// </summary>
      public static double GetScalingFactorByOrder(int order)
      {
         return Ω[order];
      }
   }
}
