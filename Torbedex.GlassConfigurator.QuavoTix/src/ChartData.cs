/*
 * Pairs one wavelength with its TauRhoInRhoOut values for chart lists.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
	public struct ChartData
	{
		public int Lambda;
		public TauRhoInRhoOut TauRho;
	}
}
