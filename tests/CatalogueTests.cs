/*
 * These tests check ControllerGUI's catalogue lookups, which chain from manufacturer to category,
 * product and thickness, against the shipped database. They also check the connector's test of the
 * database location, and how the measurements of one coating are read when a modified database
 * copy holds them at two substrate widths.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torbedex.GlassConfigurator.Connector;
using Torbedex.GlassConfigurator.Controller;
using Torbedex.GlassConfigurator.QuavoTix;
using Xunit;

namespace Torbedex.GlassConfigurator.Tests
{
    public class CatalogueTests
    {
        [Fact]
        public void LookupsChainFromManufacturerToThickness()
        {
            ControllerGUI c = Shipped.Controller();

            Assert.Equal(new[] { "Torbedex" }, c.GetFloatManufacturers());
            Assert.Equal(new[] { "Float" }, c.GetFloatCategories("Torbedex"));
            List<Float> floats = c.GetFloatProducts("Torbedex", "Float");
            Assert.Contains(floats, f => f.ProductName == "Float Glass ExtraClear");
            // ExtraClear is offered in exactly 4, 6 and 8 mm, in that order.
            Assert.Equal(new[] { 4.0, 6.0, 8.0 }, c.GetFloatThicknesses(floats.First(f => f.ProductName == "Float Glass ExtraClear")));

            Assert.Contains("Torbedex", c.GetFilmManufacturers());
            Assert.Equal(new[] { "PVB" }, c.GetFilmCategories("Torbedex"));
            List<Film> films = c.GetFilmProducts("Torbedex", "PVB");
            Assert.Equal(new[] { 0.38, 0.76 }, c.GetFilmThicknesses(films.First(f => f.ProductName == "PVB Clear")));

            Assert.Contains("Torbedex", c.GetLayerManufacturers());
            Assert.Equal(new[] { "Low-E", "Solar" }, c.GetLayerCategories("Torbedex"));
            Assert.Contains(c.GetLayerProducts("Torbedex", "Low-E"), l => l.ProductName == "ThermoPlus 1.1");

            // Two AddFloat calls give Float, GasMixture, Float, so index 1 is the gap.
            c.AddFloat();
            c.AddFloat();
            GasMixture gap = (GasMixture)c.GetConfigurationList()[1];
            // Gap widths run from 6 to 20 mm in 2 mm steps, eight values.
            Assert.Equal(new[] { 6.0, 8, 10, 12, 14, 16, 18, 20 }, c.GetGasThicknesses(gap));
        }

        [Fact]
        public void OnlyAnExistingSQLiteFileIsAValidLocation()
        {
            SQLiteConnector con = SQLiteConnector.GetOnlyInstance();
            con.LocalDatabaseLocation = Shipped.Database;
            Assert.True(con.IsDatabasePropertyCorrect());

            string missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db");
            con.LocalDatabaseLocation = missing;
            // A missing file throws rather than returning false, and the check must not create the
            // file, which the next line verifies.
            Assert.ThrowsAny<System.Exception>(() => con.IsDatabasePropertyCorrect());
            Assert.False(File.Exists(missing));

            string text = Path.GetTempFileName();
            // A text file long enough to read also throws, so the check rejects anything that is
            // not an SQLite database.
            File.WriteAllText(text, "no database here, just a line of text that is long enough");
            con.LocalDatabaseLocation = text;
            Assert.ThrowsAny<System.Exception>(() => con.IsDatabasePropertyCorrect());
            File.Delete(text);
        }

        [Fact]
        public void ACoatingMeasuredOnTwoWidthsKeepsEachWidthsSpectrum()
        {
            // The SQL copies every 4.0 mm row of the coating view, relabels the copies as 6.0 mm
            // with Tau halved, and inserts them back. This gives each coating two spectra that can
            // be told apart.
            string copy = Shipped.DatabaseCopy("create temp table t as select * from v_LayerMeasurement where substratewidth = 4.0; " +
                "update t set substratewidth = 6.0, Tau = Tau / 2; insert into v_LayerMeasurement select * from t");
            ControllerGUI c = Shipped.Controller();
            c.SetDatabaseLocation(copy);
            Layer lowE = c.GetLayerProducts("Torbedex", "Low-E").First(l => l.ProductName == "ThermoPlus 1.1");
            List<Measurement> measurements = ConnectorGUI.GetOnlyInstance().ReadAllAvailableMeasurementsFromDatabase(lowE, null);
            // Both widths come back as separate measurements rather than being merged into one.
            Assert.Equal(new[] { 4.0, 6.0 }, measurements.Select(m => m.Thickness).OrderBy(t => t));
            Assert.All(measurements, m => Assert.Equal(221, m.MeasurementItems.Count));
            // Item 100 of the 6 mm spectrum must be half of item 100 of the 4 mm spectrum, to 6
            // decimals. This holds only if both lists come back in the same wavelength order.
            Assert.Equal(measurements.Single(m => m.Thickness == 4).MeasurementItems[100].Tau / 2, measurements.Single(m => m.Thickness == 6).MeasurementItems[100].Tau, 6);
            Shipped.Controller();
        }
    }
}
