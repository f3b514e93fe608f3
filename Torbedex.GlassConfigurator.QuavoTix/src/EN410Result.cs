/*
 * Collects results for the EN410 norm: integrated light, solar and thermal values as settable
 * properties, colour values, and per-wavelength TauRhoInRhoOut entries keyed by integer Lambda.
 * The constructor zeroes every numeric property, and SpectralValueList turns the dictionary into
 * an ordered chart list.
 */
using System.Collections.Generic;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class EN410Result : INormEN410Result
	{
		private Dictionary<int, TauRhoInRhoOut> mSpectralValues = new Dictionary<int, TauRhoInRhoOut>();

		public Dictionary<int, TauRhoInRhoOut> SpectralValues
		{
			get { return mSpectralValues; }
		}

		/// <summary>
		/// Builds a new list on every read by probing Lambda 300 to 2500 in steps of 10 and
		/// skipping missing keys; with keys 300, 305 and 310 it returns only 300 and 310, in
		/// ascending order.
		/// </summary>
		public List<ChartData> SpectralValueList
		{
			get
			{
				List<ChartData> list = new List<ChartData>();
				for (int i = 300; i <= 2500; i += 10)
				{
					try
					{
						ChartData chartData = new ChartData();
						chartData.Lambda = i;
						chartData.TauRho = mSpectralValues[i];
						list.Add(chartData);
					}
					catch (KeyNotFoundException)
					{ }

				}
				return list;
			}
		}

		private ColorValues mColorValues = new ColorValues();
		public ColorValues ColorValues
		{
			get { return mColorValues; }
			set { mColorValues = value; }
		}

		#region NormResult Properties
		public double TauUV { get; set; }
		public double TauV { get; set; }
		public double RhoVin { get; set; }
		public double RhoVout { get; set; }

		public double Ra { get; set; }
		public double TauE { get; set; }
		public double RhoEin { get; set; }
		public double RhoEout { get; set; }
		public double AlphaE { get; set; }
		public double qi { get; set; }
		public double g { get; set; }
		public double SC { get; set; }

		public double Ug { get; set; }
		public double UgRounded { get; set; }
		public double DesignUgRounded { get; set; }
		public double DesignUg { get; set; }
		#endregion
		#region Constructors
		public EN410Result()
		{
			this.TauUV = 0.0;
			this.TauV = 0.0;
			this.RhoVin = 0.0;
			this.RhoVout = 0.0;

			this.Ra = 0.0;
			this.TauE = 0.0;
			this.RhoEin = 0.0;
			this.RhoEout = 0.0;
			this.AlphaE = 0.0;
			this.qi = 0.0;
			this.g = 0.0;
			this.SC = 0.0;

			this.Ug = 0.0;
			this.UgRounded = 0.0;
			this.DesignUgRounded = 0.0;
			this.DesignUg = 0.0;
		}
		#endregion
	}
}
