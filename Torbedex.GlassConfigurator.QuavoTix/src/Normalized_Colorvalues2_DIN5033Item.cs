/*
 * Holds one row keyed by a LightType string, pairing x, y and z with Xw, Yw and Zw. No setter
 * checks anything, so an empty LightType or negative values are stored as given.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class Normalized_Colorvalues2_DIN5033Item
	{
		private string mLightType;

		public string LightType
		{
			get { return mLightType; }
			set { mLightType = value; }
		}

		private double mX;

		public double x
		{
			get { return mX; }
			set
			{
				mX = value;
			}
		}
		private double mY;

		public double y
		{
			get { return mY; }
			set
			{
				mY = value;
			}
		}
		private double mZ;

		public double z
		{
			get { return mZ; }
			set
			{
				mZ = value;
			}
		}
		private double mXw;

		public double Xw
		{
			get { return mXw; }
			set
			{
				mXw = value;
			}
		}

		private double mYw;

		public double Yw
		{
			get { return mYw; }
			set { mYw = value; }
		}

		private double mZw;

		public double Zw
		{
			get { return mZw; }
			set { mZw = value; }
		}

		/// <summary>
		/// Assigns LightType straight to its field and the six numbers through their setters, which
		/// only store the value.
		/// </summary>
		public Normalized_Colorvalues2_DIN5033Item(string lightType, double x, double y, double z, double Xw, double Yw, double Zw)
		{
			mLightType = lightType;
			this.x = x;
			this.y = y;
			this.z = z;
			this.Xw = Xw;
			this.Yw = Yw;
			this.Zw = Zw;
		}
	}
}
