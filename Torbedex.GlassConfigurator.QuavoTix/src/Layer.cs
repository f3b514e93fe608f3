/*
 * Models one Layer product with maker data, category, display colour and a list of measurements.
 * Both constructors create the measurement list, so Measurements is never null after construction;
 * it can only be changed through its contents or through the Add and Clear methods. Layers sort
 * and display by product name, and cloning is shallow, so a copy shares its measurement list with
 * the original.
 */
using System;
using System.Collections.Generic;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	/// <summary>
	/// Implements the general structure of data elements that are being used to build a <see cref="QuavoTix.Configuration">Configuration</see> of
	/// glazing functionalities.
	/// </summary>
	public class Layer : ICloneable, IComparable
	{
		#region Fields

		private string manufacturerName;
		private string productName;
		private List<Measurement> layerMeasurements;
		private string category;
		private System.Drawing.Color guicolor;
		private Int32 manufacturerID;
		#endregion Fields

		public Int32 ManufacturerID
		{
			get { return manufacturerID; }
			set { manufacturerID = value; }
		}


		public System.Drawing.Color GuiColor
		{
			get { return guicolor; }
			set { guicolor = value; }
		}

		public string Category
		{
			get { return category; }
			set { category = value; }
		}
		#region Interface Properties
		/// <summary>
		/// Gets or sets the manufacturer name.
		/// </summary>
		/// <value>The manufacturer name.</value>
		public string ManufacturerName
		{
			get { return manufacturerName; }
			set { manufacturerName = value; }
		}

		/// <summary>
		/// Gets or sets the name of the product.
		/// </summary>
		/// <value>The name of the product.</value>
		public string ProductName
		{
			get { return productName; }
			set { productName = value; }
		}

		/// <summary>
		/// Gets the layer measurements.
		/// </summary>
		/// <value>The layer measurements.</value>
		public List<Measurement> Measurements
		{
			// Returns the live list rather than a copy, so edits made by a caller affect this
			// layer directly.
			get { return layerMeasurements; }
		}

		#endregion Interface Properties

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Layer"/> class.
		/// </summary>
		/// <param name="manufacturerName">Name of the manufacturer.</param>
		/// <param name="productName">Name of the product.</param>
		public Layer(Int32 manufacturerID, string manufacturerName, string productName, string category, System.Drawing.Color guiColor)
		{
			this.manufacturerName = manufacturerName;
			this.productName = productName;
			layerMeasurements = new List<Measurement>();
			this.category = category;
			guicolor = guiColor;
			this.manufacturerID = manufacturerID;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Layer"/> class.
		/// </summary>
		public Layer()
		{
			// Leaves every other field at its default: null strings, a ManufacturerID of 0 and the
			// default colour value.
			layerMeasurements = new List<Measurement>();
		}

		#endregion End Of Constructors
		#region operations
		public void ClearLayerMeasurementList()
		{
			layerMeasurements.Clear();
		}

		/// <summary>
		/// Appends without checking for duplicates or null, so the same measurement can appear
		/// twice.
		/// </summary>
		public void AddLayerMeasurement(Measurement floatMeasurement)
		{
			layerMeasurements.Add(floatMeasurement);
		}

		#endregion End Of Methods

		#region ICloneable Members

		public Layer Clone()
		{
			// MemberwiseClone copies the list reference, so clearing measurements on the clone
			// also clears them on the original.
			return (Layer)this.MemberwiseClone();
		}

		#endregion

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return Clone();
		}

		#endregion

		#region object Members

		public override string ToString()
		{
			return productName;
		}

		#endregion

		#region IComparable Members

		public int CompareTo(object otherLayer)
		{
			// Uses the culture-sensitive string comparison of ProductName only, so two layers with
			// the same name compare equal; a non-Layer argument throws InvalidCastException.
			return ProductName.CompareTo(((Layer)otherLayer).ProductName);
		}

		#endregion
	}
}
