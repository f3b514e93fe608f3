/*
 * Holds Tau, RhoIn and RhoOut for one wavelength as a value-type triple.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
	public struct TauRhoInRhoOut
	{
		public double Tau;
		public double RhoIn;
		public double RhoOut;
	}
}
