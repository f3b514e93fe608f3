/*
 * Bundles calculation settings: an integer Slope, a Location string, and the Norm to apply, which
 * starts as EN410 rather than the enum's unnamed zero value.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class Constraints
	{
		#region Fields
		#endregion Fields

		#region Properties

		public Int32 Slope { get; set; }
		public string Location { get; set; }
		public Norm Norm
		{
			get { return mNorm; }
			set { mNorm = value; }
		}
		#endregion
		#region Methods
		#endregion Methods
		Norm mNorm = Norm.EN410;
		#region Constructors
		public Constraints()
		{
		}
		#endregion
	}
}
