/*
 * Holds one validated wavelength row: Lambda from 1 to 2500 and a U value that must lie between 0
 * and 1 inclusive.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class U_lambdaItem
	{
		private int lambda;

		public int Lambda
		{
			get { return lambda; }
			set
			{
				if (value > 0 && value <= 2500)
					lambda = value;
				else
					throw new Exception("Lambda value '" + value + "' is out of range (0 < Lambda <= 2500)");
			}
		}

		private double u;

		public double U
		{
			get { return u; }
			set
			{
				// Both ends are accepted, so 0.0 and 1.0 pass while -0.01 or 1.01 throws.
				if (value >= 0 && value <= 1)
					u = value;
				else
					throw new Exception("U value '" + value + "' is out of range (0 < U <= 1)");
			}
		}

		public U_lambdaItem(Int32 Lambda, double U)
		{
			this.Lambda = Lambda;
			this.U = U;
		}
	}
}
