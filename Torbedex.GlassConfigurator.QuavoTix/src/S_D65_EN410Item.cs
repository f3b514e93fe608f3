/*
 * Holds one validated wavelength row: an integer Lambda from 1 to 2500 and a strictly positive
 * S_D65 value.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class S_D65_EN410Item
	{
		private int lambda;

		public int Lambda
		{
			get { return lambda; }
			set
			{
				
				if(value > 0 && value <= 2500)
					lambda = value;
				else
					throw new Exception("Lambda value '" + value + "' is out of range (0 < Lambda <= 2500)");
			}
		}




		private double s_D65;

		public double S_D65
		{
			get { return s_D65; }
			set
			{
				if(value > 0)
					s_D65 = value;
				else
					throw new Exception("S_D65 value '" + value + "' is out of range (0 < S_D65)");
			}
		}

		/// <summary>
		/// Goes through both setters, so (0, 1.0) or (550, 0.0) throws a plain Exception before the
		/// object is usable.
		/// </summary>
		public S_D65_EN410Item(Int32 Lambda, double S_D65)
		{
			this.Lambda = Lambda;
			this.S_D65 = S_D65;
		}
	}
}
