/*
 * Holds Rw, C and Ctr values fixed at construction, plus a separately settable HasValues flag that
 * neither constructor sets, so it starts false.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class SoundReductionResult
	{
		private double rw;
		private double c;
		private double ctr;
		private bool hasValues;

		public SoundReductionResult(double rw, double c, double ctr)
		{
			this.c = c;
			this.rw = rw;
			this.ctr = ctr;
		}

		public SoundReductionResult()
		{
			
		}

		public double Rw
		{
			get { return rw; }
		}

		public double C
		{
			get { return c; }
		}

		public double Ctr
		{
			get { return ctr; }
		}

		public bool HasValues
		{
			get { return hasValues; }
			set { hasValues = value; }
		}

	}
}
