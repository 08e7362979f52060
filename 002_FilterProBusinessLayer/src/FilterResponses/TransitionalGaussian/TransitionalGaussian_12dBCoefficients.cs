/*
 * Holds fixed per-stage coefficient rows for filters of order 1 to 10, with ⌈n/2⌉ rows for orders
 * 3 to 10 and one array each for orders 1 and 2. GetCoefficientsByOrderAndStage picks the table by
 * order and returns a single row, read by position; the title array names those positions.
 */
namespace FilterPro.BusinessLayer.FilterResponses.TransitionalGaussian
{
    public static class TransitionalGaussian_12dBCoefficients
    {
        /// <summary>
        /// Row layout: 0 n, 1 i, 2 a_i, 3 b_i, 4 k_i, 5 Q_i, 6 α_i, 7 β_i. Rows with b_i = 0,
        /// including the order-2 row here, are first order with k_i ≈ 1/a_i (1/1.0384 ≈ 0.963 for
        /// order 3). Elsewhere Q_i ≈ √b_i/a_i, e.g. √0.4243/0.7943 ≈ 0.820.
        /// </summary>
        private static readonly string[] title = { "n", "i", "a_i", "b_i", "k_i=fc_i/fc", "Q_i", "α_i", "β_i" };

        /*n=1*/
        private static readonly double[] n1 = {
		     1.0000,1,1.0000,0.0000,1.0000,0.0000,1.0000,0.0000};
        /*n=2*/
        private static readonly double[] n2 = { 
		     2,	1,	1.0000,	0.0000,	1.0000,	0.0000,	1.0000,	0.0000		};	
        
        /*n=3*/
        private static readonly double[][] n3 =  {
			new[] {3,		1,		1.0384,		0.0000,		0.9630,		0.0000,		0.9630000,		0.0000	},
			new[] {3,		2,		0.7943,		0.4243,		1.5350,		0.8200,		0.9360,		1.2168		}};
       /*n=4*/
        private static readonly double[][] n4 = {
			new[] {4,		1,		0.4949,		0.2667,		1.9360,		1.0400,		0.9278,		1.6995	},
			new[] {4,		2,		1.5930,		0.8665,		1.0740,		0.5800,		0.9192,		0.5560	    }	};
       /*n=5*/
        private static readonly double[][] n5 = {
			new[] {5,		1,		1.2299,		0.0000,		0.8130,		0.0000,		0.8131,		0.0000	},
			new[] {5,		2,		0.9808,		0.6073,		1.2830,		0.7900,		0.8075,		0.9973	},
			new[] {5,		3,		0.3026,		0.2115,		2.1740,		1.5200,		0.7153,		2.0532	    }	
        };
        /*n=6*/
        private static readonly double[][] n6 = {
			new[] {6,		1,		2.0661,		1.4718,		0.8240,		0.5900,		0.7019,		0.4322	},
			new[] {6,		2,		0.6300,		0.4725,		1.4550,		1.0900,		0.6667,		1.2931	},
			new[] {6,		3,		0.1880,		0.2099,		2.1830,		2.4400,		0.4479,		2.1363	    }	
        };
        /*n=7*/
        private static readonly double[][] n7 = {
			new[] {7,		1,		1.5896,		0.0000,		0.6290,		0.0000,		0.6291,	    0.0000	},
			new[] {7,		2,		1.2662,		1.0286,		0.9860,		0.8000,		0.6155,		0.7703	},
			new[] {7,		3,		0.4223,		0.3849,		1.6120,		1.4700,		0.5486,		1.5156	},
			new[] {7,		4,		0.1236,		0.2127,		2.1680,		3.7300,		0.2905,		2.1486	    }	
        };
        /*n=8*/
        private static readonly double[][] n8 = {
			new[] {8,		1,		2.6619,		2.4461,		0.6390,		0.5900,		0.5441,		0.3358	},
			new[] {8,		2,		0.8213,		0.7935,		1.1230,		1.0800,		0.5175,		0.9962	},
			new[] {8,		3,		0.3114,		0.3598,		1.6670,		1.9300,		0.4328,		1.6100	},
			new[] {8,		4,		0.0915,		0.2312,		2.0800,		5.2600,		0.1978,		2.0703	    }	
        };
        /*n=9*/
        private static readonly double[][] n9 = {
			new[] {9,		1,		1.9743,		0.0000,		0.5070,		0.0000,		0.5065,		0.0000	},
			new[] {9,		2,		1.5761,		1.5885,		0.7930,		0.8000,		0.4961,		0.6192	},
			new[] {9,		3,		0.5426,		0.5939,		1.2980,		1.4200,		0.4568,		1.2145	},
			new[] {9,		4,		0.2269,		0.3158,		1.7800,		2.4800,		0.3592,		1.7429	},
			new[] {9,		5,		0.0672,		0.2256,		2.1060,		7.0700,		0.1489,		2.1003	    }	
        };
        /*n=10*/
        private static readonly double[][] n10 = {
			new[] {10,		1,		3.1967,		3.5245,		0.5330,		0.5900,		0.4535,		0.2794	},
			new[] {10,		2,		0.9931,		1.1409,		0.9360,		1.0800,		0.4352,		0.8289	},
			new[] {10,		3,		0.3966,		0.5103,		1.4000,		1.8000,		0.3886,		1.3448	},
			new[] {10,		4,		0.1781,		0.3062,		1.8070,		3.1100,		0.2908,		1.7837	},
			new[] {10,		5,		0.0534,		0.2350,		2.0630,		9.0800,		0.1136,		2.0599	    }	
        };

        /// <summary>
        /// Stage counts from 1. Orders 1 and 2 ignore it; for orders 3 to 10 it must lie in
        /// 1…⌈order/2⌉, or the index stage − 1 throws IndexOutOfRangeException.
        /// </summary>
        public static double[] GetCoefficientsByOrderAndStage(int order, int stage)
        {
            var coef = new[]{-1.0,-1.0};
            switch (order)
            {
                case 1:
                    // The stored array is returned by reference, so changing an element of the
                    // result alters the table for all later lookups.
                    coef = n1;
                    break;
                case 2:
                    coef = n2;
                    break;
                case 3:
                    // Example: order 3, stage 2 gives {3, 2, 0.7943, 0.4243, 1.5350, 0.8200,
                    // 0.9360, 1.2168}, whose Q_i at index 5 is 0.82.
                    coef =n3[stage -1];
                    break;
                case 4:
                    coef =n4[stage -1];
                    break;
                case 5:
                    coef =n5[stage -1];
                    break;
                case 6:
                    coef =n6[stage -1];
                    break;
                case 7:
                    coef =n7[stage -1];
                    break;
                case 8:
                    coef =n8[stage -1];
                    break;
                case 9:
                    coef =n9[stage -1];
                    break;
                case 10:
                    coef =n10[stage -1];
                    break;
                default:
                    // An order outside 1–10 yields null instead of an exception, so callers must
                    // test for it.
                    coef = null;
                    break;
            }
            return coef;
        }
    }
}
