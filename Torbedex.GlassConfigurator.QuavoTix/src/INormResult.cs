/*
 * Lists the values every norm result exposes: integrated figures such as TauV, TauE and g,
 * spectral data keyed by integer Lambda together with its chart list, and colour values.
 */
using System.Collections.Generic;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public interface INormResult
	{
		double AlphaE { get; set; }
		double g { get; set; }
		double qi { get; set; }
		double Ra { get; set; }
		double RhoEin { get; set; }
		double RhoEout { get; set; }
		/// <summary>
		/// Integrated Reflective Value (Inside Glass)
		/// </summary>
		double RhoVin { get; set; }
		/// <summary>
		/// Integrated Reflective Value (Outside Glass)
		/// </summary>
		double RhoVout { get; set; }
		double SC { get; set; }
		double TauE { get; set; }
		double TauUV { get; set; }
		/// <summary>
		/// Integrated Transmissive Value
		/// </summary>
		double TauV { get; set; }

		/// <summary>
		/// The property has no setter, yet the dictionary itself stays mutable, so callers fill it
		/// by adding entries.
		/// </summary>
		Dictionary<int, TauRhoInRhoOut> SpectralValues { get; }
		List<ChartData> SpectralValueList { get; }

		ColorValues ColorValues { get; set; }
	}
}
