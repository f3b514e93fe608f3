/*
 * Carries the outcome of one glazing calculation: scalar optical, solar and thermal figures,
 * per-wavelength transmission and reflection values, and color values. All scalars are plain
 * auto-properties that start at zero. The spectral dictionary and the color object are created
 * along with the instance, so callers fill them in place. SpectralValueList turns the dictionary
 * into an ordered list for charting.
 */
using System;
using System.Collections.Generic;

namespace Torbedex.GlassConfigurator.QuavoTix
{
    public class GostResult : INormGostResult, INormResult
    {
        /// <summary>
        /// Keyed by wavelength; the chart list reads only keys on the 10-step grid from 300 to
        /// 2500.
        /// </summary>
        private Dictionary<int, TauRhoInRhoOut> mSpectralValues = new Dictionary<int, TauRhoInRhoOut>();
        private ColorValues mColorValues = new ColorValues();

        /// <summary>
        /// Sets the scalars to zero explicitly; DesignR and DesignRrounded are not listed but still
        /// start at zero as default doubles.
        /// </summary>
        public GostResult()
        {
            this.TauUV = 0;
            this.TauV = 0;
            this.RhoVin = 0;
            this.RhoVout = 0;
            this.Ra = 0;

            this.TauE = 0;
            this.RhoEin = 0;
            this.RhoEout = 0;

            this.AlphaE = 0;
            this.qi = 0;
            this.g = 0;

            this.SC = 0;

            this.Ug = 0;
            this.UgRounded = 0;
            this.DesignUgRounded = 0;
            this.DesignUg = 0;

            this.R = 0;
            this.Rrounded = 0;
        }

        public double AlphaE
        {
            get;
            set;
        }

        public double g
        {
            get;
            set;
        }

        public double qi
        {
            get;
            set;
        }

        public double Ra
        {
            get;
            set;
        }

        public double RhoEin
        {
            get;
            set;
        }

        public double RhoEout
        {
            get;
            set;
        }

        public double RhoVin
        {
            get;
            set;
        }

        public double RhoVout
        {
            get;
            set;
        }

        public double SC
        {
            get;
            set;
        }

        public double TauE
        {
            get;
            set;
        }

        public double TauUV
        {
            get;
            set;
        }

        public double TauV
        {
            get;
            set;
        }

        public double Ug
        {
            get;
            set;
        }

        public Double UgRounded
        {
            get;
            set;
        }

        public double R
        {
            get;
            set;
        }

        public double Rrounded
        {
            get;
            set;
        }

        public double DesignUg
        {
            get;
            set;
        }

        public double DesignUgRounded
        {
            get;
            set;
        }

        public double DesignR
        {
            get;
            set;
        }

        public double DesignRrounded
        {
            get;
            set;
        }

        /// <summary>
        /// Has no setter: the same dictionary lives as long as the result, and entries are added
        /// through this reference.
        /// </summary>
        public Dictionary<int,TauRhoInRhoOut> SpectralValues
        {
            get { return mSpectralValues; }
        }

        public List<ChartData> SpectralValueList
        {
            get
            {
                // A new list is built on every read, so changes to the dictionary show up on the
                // next call.
                List<ChartData> lret = new List<ChartData>();

                // Walks 221 wavelengths in ascending order. Example: keys 300, 305 and 310 give
                // entries for 300 and 310 only, since 305 is off the grid.
                for (int i = 300; i <= 2500; i += 10)
                {
                    // A wavelength absent from the dictionary throws KeyNotFoundException, which
                    // is caught so that wavelength is simply left out of the list.
                    try
                    {
                        // ChartData is filled field by field without new, which the language
                        // allows only for a value type, so each list entry is its own copy of the
                        // pair.
                        ChartData cd;
                        cd.Lambda = i;
                        cd.TauRho = mSpectralValues[i];

                        lret.Add(cd);
                    }
                    catch (KeyNotFoundException)
                    {}
                }
                return lret;
            }
        }

        /// <summary>
        /// The setter replaces the instance that was created with the result.
        /// </summary>
        public ColorValues ColorValues
        {
            get { return mColorValues; }
            set { mColorValues = value; }
        }
    }
}
