/*
 * Holds a named site with an integer average winter temperature and a double average wind speed;
 * all three are set by the only constructor and can be changed afterwards.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class Location
	{

		public Location(string name, int temp, double windspeed)
		{
			this.Name = name;
			this.AverageWinterTemperatur = temp;
			this.AverageWindSpeed = windspeed;
		}

		/// <summary>
		/// The name of the loction
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Average Air Temperature for a location
		/// </summary>
		public int AverageWinterTemperatur { get; set; }

		/// <summary>
		/// Average wind speed for a location
		/// </summary>
		public double AverageWindSpeed { get; set; }
	}
}
