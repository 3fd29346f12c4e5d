/*
 * Raises x to y through exp(y·ln|x|). A negative base is allowed only with whole exponents, where
 * an odd exponent flips the sign, so (-2)^3 gives -8. Zero raised to any power gives 0, and a
 * negative base with a fractional exponent throws.
 */
using System;

namespace Galmelia.Common
{
	public class MathEx
	{
		public MathEx()
		{
		}

		public static double Power(double x, double y)
		{
			if (x == 0.0)
			{
				return 0;
			}
			if (x > 0.0)
			{
				return Math.Exp(y * Math.Log(x));
			}
			if (x < 0.0 && Math.Abs(y - 2.0 * Math.Round(y / 2.0)) == 1.0)
			{
				return 0.0 - Math.Exp(y * Math.Log(Math.Abs(x)));
			}
			if (x < 0.0 && Math.Abs(y - 2.0 * Math.Round(y / 2.0)) == 0.0)
			{
				return Math.Exp(y * Math.Log(Math.Abs(x)));
			}
			throw new Exception("This expression is not supported");
		}
	}
}
