/*
 * Defines the contract for a norm calculation that turns a configuration list, reference values
 * and constraints into an INormResult.
 */
using System.Collections.Generic;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	/// <summary>
	/// Interface Definition for Norms and thier Implmentation of Norms
	/// </summary>
	public interface INorm
	{
		/// <summary>
		/// All values that are calculated must have units that are correspond to the SI unit system.
		/// Calculates the properties for configurations defined in the EN410 and EN673 Standards
		/// </summary>
		/// <param name="configuration">The configuration</param>
		/// <param name="referenceValues">Holds references to MeBSTF and Mlambda. Allowing us to calculate the combinations individually</param>
		/// <param name="constraints">Things likes the Slope to calculate the Gas properties because we cannot read them from the glazing table any longer.</param>
		/// <returns></returns>
		INormResult calculate(List<IConfigurationElement> configuration, ReferenceValues referenceValues, Constraints constraints);

		/// <summary>
		/// Takes the same inputs plus an ExcelExportPropertys argument; an implementer must provide
		/// both overloads, since the interface offers no default.
		/// </summary>
		INormResult calculate(List<IConfigurationElement> configuration, ReferenceValues referenceValues, Constraints constraints, ExcelExportPropertys excelExport);
	}
}
