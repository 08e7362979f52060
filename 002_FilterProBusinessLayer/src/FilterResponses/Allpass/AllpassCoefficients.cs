/*
 * Holds the allpass coefficient table and returns rows from it. Each order from 1 to 10 has
 * ceiling(order / 2) rows, one per section, and every row holds ten values in the column order
 * that title names. A caller can fetch a row by order and 1-based stage, or take the first row of
 * an order, which is enough when only the columns that repeat across an order's rows are needed.
 * Orders outside 1 to 10 give null.
 */
namespace FilterPro.BusinessLayer.FilterResponses.Allpass
{
    public static class AllpassCoefficients
    {
        /// <summary>
        /// Column names by index for every row: 0 is the order, 1 the stage, 2 and 3 a_i and b_i, 4
        /// the ratio k_i, 5 Q_i, 6 Tgr0_i, 7 Tgd(DC), 8 w_u and 9 TU.
        /// </summary>
        static readonly string[] title = {
                                     "n",
                                         "i", "a_i", "b_i", "k_i=fc_i/fc", "Q_i", "Tgr0_i", "Tgd(DC)", "w_u", "TU"
                                 };

        /// <summary>
        /// Orders 1 and 2 are single flat rows rather than jagged arrays, so they are returned
        /// whole whatever stage is asked for. A row with b_i of 0 and Q_i of 0 appears only as row
        /// 1 of odd orders.
        /// </summary>
        static readonly double[] n1 = { 1, 1, 0.6436, 0.0000, 1.554, 0, 0.2049, 1.92, 0.130, 1.000 };
        static readonly double[] n2 = { 2, 1, 1.6278, 0.8832, 1.064, 0.58, 0.5181, 2.72, 0.412, 1.121 };

        /// <summary>
        /// Columns 0 and 6 to 9 repeat in every row of an order; only the values in columns 1 to 5
        /// change from stage to stage.
        /// </summary>
        static readonly double[][] n3 = new double[][]{
                    new double[]{ 3, 1, 1.1415, 0.0000, 0.876, 0, 0.8437, 3.5, 0.691, 2.419 },
                    new double[]{ 3, 2, 1.5092, 1.0877, 0.959, 0.69, 0.8437, 3.5, 0.691, 2.419 }
        };

        static readonly double[][] n4 = new double[][]{
                    new double[]{ 4, 1, 2.337, 1.4878, 0.82, 0.52, 1.1738, 4.26, 0.906, 3.860 },
                    new double[]{ 4, 2, 1.3506, 1.1837, 0.919, 0.81, 1.1738, 4.26, 0.906, 3.860 }
        };

        static readonly double[][] n5 = new double[][]{
                    new double[]{ 5, 1, 1.2974, 0.0000, 0.771, 0, 1.506, 4.84, 1.120, 5.421 },
                    new double[]{ 5, 2, 2.2224, 1.5685, 0.798, 0.56, 1.506, 4.84, 1.120, 5.421 },
                    new double[]{ 5, 3, 1.2116, 1.2330, 0.901, 0.92, 1.506, 4.84, 1.120, 5.421 }
        };
        static readonly double[][] n6 = new double[][]{
                    new double[]{ 6, 1, 2.6117, 1.7763, 0.75, 0.51, 1.8359, 5.40, 1.304, 7.042 },
                    new double[]{ 6, 2, 2.0706, 1.6015, 0.79, 0.61, 1.8359, 5.40, 1.304, 7.042 },
                    new double[]{ 6, 3, 1.0967, 1.2596, 0.891, 1.02, 1.8359, 5.40, 1.304, 7.042 }
        };
        static readonly double[][] n7 = new double[][]{
                    new double[]{ 7, 1, 1.3735, 0.0000, 0.728, 0, 2.1737, 5.9, 1.487, 8.72 },
                    new double[]{ 7, 2, 2.532, 1.8169, 0.742, 0.53, 2.1737, 5.9, 1.487, 8.72 },
                    new double[]{ 7, 3, 1.9211, 1.6116, 0.788, 0.66, 2.1737, 5.9, 1.487, 8.72 },
                    new double[]{ 7, 4, 1.0023, 1.2743, 0.886, 1.13, 2.1737, 5.9, 1.487, 8.72 }
        };

        static readonly double[][] n8 = new double[][]{
                    new double[]{ 8, 1, 2.7541, 1.942, 0.718, 0.51, 2.5084, 6.34, 1.647, 10.44 },
                    new double[]{ 8, 2, 2.4174, 1.830, 0.739, 0.56, 2.5084, 6.34, 1.647, 10.44 },
                    new double[]{ 8, 3, 1.7850, 1.6101, 0.788, 0.71, 2.5084, 6.34, 1.647, 10.44 },
                    new double[]{ 8, 4, 0.9239, 1.2822, 0.883, 1.23, 2.5084, 6.34, 1.647, 10.44 }
        };

        static readonly double[][] n9 = new double[][]{
                    new double[]{ 9, 1, 1.4186, 0.0000, 0.705, 0, 2.8434, 6.78, 1.794, 12.16 },
                    new double[]{ 9, 2, 2.6979, 1.9659, 0.713, 0.52, 2.8434, 6.78, 1.794, 12.16 },
                    new double[]{ 9, 3, 2.2940, 1.8282, 0.740, 0.59, 2.8434, 6.78, 1.794, 12.16 },
                    new double[]{ 9, 4, 1.6644, 1.6027, 0.790, 0.76, 2.8434, 6.78, 1.794, 12.16 },
                    new double[]{ 9, 5, 0.8579, 1.2862, 0.882, 1.32, 2.8434, 6.78, 1.794, 12.16 }
        };

        /// <summary>
        /// Order 10 is the highest in the table; both lookups return null for any higher order.
        /// </summary>
        static readonly double[][] n10 = new double[][]{
                    new double[]{ 10, 1, 2.8406, 2.0490, 0.699, 0.50, 3.1786, 7.18, 1.900, 13.90 },
                    new double[]{ 10, 2, 2.6120, 1.9714, 0.712, 0.54, 3.1786, 7.18, 1.900, 13.90 },
                    new double[]{ 10, 3, 2.1733, 1.8184, 0.742, 0.62, 3.1786, 7.18, 1.900, 13.90 },
                    new double[]{ 10, 4, 1.5583, 1.5923, 0.792, 0.81, 3.1786, 7.18, 1.900, 13.90 },
                    new double[]{ 10, 5, 0.8018, 1.2877, 0.881, 1.42, 3.1786, 7.18, 1.900, 13.90 }
        };

        /// <summary>
        /// Given the filter order and stage, returns the coefficients applicable for this filter (a_i and b_i) 
        /// </summary>
        /// <param name="order">Filter order</param>
        /// <param name="stage">Stage in the filter</param>
        /// <returns>array containing a_i, b_i, and k_i</returns>
        public static double[] GetCoefficientsByOrderAndStage(int order, int stage)
        {
            // Every case of the switch replaces this initial value, including default, which sets
            // null.
            double[] returnCoefficients = { -1, -1 };

            // stage is 1-based: (5, 3) returns n5[2], with a_i 1.2116, b_i 1.2330, k_i 0.901 and
            // Q_i 0.92. For orders 3 to 10, a stage below 1 or above the row count throws
            // IndexOutOfRangeException, while orders 1 and 2 ignore stage.
            switch (order)
            {
                case 1:
                    returnCoefficients = n1;
                    break;

                case 2:
                    returnCoefficients = n2;
                    break;

                case 3:
                    returnCoefficients = n3[stage - 1];
                    break;

                case 4:
                    returnCoefficients = n4[stage - 1];
                    break;

                case 5:
                    returnCoefficients = n5[stage - 1];
                    break;

                case 6:
                    returnCoefficients = n6[stage - 1];
                    break;

                case 7:
                    returnCoefficients = n7[stage - 1];
                    break;

                case 8:
                    returnCoefficients = n8[stage - 1];
                    break;

                case 9:
                    returnCoefficients = n9[stage - 1];
                    break;

                case 10:
                    returnCoefficients = n10[stage - 1];
                    break;

                default:
                    // An order outside 1 to 10 returns null, so a caller that indexes the result
                    // needs a valid order.
                    returnCoefficients = null; break;
            }

            return returnCoefficients;
        }

        /// <summary>
        /// Given the filter order, returns the coefficients applicable for this filter (a_i and b_i) 
        /// </summary>
        /// <param name="order">Filter order</param>
        /// <returns>array containing a_i, b_i, and k_i</returns>
        public static double[] GetCoefficientsByOrder(int order)
        {
            double[] returnCoefficients = { -1, -1 };

            // Returns row 1 of each order; for order 4 that row has Tgd(DC) 4.26 at index 7, the
            // value FilterAllpass reads.
            switch (order)
            {
                case 1:
                    returnCoefficients = n1;
                    break;

                case 2:
                    returnCoefficients = n2;
                    break;

                case 3:
                    returnCoefficients = n3[0];
                    break;

                case 4:
                    returnCoefficients = n4[0];
                    break;

                case 5:
                    returnCoefficients = n5[0];
                    break;

                case 6:
                    returnCoefficients = n6[0];
                    break;

                case 7:
                    returnCoefficients = n7[0];
                    break;

                case 8:
                    returnCoefficients = n8[0];
                    break;

                case 9:
                    returnCoefficients = n9[0];
                    break;

                case 10:
                    returnCoefficients = n10[0];
                    break;

                default:
                    returnCoefficients = null; break;
            }

            return returnCoefficients;
        } //public static double[] GetCoefficientsByOrder(int order)

    }
}
