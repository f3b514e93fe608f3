/*
 * Holds one validated wavelength row of X, Y and Z values, with each setter throwing a plain
 * Exception when its value is out of range.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class Ra_xyzQuerItem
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

		private double z;

		public double Z
		{
			get { return z; }
			set
			{
				// X and Z accept 0 to 2 inclusive, while Y is limited to 0 to 1.
				if (value >= 0 && value <= 2)
					z = value;
				else
					throw new Exception("Z value '" + value + "' is out of range (0 <= Z <= 2)");
			}
		}

		private double y;

		public double Y
		{
			get { return y; }
			set
			{
				if (value >= 0 && value <= 1)
					y = value;
				else
					throw new Exception("Y value '" + value + "' is out of range (0 <= Y <= 1)");
			}
		}

		private double x;

		public double X
		{
			get { return x; }
			set
			{
				if (value >= 0 && value <= 2)
					x = value;
				else
					throw new Exception("X value '" + value + "' is out of range (0 <= X <= 2)");
			}
		}

		/// <summary>
		/// Setters run in the order Lambda, X, Y, Z, so the first invalid argument decides which
		/// message is thrown; (550, 0.5, 1.2, 3.0) reports Y.
		/// </summary>
		public Ra_xyzQuerItem(Int32 Lambda, double X, double Y, double Z)
		{
			this.Lambda = Lambda;
			this.X = X;
			this.Y = Y;
			this.Z = Z;
		}
	}
}
