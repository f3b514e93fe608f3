/*
 * Holds one spectral sample of Lambda with Tau, Rho and Rho_ values, none of them range-checked;
 * the empty constructor leaves all four at zero for later assignment.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class MeasurementItem
	{
		private int lambda;
		public int Lambda
		{
			get { return lambda; }
			set { lambda = value; }
		}

		private double tau;
		public double Tau
		{
			get { return tau; }
			set { tau = value; }
		}

		private double rho;
		public double Rho
		{
			get { return rho; }
			set { rho = value; }
		}
		private double rho_;
		public double Rho_
		{
			get { return rho_; }
			set { rho_ = value; }
		}

		public MeasurementItem()
		{

		}

		public MeasurementItem(int Lambda, double Tau, double Rho, double Rho_)
		{
			this.Lambda = Lambda;
			this.Tau = Tau;
			this.Rho = Rho;
			this.Rho_ = Rho_;
		}
	}
}
