/*
 * Carries a single Float pane in an event argument, null until assigned.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class MyFloatEventArgs : EventArgs
	{
		private Float glas;

		public Float Glas
		{
			get { return glas; }
			set { glas = value; }
		}

	}
}
