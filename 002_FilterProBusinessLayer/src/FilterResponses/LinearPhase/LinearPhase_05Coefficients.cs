/*
 * Supplies fixed per-stage coefficient rows for filters of order 1 to 10. Order n has ⌈n/2⌉ rows:
 * 3 and 4 have two, 9 and 10 have five, and 1 and 2 a single array. GetCoefficientsByOrderAndStage
 * selects the table by order and returns one row, which callers read by position.
 */
namespace FilterPro.BusinessLayer.FilterResponses.LinearPhase
{
    public static class LinearPhase_05Coefficients
    {
        /// <summary>
        /// Column positions in every row: 0 n, 1 i, 2 a_i, 3 b_i, 4 k_i, 5 Q_i, 6 α_i, 7 β_i. Rows
        /// with b_i = 0 are first-order stages with k_i ≈ 1/a_i (1/1.2111 ≈ 0.826 for order 3).
        /// Elsewhere Q_i ≈ √b_i/a_i; for order 2, √0.8162/1.4022 ≈ 0.644 against 0.64.
        /// </summary>
        private static readonly string[] title = { "n", "i", "a_i", "b_i", "k_i=fc_i/fc", "Q_i", "α_i", "β_i" };

        /*n=1*/
        private static readonly double[] n1 = {
		     1.0000,1,1.0000,0.0000,1.0000,0.0000,1.0000,0.0000};
        /*n=2*/
        private static readonly double[] n2 = { 
		     2,	1,	1.4022,	0.8162,	1.107,	0.6400,	0.8590,	0.6981		};	
        /*n=3*/
        private static readonly double[][] n3 =  {
			new[] {3,		1,		1.2111,		0.0000,		0.8260,		0.0000,		0.8257,		0.0000	},
			new[] {3,		2,		0.7890,		0.5660,		1.3290,		0.9500,		0.6969,		1.1318		}};
       /*n=4*/
        private static readonly double[][] n4 = {
			new[] {4,		1,		1.8206,		1.2222,		0.9050,		0.6100,		0.7448,		0.5133	},
			new[] {4,		2,		0.4627,		0.3832,		1.6150,		1.3400,		0.6037,		1.4983	    }	};
       /*n=5*/
        private static readonly double[][] n5 = {
			new[] {5,		1,		1.4172,		0.0000,		0.7060,		0.0000,		0.7056,		0.0000	},
			new[] {5,		2,		1.0091,		0.7447,		1.1590,		0.8600,		0.6775,		0.9401	},
			new[] {5,		3,		0.2985,		0.2758,		1.9040,		1.7600,		0.5412,		1.8256	    }	
        };
        /*n=6*/
        private static readonly double[][] n6 = {
			new[] {6,		1,		2.1156,		1.6226,		0.7850,		0.6000,		0.6519,		0.4374	},
			new[] {6,		2,		0.5985,		0.4853,		1.4360,		1.1600,		0.6167,		1.2963	},
			new[] {6,		3,		0.2108,		0.2154,		2.1540,		2.2000,		0.4893,		2.0982	    }	
        };
        /*n=7*/
        private static readonly double[][] n7 = {
			new[] {7,		1,		1.5916,		0.0000,		0.6280,		0.0000,		0.6283,		0.0000	},
			new[] {7,		2,		1.1480,		0.9273,		1.0380,		0.8400,		0.6190,		0.8338	},
			new[] {7,		3,		0.3820,		0.3284,		1.7450,		1.5000,		0.5816,		1.6453	},
			new[] {7,		4,		0.1541,		0.1675,		2.4430,		2.6600,		0.4598,		2.3994	    }	
        };
        /*n=8*/
        private static readonly double[][] n8 = {
			new[] {8,		1,		2.3924,		2.0656,		0.6960,		0.6000,		0.5791,		0.3857	},
			new[] {8,		2,		0.6889,		0.6081,		1.2820,		1.1300,		0.5665,		1.1505	},
			new[] {8,		3,		0.2749,		0.2592,		1.9640,		1.8500,		0.5303,		1.8914	},
			new[] {8,		4,		0.1227,		0.1466,		2.6120,		3.1200,		0.4184,		2.5780	    }	
        };
        /*n=9*/
        private static readonly double[][] n9 = {
			new[] {9,		1,		1.7458,		0.0000,		0.5730,		0.0000,		0.5728,		0.0000	},
			new[] {9,		2,		1.2635,		1.1106,		0.9490,		0.8300,		0.5688,		0.7595	},
			new[] {9,		3,		0.4291,		0.3870,		1.6080,		1.4500,		0.5545,		1.5089	},
			new[] {9,		4,		0.1971,		0.1903,		2.2920,		2.2100,		0.5179,		2.2329	},
			new[] {9,		5,		0.0950,		0.1164,		2.9310,		3.5900,		0.4080,		2.9028	    }	
        };
        /*n=10*/
        private static readonly double[][] n10 = {
			new[] {10,		1,		2.6436,		2.5182,		0.6300,		0.6000,		0.5249,		0.3487	},
			new[] {10,		2,		0.7652,		0.7367,		1.1650,		1.1200,		0.5193,		1.0429	},
			new[] {10,		3,		0.3123,		0.3092,		1.7980,		1.7800,		0.5051,		1.7261	},
			new[] {10,		4,		0.1594,		0.1692,		2.4310,		2.5800,		0.4711,		2.3850	},
			new[] {10,		5,		0.0815,		0.1099,		3.0170,		4.0700,		0.3708,		2.9940	    }	
        };

        /// <summary>
        /// Stage is 1-based. Orders 1 and 2 ignore it; orders 3 to 10 use stage − 1, valid from 1
        /// to ⌈order/2⌉. A stage of 0, or one past the row count, throws IndexOutOfRangeException.
        /// </summary>
        public static double[] GetCoefficientsByOrderAndStage(int order, int stage)
        {
            var coef = new[] { -1.0, -1.0 };
            switch (order)
            {
                case 1:
                    // The table array itself is returned, not a copy, so writing into the result
                    // changes it for every later caller.
                    coef = n1;
                    break;
                case 2:
                    coef = n2;
                    break;
                case 3:
                    coef = n3[stage - 1];
                    break;
                case 4:
                    // Example: order 4, stage 2 returns {4, 2, 0.4627, 0.3832, 1.6150, 1.3400,
                    // 0.6037, 1.4983}, so Q_i at index 5 is 1.34.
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
                    // Orders outside 1–10 return null rather than throwing, so callers must check
                    // the result.
                    coef = null;
                    break;
            }
            return coef;
        }
    }
}
