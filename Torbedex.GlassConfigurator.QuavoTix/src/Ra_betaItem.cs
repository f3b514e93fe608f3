/*
 * Holds one wavelength row with eight values, each a fraction above zero and at most one. They are
 * stored in an eight-element array that TestColorValue exposes. The constructor assigns the
 * wavelength and then Value1 to Value8 in turn, each through its checked setter, so a bad value
 * throws before the object exists. Values map to array positions in order: Value1 is index 0 and
 * Value8 is index 7.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
    public class Ra_betaItem
    {
        private int lambda;
        /// <summary>
        /// Allocated by whichever value setter runs first; the constructor always runs all eight
        /// setters, so a constructed item always has the full array.
        /// </summary>
        private double[] mTestColorValue;

        public Ra_betaItem(int Lambda, double Value1, double Value2, double Value3, double Value4, double Value5, double Value6, double Value7, double Value8)
        {
            // Lambda is checked first, so a bad wavelength is reported before any value.
            this.Lambda = Lambda;
            this.Value1 = Value1;
            this.Value2 = Value2;
            this.Value3 = Value3;
            this.Value4 = Value4;
            this.Value5 = Value5;
            this.Value6 = Value6;
            this.Value7 = Value7;
            this.Value8 = Value8;
        }

        public int Lambda
        {
            get { return lambda; }
            set
            {
                if (value > 0 && value <= 2500)
                    lambda = value;
                else
                    throw new Exception("Lambda value '" + value + "' is out of range (0 < Lambda <= 2500)");
            }
        }


        public double Value1
        {
            // Reads index 0 of the shared array.
            get { return mTestColorValue[0]; }
            set
            {
                // Allocates the array on first write; each of the eight setters carries the same
                // guard, so the order of assignment does not matter.
                if ( mTestColorValue == null) mTestColorValue = new double[8];

                // Zero is rejected, unlike in D_lambdaItem where 0 is allowed: 0.5 and 1 are
                // stored, while 0 and 1.2 throw.
                if (value > 0 && value <= 1)
                    mTestColorValue[0] = value;
                else
                    throw new Exception("Value 1 '" + value + "' is out of range (0 < Value 1 <= 1)");
            }
        }

        public double Value2
        {
            get { return mTestColorValue[1]; }
            set
            {
                if (mTestColorValue == null) mTestColorValue = new double[8];

                if (value > 0 && value <= 1)
                    mTestColorValue[1] = value;
                else
                    throw new Exception("Value 2 '" + value + "' is out of range (0 < Value 2 <= 1)");
            }
        }

        public double Value3
        {
            get { return mTestColorValue[2]; }
            set
            {
                if (mTestColorValue == null) mTestColorValue = new double[8];

                if (value > 0 && value <= 1)
                    mTestColorValue[2] = value;
                else
                    throw new Exception("Value 3 '" + value + "' is out of range (0 < Value 3 <= 1)");
            }
        }

        public double Value4
        {
            get { return mTestColorValue[3]; }
            set
            {
                if (mTestColorValue == null) mTestColorValue = new double[8];

                if (value > 0 && value <= 1)
                    mTestColorValue[3] = value;
                else
                    throw new Exception("Value 4 '" + value + "' is out of range (0 < Value 4 <= 1)");
            }
        }

        public double Value5
        {
            get { return mTestColorValue[4]; }
            set
            {
                if (mTestColorValue == null) mTestColorValue = new double[8];

                if (value > 0 && value <= 1)
                    mTestColorValue[4] = value;
                else
                    throw new Exception("Value 5 '" + value + "' is out of range (0 < Value 5 <= 1)");
            }
        }

        public double Value6
        {
            get { return mTestColorValue[5]; }
            set
            {
                if (mTestColorValue == null) mTestColorValue = new double[8];

                if (value > 0 && value <= 1)
                    mTestColorValue[5] = value;
                else
                    throw new Exception("Value 6 '" + value + "' is out of range (0 < Value 6 <= 1)");
            }
        }

        public double Value7
        {
            get { return mTestColorValue[6]; }
            set
            {
                if (mTestColorValue == null) mTestColorValue = new double[8];

                if (value > 0 && value <= 1)
                    mTestColorValue[6] = value;
                else
                    throw new Exception("Value 7 '" + value + "' is out of range (0 < Value 7 <= 1)");
            }
        }

        public double Value8
        {
            // Reads the last slot, index 7.
            get { return mTestColorValue[7]; }
            set
            {
                if (mTestColorValue == null) mTestColorValue = new double[8];

                if (value > 0 && value <= 1)
                    mTestColorValue[7] = value;
                else
                    throw new Exception("Value 8 '" + value + "' is out of range (0 < Value 8 <= 1)");
            }
        }

        /// <summary>
        /// Returns the backing array itself, so it reflects later changes made through Value1 to
        /// Value8. Writing an element of the returned array changes the matching value directly,
        /// without its setter's range check.
        /// </summary>
        public double[] TestColorValue
        {
            get { return mTestColorValue;  }
        }
    }
}
