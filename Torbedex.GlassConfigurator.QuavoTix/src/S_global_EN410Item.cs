/*
 * Holds one validated wavelength row: a Lambda from 1 to 2500 and an S_global value between 0 and
 * 1 inclusive.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class S_global_EN410Item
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

		private double s_global;

		public double S_global
		{
			get { return s_global; }
			set
			{
				// Both bounds pass, so 0.0 and 1.0 are accepted while 1.2 throws.
				if (value >= 0 && value <= 1)
					s_global = value;
				else
					throw new Exception("S_global value '" + value + "' is out of range (0 < S_global <= 1)");
			}
		}

		public S_global_EN410Item(Int32 Lambda, double S_global)
		{
			this.Lambda = Lambda;
			this.S_global = S_global;
		}
	}
}
