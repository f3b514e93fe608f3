/*
 * Stores tabulated properties of one gas in four separate lists of temperature-value pairs:
 * density, viscosity, thermal conductivity and heat capacity. Each property has a pair of
 * overloaded methods: the two-argument form appends an entry and the one-argument form looks one
 * up. Lookups scan the list from the start and need an exact match on the double temperature, with
 * no interpolation between entries. Callers must therefore fill the tables before querying and ask
 * for the exact temperatures they stored.
 */
using System;
using System.Collections.Generic;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class Gas
	{

		private struct GasDensity
		{
			public double Temperature;
			public double Density;
		}
		private struct GasThermalConductivity
		{
			public double Temperature;
			public double HeatConductivity;
		}
		private struct GasViscosity
		{
			public double Temperature;
			public double Viscosity;
		}
		private struct GasHeatCapacity
		{
			public double Temperature;
			public double HeatCapacity;
		}
		/// <summary>
		/// Each list is independent, so a gas may have density values at one set of temperatures
		/// and viscosity values at another.
		/// </summary>
		private List<GasDensity> densitylist;
		private List<GasViscosity> viscositylist;
		private List<GasThermalConductivity> heatConductivitylist;
		private List<GasHeatCapacity> heatCapacitylist;

		/// <summary>
		/// Creates all four lists empty, so every lookup throws until the matching setter has been
		/// called.
		/// </summary>
		public Gas()
		{
			densitylist = new List<GasDensity>();
			viscositylist = new List<GasViscosity>();
			heatConductivitylist = new List<GasThermalConductivity>();
			heatCapacitylist = new List<GasHeatCapacity>();
		}


		/// <summary>
		/// Gets or sets the name of the gas
		/// </summary>
		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the density by temperature.
		/// </summary>
		/// <param name="temperature">The temperature.</param>
		/// <returns></returns>
		public double density(double temperature)
		{
			// Compares with ==, so 283.15 finds an entry stored as 283.15, but 283.1500001 or 283
			// does not, and the search throws.
			foreach (GasDensity g in densitylist)
			{
				if (g.Temperature == temperature)
				{
					return g.Density;
				}
			}
			throw new Exception("No density found to this temperature (" + temperature + ")");
		}

		/// <summary>
		/// Sets the density of a gas (kg / m3) by a temperature (in K).
		/// </summary>
		/// <param name="temperature">The temperature.</param>
		/// <param name="density">The density.</param>
		public void density(double temperature, double density)
		{
			// Appends without checking for an existing temperature; if 283 is added twice, lookups
			// keep returning the first value.
			GasDensity d = new GasDensity();
			d.Temperature = temperature;
			d.Density = density;
			densitylist.Add(d);
		}

		/// <summary>
		/// Gets the viscosity by temperature.
		/// </summary>
		/// <param name="temperature">The temperature.</param>
		/// <returns></returns>
		public double viscosity(double temperature)
		{
			foreach (GasViscosity g in viscositylist)
			{
				if (g.Temperature == temperature)
				{
					return g.Viscosity;
				}
			}
			throw new Exception("No viscosity found to this temperature (" + temperature + ")");
		}

		/// <summary>
		/// Sets the viscosity of a gas by a temperature.
		/// </summary>
		/// <param name="temperature">The temperature.</param>
		/// <param name="viscosity">The viscosity.</param>
		public void viscosity(double temperature, double viscosity)
		{
			// Follows the same append rule as density: a repeated temperature is kept but never
			// reached by the lookup.
			GasViscosity d = new GasViscosity();
			d.Temperature = temperature;
			d.Viscosity = viscosity;
			viscositylist.Add(d);
		}

		/// <summary>
		/// Gets the thermal conductivity by temperature.
		/// </summary>
		/// <param name="temperature">The temperature.</param>
		/// <returns></returns>
		public double thermalConductivity(double temperature)
		{
			foreach (GasThermalConductivity g in heatConductivitylist)
			{
				if (g.Temperature == temperature)
				{
					return g.HeatConductivity;
				}
			}
			throw new Exception("No heat conductivity found to this temperature (" + temperature + ")");
		}

		/// <summary>
		/// Sets the thermal conductivity of a gas by a temperature.
		/// </summary>
		/// <param name="temperature">The temperature.</param>
		/// <param name="thermalConductivity">The thermal conductivity.</param>
		public void thermalConductivity(double temperature, double thermalConductivity)
		{
			GasThermalConductivity d = new GasThermalConductivity();
			d.Temperature = temperature;
			d.HeatConductivity = thermalConductivity;
			heatConductivitylist.Add(d);
		}

		/// <summary>
		/// Gets the heat capacity by temperature. 
		/// </summary>
		/// <param name="temperature">The temperature.</param>
		/// <returns></returns>
		public double heatCapacity(double temperature)
		{
			// Searches linearly like the others; the first entry whose temperature equals the
			// argument wins.
			foreach (GasHeatCapacity g in heatCapacitylist)
			{
				if (g.Temperature == temperature)
				{
					return g.HeatCapacity;
				}
			}
			throw new Exception("No heat conductivity found to this temperature (" + temperature + ")");
		}

		/// <summary>
		/// Sets the heat capacity of a gas by a temperature.
		/// </summary>
		/// <param name="temperature">The temperature.</param>
		/// <param name="heatCapacity">The heat capacity.</param>
		public void heatCapacity(double temperature, double heatCapacity)
		{
			GasHeatCapacity d = new GasHeatCapacity();
			d.Temperature = temperature;
			d.HeatCapacity = heatCapacity;
			heatCapacitylist.Add(d);
		}
	}
}
