/*
 * Holds one light-type row of normalized color values: the light-type name used as the lookup key
 * and six numbers, all stored as given with no range checks.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
    public class Normalized_Colorvalues10_DIN5033Item
    {
        private string mLightType;
        private double mX;
        private double mY;
        private double mZ;
        private double mXw;
        private double mYw;
        private double mZw;

        public Normalized_Colorvalues10_DIN5033Item(string lightType, double x, double y, double z, double Xw, double Yw, double Zw)
        {
            // The name goes straight to the field; the six numbers pass through their setters,
            // which only store the value.
            this.mLightType = lightType;
            this.x = x;
            this.Xw = Xw;
            this.y = y;
            this.Yw = Yw;
            this.z = z;
            this.Zw = Zw;
        }

        /// <summary>
        /// ReferenceValues compares this with a case-sensitive Equals when it looks rows up, so
        /// spelling and case must match exactly.
        /// </summary>
        public string LightType
        {
            get { return mLightType; }
            set { mLightType = value; }
        }

        public double x
        {
            get { return mX; }
            set { mX = value; }
        }

        public double y
        {
            get { return mY; }
            set { mY = value; }
        }

        public double z
        {
            get { return mZ; }
            set { mZ = value; }
        }

        public double Xw
        {
            get { return mXw; }
            set { mXw = value; }
        }

        public double Yw
        {
            get { return mYw; }
            set { mYw = value; }
        }

        public double Zw
        {
            get { return mZw; }
            set { mZw = value; }
        }
    }
}
