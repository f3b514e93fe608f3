/*
 * Holds one row of a reference table: a whole-number wavelength paired with a positive spectral
 * value. Both are checked on every assignment, so an out-of-range row throws instead of being
 * stored.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
    public class S_D65_DIN5033Item
    {
        private int lambda;
        private double s_D65;

        public S_D65_DIN5033Item(int Lambda, double S_D65)
        {
            this.Lambda = Lambda;
            this.S_D65 = S_D65;
        }

        public int Lambda
        {
            get { return lambda; }
            set
            {
                // Accepts 1 through 2500 inclusive; 0, negatives and 2510 all throw.
                if (value > 0 && value <= 2500)
                    lambda = value;
                else
                    throw new Exception("Lambda value '" + value + "' is out of range (0 < Lambda <= 2500)");
            }
        }

        public double S_D65
        {
            get { return s_D65; }
            set
            {
                // Zero is rejected as well as negatives.
                if (value > 0)
                    s_D65 = value;
                else
                    throw new Exception("S_D65 value '" + value + "' is out of range (0 < S_D65)");
            }
        }
    }
}
