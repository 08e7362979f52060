/*
 * Stores fixed coefficient rows, one per filter stage, for orders 1 to 10: a single array for
 * orders 1 and 2 and ⌈n/2⌉ rows for orders 3 to 10. GetCoefficientsByOrderAndStage chooses the
 * table by order and hands back one row that callers read by index; the title array labels those
 * indices.
 */
namespace FilterPro.BusinessLayer.FilterResponses.TransitionalGaussian
{
    public static class TransitionalGaussian_6dBCoefficients
    {
        /// <summary>
        /// Index meaning: 0 n, 1 i, 2 a_i, 3 b_i, 4 k_i, 5 Q_i, 6 α_i, 7 β_i. Rows with b_i = 0,
        /// including order 2 here, are first order with k_i ≈ 1/a_i (1/1.0229 ≈ 0.978 for order 3).
        /// Otherwise Q_i ≈ √b_i/a_i, e.g. √0.4136/0.7960 ≈ 0.808 against 0.81.
        /// </summary>
        private static readonly string[] title = { "n", "i", "a_i", "b_i", "k_i=fc_i/fc", "Q_i", "α_i", "β_i" };

        /*n=1*/
        private static readonly double[] n1 = {
		     1.0000,1,1.0000,0.0000,1.0000,0.0000,1.0000,0.0000};
        /*n=2*/
        private static readonly double[] n2 = { 
		     2,	1,	1.0000,	0.0000,	1.0000,	0.0000	,1.0000	,0.0000		};	
        /*n=3*/
        private static readonly double[][] n3 =  {
			new[] {3,		1,		1.0229,		0.0000,		0.9780,		0.0000,		0.9776,		0.0000	},
			new[] {3,		2,		0.7960,		0.4136,		1.5550,		0.8100,		0.9622,		1.2214		}};
       /*n=4*/
        private static readonly double[][] n4 = {
			new[] {4,		1,		1.7977,		1.1321,		0.9400,		0.5900,		0.7940,		0.5029	},
			new[] {4,		2,		0.4550,		0.3609,		1.6650,		1.3200,		0.6304,		1.5407	    }	};
       /*n=5*/
        private static readonly double[][] n5 = {
			new[] {5,		1,		1.5038,		0.0000,		0.6650,		0.0000,		0.6650,		0.0000	},
			new[] {5,		2,		1.1630,		0.9395,		1.0320,		0.8300,		0.6190,		0.8254	},
			new[] {5,		3,		0.2751,		0.3864,		1.6090,		2.2600,		0.3559,		1.5688	    }	
        };
        /*n=6*/
        private static readonly double[][] n6 = {
			new[] {6,		1,		2.6317,		2.4219,		0.6430,		0.5900,		0.5433,		0.3431	},
			new[] {6,		2,		0.7681,		0.8220,		1.1030,		1.1800,		0.4672,		0.9991	},
			new[] {6,		3,		0.1901,		0.4313,		1.5230,		3.4500,		0.2204,		1.5067	    }	
        };
        /*n=7*/
        private static readonly double[][] n7 = {
			new[] {7,		1,		2.0713,		0.0000,		0.4830,		0.0000,		0.4828,		0.0000	},
			new[] {7,		2,		1.6309,		1.7805,		0.7490,		0.8200,		0.4580,		0.5932	},
			new[] {7,		3,		0.5187,		0.7108,		1.1860,		1.6300,		0.3649,		1.1286	},
			new[] {7,		4,		0.1350,		0.4435,		1.5020,		4.9300,		0.1522,		1.4938	    }	
        };
        /*n=8*/
        private static readonly double[][] n8 = {
			new[] {8,		1,		3.4055,		4.0331,		0.4980,		0.5900,		0.4222,		0.2640	},
			new[] {8,		2,		1.0328,		1.3472,		0.8620,		1.1200,		0.3833,		0.7716	},
			new[] {8,		3,		0.3741,		0.6499,		1.2400,		2.1600,		0.2878,		1.2066	},
			new[] {8,		4,		0.1019,		0.4541,		1.4840,		6.6100,		0.1122,		1.4798	    }	
        };
        /*n=9*/
        private static readonly double[][] n9 = {
			new[] {9,		1,		2.6028,		0.0000,		0.3840,		0.0000,		0.3842,		0.0000	},
			new[] {9,		2,		2.0660,		2.7919,		0.5980,		0.8100,		0.3700,		0.4704	},
			new[] {9,		3,		0.6972,		1.0792,		0.9630,		1.4900,		0.3230,		0.9068	},
			new[] {9,		4,		0.2800,		0.6062,		1.2840,		2.7800,		0.2309,		1.2634	},
			new[] {9,		5,		0.0789,		0.4587,		1.4770,		8.5800,		0.08604,	1.4740	    }	
        };
        /*n=10*/
        private static readonly double[][] n10 = {
			new[] {10,		1,		4.2658,		6.3029,		0.3980,		0.5900,		0.3384,		0.2101	},
			new[] {10,		2,		1.3128,		2.0745,		0.6940,		1.1000,		0.3164,		0.6180	},
			new[] {10,		3,		0.5137,		0.9594,		1.0210,		1.9100,		0.2677,		0.9852	},
			new[] {10,		4,		0.2230,		0.6029,		1.2880,		3.4800,		0.1849,		1.2745	},
			new[] {10,		5,		0.0646,		0.4819,		1.4400,		10.7400,	0.06706,	1.4389	    }	
        };

        /// <summary>
        /// The stage argument is 1-based and ignored for orders 1 and 2. For orders 3 to 10 it must
        /// be 1…⌈order/2⌉, since stage − 1 indexes the table and out-of-range values throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static double[] GetCoefficientsByOrderAndStage(int order, int stage)
        {
            var coef = new[] { -1.0, -1.0 };
            switch (order)
            {
                case 1:
                    // The result is the table's own array, not a copy, so edits to it persist for
                    // every later caller.
                    coef = n1;
                    break;
                case 2:
                    coef = n2;
                    break;
                case 3:
                    // Example: order 3, stage 2 returns {3, 2, 0.7960, 0.4136, 1.5550, 0.8100,
                    // 0.9622, 1.2214}, so Q_i at index 5 is 0.81.
                    coef = n3[stage - 1];
                    break;
                case 4:
                    coef = n4[stage - 1];
                    break;
                case 5:
                    coef = n5[stage - 1];
                    break;
                case 6:
                    coef = n6[stage - 1];
                    break;
                case 7:
                    coef = n7[stage - 1];
                    break;
                case 8:
                    coef = n8[stage - 1];
                    break;
                case 9:
                    coef = n9[stage - 1];
                    break;
                case 10:
                    coef = n10[stage - 1];
                    break;
                default:
                    // Orders outside 1–10 give null, not an exception, so callers must check
                    // before indexing.
                    coef = null;
                    break;
            }
            return coef;
        }
    }
}
