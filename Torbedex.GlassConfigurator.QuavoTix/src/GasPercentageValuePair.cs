/*
 * Pairs a Gas with its integer share of a mixture; the Percentage setter throws unless the value
 * is 0 to 100, while a default instance holds 0 and a null Gas.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public struct GasPercentageValuePair
	{
		Int32 percentage;

		public Int32 Percentage
		{
			get { return percentage; }
			set
			{
				if (value >= 0 && value <= 100)
					percentage = value;
				else
					throw new Exception("The percentage of an gas in the mixture must be between 0 and 100.");
			}
		}

		Gas gasItem;

		public Gas GasItem
		{
			get { return gasItem; }
			set { gasItem = value; }
		}

	}
}
