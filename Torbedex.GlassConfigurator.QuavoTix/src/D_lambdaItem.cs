/*
 * Holds one wavelength row with a fraction D between 0 and 1, validating both values on assignment
 * so a bad row throws during construction.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
    public class D_lambdaItem
    {
        private int lambda;
        private double d;

        public D_lambdaItem(int Lambda, double D)
        {
            // D is assigned before Lambda, so when both are invalid the D message is the one
            // raised.
            this.D = D;
            this.Lambda = Lambda;
        }

        public int Lambda 
        {
            get { return lambda; }
            set
            { 
                if ( value > 0 && value <= 2500 )
                    lambda = value;
                else
                    throw new Exception("Lambda value '" + value + "' is out of range (0 < Lambda <= 2500)");
            } 
        }

        public double D
        {
            get { return d; }
            set
            {
                // Both bounds are inclusive here: 0 and 1 are kept, while -0.1 or 1.01 throws.
                if (value >= 0 && value <= 1)
                    d = value;
                else 
                    throw new Exception("D value '" + value + "' is out of range (0 <= D <= 1)");
            }
        }
    }
}
