/*
 * Holds a fixed coefficient table for filter orders 1 to 10 and returns one row per call. Each row
 * has eight values in the column order named by title: order, pole-pair number, real and imaginary
 * pole parts, the stage's cut-off ratio, its Q, then α and β. Orders 1 and 2 have a single row;
 * higher orders keep one row per stage in a jagged array. Odd orders list a real pole, with zero
 * imaginary part and zero Q, as their first row.
 */
using FilterPro.Common.Mathematics;

namespace FilterPro.BusinessLayer.FilterResponses.LinearPhase
{
    public static class LinearPhase_005Coefficients
    {
        #region Fields

        /// <summary>
        /// Column captions for a row, in the same positions as the row values; the inline notes
        /// give each column's meaning.
        /// </summary>
        static readonly string[] title =
        {
            "n",     // Filter Order
            "i",     // pole pair number
            "a_i",   // real part of poles
            "b_i",   // imaginary part of poles
            "k_i=fc_i/fc", // cut-off ratio of this stage to total
            "Q_i",   //  Q of this stage 
            "α_i",
            "β_i"
        };

        /// <summary>
        /// Order 1 is a single real pole, so there is one flat row instead of a jagged array.
        /// </summary>
        static readonly double[] n1 =
        {
          1.0D,
          1.0D, 1.0D,     0.0D,
          1.0D,    0.0D,
          1.0D,    0.0D
        };

        /// <summary>
        /// Order 2 also has one flat row, a single complex pole pair.
        /// </summary>
        static readonly double[] n2 =
        {
          2.0D,
          1.0D, 1.3783D,  0.6832D,
          1.210D,  0.6,
          1.0087D,   0.668D
        };

        /// <summary>
        /// From order 3 up, the outer index is stage − 1 and the row count is ceiling(order / 2),
        /// e.g. 2 rows for orders 3 and 4.
        /// </summary>
        static readonly double[][] n3 =
        {
            new double[]{ 3.0D,
                          1.0D, 0.9561D,    0.0D,
                          1.0460D,  0.0D,
                          1.0459D,  0.0D },
            new double[]{ 3.0D,
                          2.0D, 0.9087D, 0.5320D,
                          1.3710D,  0.8,
                          0.8541D, 1.0725D },
        };

        static readonly double[][] n4 =
        {
            new double[]{ 4.0D,
                          1.0D, 1.6688D, 0.8648D,
                          1.0750D, 0.56,
                          0.9648D, 0.4748D },
            new double[]{ 4.0D,
                          2.0D, 0.5918D, 0.3973D,
                          1.5860D, 1.07D,
                          0.7448D, 1.4008D },
        };
        
        /// <summary>
        /// Odd orders place the real pole in stage 1; the remaining stages are complex pairs.
        /// </summary>
        static readonly double[][] n5 =
        {
            new double[] {5.0D,
                           1.0D, 1.0604D,    0.0D,
                           0.943D,    0.0D,
                           0.943D,    0.0D },
            new double[] {5.0D,
                           2.0D, 1.1448D, 0.6421D,
                           1.248D,   0.7D,
                           0.8915D, 0.8733D },
            new double[] {5.0D,
                           3.0D, 0.3992D, 0.2966D,
                           1.836D,  1.36D,
                           0.6731D, 1.7085D },
        };

        static readonly double[][] n6 =
        {
            new double[] {6.0D,
                          1.0D, 1.8515D, 1.0397D,
                          0.981D,  0.55D,
                          0.8904D, 0.4111D },
            new double[] {6.0D,
                          2.0D, 0.7619D, 0.4627D,
                          1.470D,  0.89D,
                          0.8233D, 1.2179D },
            new double[] {6.0D,
                          3.0D, 0.2860D, 0.2324D,
                          2.074D,  1.69D,
                          0.6152D,  1.981D },
        };
        
        static readonly double[][] n7 =
        {
            new double[] {7.0D,
                          1.0D, 1.1608D,    0.0D,
                          0.862D,    0.0D,
                          0.8615D,    0.0D },
            new double[] {7.0D,
                          2.0D, 1.2796D, 0.7594D,
                          1.148D,  0.68D,
                          0.8425D,  0.7791D },
            new double[] {7.0D,
                          3.0D, 0.5225D, 0.3389D,
                          1.718D,  1.11D,
                          0.7708D,  1.5351D },
            new double[] {7.0D,
                          4.0D, 0.2133D, 0.1862D,
                          2.317D,  2.02D,
                          0.5727D,  2.2456D },
        };
        
        static readonly double[][] n8 =
        {
            new double[] {8.0D,
                          1.0D, 2.0252D, 1.2356D,
                          0.900D,  0.55D,
                          0.8195D, 0.3711D },
            new double[] {8.0D,
                          2.0D, 0.8569D, 0.5403D,
                          1.360D,  0.86D,
                          0.7930D, 1.1054D },
            new double[] {8.0D,
                          3.0D, 0.3788D, 0.2626D,
                          1.952D,  1.35D,
                          0.7213D, 1.8134D },
            new double[] {8.0D,
                          4.0D, 0.1665D, 0.1559D,
                          2.533D,  2.37D,
                          0.5341D, 2.4761D },
        };
        
        static readonly double[][] n9 =
        {
            new double[] {9.0D,
                          1.0D, 1.2598D,    0.0D,
                          0.794D,    0.0D,
                          0.7938D,    0.0D },
            new double[] {9.0D,
                          2.0D, 1.3969D, 0.8894D,
                          1.060D,  0.68D,
                          0.7853D, 0.7125D },
            new double[] {9.0D,
                          3.0D, 0.5887D, 0.3896D,
                          1.602D,  1.06D,
                          0.7555D, 1.4127D },
            new double[] {9.0D,
                          4.0D, 0.2843D, 0.2076D,
                          2.195D,  1.60D,
                          0.6849D, 2.0854D },
            new double[] {9.0D,
                          5.0D, 0.1328D, 0.1313D,
                          2.760D,  2.73D,
                          0.5060D, 2.7133D },
        };
        
        static readonly double[][] n10 =
        {
            new double[] {10.0D,
                          1.0D, 2.1915D, 1.4433D,
                          0.832D,  0.55D,
                          0.7592D, 0.3413D },
            new double[] {10.0D,
                          2.0D, 0.9352D, 0.6262D,
                          1.264D,  0.85D,
                          0.7467D, 1.0195D },
            new double[] {10.0D,
                          3.0D, 0.4278D, 0.2988D,
                          1.829D,  1.28D,
                          0.7159D, 1.6836D },
            new double[] {10.0D,
                          4.0D, 0.2232D, 0.1724D,
                          2.408D,  1.86D,
                          0.6475D, 2.3198D },
            new double[] {10.0D,
                          5.0D, 0.1097D, 0.1148D,
                          2.952D,  3.09D,
                          0.4777D, 2.9128D },
        };

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns Linear Phase Coefficients for the requested order and stage
        /// </summary>
        /// <param name="order">The total of all poles (i.e. degree of the approximating polynomial</param>
        /// <param name="stage">The stage where 1 ≤ to stage ≤ ceiling(order / 2).</param>
        /// <returns> double[]
        ///  double[0] = order total poles
        ///  double[1] = stage
        ///  and real and imaginary pole img and imaginary pole img_bar
        /// </returns>
        public static double[] GetCoefficientsByOrderAndStage(int order, int stage)
        {
            // The placeholder pair is replaced in every case, so it is never returned; an
            // unsupported order gives null instead.
            double[] returnValue = new double[] { -1.0d, -1.0d };
            switch (order)
            {
                // Orders 1 and 2 ignore stage and return their single row for any value.
                case 1:
                    returnValue = n1;
                    break;
                case 2:
                    returnValue = n2;
                    break;
                case 3:
                    // stage must run from 1 to the order's row count; 0 or a larger value makes
                    // the array access throw IndexOutOfRangeException. Example: order 5, stage 2
                    // returns n5[1], the row starting 5, 2, 1.1448.
                    returnValue = n3[stage - 1];
                    break;
                case 4:
                    returnValue = n4[stage - 1];
                    break;
                case 5:
                    returnValue = n5[stage - 1];
                    break;
                case 6:
                    returnValue = n6[stage - 1];
                    break;
                case 7:
                    returnValue = n7[stage - 1];
                    break;
                case 8:
                    returnValue = n8[stage - 1];
                    break;
                case 9:
                    returnValue = n9[stage - 1];
                    break;
                case 10:
                    returnValue = n10[stage - 1];
                    break;
                // Orders outside 1 to 10, including 0 and negatives, return null, so callers must
                // check before indexing.
                default:
                    returnValue = null;
                    break;
            }
            // The returned array is the table's own static array, not a copy; readonly only stops
            // the field being reassigned, so a caller writing into it alters that row for every
            // later call.
            return returnValue;
        }        
        #endregion
    }
}
