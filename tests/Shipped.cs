/*
 * Builds the controller state every test starts from, and can make a throwaway copy of the shipped
 * SQLite database. Controller writes every setting it covers on each call, which puts back
 * whatever an earlier test changed. The assembly attribute keeps tests from running at the same
 * time on that state.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Torbedex.GlassConfigurator.CalculationCore;
using Torbedex.GlassConfigurator.Controller;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torbedex.GlassConfigurator.Tests
{
    /// <summary>
    /// The controller on the shipped database, started as MainWindow.Startup starts it.
    /// </summary>
    public static class Shipped
    {
        /// <summary>
        /// The database is expected in a Database folder beside the test binaries. Tests read the
        /// same path for creation dates and for the FTP server's copy.
        /// </summary>
        public static readonly string Database = Path.Combine(AppContext.BaseDirectory, "Database", "Torbedex_Flachglas_Konfigurator_vNxt.db");

        public static ControllerGUI Controller(bool allRegions = true, string region = "Europe")
        {
            ControllerGUI controller = ControllerGUI.GetOnlyInstance();
            controller.IsUnrestricted = false;
            controller.GodMode = false;
            controller.ShowTACplusmanufacturer = false;
            controller.CurrentIso = 1;
            controller.Region = region;
            controller.AllRegionsAllowed = allRegions;
            // "0" sets no added manufacturer, so tests that need the second one set it themselves.
            controller.SetAdditionalManufacturers("0");
            controller.SetDatabaseLocation(Database);
            // Database and calculator are set before ResetConfiguration, which leaves an empty
            // stack for each test to build from.
            controller.SetEn410(new EN410_GOST());
            controller.ResetConfiguration();
            controller.CurrentActiveConfigurationControlIndex = 0;
            controller.CurrentLocation = "Berlin";
            controller.Slope = 90;
            return controller;
        }

        /// <summary>A copy of the shipped database with the statements run on it.</summary>
        public static string DatabaseCopy(string sql)
        {
            // A random name keeps copies apart. The copy is not deleted here, so the caller owns
            // it.
            string copy = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db");
            File.Copy(Database, copy);
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + copy))
            {
                con.Open();
                // The whole sql text runs as one non-query command, and the connection is closed
                // before the path is returned.
                new SQLiteCommand(sql, con).ExecuteNonQuery();
            }
            return copy;
        }
    }
}
