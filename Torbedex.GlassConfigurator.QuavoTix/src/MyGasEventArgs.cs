/*
 * Carries a GasMixture in an event argument; the property stays null until a caller assigns one.
 */
using System;
using Torbedex.GlassConfigurator.QuavoTix;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class MyGasEventArgs : EventArgs
	{
		#region Feld-/Eigenschaftsdefinitionen
		private GasMixture gas;

		public GasMixture Gas
		{
			get { return gas; }
			set { gas = value; }
		}
		#endregion

	}
}
