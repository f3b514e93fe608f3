/*
 * Holds one validated wavelength row with a Lambda from 1 to 2500 and a strictly positive S_A
 * value.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class S_A_DIN5033Item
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




		private double s_A;

		public double S_A
		{
			get { return s_A; }
			set
			{
				if (value > 0)
					s_A = value;
				else
					throw new Exception("S_A value '" + value + "' is out of range (0 < S_A)");
			}
		}

		/// <summary>
		/// Assigns through the setters, so a row such as (0, 1.0) or (550, -1.0) throws a plain
		/// Exception.
		/// </summary>
		public S_A_DIN5033Item(Int32 Lambda, double S_A)
		{
			this.Lambda = Lambda;
			this.S_A = S_A;
		}
	}
}
