/*
 * Holds one numbered row of U, V and W values with no range checks; the constructor assigns all
 * four through plain setters.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class Ra_UVWrItem
	{
		private int number;

		public int Number
		{
			get { return number; }
			set 
			{
				number = value;
			}
		}

		private double u;


		public double U
		{
			get { return u; }
			set
			{
				u = value;
			}
		}

		private double v;

		public double V
		{
			get { return v; }
			set
			{
				v = value;
			}
		}

		private double w;

		public double W
		{
			get { return w; }
			set
			{
				w = value;
			}
		}



		public Ra_UVWrItem(Int32 Number, double U, double V, double W)
		{
			this.Number = Number;
			this.U = U;
			this.V = V;
			this.W = W;
		}
	}
}
