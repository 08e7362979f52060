using System;
using FilterPro.Common;
using FilterPro.Common.Mathematics;

namespace FilterPro.BusinessLayer.FilterResponses.Chebyshev
{
	/// <summary>
	/// Static class for computing Chebyshev filter design coefficients
	/// </summary>
	public static class ChebyshevCoefficients
	{
		/// <summary>
		/// Get the Chebyshev coefficients for a given order, stage and ripple
		/// </summary>
		/// <param name="order">The degree of polynomial for which the coefficients are to be calculated</param>
		/// <param name="stageNo">The 1-based index of the polynomial for which the coefficients are to be calculated</param>
		/// <param name="ripple">The peak to peak attenuation in the passband region</param>
		/// <returns>Filter coefficients of a specific order, stage and ripple</returns>
		public static CoefficientParameters GetCoefficientsByOrderStageAndRipple(int order, int stageNo, double ripple)
		{
			CoefficientParameters cp = new CoefficientParameters();
			// ε is the ripple factor from the passband ripple in dB: 1 dB gives sqrt(10^0.1 - 1) ≈
			// 0.509. A ripple of zero makes ε zero and 1/ε infinite.
			double ε = Math.Sqrt(Math.Pow(10, (ripple / 10)) - 1);
			double φ = (1.0 / order) * SpecialFunction.asinh((1.0 / ε));
			int i;

			if (order % 2 == 0)  // Even order polynomial
			{
				// Stages are numbered in reverse of the pole index, so stage 1 takes the pole pair
				// with the largest i, nearest the jω axis; for order 4, stage 1 uses i = 2 and
				// stage 2 uses i = 1.
				i = order / 2 - stageNo + 1;
				cp.α = Math.Sinh(φ) * Math.Sin((2 * i - 1) * Math.PI / (2 * order));
				cp.β = Math.Cosh(φ) * Math.Cos((2 * i - 1) * Math.PI / (2 * order));
				// a and b are the normalized stage coefficients of s² b + s a + 1 built from the
				// pole's real part α and imaginary part β.
				cp.a = 2.0 * cp.α / (Math.Pow(cp.α, 2) + Math.Pow(cp.β, 2));
				cp.b = cp.a / (2.0 * cp.α);
				cp.q = Math.Sqrt(cp.b) / cp.a;
				cp.k = 1.0 / Math.Sqrt(cp.b);
			}
			else if (stageNo == 1)   // Odd order polynomial, current stage is 1
			{
				// With b = 0 the stage is a single real pole, so q stays 0 and k is the inverse of
				// a.
				cp.b = 0.0;

				if (order == 1)
					cp.a = 1;
				else
					cp.a = 1.0 / Math.Sinh(φ);

				cp.α = 1.0 / cp.a;
				cp.β = 0.0;

				cp.q = 0.0;     // poles are real
				cp.k = 1 / cp.a;
			}
			else  // Odd order polynomial, 
			{
				// Stage 1 already took the real pole, so stages 2 and up map back onto the complex
				// pairs; for order 5, stage 2 gives i = 3 and stage 3 gives i = 2.
				i = (int)Math.Ceiling((double)order / 2) - stageNo + 2;
				cp.α = Math.Sinh(φ) * Math.Sin((2 * i - 3) * Math.PI / (2 * order));
				cp.β = Math.Cosh(φ) * Math.Cos((2 * i - 3) * Math.PI / (2 * order));
				cp.a = 2.0 * cp.α / (Math.Pow(cp.α, 2) + Math.Pow(cp.β, 2));
				cp.b = cp.a / (2.0 * cp.α);
				cp.q = Math.Sqrt(cp.b) / cp.a;
				cp.k = 1 / Math.Sqrt(cp.b);
			}
			return cp;
		}
	}
	//end of class
}//end of namespace
