/*
 * Holds one wavelength row of x, y and z values with no range checks, so any Lambda or number is
 * stored as given.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class Sn2_DIN5033Item
	{
		private int mLambda;

		public int Lambda
		{
			get { return mLambda; }
			set
			{
				mLambda = value;
			}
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

		/// <summary>
		/// Sets the Lambda field directly; the other setters add no checks either.
		/// </summary>
		public Sn2_DIN5033Item(int lambda, double x, double y, double z)
		{
			mLambda = lambda;
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
}
