/*
 * Extends the shared result contract with GOST values: Ug and R, each with rounded and design
 * variants.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
	public interface INormGostResult : INormResult
	{
		// GOST specific props

		double Ug { get; set; }
		double UgRounded { get; set; }
		double R { get; set; }
		double Rrounded { get; set; }
		double DesignUgRounded { get; set; }
		double DesignRrounded { get; set; }
		double DesignUg { get; set; }
		double DesignR { get; set; }

	}
}
