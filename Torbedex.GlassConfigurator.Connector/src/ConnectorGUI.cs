/*
 * Reads the glass configurator's catalog and reference data from a database through the connector
 * held in myCon, and turns query rows into domain objects: floats, layers, films, gases, their
 * spectral measurements, reference tables, translations, settings and sound reduction values.
 * Product and manufacturer names are stored in an encoded digit form, so filters on such a name
 * pass it through EncryptString and names read back pass through DecryptString; the two routines
 * must stay exact inverses. Many readers run a parent query and then one child query per parent
 * row, building one object per parent and filling its item list from the child rows. All SQL text
 * is built by concatenation, with decimals rewritten from comma to dot and some free-text values
 * passed through the two escape helpers. Callers reach the single instance through
 * GetOnlyInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Security.Cryptography;
using System.IO;
using System.Drawing;
using Torbedex.GlassConfigurator.QuavoTix;

namespace Torbedex.GlassConfigurator.Connector
{
    /// <summary>
    /// Implements IConnectorGUI with a private constructor, so other code obtains it only through
    /// GetOnlyInstance.
    /// </summary>
    public class ConnectorGUI:IConnectorGUI
    {
        /// <summary>
        /// Connector that every query in this class goes through; GetDatabaseCreationDate repoints
        /// its LocalDatabaseLocation for one query and then restores it.
        /// </summary>
        private SQLiteConnector myCon = SQLiteConnector.GetOnlyInstance();
        /// <summary>
        /// Holds the instance created by the first GetOnlyInstance call.
        /// </summary>
        private static ConnectorGUI instance;

        private ConnectorGUI()
        {
        }

        /// <summary>
        /// Stores the location on the connector in myCon, not in this class, so it is read from
        /// there by anything that uses that connector's LocalDatabaseLocation.
        /// </summary>
        public void SetDatabaseLocation(string databaseLocation)
        {
            myCon.LocalDatabaseLocation = databaseLocation;
        }

        /// <summary>
        /// The first call creates the instance, and every later call returns that same object.
        /// </summary>
        public static ConnectorGUI GetOnlyInstance()
        {
            if (instance == null)
            {
                instance = new ConnectorGUI();
            }

            return instance;
        }

        #region GlassConfigurator Kernel Connection
        //<Basic 1 Floats>        
        public List<Float> ReadAllAvailableFloatsFromDatabase(bool IsUnrestricted)
        {
            List<Float> AvailableFloats = new List<Float>();
            
            // Unrestricted mode reads every row of v_AvailableSubstrates. Restricted mode runs the
            // same query but keeps only rows whose IsAllowed is not zero.
            if (IsUnrestricted)
            {
                foreach (DataRow dr in myCon.GetDataTableFromQuery("select AllowedThicknessValue, ManufacturerID, ManufacturerName, SubstrateName, SubstrateTypeName, SubstrateTypeColor from v_AvailableSubstrates order by 2,4,3,1").Rows)
            {
                    // Names come back encoded and are decoded before use. The color column holds a
                    // packed ARGB integer for Color.FromArgb. Numeric columns go through ToString
                    // first, so Convert parses them with the current culture.
                    AvailableFloats.Add(new Float(Convert.ToDouble(dr["AllowedThicknessValue"].ToString()), Convert.ToInt32(dr["ManufacturerID"].ToString()),DecryptString(dr["ManufacturerName"].ToString()), DecryptString(dr["SubstrateName"].ToString()), DecryptString(dr["SubstrateTypeName"].ToString()), Color.FromArgb(Convert.ToInt32(dr["SubstrateTypeColor"].ToString()))));
            }
            }
            else
            {
                foreach (DataRow dr in myCon.GetDataTableFromQuery("select AllowedThicknessValue, ManufacturerID, ManufacturerName, SubstrateName, SubstrateTypeName, SubstrateTypeColor from v_AvailableSubstrates where IsAllowed != 0 order by 2,4,3,1").Rows)
                {
                AvailableFloats.Add(new Float(Convert.ToDouble(dr["AllowedThicknessValue"].ToString()), Convert.ToInt32(dr["ManufacturerID"].ToString()), DecryptString(dr["ManufacturerName"].ToString()), DecryptString(dr["SubstrateName"].ToString()), DecryptString(dr["SubstrateTypeName"].ToString()), Color.FromArgb(Convert.ToInt32(dr["SubstrateTypeColor"].ToString()))));
            }
            }
            // This replaces the query's order by: the returned order is the one given by Float's
            // default comparison.
            AvailableFloats.Sort();
            return AvailableFloats;
        }

        /// <summary>
        /// Builds one Measurement per distinct width recorded for the float's manufacturer and
        /// product, and fills each with one MeasurementItem per wavelength row of that width. The
        /// names are encoded so they match the stored form.
        /// </summary>
        public List<Measurement> ReadAllAvailableMeasurementsFromDatabase(Float choosedFloat)
        {
            List<Measurement> Measurements = new List<Measurement>();

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select distinct width from v_SubstrateMeasurement where ManufacturerName = '" + EncryptString(choosedFloat.ManufacturerName) + "' and SubstrateName = '" + EncryptString(choosedFloat.ProductName) + "'").Rows)
            {
                Measurement CurrentMeasurement = new Measurement(Convert.ToInt32(dr[0]));
                // The width is written back into SQL after a comma decimal separator is replaced
                // by a dot, so a culture that prints 4,5 still sends 4.5. This query runs once per
                // width row.
                foreach (DataRow mr in myCon.GetDataTableFromQuery("select Lambda, Tau, Rho, Rho_ from v_SubstrateMeasurement where ManufacturerName = '" + EncryptString(choosedFloat.ManufacturerName) + "' and SubstrateName = '" + EncryptString(choosedFloat.ProductName) + "' and Width = " + dr[0].ToString().Replace(",",".")).Rows)
                {
                    // Each row gives one wavelength with its Tau, Rho and Rho_ values.
                    MeasurementItem CurrentMeasurementItem = new MeasurementItem(Convert.ToInt32(mr["Lambda"]), Convert.ToDouble(mr["Tau"]), Convert.ToDouble(mr["Rho"]), Convert.ToDouble(mr["Rho_"]));
                    CurrentMeasurement.MeasurementItems.Add(CurrentMeasurementItem);
                }
                Measurements.Add(CurrentMeasurement);
            }

            return Measurements;
        }
        // </Basic 1 Floats>

        //<Basic 2 Gases>
        public List<Gas> ReadAllAvailableGasesFromDatabase()
        {
            List<Gas> AvailableGases = new List<Gas>();

            // Builds one Gas per distinct gas name, in name order, and fills it from that gas's
            // temperature rows.
            foreach (DataRow dr in myCon.GetDataTableFromQuery("select distinct GasName from v_Gases order by 1").Rows)
            {
                Gas CurrentGas = new Gas();
                CurrentGas.Name = dr["GasName"].ToString();
                // Gas names are compared unencoded, so only single quotes are escaped here.
                foreach (DataRow gr in myCon.GetDataTableFromQuery("select TemperatureDegree, Rho, My, c, Lambda from v_Gases where GasName = '" + EscapeSqlLiteral(dr["GasName"].ToString()) + "'").Rows)
                {
                    // Each row gives one temperature and four property values, and that same
                    // temperature is passed to each of the four setters.
                    CurrentGas.density(Convert.ToDouble(gr["TemperatureDegree"]), Convert.ToDouble(gr["Rho"]));
                    CurrentGas.viscosity(Convert.ToDouble(gr["TemperatureDegree"]), Convert.ToDouble(gr["My"]));
                    CurrentGas.heatCapacity(Convert.ToDouble(gr["TemperatureDegree"]), Convert.ToDouble(gr["c"]));
                    CurrentGas.thermalConductivity(Convert.ToDouble(gr["TemperatureDegree"]), Convert.ToDouble(gr["Lambda"]));
                }
                AvailableGases.Add(CurrentGas);
            }

            return AvailableGases;
        }
        //</Basic 2 Gases>

        //<Basic 3 ReferenceValues>       
        public ReferenceValues ReadAllReferenceValuesFromDatabase()
        {
            // Clear is invoked on the object from GetOnlyInstance before any row is added. Both
            // reference readers begin this way, so a load does not start on top of the tables an
            // earlier call left behind.
            ReferenceValues.GetOnlyInstance().Clear();
            ReferenceValues rv = ReferenceValues.GetOnlyInstance();

            // Only this table is ordered by Lambda in SQL; the other tables arrive in the order
            // the views return them.
            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, D from v_a_EN410_D_Lambda order by Lambda").Rows)
            {
                rv.AddD_lambdaItem(new D_lambdaItem(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["D"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, Color_1, Color_2, Color_3, Color_4, Color_5, Color_6, Color_7, Color_8 from v_a_EN410_Ra_Beta").Rows)
            {
                rv.AddRa_betaItem(new Ra_betaItem(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["Color_1"]), Convert.ToDouble(dr["Color_2"]), Convert.ToDouble(dr["Color_3"]), Convert.ToDouble(dr["Color_4"]), Convert.ToDouble(dr["Color_5"]), Convert.ToDouble(dr["Color_6"]), Convert.ToDouble(dr["Color_7"]), Convert.ToDouble(dr["Color_8"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select ColorNr, U_r, V_R, W_r from v_a_EN410_Ra_UVWr").Rows)
            {
                rv.AddRa_UVWrItem(new Ra_UVWrItem(Convert.ToInt32(dr["ColorNr"]), Convert.ToDouble(dr["U_r"]), Convert.ToDouble(dr["V_R"]), Convert.ToDouble(dr["W_r"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, x_Quer, y_Quer, z_Quer from v_a_EN410_Ra_xyzQuer").Rows)
            {
                rv.AddRa_xyzQuerItem(new Ra_xyzQuerItem(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["x_Quer"]), Convert.ToDouble(dr["y_Quer"]), Convert.ToDouble(dr["z_Quer"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, S_D65 from v_a_EN410_S_D65").Rows)
            {
                rv.AddS_D65_EN410Item(new S_D65_EN410Item(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["S_D65"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, S_Global from v_a_EN410_S_Global").Rows)
            {
                rv.AddS_global_EN410Item(new S_global_EN410Item(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["S_Global"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, U from v_a_EN410_U_Lambda").Rows)
            {
                rv.AddU_lambdaItem(new U_lambdaItem(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["U"])));
            }

            // The same view is read twice, once filtered to Degrees = 10 and once to Degrees = 2,
            // and each result feeds its own collection.
            foreach (DataRow dr in myCon.GetDataTableFromQuery("select LightTypeName, x, y, z, Xw, Yw, Zw from v_DIN5033_Normalized_Colorvalues where Degrees = 10").Rows)
            {
                rv.AddNormalized_Colorvalues10_DIN5033Item(new Normalized_Colorvalues10_DIN5033Item((dr["LightTypeName"]).ToString(), Convert.ToDouble((dr["x"]).ToString()), Convert.ToDouble(dr["y"].ToString()), Convert.ToDouble(dr["z"].ToString()), Convert.ToDouble(dr["Xw"].ToString()), Convert.ToDouble(dr["Yw"].ToString()), Convert.ToDouble(dr["Zw"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select LightTypeName, x, y, z, Xw, Yw, Zw from v_DIN5033_Normalized_Colorvalues where Degrees = 2").Rows)
            {
                rv.AddNormalized_Colorvalues2_DIN5033Item(new Normalized_Colorvalues2_DIN5033Item(dr["LightTypeName"].ToString(), Convert.ToDouble(dr["x"].ToString()), Convert.ToDouble(dr["y"].ToString()) , Convert.ToDouble(dr["z"].ToString()), Convert.ToDouble(dr["Xw"].ToString()), Convert.ToDouble(dr["Yw"].ToString()), Convert.ToDouble(dr["Zw"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, S_A from v_a_DIN5033_S_A").Rows)
            {
                rv.AddS_A_DIN5033Item(new S_A_DIN5033Item(Convert.ToInt32(dr["Lambda"].ToString()), Convert.ToDouble(dr["S_A"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, S_C from v_a_DIN5033_S_C").Rows)
            {
                rv.AddS_C_DIN5033Item(new S_C_DIN5033Item(Convert.ToInt32(dr["Lambda"].ToString()), Convert.ToDouble(dr["S_C"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, x, y, z from v_a_DIN5033_Sn10").Rows)
            {
                rv.AddSn10_DIN5033Item(new Sn10_DIN5033Item(Convert.ToInt32(dr["Lambda"].ToString()), Convert.ToDouble(dr["x"].ToString()), Convert.ToDouble(dr["y"].ToString()), Convert.ToDouble(dr["z"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, x, y, z from v_a_DIN5033_Sn2").Rows)
            {
                rv.AddSn2_DIN5033Item(new Sn2_DIN5033Item(Convert.ToInt32(dr["Lambda"].ToString()), Convert.ToDouble(dr["x"].ToString()), Convert.ToDouble(dr["y"].ToString()), Convert.ToDouble(dr["z"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, S_D65 from v_a_DIN5033_S").Rows)
            {
                rv.AddS_D65_DIN5033Item(new S_D65_DIN5033Item(Convert.ToInt32(dr["Lambda"].ToString()), Convert.ToDouble(dr["S_D65"].ToString())));
            }
            
            return rv;
        }
        /// <summary>
        /// Loads the same collections through the same Add methods as
        /// ReadAllReferenceValuesFromDatabase. The D_lambda, S_Global and U_lambda tables come from
        /// the ISO9050 views instead, and location rows are loaded as well.
        /// </summary>
        public ReferenceValues ReadAllReferenceValuesFromDatabaseGOST()
        {
            ReferenceValues.GetOnlyInstance().Clear();
            ReferenceValues rv = ReferenceValues.GetOnlyInstance();

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, D from v_a_ISO9050_D_Lambda order by Lambda").Rows)
            {
                rv.AddD_lambdaItem(new D_lambdaItem(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["D"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, Color_1, Color_2, Color_3, Color_4, Color_5, Color_6, Color_7, Color_8 from v_a_EN410_Ra_Beta").Rows)
            {
                rv.AddRa_betaItem(new Ra_betaItem(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["Color_1"]), Convert.ToDouble(dr["Color_2"]), Convert.ToDouble(dr["Color_3"]), Convert.ToDouble(dr["Color_4"]), Convert.ToDouble(dr["Color_5"]), Convert.ToDouble(dr["Color_6"]), Convert.ToDouble(dr["Color_7"]), Convert.ToDouble(dr["Color_8"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select ColorNr, U_r, V_R, W_r from v_a_EN410_Ra_UVWr").Rows)
            {
                rv.AddRa_UVWrItem(new Ra_UVWrItem(Convert.ToInt32(dr["ColorNr"]), Convert.ToDouble(dr["U_r"]), Convert.ToDouble(dr["V_R"]), Convert.ToDouble(dr["W_r"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, x_Quer, y_Quer, z_Quer from v_a_EN410_Ra_xyzQuer").Rows)
            {
                rv.AddRa_xyzQuerItem(new Ra_xyzQuerItem(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["x_Quer"]), Convert.ToDouble(dr["y_Quer"]), Convert.ToDouble(dr["z_Quer"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, S_D65 from v_a_EN410_S_D65").Rows)
            {
                rv.AddS_D65_EN410Item(new S_D65_EN410Item(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["S_D65"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, S_Global from v_a_ISO9050_S_Global").Rows)
            {
                rv.AddS_global_EN410Item(new S_global_EN410Item(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["S_Global"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, U from v_a_ISO9050_U_Lambda").Rows)
            {
                rv.AddU_lambdaItem(new U_lambdaItem(Convert.ToInt32(dr["Lambda"]), Convert.ToDouble(dr["U"])));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select LightTypeName, x, y, z, Xw, Yw, Zw from v_DIN5033_Normalized_Colorvalues where Degrees = 10").Rows)
            {
                rv.AddNormalized_Colorvalues10_DIN5033Item(new Normalized_Colorvalues10_DIN5033Item((dr["LightTypeName"]).ToString(), Convert.ToDouble((dr["x"]).ToString()), Convert.ToDouble(dr["y"].ToString()), Convert.ToDouble(dr["z"].ToString()), Convert.ToDouble(dr["Xw"].ToString()), Convert.ToDouble(dr["Yw"].ToString()), Convert.ToDouble(dr["Zw"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select LightTypeName, x, y, z, Xw, Yw, Zw from v_DIN5033_Normalized_Colorvalues where Degrees = 2").Rows)
            {
                rv.AddNormalized_Colorvalues2_DIN5033Item(new Normalized_Colorvalues2_DIN5033Item(dr["LightTypeName"].ToString(), Convert.ToDouble(dr["x"].ToString()), Convert.ToDouble(dr["y"].ToString()), Convert.ToDouble(dr["z"].ToString()), Convert.ToDouble(dr["Xw"].ToString()), Convert.ToDouble(dr["Yw"].ToString()), Convert.ToDouble(dr["Zw"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, S_A from v_a_DIN5033_S_A").Rows)
            {
                rv.AddS_A_DIN5033Item(new S_A_DIN5033Item(Convert.ToInt32(dr["Lambda"].ToString()), Convert.ToDouble(dr["S_A"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, S_D65 from v_a_DIN5033_S").Rows)
            {
                rv.AddS_D65_DIN5033Item(new S_D65_DIN5033Item(Convert.ToInt32(dr["Lambda"].ToString()), Convert.ToDouble(dr["S_D65"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, S_C from v_a_DIN5033_S_C").Rows)
            {
                rv.AddS_C_DIN5033Item(new S_C_DIN5033Item(Convert.ToInt32(dr["Lambda"].ToString()), Convert.ToDouble(dr["S_C"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, x, y, z from v_a_DIN5033_Sn10").Rows)
            {
                rv.AddSn10_DIN5033Item(new Sn10_DIN5033Item(Convert.ToInt32(dr["Lambda"].ToString()), Convert.ToDouble(dr["x"].ToString()), Convert.ToDouble(dr["y"].ToString()), Convert.ToDouble(dr["z"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select Lambda, x, y, z from v_a_DIN5033_Sn2").Rows)
            {
                rv.AddSn2_DIN5033Item(new Sn2_DIN5033Item(Convert.ToInt32(dr["Lambda"].ToString()), Convert.ToDouble(dr["x"].ToString()), Convert.ToDouble(dr["y"].ToString()), Convert.ToDouble(dr["z"].ToString())));
            }

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select LocationName, LocationAverageTemperatureDegrees, LocationAverageWindSpeedMeterPerSecond from v_a_Location").Rows)
            {
                // Average temperature is converted to Int32 straight from the cell, while wind
                // speed goes through ToString and current-culture parsing.
                rv.AddLocation(new Location(dr["LocationName"].ToString(), Convert.ToInt32(dr["LocationAverageTemperatureDegrees"]), Convert.ToDouble(dr["LocationAverageWindSpeedMeterPerSecond"].ToString())));
            }

            return rv;
        }
        // </Basic 3 ReferenceValues>

        //<Layer 1 Layers>       
        public List<Layer> ReadAllAvailableLayersFromDatabase(bool IsUnrestricted)
        {
            List<Layer> Layers = new List<Layer>();
            
            // Distinct rows of v_AvailableLayers are read and decoded. The order by here is
            // replaced by the Layer comparison in Sort below.
            foreach (DataRow dr in myCon.GetDataTableFromQuery("select distinct ManufacturerID, ManufacturerName, LayerName, LayerTypeName, LayerTypeColor from v_AvailableLayers order by 1,3,2").Rows)
            {
                Layers.Add(new Layer(Convert.ToInt32(dr["ManufacturerID"].ToString()), DecryptString(dr["ManufacturerName"].ToString()), DecryptString(dr["LayerName"].ToString()), DecryptString(dr["LayerTypeName"].ToString()), Color.FromArgb(Convert.ToInt32(dr["LayerTypeColor"].ToString()))));
            }
            Layers.Sort();
            return Layers;
                }

        /// <summary>
        /// With no film, builds one Measurement per distinct substrate width from the layer's
        /// measurements on glass. With a film, builds at most one Measurement from the layer's
        /// measurements on that film.
        /// </summary>
        public List<Measurement> ReadAllAvailableMeasurementsFromDatabase(Layer choosedLayer, Film folie)
        {
            List<Measurement> Measurements = new List<Measurement>();
                
            if (folie == null)
                {
                // Rows whose substratewidth is null are excluded from this branch.
                foreach (DataRow dr in myCon.GetDataTableFromQuery("select distinct substratewidth from v_LayerMeasurement where ManufacturerName = '" + EncryptString(choosedLayer.ManufacturerName) + "' and LayerName = '" + EncryptString(choosedLayer.ProductName) + "' and substratewidth is not null").Rows)
                {
                    Measurement CurrentMeasurement = new Measurement(Convert.ToInt32(dr[0]));
                    // Each distinct combination of substrate manufacturer, substrate name and
                    // Epsilon_n at this width is one pass, and the spectral rows of every pass are
                    // appended to the same CurrentMeasurement.
                    foreach (DataRow sr in myCon.GetDataTableFromQuery("select distinct SubstrateManufacturerName, SubstrateName, Epsilon_n from v_LayerMeasurement where ManufacturerName = '" + EncryptString(choosedLayer.ManufacturerName) + "' and LayerName = '" + EncryptString(choosedLayer.ProductName) + "' and substratewidth = '" + dr[0].ToString().Replace(",", ".") + "'").Rows)
                    {
                        // SubstrateManufacturerName and SubstrateName are put back into SQL
                        // unchanged because they come from the view already in their stored
                        // encoded form. The width is compared as a quoted string after the
                        // comma-to-dot rewrite.
                        foreach (DataRow mr in myCon.GetDataTableFromQuery("select Lambda, Tau, Rho, Rho_ from v_LayerMeasurement where ManufacturerName = '" + EncryptString(choosedLayer.ManufacturerName) + "' and LayerName = '" + EncryptString(choosedLayer.ProductName) + "' and SubstrateManufacturerName = '" + sr["SubstrateManufacturerName"] + "' and SubstrateName = '" + sr["SubstrateName"] + "' and substratewidth = '" + dr[0].ToString().Replace(",", ".") + "'").Rows)
                        {
                            MeasurementItem CurrentMeasurementItem = new MeasurementItem(Convert.ToInt32(mr["Lambda"]), Convert.ToDouble(mr["Tau"]), Convert.ToDouble(mr["Rho"]), Convert.ToDouble(mr["Rho_"]));
                            CurrentMeasurement.MeasurementItems.Add(CurrentMeasurementItem);
                        }
                        // The reference float takes the substrate width as thickness, manufacturer
                        // id 0, no type name and a fixed AntiqueWhite color. Its spectra are
                        // loaded through the Float overload, which encodes the decoded names again
                        // for its own queries.
                        Float CurrentFloat = new Float(Convert.ToDouble(dr["substratewidth"].ToString()), 0, DecryptString(sr["SubstrateManufacturerName"].ToString()), DecryptString(sr["SubstrateName"].ToString()), null, Color.AntiqueWhite);
                        foreach (Measurement msm in this.ReadAllAvailableMeasurementsFromDatabase(CurrentFloat))
                        {
                            CurrentFloat.FloatMeasurements.Add(msm);
                        }
                        // Both assignments happen on every pass, so when there are several
                        // substrate rows the values that remain come from the last one.
                        CurrentMeasurement.ReferenceFloat = CurrentFloat;
                        CurrentMeasurement.Epsilon = Convert.ToDouble(sr["Epsilon_n"].ToString());
                    }
                    // One Measurement is added per distinct width, even when no substrate row was
                    // found for it.
                    Measurements.Add(CurrentMeasurement);
                }
            }
            else
            {
                // The film branch builds a single Measurement with width 0 and leaves
                // ReferenceFloat null.
                Measurement CurrentMeasurement = new Measurement(0d);
                // The first run of this query only tests whether rows exist. The same query then
                // runs again to read them, and the Measurement is added only in that case, so a
                // layer and film with no data give an empty list.
                if (myCon.GetDataTableFromQuery("select Lambda, Tau, Rho, Rho_, Epsilon_n from v_LayerMeasurement where ManufacturerName = '" + EncryptString(choosedLayer.ManufacturerName) + "' and LayerName = '" + EncryptString(choosedLayer.ProductName) + "' and FilmName = '" + EncryptString(folie.ProductName) + "'").Rows.Count > 0)
            {
                    foreach (DataRow mr in myCon.GetDataTableFromQuery("select Lambda, Tau, Rho, Rho_, Epsilon_n from v_LayerMeasurement where ManufacturerName = '" + EncryptString(choosedLayer.ManufacturerName) + "' and LayerName = '" + EncryptString(choosedLayer.ProductName) + "' and FilmName = '" + EncryptString(folie.ProductName) + "'").Rows)
                {
                        // Epsilon_n is read from every row, and the last row's value is kept.
                        CurrentMeasurement.Epsilon = Convert.ToDouble(mr["Epsilon_n"]);
                        CurrentMeasurement.ReferenceFloat = null;
                        MeasurementItem CurrentMeasurementItem = new MeasurementItem(Convert.ToInt32(mr["Lambda"]), Convert.ToDouble(mr["Tau"]), Convert.ToDouble(mr["Rho"]), Convert.ToDouble(mr["Rho_"]));
                        CurrentMeasurement.MeasurementItems.Add(CurrentMeasurementItem);
                        }
                    Measurements.Add(CurrentMeasurement);
                    }
                }

            return Measurements;
                }
        //</Layer 1 Layers>

        //<Layer 2 Films>                                                                                                                                                                                                        
        public List<Film> ReadAllAvailableFilmsFromDatabase(bool IsUnrestricted)
        {
            List<Film> AvailableFilms = new List<Film>();            

            if (IsUnrestricted)
            {
                // Films whose encoded manufacturer name equals one fixed name are read first, then
                // films of every other manufacturer. Both queries require HasMeasurement = 1.
                foreach (DataRow dr in myCon.GetDataTableFromQuery("select ManufacturerID, AllowedThicknessValue, ManufacturerName, FilmName, FilmTypeName, FilmTypeColor from v_AvailableFilms where HasMeasurement = 1 and ManufacturerName = '" + EncryptString("Torbedex") + "' order by 2,4,3,1").Rows)
                    {
                    AvailableFilms.Add(new Film(Convert.ToInt32(dr["ManufacturerID"].ToString()), Convert.ToDouble(dr["AllowedThicknessValue"].ToString()), DecryptString(dr["ManufacturerName"].ToString()), DecryptString(dr["FilmName"].ToString()), DecryptString(dr["FilmTypeName"].ToString()), Color.FromArgb(Convert.ToInt32(dr["FilmTypeColor"].ToString()))));
                }
                foreach (DataRow dr in myCon.GetDataTableFromQuery("select ManufacturerID, AllowedThicknessValue, ManufacturerName, FilmName, FilmTypeName, FilmTypeColor from v_AvailableFilms where HasMeasurement = 1 and ManufacturerName != '" + EncryptString("Torbedex") + "' order by 2,4,3,1").Rows)
                {
                    AvailableFilms.Add(new Film(Convert.ToInt32(dr["ManufacturerID"].ToString()), Convert.ToDouble(dr["AllowedThicknessValue"].ToString()), DecryptString(dr["ManufacturerName"].ToString()), DecryptString(dr["FilmName"].ToString()), DecryptString(dr["FilmTypeName"].ToString()), Color.FromArgb(Convert.ToInt32(dr["FilmTypeColor"].ToString()))));
                }  
                }
            else
                {
                // The restricted branch adds IsAllowed != 0 to both queries and otherwise matches
                // the unrestricted one.
                foreach (DataRow dr in myCon.GetDataTableFromQuery("select ManufacturerID, AllowedThicknessValue, ManufacturerName, FilmName, FilmTypeName, FilmTypeColor from v_AvailableFilms where IsAllowed != 0 and HasMeasurement = 1 and ManufacturerName = '" + EncryptString("Torbedex") +  "' order by 2,4,3,1").Rows)
                    {
                    AvailableFilms.Add(new Film(Convert.ToInt32(dr["ManufacturerID"].ToString()), Convert.ToDouble(dr["AllowedThicknessValue"].ToString()), DecryptString(dr["ManufacturerName"].ToString()), DecryptString(dr["FilmName"].ToString()), DecryptString(dr["FilmTypeName"].ToString()), Color.FromArgb(Convert.ToInt32(dr["FilmTypeColor"].ToString()))));
                    }
                foreach (DataRow dr in myCon.GetDataTableFromQuery("select ManufacturerID, AllowedThicknessValue, ManufacturerName, FilmName, FilmTypeName, FilmTypeColor from v_AvailableFilms where IsAllowed != 0 and HasMeasurement = 1 and ManufacturerName != '" + EncryptString("Torbedex") + "' order by 2,4,3,1").Rows)
                    {
                    AvailableFilms.Add(new Film(Convert.ToInt32(dr["ManufacturerID"].ToString()), Convert.ToDouble(dr["AllowedThicknessValue"].ToString()), DecryptString(dr["ManufacturerName"].ToString()), DecryptString(dr["FilmName"].ToString()), DecryptString(dr["FilmTypeName"].ToString()), Color.FromArgb(Convert.ToInt32(dr["FilmTypeColor"].ToString()))));
                    }
            }
            // After both queries, Sort sets the final order using Film's default comparison.
            AvailableFilms.Sort();
            return AvailableFilms;
        }

        /// <summary>
        /// Builds one Measurement per distinct film width. Only Tau is read, and both reflection
        /// values of each MeasurementItem are set to 0.
        /// </summary>
        public List<Measurement> ReadAllAvailableMeasurementsFromDatabase(Film choosedFilm)
        {
            List<Measurement> Measurements = new List<Measurement>();

            foreach (DataRow dr in myCon.GetDataTableFromQuery("select distinct width from v_FilmMeasurement where ManufacturerName = '" + EncryptString(choosedFilm.ManufacturerName) + "' and FilmName = '" + EncryptString(choosedFilm.ProductName) + "'").Rows)
            {
                Measurement CurrentMeasurement = new Measurement(Convert.ToDouble(dr[0]));
                // The width is compared as a quoted string after the comma-to-dot rewrite, e.g.
                // 0,38 is sent as '0.38'.
                foreach (DataRow mr in myCon.GetDataTableFromQuery("select Lambda, Tau from v_FilmMeasurement where ManufacturerName = '" + EncryptString(choosedFilm.ManufacturerName) + "' and FilmName = '" + EncryptString(choosedFilm.ProductName) + "' and Width = '" + dr[0].ToString().Replace(",", ".") + "'").Rows)
                {
                    MeasurementItem CurrentMeasurementItem = new MeasurementItem(Convert.ToInt32(mr["Lambda"]), Convert.ToDouble(mr["Tau"]), 0, 0);
                    CurrentMeasurement.MeasurementItems.Add(CurrentMeasurementItem);
                }
                Measurements.Add(CurrentMeasurement);
            }

            return Measurements;
        }
        // </Layer 2 Films>

        //<Layer 3 Gases>
        public List<double> ReadAllAvailableGasThicknesses()
        {
            List<double> AvailableGasStrengths = new List<double>();

            // Values arrive ordered from SQL and are sorted again below as doubles, so the result
            // is ascending by numeric value.
            foreach (DataRow dr in myCon.GetDataTableFromQuery("select AllowedThicknessValue from v_AllowedGasThicknesses order by 1").Rows)
            {
                AvailableGasStrengths.Add(Convert.ToDouble(dr["AllowedThicknessValue"].ToString()));
            }

            AvailableGasStrengths.Sort();
            return AvailableGasStrengths;
        }
        // </Layer 3 Gases>

        public string GetTranslation(string Phrase, string Language)
        {
            try
            {
                // Language becomes a bracketed column name, so any ] in it is doubled. Phrase is a
                // quoted literal with single quotes doubled. Rows[0] throws when no phrase
                // matches.
                object result = myCon.GetDataTableFromQuery("select [" + EscapeSqlIdentifier(Language) + "] from Dictionary where Phrase = '" + EscapeSqlLiteral(Phrase) + "'").Rows[0][0];
                if (result != null && result != DBNull.Value)
                {
                    return result.ToString();
                }
                else
                {
                    // This throw is caught by the catch below. A DBNull cell, a missing row, an
                    // unknown language column or any query failure all end in the same fixed text.
                    throw (new Exception("Translation for '" + Phrase + "' in " + Language + " not found."));
                }
            }
            catch
            {
                // Callers get this fixed string instead of an exception and cannot tell the causes
                // apart.
                return "translation not found";
            }
        }

        /// <summary>
        /// Reverse lookup: finds the Phrase whose Language column equals the given text. It has no
        /// catch, unlike GetTranslation, so a missing row makes Rows[0] throw to the caller.
        /// </summary>
        public string GetReTranslation(String Language, String Phrase)
        {
            object result = myCon.GetDataTableFromQuery("select Phrase from Dictionary where [" + EscapeSqlIdentifier(Language) + "] = '" + EscapeSqlLiteral(Phrase) + "'").Rows[0][0];
            if (result != null)
            {
                return result.ToString();
            }
            else
            {
                throw (new Exception("Translation for '" + Phrase + "' in " + Language + " not found."));
            }
        }

        /// <summary>
        /// Returns the first settingvalue stored under DatabaseVersion. A missing setting row makes
        /// Rows[0] throw.
        /// </summary>
        public string GetDatabaseVersion()
        {
            return myCon.GetDataTableFromQuery("select settingvalue from v_a_Setting where settingname = 'DatabaseVersion'").Rows[0][0].ToString();
        }

        /// <summary>
        /// Same lookup as GetDatabaseVersion, using the MinimumApplicationVersion setting.
        /// </summary>
        public string GetMinimumApplicationVersion()
        {
            return myCon.GetDataTableFromQuery("select settingvalue from v_a_Setting where settingname = 'MinimumApplicationVersion'").Rows[0][0].ToString();
        }

        /// <summary>
        /// Points the connector at another database file for one query and returns its CreationTime
        /// setting as an Int64.
        /// </summary>
        public long GetDatabaseCreationDate(string filename)
        {
            string previousLocation = myCon.LocalDatabaseLocation;
            myCon.LocalDatabaseLocation = filename;

            long creationDate;
            try
            {
                creationDate = Convert.ToInt64(myCon.GetDataTableFromQuery("select settingvalue from v_a_Setting where settingname = 'CreationTime'").Rows[0][0].ToString());
            }
            finally
            {
                // Runs in finally, so the previous location is restored even when the query, the
                // missing row or the Int64 parse throws.
                myCon.LocalDatabaseLocation = previousLocation;
            }

            return creationDate;
        }

        /// <summary>
        /// Two-step filter. First it collects the decoded names of layers whose PositionPane column
        /// is 1, then it keeps the rows for this float's substrate and thickness whose decoded
        /// layer name is in that list.
        /// </summary>
        public List<Layer> GetAllAllowedLayersForFloat(Float glas, string PositionPane)
        {
            List<Layer> layerList = new List<Layer>();

            List<String> AvailableLayerNames = new List<string>();

            // PositionPane is used as a column name, so it is escaped as a bracketed identifier.
            foreach (DataRow dr in myCon.GetDataTableFromQuery("select distinct layername from v_availablelayers where [" + EscapeSqlIdentifier(PositionPane) + "] = 1 order by 1").Rows)
            {
                AvailableLayerNames.Add(DecryptString(dr["layername"].ToString()));
            }

            // The thickness goes into SQL unquoted after the comma-to-dot rewrite, e.g. 5,5 under
            // a comma culture becomes 5.5. This query has no distinct, so several rows for one
            // layer add that layer several times.
            foreach (DataRow dr in myCon.GetDataTableFromQuery("SELECT SubstrateThicknessLayerId, cast(layermanufacturerid as nvarchar(50)) as layermanufacturerid, layermanufacturername, layername, layertypename, layertypecolor FROM v_SubstrateThicknessLayer where substratename = '" + EncryptString(glas.ProductName) + "' and allowedthicknessvalue = " + glas.Thickness.ToString().Replace(",", ".") + " and IsAllowed = 1 order by 1").Rows)
            {
                // Each row's decoded name is compared with every collected name. The names come
                // from a distinct query, so one row adds at most one layer.
                foreach (string layername in AvailableLayerNames)
                {
                    if (layername == DecryptString(dr["layername"].ToString()))
                    {
                        layerList.Add(new Layer(Convert.ToInt32(dr["layermanufacturerid"].ToString()), DecryptString(dr["layermanufacturername"].ToString()), DecryptString(dr["layername"].ToString()), DecryptString(dr["layertypename"].ToString()), Color.FromArgb(Convert.ToInt32(dr["layertypecolor"].ToString()))));
                    }
                }
            }

            layerList.Sort();
            return layerList;
        }

        /// <summary>
        /// Matches on substrate and thickness in the same way as the other overload but has no
        /// pane-position filter. Distinct removes repeated layer rows.
        /// </summary>
        public List<Layer> GetAllAllowedLayersForFloat(Float glas)
        {
            List<Layer> layerList = new List<Layer>();

            foreach (DataRow dr in myCon.GetDataTableFromQuery("SELECT distinct  layermanufacturerid, layermanufacturername, layername, layertypename, layertypecolor FROM v_SubstrateThicknessLayer where substratename = '" + EncryptString(glas.ProductName) + "' and allowedthicknessvalue = " + glas.Thickness.ToString().Replace(",", ".") + " and IsAllowed = 1 order by 1,3,2").Rows)
            {
                layerList.Add(new Layer(Convert.ToInt32(dr["layermanufacturerid"].ToString()), DecryptString(dr["layermanufacturername"].ToString()), DecryptString(dr["layername"].ToString()), DecryptString(dr["layertypename"].ToString()), Color.FromArgb(Convert.ToInt32(dr["layertypecolor"].ToString()))));
            }

            layerList.Sort();
            return layerList;
        }

        //<Calculation of aRw>
        // berechnet den aRw-Wert zu einer bestimmten Verglasungskonfiguration
        public SoundReductionResult GetRwFromHash(string configurationHash)
        {
            // Starts with HasValues false. When no row matches, that default-constructed result is
            // returned.
            SoundReductionResult result = new SoundReductionResult();
            result.HasValues = false;
            // Reads every configuration row and compares the keys in memory. The scan stops at the
            // first row whose forward or normalized reverse key equals the normalized hash.
            foreach (DataRow dr in myCon.GetDataTableFromQuery("select [GlasConfigurationKey], [GlasConfigurationReverseKey], [R_w], [C], [C_tr] from [v_GlasConfiguration]").Rows)
            {
                string ForwardKey = dr["GlasConfigurationKey"].ToString();
                string BackwardKey = dr["GlasConfigurationReverseKey"].ToString();

                // Counts the leading '-' characters of the reverse key, and the next steps move
                // them to the end, e.g. --4-16-4 becomes 4-16-4--. A key made only of dashes keeps
                // a count of 0 and stays unchanged.
                int numberOfZeroInFront = 0;
                for (int i = 0; i < BackwardKey.Length; i++)
                {
                    if (BackwardKey[i].ToString() != "-")
                    {
                        numberOfZeroInFront = i;
                        break;
                    }
                }
                BackwardKey = BackwardKey.Remove(0, numberOfZeroInFront);
                for (int i = 0; i < numberOfZeroInFront; i++)
                {
                    BackwardKey += "-";
                }
                // Removes every .0 substring from both keys, so 4.0-16 becomes 4-16.
                ForwardKey = ForwardKey.Replace(".0", "");
                BackwardKey = BackwardKey.Replace(".0", "");
                // Replace does not find overlapping matches, so both replacements are repeated
                // while i is below the current length: a-0-0-b becomes a---0-b after one pass and
                // a----b after the next. Comma decimals become dots. After the first row the hash
                // is already normalized, and later passes leave it unchanged.
                for (int i = 0; i < configurationHash.Length; configurationHash = configurationHash.Replace("-0-", "--"), configurationHash = configurationHash.Replace(",", "."), i++) { }
                // The forward key is tried first. Either match copies R_w, C and C_tr, parsed with
                // the current culture, and ends the scan.
                if (ForwardKey == configurationHash)
                {
                    result = new SoundReductionResult(Convert.ToDouble(dr["R_w"].ToString()), Convert.ToDouble(dr["C"].ToString()), Convert.ToDouble(dr["C_tr"].ToString()));
                    result.HasValues = true;
                    break;
                }
                else if (BackwardKey == configurationHash)
                {
                    result = new SoundReductionResult(Convert.ToDouble(dr["R_w"].ToString()), Convert.ToDouble(dr["C"].ToString()), Convert.ToDouble(dr["C_tr"].ToString()));
                    result.HasValues = true;
                    break;
                }
            }
            return result;
        }
        //</Calculation of aRw>

        public List<string> GetLocations()
        {
            List<string> LocationsResult = new List<string>();
            // Distinct location names in name order. These names are stored unencoded, so no
            // decoding is applied.
            foreach (DataRow dr in myCon.GetDataTableFromQuery("select distinct locationname from v_a_location order by locationname").Rows)
            {
                LocationsResult.Add(dr["locationname"].ToString());
            }
            return LocationsResult;
        }

        public List<string> GetRegions()
        {
            List<string> RegionsResult = new List<string>();
            // Distinct region names in name order, read unencoded.
            foreach (DataRow dr in myCon.GetDataTableFromQuery("select distinct RegionName from v_a_region order by RegionName").Rows)
            {
                RegionsResult.Add(dr["RegionName"].ToString());
            }
            return RegionsResult;
        }

        public List<FTPproperties> GetServers()
        {
            List<FTPproperties> ServersResult = new List<FTPproperties>();
            // The server name, user name and password are stored encoded and are decoded for each
            // row.
            foreach (DataRow dr in myCon.GetDataTableFromQuery("select distinct FtpServerName, FtpServerUserName, FtpServerPassword from v_a_FtpServer order by FtpServerId").Rows)
            {
                FTPproperties one = new FTPproperties();
                one.FTPname = DecryptString(dr["FtpServerName"].ToString());
                one.FTPuser = DecryptString(dr["FtpServerUserName"].ToString());
                one.FTPpassword = DecryptString(dr["FtpServerPassword"].ToString());
                ServersResult.Add(one);
            }
            return ServersResult;
        }

    /// <summary>
    /// Runs one query per layer. In input order, it keeps each layer that has at least one allowed
    /// and measured pairing row with the film.
    /// </summary>
    public List<Layer> FilterLayerCanUsedWithFilm(List<Layer> layers, Film film)
    {
        List<Layer> result = new List<Layer>();
        foreach (Layer layer in layers)
        {
            if (myCon.GetDataTableFromQuery("select * from v_LayerFilm where LayerName = '" + EncryptString(layer.ProductName) + "' and FilmName = '" + EncryptString(film.ProductName) + "' and IsAllowed = 1 and HasMeasurement = 1").Rows.Count > 0)
            {
                result.Add(layer);
            }
        }
        return result;
    }



    /// <summary>
    /// Uses the same per-layer pairing test as FilterLayerCanUsedWithFilm but without the IsAllowed
    /// condition, so measured pairings pass whether or not they are allowed.
    /// </summary>
    public List<Layer> FilterLayerCanUsedWithFilmForTAC(List<Layer> layers, Film film)
    {
        List<Layer> result = new List<Layer>();
        foreach (Layer layer in layers)
        {
            if (myCon.GetDataTableFromQuery("select * from v_LayerFilm where LayerName = '" + EncryptString(layer.ProductName) + "' and FilmName = '" + EncryptString(film.ProductName) + "' and HasMeasurement = 1").Rows.Count > 0)
            {
                result.Add(layer);
            }
        }
        return result;
    }

        /// <summary>
        /// Keeps each candidate layer that has an allowed row with itself as LayerName1 and the
        /// existing layer as LayerName2. Only that direction of the pair is queried.
        /// </summary>
        public List<Layer> FilterLayerCanUsedWithLayerOnOtherSiteOfFloat(List<Layer> layers, Layer existingLayer)
    {
        List<Layer> result = new List<Layer>();
        foreach (Layer layer in layers)
        {
            if (myCon.GetDataTableFromQuery("select * from v_LayerLayer where LayerName1 = '" + EncryptString(layer.ProductName) + "' and LayerName2 = '" + EncryptString(existingLayer.ProductName) + "' and IsAllowed = 1").Rows.Count > 0)
            {
                result.Add(layer);
            }
        }
        return result;
    }

    /// <summary>
    /// Doubles single quotes for use inside a quoted SQL literal, e.g. it's becomes it''s. A null
    /// input returns null, which string concatenation then treats as empty.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Doubles closing brackets for use inside a bracketed identifier, e.g. a]b becomes a]]b. A
    /// null input returns null.
    /// </summary>
    private static string EscapeSqlIdentifier(string value)
    {
        return value == null ? null : value.Replace("]", "]]");
    }

    #region EncryptionMethods
    /// <summary>
    /// Decrypts with Rijndael using the given key and IV. It writes the cipher bytes through a
    /// CryptoStream in write mode into a memory stream and returns that stream's contents.
    /// </summary>
    private static byte[] DecryptString(byte[] cipherData, byte[] Key, byte[] IV)
    {
        MemoryStream ms = new MemoryStream();
        Rijndael alg = Rijndael.Create();
        alg.Key = Key;
        alg.IV = IV;
        CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
        cs.Write(cipherData, 0, cipherData.Length);
        byte[] decryptedData = ms.ToArray();
        return decryptedData;
    }

    /// <summary>
    /// Performs the same two stages as the one-argument DecryptString: the digit unshift pass, then
    /// three-digit decoding.
    /// </summary>
    private static string DecryptString(string cipherText, string Password)
    {
        #region EasyDecrypt
        int pos = 0;
        int steps = cipherText.Length / 5;

        //Algo1 Verwürfeln
        for (int i = 0; i < 100; i++)
        {
            pos = pos + steps;
            if (pos > cipherText.Length - 1)
            {
                pos = pos - cipherText.Length;
            }
            char pszwi = cipherText[pos];
            int ziffer1 = Convert.ToInt32(pszwi.ToString());
            int ziffer2 = ziffer1 - 3;
            if (ziffer2 < 0)
            {
                ziffer2 = ziffer2 + 10;
            }
            string Ersatz = Convert.ToString(ziffer2);
            cipherText = cipherText.Remove(pos, 1);
            cipherText = cipherText.Insert(pos, Ersatz);
        }
        //Zurückwürfeln
        string clearText = "";
        while (cipherText.Length > 0)
        {
            StringBuilder SB = new StringBuilder();
            SB.Append(cipherText.ToCharArray()[0]);
            SB.Append(cipherText.ToCharArray()[1]);
            SB.Append(cipherText.ToCharArray()[2]);

            cipherText = cipherText.Remove(0, 3);
            clearText = clearText + Convert.ToChar(Convert.ToInt32(SB.ToString())).ToString();
        }
        return clearText;
        #endregion EasyDecrypt
    }

    /// <summary>
    /// Inverse of EncryptString. It first undoes the digit shift by subtracting 3 modulo 10 at the
    /// same 100 positions, then reads the digit string in groups of three, each group being one
    /// character code. The input must be a non-empty string of digits whose length is divisible by
    /// three; otherwise conversion or indexing throws.
    /// </summary>
    private static string DecryptString(string cipherText)
    {
        //Algo1 Verwürfeln
        int pos = 0;
        // The step and the positions depend only on the length, which a one-character Remove plus
        // Insert keeps fixed, so decoding hits the same positions as encoding. With 15 digits the
        // step is 3 and the positions run 3, 6, 9, 12, then wrap from 15 to 0.
        int steps = cipherText.Length / 5;
        for (int i = 0; i < 100; i++)
        {
            pos = pos + steps;
            if (pos > cipherText.Length - 1)
            {
                pos = pos - cipherText.Length;
            }
            char pszwi = cipherText[pos];
            int ziffer1 = Convert.ToInt32(pszwi.ToString());
            int ziffer2 = ziffer1 - 3;
            // Subtracts 3 and wraps below zero, e.g. 1 becomes 8, which reverses the encoding step
            // 8 + 3 = 11 wrapping to 1. A position hit several times is shifted back once per hit.
            if (ziffer2 < 0)
            {
                ziffer2 = ziffer2 + 10;
            }

            string Ersatz = Convert.ToString(ziffer2);
            cipherText = cipherText.Remove(pos, 1);
            cipherText = cipherText.Insert(pos, Ersatz);
        }

        //Zurückwürfeln
        string clearText = "";
        while (cipherText.Length > 0)
        {
            StringBuilder SB = new StringBuilder();
            // The first three digits form one character code, e.g. 065 is parsed as 65 and
            // converted with Convert.ToChar. Removing those digits moves the next group to the
            // front.
            SB.Append(cipherText.ToCharArray()[0]);
            SB.Append(cipherText.ToCharArray()[1]);
            SB.Append(cipherText.ToCharArray()[2]);

            cipherText = cipherText.Remove(0, 3);
            clearText = clearText + Convert.ToChar(Convert.ToInt32(SB.ToString())).ToString();
        }
        return clearText;
    }

    /// <summary>
    /// Writes each character as its code padded to three digits, e.g. code 7 becomes 007 and code
    /// 65 becomes 065. It then shifts digits by +3 modulo 10 at 100 positions, stepping by a fifth
    /// of the digit count. Only codes below 1000 produce three digits, and DecryptString's fixed
    /// grouping depends on that.
    /// </summary>
    private static string EncryptString(string clearText)
    {
        string encryptedText = "";
        //Buchstaben in dreistellige Zahlen umwandeln
        foreach (char char1 in clearText.ToCharArray())
        {
            int i = Convert.ToInt32(char1);
            if (i > 0 || i < 999)
            {
                string newChar = "";
                // Padding keeps every character at exactly three digits, so the decoder can split
                // the string without separators.
                if (i < 10)
                {
                    newChar = "00" + i.ToString();
                }
                else if (i < 100)
                {
                    newChar = "0" + i.ToString();
                }
                else
                {
                    newChar = i.ToString();
                }
                encryptedText = encryptedText + newChar;
            }
            else
            {
                throw new Exception("Zeichen kann nicht verschlüsselt werden: " + char1);
            }
        }

        #region Algo1
        //Algo1 : Ersetzung von allen Ziffern um 3 weitergesetzt (aber nach einer bestimmten Verwürfelung)
        int pos = 0;
        // If the digit string is shorter than five, the step is 0 and all 100 shifts hit index 0,
        // a total of 300, which returns that digit to its start value. An empty input has no index
        // 0, so the indexing throws.
        int steps = encryptedText.Length / 5;
        for (int i = 0; i < 100; i++)
        {
            char tmpc1 = 'a';
            pos = pos + steps;
            if (pos > encryptedText.Length - 1)
            {
                pos = pos - encryptedText.Length;
            }
            tmpc1 = encryptedText[pos];
            // Adds 3 and wraps above 9, e.g. 8 becomes 1.
            int ziffer1 = Convert.ToInt32(tmpc1.ToString()) + 3;
            if (ziffer1 > 9)
            {
                ziffer1 = ziffer1 - 10;
            }
            string Ersatz = Convert.ToString(ziffer1);
            // Removing one character and inserting one keeps the length constant, which the
            // position arithmetic of both directions relies on.
            encryptedText = encryptedText.Remove(pos, 1);
            encryptedText = encryptedText.Insert(pos, Ersatz);
        }
        #endregion Algo1
        return encryptedText;
    }

    #endregion

    /// <summary>
    /// The outer loop runs over the region's rows and the inner loop over the given list. The
    /// result order follows the query rows, layers not listed for the region are dropped, and a
    /// layer matching several rows is added once per row.
    /// </summary>
    public List<Layer> FilterLayersForRegion(string Region, List<Layer> Layers)
    {
        List<Layer> Layerresult = new List<Layer>();
        foreach (DataRow dr in myCon.GetDataTableFromQuery("SELECT LayerName FROM v_LayerRegion where RegionName = '" + EscapeSqlLiteral(Region) + "'").Rows)
        {
            foreach (Layer Layer in Layers)
            {
                // The stored name is decoded and compared with the layer's ProductName using
                // ordinal string equality.
                if (DecryptString(dr["LayerName"].ToString()) == Layer.ProductName)
                {
                    Layerresult.Add(Layer);
                }
            }
        }
        return Layerresult;
    }

    /// <summary>
    /// Region filter for films that works like FilterLayersForRegion: region rows give the order,
    /// and a film matching several rows is added once per row.
    /// </summary>
    public List<Film> FilterFilmsForRegion(string Region, List<Film> Films)
    {
        List<Film> Filmresult = new List<Film>();
        foreach (DataRow dr in myCon.GetDataTableFromQuery("SELECT FilmName FROM v_FilmRegion where RegionName = '" + EscapeSqlLiteral(Region) + "'").Rows)
        {
            foreach (Film Film in Films)
            {
                if (DecryptString(dr["FilmName"].ToString()) == Film.ProductName)
                {
                    Filmresult.Add(Film);
                }
            }
        }
        return Filmresult;
    }

    /// <summary>
    /// Region filter for floats that works like FilterLayersForRegion. Floats that share a
    /// ProductName, such as different thicknesses of one substrate, are all added for a matching
    /// row.
    /// </summary>
    public List<Float> FilterFloatsForRegion(string Region, List<Float> Floats)
    {
        List<Float> Floatresult = new List<Float>();
        foreach (DataRow dr in myCon.GetDataTableFromQuery("SELECT SubstrateName FROM v_SubstrateRegion where RegionName = '" + EscapeSqlLiteral(Region) + "'").Rows)
        {
            foreach (Float Float in Floats)
            {
                if (DecryptString(dr["SubstrateName"].ToString()) == Float.ProductName)
                {
                    Floatresult.Add(Float);
                }
            }
        }
        return Floatresult;
    }



    #endregion GlassConfigurator Kernel Connection        
    }
}
