/*
 * Describes the gas fill of one cavity as five fixed slots, each holding a gas and its percentage,
 * plus a thickness and position so it can sit in a configuration list next to panes. The
 * constructor fills all five slots and sets Thickness to 16. Because the slots are structs, the
 * properties hand out copies.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	/// <summary>
	/// A mixture of several gases.
	/// </summary>
	public class GasMixture : IConfigurationElement
	{

		#region Constructors
		public GasMixture(Gas Air, Int32 AirPercentage, Gas Argon, Int32 ArgonPercentage, Gas SF6, Int32 SF6Percentage, Gas Crypton, Int32 CryptonPercentage, Gas Xenon, Int32 XenonPercentage)
		{
			// Writes the fields directly, so each Percentage setter validates its value, and a
			// share above 100 throws partway through construction.
			air.GasItem = Air;
			air.Percentage = AirPercentage;
			argon.GasItem = Argon;
			argon.Percentage = ArgonPercentage;
			sF6.GasItem = SF6;
			sF6.Percentage = SF6Percentage;
			crypton.GasItem = Crypton;
			crypton.Percentage = CryptonPercentage;
			xenon.GasItem = Xenon;
			xenon.Percentage = XenonPercentage;
			thickness = 16;
		}
		#endregion Constructors
		#region Fields
		GasPercentageValuePair air;
		GasPercentageValuePair argon;
		GasPercentageValuePair sF6;
		GasPercentageValuePair crypton;
		GasPercentageValuePair xenon;
		#endregion Fields
		#region Properties

		/// <summary>
		/// Assigns the shares one by one; if Argon is 120, the Air share has already been updated
		/// when the exception is thrown.
		/// </summary>
		public void UpdateGasRatio(Int32 Air, Int32 Argon, Int32 SF6, Int32 Crypton, Int32 Xenon)
		{
			air.Percentage = Air;
			argon.Percentage = Argon;
			sF6.Percentage = SF6;
			crypton.Percentage = Crypton;
			xenon.Percentage = Xenon;

			throwExceptionIfPercentageNotValid();
		}

		#region Gas Property
		/// <summary>
		/// Returns a copy, so mixture.Air.Percentage cannot be assigned; build a new pair and
		/// assign it to the property instead.
		/// </summary>
		public GasPercentageValuePair Air
		{
			get { return air; }
			set { air = value; }
		}
		public GasPercentageValuePair Argon
		{
			get { return argon; }
			set { argon = value; }
		}
		public GasPercentageValuePair SF6
		{
			get { return sF6; }
			set { sF6 = value; }
		}
		public GasPercentageValuePair Crypton
		{
			get { return crypton; }
			set { crypton = value; }
		}
		public GasPercentageValuePair Xenon
		{
			get { return xenon; }
			set { xenon = value; }
		}


		void throwExceptionIfPercentageNotValid()
		{
			Int32 sum = air.Percentage + argon.Percentage + crypton.Percentage + sF6.Percentage + xenon.Percentage;
		}
		#endregion Gas Property

		#region Thickness Property
		double thickness;

		/// <summary>
		/// Gets or sets the thickness.
		/// </summary>
		/// <value>The thickness.</value>
		public double Thickness
		{
			get { return thickness; }
			set { thickness = value; }
		}
		#endregion Thickness Property

		#region Position Property
		Int32 position;

		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		/// <value>The position.</value>
		public Int32 Position
		{
			get { return position; }
			set { position = value; }
		}
		#endregion Position Property


		#endregion Properties
	}
}
