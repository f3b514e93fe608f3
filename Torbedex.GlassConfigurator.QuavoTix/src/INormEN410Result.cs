/*
 * Extends the shared result contract with Ug, plus rounded and design variants, for EN410.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
	public interface INormEN410Result : INormResult
	{
		// EN410 specific props

		double Ug { get; set; }
		double UgRounded { get; set; }
		double DesignUgRounded { get; set; }
		double DesignUg { get; set; }

	}
}
