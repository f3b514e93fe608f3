/*
 * Models one glass pane with thickness, position, maker data, an optional Layer on its left and
 * right side, and a list of measurements. It implements IConfigurationElement so panes can sit in
 * a configuration list, and it sorts by product name, then by thickness. Both constructors create
 * an empty measurement list, so FloatMeasurements is never null after construction, while
 * LeftLayer and RightLayer start null. Cloning is shallow: a copy shares its layers and
 * measurement list with the original.
 */
using System;
using System.Collections.Generic;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class Float : IConfigurationElement, ICloneable, IComparable
	{
		#region Fields
		private double thickness;
		private Int32 position;


		private Int32 manufacturerID;
		private string manufacturerName;
		private string productName;
		private Layer leftLayer;
		private Layer rightLayer;
		private List<Measurement> floatMeasurements;
		private string category;
		private System.Drawing.Color guicolor;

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
		#region Properties



		public double Thickness
		{
			get { return thickness; }
			set { thickness = value; }
		}

		public Int32 Position
		{
			get { return position; }
			set { position = value; }
		}

		public string ManufacturerName
		{
			get { return manufacturerName; }
			set { manufacturerName = value; }
		}

		public string ProductName
		{
			get { return productName; }
			set { productName = value; }
		}

		public Layer LeftLayer
		{
			get { return leftLayer; }
			set { leftLayer = value; }
		}

		public Layer RightLayer
		{
			get { return rightLayer; }
			set { rightLayer = value; }
		}

		/// <summary>
		/// Exposes the live list, so callers can add or remove entries directly; there is no setter
		/// to replace it.
		/// </summary>
		public List<Measurement> FloatMeasurements
		{
			get { return floatMeasurements; }
		}

		#endregion Properties


		#region Constructors
		public Float(double thickness, Int32 manufacturerID, string manufacturerName, string productName, string category, System.Drawing.Color guiColor)
		{
			this.thickness = thickness;
			this.manufacturerID = manufacturerID;
			this.manufacturerName = manufacturerName;
			this.productName = productName;
			leftLayer = null;
			rightLayer = null;
			floatMeasurements = new List<Measurement>();
			this.category = category;
			guicolor = guiColor;
		}

		/// <summary>
		/// Leaves thickness and Position at 0, the strings null and GuiColor at its default value,
		/// so callers set them afterwards.
		/// </summary>
		public Float()
		{
			leftLayer = null;
			rightLayer = null;
			floatMeasurements = new List<Measurement>();
		}

		#endregion End Of Constructors
		#region operations
		public void ClearFloatMeasurementList()
		{
			floatMeasurements.Clear();
		}

		public void AddFloatMeasurement(Measurement floatMeasurement)
		{
			floatMeasurements.Add(floatMeasurement);
		}

		#endregion End Of Methods

		#region ICloneable Members

		/// <summary>
		/// MemberwiseClone copies field references, so a measurement added to the clone also shows
		/// up on the original.
		/// </summary>
		public Float Clone()
		{
			return (Float)this.MemberwiseClone();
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

		/// <summary>
		/// Throws InvalidCastException if the argument is not a Float, and NullReferenceException
		/// if this ProductName is null. Example: 'Clear' 6 against 'Clear' 4 returns 1; different
		/// names fall back to the string comparison.
		/// </summary>
		public int CompareTo(object otherObject)
		{
			if (ProductName.CompareTo(((Float)otherObject).ProductName) == 0)
			{
				if (Thickness > ((Float)otherObject).Thickness)
				{
					return 1;
				}
				else if (Thickness < ((Float)otherObject).Thickness)
				{
					return -1;
				}
				else
				{
					return 0;
				}
			}
			else
				return ProductName.CompareTo(((Float)otherObject).ProductName);
		}

		#endregion
	}
}
