/*
 * Groups the measured data for one thickness: a reference float, an epsilon value and an ordered
 * list of measurement items.
 */
using System.Collections.Generic;

namespace Torbedex.GlassConfigurator.QuavoTix
{
    public class Measurement
    {
        private Float referenceFloat;
        private double epsilon;
        private List<MeasurementItem> measurementItems;
        private double thickness;

        /// <summary>
        /// Thickness is fixed here and has no setter; the item list starts empty and ReferenceFloat
        /// starts null.
        /// </summary>
        public Measurement(double thickness)
        {
            this.thickness = thickness;
            measurementItems = new List<MeasurementItem>();
        }

        public Float ReferenceFloat
        {
            get { return referenceFloat; }
            set { referenceFloat = value; }
        }
        public double Epsilon
        {
            get { return epsilon; }
            set { epsilon = value; }
        }
        /// <summary>
        /// The setter replaces the whole list, so code still holding the old list no longer sees
        /// later changes.
        /// </summary>
        public List<MeasurementItem> MeasurementItems
        {
            get { return measurementItems; }
            set { measurementItems = value; }
        }
        public double Thickness
        {
            get { return thickness; }
        }
    }
}
