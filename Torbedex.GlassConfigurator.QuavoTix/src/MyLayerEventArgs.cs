/*
 * Carries a single Layer in an event argument, null until assigned.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class MyLayerEventArgs : EventArgs
	{
		private Layer layer;

		public Layer Layer
		{
			get { return layer; }
			set { layer = value; }
		}
	}
}
