/*
 * Keeps the spectral and colorimetric reference tables, plus a location list, in one shared object
 * reached through GetOnlyInstance. Each table follows the same pattern. A getter hands out the
 * live list, and a lookup scans it for the first item with a matching key and throws when none
 * matches. An Add method appends new items. For the wavelength-keyed and numbered tables, Add
 * accepts only a key strictly above the last one, so those lists stay ascending with no duplicate
 * keys. Clear swaps every list for a new empty one.
 */
using System;
using System.Collections.Generic;

namespace Torbedex.GlassConfigurator.QuavoTix
{
    public class ReferenceValues
    {
        /// <summary>
        /// Each list is one reference table; its item type fixes the key it is looked up by.
        /// </summary>
        private List<D_lambdaItem>              d_lambdaValues;
        private List<S_global_EN410Item>        s_global_EN410Values;
        private List<U_lambdaItem>              u_lambdaValues;
        private List<Ra_betaItem>               ra_betaValues;
        private List<S_D65_EN410Item>           s_D65_EN410Values;
        private List<Ra_xyzQuerItem>            ra_xyzQuerValues;
        private List<Ra_UVWrItem>               ra_UVWrValues;
        private List<S_A_DIN5033Item>           s_A_DIN5033Values;
        private List<S_C_DIN5033Item>           s_C_DIN5033Values;
        private List<S_D65_DIN5033Item>         s_D65_DIN5033Values;
        private List<Sn2_DIN5033Item>           sn2_DIN5033Values;
        private List<Sn10_DIN5033Item>          sn10_DIN5033Values;
        private List<Normalized_Colorvalues2_DIN5033Item> normalized_Colorvalues2_DIN5033;
        private List<Normalized_Colorvalues10_DIN5033Item> normalized_Colorvalues10_DIN5033;
        private List<Location>                  locations;

        /// <summary>
        /// Created on the first request and reused afterward, so every caller reads and fills the
        /// same tables.
        /// </summary>
        private static ReferenceValues instance;

        static ReferenceValues()
        {
        }

        /// <summary>
        /// Private, so instances come only from GetOnlyInstance; the fourteen spectral and color
        /// lists start empty here.
        /// </summary>
        private ReferenceValues()
        {
            d_lambdaValues = new List<D_lambdaItem>();
            s_global_EN410Values = new List<S_global_EN410Item>();
            u_lambdaValues = new List<U_lambdaItem>();
            ra_betaValues = new List<Ra_betaItem>();
            s_D65_EN410Values = new List<S_D65_EN410Item>();
            ra_xyzQuerValues = new List<Ra_xyzQuerItem>();
            ra_UVWrValues = new List<Ra_UVWrItem>();
            s_A_DIN5033Values = new List<S_A_DIN5033Item>();
            s_C_DIN5033Values = new List<S_C_DIN5033Item>();
            s_D65_DIN5033Values = new List<S_D65_DIN5033Item>();
            sn2_DIN5033Values = new List<Sn2_DIN5033Item>();
            sn10_DIN5033Values = new List<Sn10_DIN5033Item>();
            normalized_Colorvalues2_DIN5033 = new List<Normalized_Colorvalues2_DIN5033Item>();
            normalized_Colorvalues10_DIN5033 = new List<Normalized_Colorvalues10_DIN5033Item>();
        }

        /// <summary>
        /// Returns the existing instance when there is one; otherwise it builds it first, so the
        /// first call decides when the tables are allocated.
        /// </summary>
        public static ReferenceValues GetOnlyInstance()
        {
            if (instance == null)
            {
                instance = new ReferenceValues();
            }

            return instance;
        }

        #region D_lambda
        /// <summary>
        /// Returns the stored list itself, not a copy; the ascending order is kept only for items
        /// added through AddD_lambdaItem.
        /// </summary>
        public List<D_lambdaItem> D_lambdaValues
        {
            get { return d_lambdaValues; }
        }

        /// <summary>
        /// A linear scan compares Lambda exactly; because Add keeps keys unique, at most one item
        /// can match. A wavelength never added, such as 385 when only 380 and 390 exist, throws
        /// rather than being interpolated.
        /// </summary>
        public D_lambdaItem GetD_lambdaItemFromLambda(int lambda)
        {
            foreach (D_lambdaItem item in d_lambdaValues)
            {
                if (item.Lambda == lambda)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Lambda = " + lambda);
        }

        /// <summary>
        /// Appends only in strictly ascending Lambda order, which is what keeps every key in this
        /// table unique.
        /// </summary>
        public void AddD_lambdaItem(D_lambdaItem item)
        {
            // exception gets raised when item is not in list order
            if (d_lambdaValues.Count > 0)
            {
                // Compares against the last element only. Example: with 380 last, 390 is appended,
                // while 380 or 370 throws and leaves the list unchanged.
                if (item.Lambda > d_lambdaValues[d_lambdaValues.Count - 1].Lambda)
                {
                    d_lambdaValues.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                // An empty list takes any item, so the first item added sets the starting
                // wavelength.
                d_lambdaValues.Add(item);
            }
        }
        #endregion

        #region S_global_EN410
        /// <summary>
        /// The live list, handed out in the same way as the other table getters.
        /// </summary>
        public List<S_global_EN410Item> S_global_EN410Values
        {
            get { return s_global_EN410Values; }
        }

        /// <summary>
        /// Same exact-match scan as the D lambda lookup; the first item with the requested Lambda
        /// is returned.
        /// </summary>
        public S_global_EN410Item GetS_global_EN410ItemFromLambda(int lambda)
        {
            foreach (S_global_EN410Item item in s_global_EN410Values)
            {
                if (item.Lambda == lambda)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Lambda = " + lambda);
        }

        public void AddS_global_EN410Item(S_global_EN410Item item)
        {
            // exception gets raised when item is not in list order
            if (s_global_EN410Values.Count > 0)
            {
                // Only a Lambda greater than the current last one is accepted; an equal value
                // counts as out of order.
                if (item.Lambda > s_global_EN410Values[s_global_EN410Values.Count - 1].Lambda)
                {
                    s_global_EN410Values.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                s_global_EN410Values.Add(item);
            }
        }
        #endregion

        #region U_lambda
        /// <summary>
        /// Hands out the list itself, so reads see every item added so far.
        /// </summary>
        public List<U_lambdaItem> U_lambdaValues
        {
            get { return u_lambdaValues; }
        }

        /// <summary>
        /// Scans from the start and throws when no item carries the requested wavelength.
        /// </summary>
        public U_lambdaItem GetU_lambdaItemFromLambda(int lambda)
        {
            foreach (U_lambdaItem item in u_lambdaValues)
            {
                if (item.Lambda == lambda)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Lambda = " + lambda);
        }

        public void AddU_lambdaItem(U_lambdaItem item)
        {
            // exception gets raised when item is not in list order
            if (u_lambdaValues.Count > 0)
            {
                // Example: after 300, 310 is appended but 300 throws, keeping the table ascending.
                if (item.Lambda > u_lambdaValues[u_lambdaValues.Count - 1].Lambda)
                {
                    u_lambdaValues.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                u_lambdaValues.Add(item);
            }
        }
        #endregion

        #region Ra_beta
        public List<Ra_betaItem> Ra_betaValues
        {
            get { return ra_betaValues; }
        }

        /// <summary>
        /// Returns the item holding the eight test color values for that wavelength; throws if the
        /// wavelength is absent.
        /// </summary>
        public Ra_betaItem GetRa_betaItemFromLambda(int lambda)
        {
            foreach (Ra_betaItem item in ra_betaValues)
            {
                if (item.Lambda == lambda)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Lambda = " + lambda);
        }

        public void AddRa_betaItem(Ra_betaItem item)
        {
            // exception gets raised when item is not in list order
            if (ra_betaValues.Count > 0)
            {
                // The same strictly-ascending rule as the other wavelength tables applies to this
                // check.
                if (item.Lambda > ra_betaValues[ra_betaValues.Count-1].Lambda)
                {
                    ra_betaValues.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                ra_betaValues.Add(item);
            }
        }
        #endregion

        #region S_D65_EN410
        public List<S_D65_EN410Item> S_D65_EN410Values
        {
            get { return s_D65_EN410Values; }
        }

        /// <summary>
        /// Exact wavelength match only; no neighbouring entry is substituted for a missing one.
        /// </summary>
        public S_D65_EN410Item GetS_D65_EN410ItemFromLambda(int lambda)
        {
            foreach (S_D65_EN410Item item in s_D65_EN410Values)
            {
                if (item.Lambda == lambda)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Lambda = " + lambda);
        }

        public void AddS_D65_EN410Item(S_D65_EN410Item item)
        {
            // exception gets raised when item is not in list order
            if (s_D65_EN410Values.Count > 0)
            {
                // A repeated wavelength is rejected here, so lookups never face two candidates.
                if (item.Lambda > s_D65_EN410Values[s_D65_EN410Values.Count - 1].Lambda)
                {
                    s_D65_EN410Values.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                s_D65_EN410Values.Add(item);
            }
        }
        #endregion

        #region Ra_xyzQuer
        public List<Ra_xyzQuerItem> Ra_xyzQuerValues
        {
            get { return ra_xyzQuerValues; }
        }

        /// <summary>
        /// Linear search over the table; the cost grows with the number of wavelengths loaded.
        /// </summary>
        public Ra_xyzQuerItem GetRa_xyzQuerItemFromLambda(int lambda)
        {
            foreach (Ra_xyzQuerItem item in ra_xyzQuerValues)
            {
                if (item.Lambda == lambda)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Lambda = " + lambda);
        }

        public void AddRa_xyzQuerItem(Ra_xyzQuerItem item)
        {
            // exception gets raised when item is not in list order
            if (ra_xyzQuerValues.Count > 0)
            {
                // New items must extend the table past its current highest wavelength.
                if (item.Lambda > ra_xyzQuerValues[ra_xyzQuerValues.Count - 1].Lambda)
                {
                    ra_xyzQuerValues.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                ra_xyzQuerValues.Add(item);
            }
        }
        #endregion

        #region Ra_UVWr
        public List<Ra_UVWrItem> Ra_UVWrValues
        {
            get { return ra_UVWrValues; }
        }

        /// <summary>
        /// This table is keyed by Number rather than by wavelength; matching is exact, and the
        /// error message names the number.
        /// </summary>
        public Ra_UVWrItem GetRa_UVWrItemFromNumber(int number)
        {
            foreach (Ra_UVWrItem item in ra_UVWrValues)
            {
                if (item.Number == number)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Number = " + number);
        }

        public void AddRa_UVWrItem(Ra_UVWrItem item)
        {
            // exception gets raised when item is not in list order
            if (ra_UVWrValues.Count > 0)
            {
                // Numbers must rise strictly: after 3, adding 4 or 10 works, while adding 3
                // throws.
                if (item.Number > ra_UVWrValues[ra_UVWrValues.Count-1].Number)
                {
                    ra_UVWrValues.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                ra_UVWrValues.Add(item);
            }
        }
        #endregion

        #region S_A_DIN5033
        public List<S_A_DIN5033Item> S_A_DIN5033Values
        {
            get { return s_A_DIN5033Values; }
        }

        /// <summary>
        /// Returns the first item whose Lambda equals the argument, or throws.
        /// </summary>
        public S_A_DIN5033Item GetS_A_DIN5033ItemFromLambda(int lambda)
        {
            foreach (S_A_DIN5033Item item in s_A_DIN5033Values)
            {
                if (item.Lambda == lambda)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Lambda = " + lambda);
        }

        public void AddS_A_DIN5033Item(S_A_DIN5033Item item)
        {
            // exception gets raised when item is not in list order
            if (s_A_DIN5033Values.Count > 0)
            {
                // Equal or lower wavelengths throw; the list is untouched in that case.
                if (item.Lambda > s_A_DIN5033Values[s_A_DIN5033Values.Count - 1].Lambda)
                {
                    s_A_DIN5033Values.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                s_A_DIN5033Values.Add(item);
            }
        }
        #endregion

        #region S_C_DIN5033
        public List<S_C_DIN5033Item> S_C_DIN5033Values
        {
            get { return s_C_DIN5033Values; }
        }

        /// <summary>
        /// Exact match on Lambda; a missing wavelength ends in an exception rather than a null.
        /// </summary>
        public S_C_DIN5033Item GetS_C_DIN5033ItemFromLambda(int lambda)
        {
            foreach (S_C_DIN5033Item item in s_C_DIN5033Values)
            {
                if (item.Lambda == lambda)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Lambda = " + lambda);
        }

        public void AddS_C_DIN5033Item(S_C_DIN5033Item item)
        {
            // exception gets raised when item is not in list order
            if (s_C_DIN5033Values.Count > 0)
            {
                // Keeps this table ascending and free of repeated wavelengths.
                if (item.Lambda > s_C_DIN5033Values[s_C_DIN5033Values.Count - 1].Lambda)
                {
                    s_C_DIN5033Values.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                s_C_DIN5033Values.Add(item);
            }
        }
        #endregion

        #region Sn2_DIN5033
        public List<Sn2_DIN5033Item> Sn2_DIN5033Values
        {
            get { return sn2_DIN5033Values; }
        }

        /// <summary>
        /// Throws when the wavelength was never added to this table.
        /// </summary>
        public Sn2_DIN5033Item GetSn2_DIN5033ItemFromLambda(int lambda)
        {
            foreach (Sn2_DIN5033Item item in sn2_DIN5033Values)
            {
                if (item.Lambda == lambda)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Lambda = " + lambda);
        }

        public void AddSn2_DIN5033Item(Sn2_DIN5033Item item)
        {
            // exception gets raised when item is not in list order
            if (sn2_DIN5033Values.Count > 0)
            {
                // Example: with 780 last, 790 is appended and 775 throws.
                if (item.Lambda > sn2_DIN5033Values[sn2_DIN5033Values.Count - 1].Lambda)
                {
                    sn2_DIN5033Values.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                sn2_DIN5033Values.Add(item);
            }
        }
        #endregion

        #region Sn10_DIN5033
        public List<Sn10_DIN5033Item> Sn10_DIN5033Values
        {
            get { return sn10_DIN5033Values; }
        }

        /// <summary>
        /// Same scan as the other wavelength tables, over this table's items only.
        /// </summary>
        public Sn10_DIN5033Item GetSn10_DIN5033ItemFromLambda(int lambda)
        {
            foreach (Sn10_DIN5033Item item in sn10_DIN5033Values)
            {
                if (item.Lambda == lambda)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Lambda = " + lambda);
        }

        public void AddSn10_DIN5033Item(Sn10_DIN5033Item item)
        {
            // exception gets raised when item is not in list order
            if (sn10_DIN5033Values.Count > 0)
            {
                // Only items above the current last wavelength are appended.
                if (item.Lambda > sn10_DIN5033Values[sn10_DIN5033Values.Count - 1].Lambda)
                {
                    sn10_DIN5033Values.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                sn10_DIN5033Values.Add(item);
            }
        }
        #endregion

        #region S_D65_DIN5033
        public List<S_D65_DIN5033Item> S_D65_DIN5033Values
        {
            get { return s_D65_DIN5033Values; }
        }

        /// <summary>
        /// Looks up by exact wavelength; each stored item already holds a Lambda in 1 to 2500 and a
        /// positive value from its own checks.
        /// </summary>
        public S_D65_DIN5033Item GetS_D65_DIN5033ItemFromLambda(int lambda)
        {
            foreach (S_D65_DIN5033Item item in s_D65_DIN5033Values)
            {
                if (item.Lambda == lambda)
                {
                    return item;
                }
            }

            throw new Exception("There is no data for Lambda = " + lambda);
        }

        public void AddS_D65_DIN5033Item(S_D65_DIN5033Item item)
        {
            // exception gets raised when item is not in list order
            if (s_D65_DIN5033Values.Count > 0)
            {
                // Adds the ordering rule on top of the range checks the item made when it was
                // built.
                if (item.Lambda > s_D65_DIN5033Values[s_D65_DIN5033Values.Count - 1].Lambda)
                {
                    s_D65_DIN5033Values.Add(item);
                }
                else
                {
                    throw new Exception("The item you want to add is not in order to the list.");
                }
            }
            else
            {
                s_D65_DIN5033Values.Add(item);
            }
        }
        #endregion

        #region Normalized_Colorvalues2_DIN5033
        public List<Normalized_Colorvalues2_DIN5033Item> Normalized_Colorvalues2_DIN5033Values
        {
            get { return normalized_Colorvalues2_DIN5033; }
        }

        /// <summary>
        /// Matches LightType with string Equals, which is ordinal and case-sensitive, so the
        /// requested name must match exactly.
        /// </summary>
        public Normalized_Colorvalues2_DIN5033Item GetNormalized_Colorvalues2_DIN5033ItemFromLightType(string lightType)
        {
            foreach (Normalized_Colorvalues2_DIN5033Item item in normalized_Colorvalues2_DIN5033)
            {
                if (item.LightType.Equals(lightType))
                {
                    return item;
                }
            }

            throw new Exception("There is no data for lightType = " + lightType);
        }
        
        /// <summary>
        /// No ordering or duplicate check: a second item with the same LightType is stored, but
        /// lookups keep returning the first one.
        /// </summary>
        public void AddNormalized_Colorvalues2_DIN5033Item(Normalized_Colorvalues2_DIN5033Item item)
        {
            normalized_Colorvalues2_DIN5033.Add(item);
        }
        #endregion

        #region Normalized_Colorvalues10_DIN5033
        public List<Normalized_Colorvalues10_DIN5033Item> Normalized_Colorvalues10_DIN5033Values
        {
            get { return normalized_Colorvalues10_DIN5033; }
        }

        /// <summary>
        /// The first row whose light-type name equals the argument exactly is returned; otherwise
        /// it throws.
        /// </summary>
        public Normalized_Colorvalues10_DIN5033Item GetNormalized_Colorvalues10_DIN5033ItemFromLightType(string lightType)
        {
            foreach (Normalized_Colorvalues10_DIN5033Item item in normalized_Colorvalues10_DIN5033)
            {
                if (item.LightType.Equals(lightType))
                {
                    return item;
                }
            }

            throw new Exception("There is no data for lightType = " + lightType);
        }
        
        /// <summary>
        /// Appends unconditionally; insertion order decides which duplicate a lookup finds.
        /// </summary>
        public void AddNormalized_Colorvalues10_DIN5033Item(Normalized_Colorvalues10_DIN5033Item item)
        {
            normalized_Colorvalues10_DIN5033.Add(item);
        }
        #endregion

        #region Location
        public List<Location> Locations
        {
            get { return locations; }
        }

        /// <summary>
        /// Matches Name exactly and case-sensitively; the first match wins.
        /// </summary>
        public Location GetLocationByName(string name)
        {
            foreach (Location item in locations)
            {
                if (item.Name.Equals(name))
                {
                    return item;
                }
            }

            throw new Exception("There is no data for name = " + name);
        }

        /// <summary>
        /// Appends without any check, so duplicate names can be stored.
        /// </summary>
        public void AddLocation(Location item)
        {
            locations.Add(item);
        }
        #endregion
        /// <summary>
        /// Replaces each list, the location list included, with a new empty one instead of emptying
        /// it in place. A list obtained earlier from a getter keeps its old contents and is no
        /// longer part of this object.
        /// </summary>
        public void Clear()
        {
            d_lambdaValues = new List<D_lambdaItem>();
            s_global_EN410Values = new List<S_global_EN410Item>();
            u_lambdaValues = new List<U_lambdaItem>();
            ra_betaValues = new List<Ra_betaItem>();
            s_D65_EN410Values = new List<S_D65_EN410Item>();
            ra_xyzQuerValues = new List<Ra_xyzQuerItem>();
            ra_UVWrValues = new List<Ra_UVWrItem>();
            s_A_DIN5033Values = new List<S_A_DIN5033Item>();
            s_C_DIN5033Values = new List<S_C_DIN5033Item>();
            s_D65_DIN5033Values = new List<S_D65_DIN5033Item>();
            sn2_DIN5033Values = new List<Sn2_DIN5033Item>();
            sn10_DIN5033Values = new List<Sn10_DIN5033Item>();
            normalized_Colorvalues2_DIN5033 = new List<Normalized_Colorvalues2_DIN5033Item>();
            normalized_Colorvalues10_DIN5033 = new List<Normalized_Colorvalues10_DIN5033Item>();
            locations = new List<Location>();
        }
    }
}
