/*
 * Carries a Film object and a DeleteLayers flag as event arguments; the flag starts false and the
 * Film null until set.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class MyFilmEventArgs : EventArgs
	{
		private Film film;
		private bool deleteLayers;

		public bool DeleteLayers
		{
			get { return deleteLayers; }
			set { deleteLayers = value; }
		}

		public Film Film
		{
			get { return film; }
			set { film = value; }
		}

	}
}
