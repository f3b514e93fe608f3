/*
 * Requires thickness and position on every configuration element; Float and GasMixture implement
 * it, so panes and gas fills can share one list.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public interface IConfigurationElement
	{
		/// <summary>
		/// Required to be able to do calculations concerning the configurations.
		/// </summary>
		double Thickness { get; set; }
		/// <summary>
		/// Required to be able to do calculations concerning the configurations.
		/// </summary>
		Int32 Position { get; set; }
	}
}
