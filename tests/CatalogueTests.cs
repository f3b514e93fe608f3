using System.Collections.Generic;
using System.Linq;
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
            Assert.Equal(new[] { 4.0, 6.0, 8.0 }, c.GetFloatThicknesses(floats.First(f => f.ProductName == "Float Glass ExtraClear")));

            Assert.Contains("Torbedex", c.GetFilmManufacturers());
            Assert.Equal(new[] { "PVB" }, c.GetFilmCategories("Torbedex"));
            List<Film> films = c.GetFilmProducts("Torbedex", "PVB");
            Assert.Equal(new[] { 0.38, 0.76 }, c.GetFilmThicknesses(films.First(f => f.ProductName == "PVB Clear")));

            Assert.Contains("Torbedex", c.GetLayerManufacturers());
            Assert.Equal(new[] { "Low-E", "Solar" }, c.GetLayerCategories("Torbedex"));
            Assert.Contains(c.GetLayerProducts("Torbedex", "Low-E"), l => l.ProductName == "ThermoPlus 1.1");

            c.AddFloat();
            c.AddFloat();
            GasMixture gap = (GasMixture)c.GetConfigurationList()[1];
            Assert.Equal(new[] { 6.0, 8, 10, 12, 14, 16, 18, 20 }, c.GetGasThicknesses(gap));
        }
    }
}
