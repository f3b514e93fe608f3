/*
 * Holds one validated wavelength row pairing an integer Lambda from 1 to 2500 with a strictly
 * positive S_C value.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class S_C_DIN5033Item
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




		private double s_C;

		public double S_C
		{
			get { return s_C; }
			set
			{
				if (value > 0)
					s_C = value;
				else
					throw new Exception("S_C value '" + value + "' is out of range (0 < S_C)");
			}
		}

		/// <summary>
		/// Uses the setters, so a Lambda of 2501 or an S_C of 0 or below throws a plain Exception
		/// during construction.
		/// </summary>
		public S_C_DIN5033Item(Int32 Lambda, double S_C)
		{
			this.Lambda = Lambda;
			this.S_C = S_C;
		}
	}
}
