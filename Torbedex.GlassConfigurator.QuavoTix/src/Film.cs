/*
 * Describes one film product: its manufacturer, product name, category, thickness, display color,
 * position and list of measurements. Films with the same product name sort by thickness; otherwise
 * films in the same category sort by product name, and the rest by category. Clone makes a shallow
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Torbedex.GlassConfigurator.QuavoTix
{
    public class Film:IConfigurationElement,ICloneable,System.IComparable
    {
        private double thickness;
        private int position;
        private string manufacturerName;
        private string productName;
        private List<Measurement> filmMeasurements;
        private string category;
        private Color guicolor;
        private int manufacturerID;

        #region Accessors
        public int ManufacturerID
        {
            get { return manufacturerID; }
            set { manufacturerID = value; }
        }

        public Color GuiColor
        {
            get { return guicolor; }
            set { guicolor = value; }
        }

        public string Category 
        {
            get { return category; }
            set { category = value; }
        }

        public double Thickness
        {
            get { return thickness; }
            set { thickness = value; }
        }

        public int Position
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

        /// <summary>
        /// Read-only reference to the live list; entries change through AddFilmMeasurement and
        /// ClearFilmMeasurementList, or directly on the list.
        /// </summary>
        public List<Measurement> FilmMeasurements
        {
            get { return filmMeasurements; }
        }
        #endregion

        /// <summary>
        /// Position is not set here and stays 0; the measurement list starts empty.
        /// </summary>
        public Film(int manufacturerID, double thickness, string manufacturerName, string productName,string category,Color guiColor)
        {
            this.thickness = thickness;
            this.manufacturerName = manufacturerName;
            this.productName = productName;
            filmMeasurements = new List<Measurement>();
            this.category = category;
            this.guicolor = guiColor;
            this.manufacturerID = manufacturerID;
        }

        /// <summary>
        /// Leaves every field at its default, so the strings and the measurement list are null and
        /// the color is Color.Empty.
        /// </summary>
        public Film() { }

        public void ClearFilmMeasurementList()
        {
            filmMeasurements.Clear();
        }

        public void AddFilmMeasurement(Measurement floatMeasurement)
        {
            filmMeasurements.Add(floatMeasurement);
        }
        /// <summary>
        /// MemberwiseClone copies fields one by one, so the clone shares the original's measurement
        /// list: adding or clearing measurements on either one changes both.
        /// </summary>
        public Film Clone()
        {
            return (Film)this.MemberwiseClone();
        }

        /// <summary>
        /// Explicit interface version, so ICloneable callers get the same shallow copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override string ToString()
        {
            return productName;
        }
        /// <summary>
        /// Casts the argument to Film, so any other type throws InvalidCastException. Example: two
        /// films with the same name compare by thickness, 4 against 6 giving -1, even if their
        /// categories differ. Films with different names but the same category compare by name;
        /// otherwise the categories decide.
        /// </summary>
        public int CompareTo(object otherObject)
        {
            // String CompareTo is culture-sensitive, so the sort order follows the current
            // culture's rules.
            if (this.ProductName.CompareTo(((Film)otherObject).ProductName) == 0)
            {
                if (this.Thickness > ((Film)otherObject).Thickness)
                {
                    return 1;
                }
                else if (this.Thickness < ((Film)otherObject).Thickness)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            else if (this.Category.CompareTo(((Film)otherObject).Category) == 0)
            {
                return this.ProductName.CompareTo(((Film)otherObject).ProductName);
            }
            else
            {
                return this.Category.CompareTo(((Film)otherObject).Category);
            }
        }
    }
}
