/*
 * Exercises the controller's settings through its public calls: changing thickness and product of
 * panes, gaps and films in a stack, narrowing product and manufacturer lists by region and by
 * added manufacturers, reading database facts, servers and location values, and translating
 * phrases both ways. Each test starts from Shipped.Controller, so it sees the shipped database and
 * the settings that method puts back. Several asserts go through the static Language class rather
 * than the controller.
 */
using System.Linq;
using Torbedex.GlassConfigurator.Controller;
using Torbedex.GlassConfigurator.QuavoTix;
using Torbedex.GlassConfigurator.WindowsController;
using Xunit;

namespace Torbedex.GlassConfigurator.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ElementsAreChanged()
        {
            // Two AddFloat calls give pane, gap, pane, so in the steps below index 0 is the outer
            // pane, 1 the gap and 2 the inner pane.
            ControllerGUI c = Shipped.Controller();
            c.AddFloat();
            c.AddFloat();
            Float outer = (Float)c.GetConfigurationList()[0];
            // Thickness 8 is accepted and read back from a fresh list. The same call with 5 on the
            // reference taken before the change must then throw, and any exception type passes.
            c.UpdateFloatThickness(outer, 8);
            Assert.Equal(8, ((Float)c.GetConfigurationList()[0]).Thickness);
            Assert.ThrowsAny<System.Exception>(() => c.UpdateFloatThickness(outer, 5));

            Float clear = c.GetFloatProducts("Torbedex", "Float").First(f => f.ProductName == "Float Glass Clear");
            // UpdateFloatProduct takes a list index, here 2 for the inner pane, while
            // UpdateFloatThickness takes the element itself.
            c.UpdateFloatProduct(2, clear);
            Assert.Equal("Float Glass Clear", ((Float)c.GetConfigurationList()[2]).ProductName);

            GasMixture gap = (GasMixture)c.GetConfigurationList()[1];
            c.UpdateGasMixtureThickness(gap, 12);
            Assert.Equal(12, c.GetConfigurationList()[1].Thickness);
            // The gap accepts 12 but rejects 1 with an exception.
            Assert.ThrowsAny<System.Exception>(() => c.UpdateGasMixtureThickness(gap, 1));

            // AddFilm(1) puts the film at index 1, right after the outer pane, so the gap and
            // inner pane each move one place down.
            c.AddFilm(1);
            c.UpdateFilmThickness((Film)c.GetConfigurationList()[1], 0.76, 1);
            Assert.Equal(0.76, c.GetConfigurationList()[1].Thickness);
            Film acoustic = c.GetFilmProducts("Torbedex", "PVB").First(f => f.ProductName == "PVB Acoustic");
            c.UpdateFilmProduct(1, acoustic);
            Assert.Equal("PVB Acoustic", ((Film)c.GetConfigurationList()[1]).ProductName);

            Float pane = (Float)c.GetConfigurationList()[0];
            // The right side of the outer pane is face 2, the face where StackTests finds solar
            // coatings offered. The first product of the solar category is set there.
            c.UpdateLayerProduct(pane, FloatSite.Right, c.GetLayerProducts("Torbedex", "Solar")[0]);
            Assert.Equal("SunGuard 50", ((Float)c.GetConfigurationList()[0]).RightLayer.ProductName);
        }

        [Fact]
        public void RegionAndAdditionalManufacturersFilterTheLists()
        {
            // Passing false for allRegions with this region narrows every product list to what the
            // region may use.
            ControllerGUI c = Shipped.Controller(false, "Russia");
            // Distinct is needed because float products repeat a name across entries. The film
            // list keeps its two same-named entries.
            Assert.Equal(new[] { "Float Glass ExtraClear" }, c.GetFloatProducts("Torbedex", "Float").Select(f => f.ProductName).Distinct());
            Assert.Equal(new[] { "PVB Clear", "PVB Clear" }, c.GetFilmProducts("Torbedex", "PVB").Select(f => f.ProductName));
            Assert.Equal(new[] { "ThermoPlus 1.1" }, c.GetLayerProducts("Torbedex", "Low-E").Select(l => l.ProductName));
            Assert.Empty(c.GetLayerProducts("Torbedex", "Solar"));

            // With all regions allowed the region no longer filters. Layers still come from one
            // manufacturer until SetAdditionalManufacturers adds another.
            c = Shipped.Controller(true, "Russia");
            Assert.Equal(5, c.GetFloatProducts("Torbedex", "Float").Count);
            Assert.Equal(new[] { "Torbedex" }, c.GetLayerManufacturers());
            // Bit 2 of the list names manufacturer 2.
            c.SetAdditionalManufacturers("4");
            Assert.Equal(new[] { "Torbedex", "Vitrum" }, c.GetFloatManufacturers());
            Assert.Equal(new[] { "Torbedex", "Vitrum" }, c.GetFilmManufacturers());
            Assert.Equal(new[] { "Torbedex", "Vitrum" }, c.GetLayerManufacturers());
        }

        [Fact]
        public void DatabaseFactsLocationsAndServersAreRead()
        {
            ControllerGUI c = Shipped.Controller();
            // The version must parse as an integer and reach a lower bound, so a newer shipped
            // database still passes.
            Assert.True(int.Parse(c.GetDatabaseVersion()) >= 20140224);
            Assert.Equal("1.0.0.0", c.GetMinimumApplicationVersion());
            Assert.Equal(20261224120000, c.GetDatabaseCreationDate(Shipped.Database));
            // Single fails unless there is exactly one server row. Its FTPname joins host and port
            // with a colon, which UpdateTests relies on when it swaps the port.
            FTPproperties server = c.GetServers().Single();
            Assert.Equal("localhost:2121", server.FTPname);
            Assert.Equal("anonymous", server.FTPuser);

            Assert.Equal(new[] { "Berlin", "Москва" }, c.GetLocations());
            // The locations come with the GOST reference values.
            Assert.Equal("", c.GetWindspeed("Москва"));
            // With CurrentIso 1, as Shipped sets it, the wind speed is empty. After switching to 2
            // and calling ResetConfiguration, the same location reads 5 and a temperature
            // difference of 48.
            c.CurrentIso = 2;
            c.ResetConfiguration();
            Assert.Equal("5", c.GetWindspeed("Москва"));
            Assert.Equal("48", c.GetTemperatureDifference("Москва"));
            // An unknown location gives an empty string, not an exception.
            Assert.Equal("", c.GetWindspeed("Nowhere"));
            c.CurrentLocation = "Москва";
            c.Slope = 45;
            Assert.Equal("Москва", c.CurrentLocation);
            Assert.Equal(45, c.Slope);
        }

        [Fact]
        public void PhrasesAreTranslatedBothWays()
        {
            ControllerGUI c = Shipped.Controller();
            // Translate uses its own language argument: with French current, German still comes
            // back when asked for.
            c.SetCurrentLanguage("French");
            Assert.Equal("Calculer", Language.Translate("Calculate", "French"));
            Assert.Equal("Berechnen", Language.Translate("Calculate", "German"));
            Assert.Equal("Calculate", Language.ReTranslate("German", "Berechnen"));
            // A missing phrase and a missing language both return the same fixed text instead of
            // throwing.
            Assert.Equal("translation not found", Language.Translate("NoSuchPhrase", "English"));
            Assert.Equal("translation not found", Language.Translate("Calculate", "Klingon"));
            Assert.Equal(new[] { "Europe", "Russia" }, Language.GetRegions());
        }

        // The languages the settings dialog offers, by their keys.
        private static readonly string[] Languages = { "Czech", "Dutch", "English", "French", "German", "Hungarian", "Italian", "Polish", "Romanian", "Russian", "Spanish", "Swedish", "Turkish" };

        [Fact]
        public void ShippedCategoriesRoundTripThroughTheDictionary()
        {
            ControllerGUI c = Shipped.Controller();
            // The added manufacturer puts its categories into the loops as well.
            c.SetAdditionalManufacturers("4");
            // Every category must survive the round trip in every listed language: the prefixed
            // key is translated, translated back, then stripped of its prefix. Two categories
            // sharing a shown text in one language would fail here.
            foreach (string language in Languages)
            {
                // As FloatDetails and FilmDetails fill the category box and read the choice back.
                foreach (string manufacturer in c.GetFloatManufacturers())
                    foreach (string category in c.GetFloatCategories(manufacturer))
                        Assert.Equal(category, Language.ReTranslate(language, Language.Translate("Substrate_" + category, language)).Replace("Substrate_", ""));
                foreach (string manufacturer in c.GetFilmManufacturers())
                    foreach (string category in c.GetFilmCategories(manufacturer))
                        Assert.Equal(category, Language.ReTranslate(language, Language.Translate("Film_" + category, language)).Replace("Film_", ""));
            }
        }

        [Fact]
        public void AnAddedLanguageIsShownAndChosenByItsName()
        {
            ControllerGUI c = Shipped.Controller();
            c.SetCurrentLanguage("Russian");
            Assert.Equal("Рассчитать", Language.Translate("Calculate", "Russian"));
            // The settings dialog lists the languages by their shown names and saves the key.
            string[] shown = Languages.Select(l => Language.Translate(l, "Russian")).ToArray();
            // The shown names must be distinct, or ReTranslate could not map a name back to a
            // single key.
            Assert.Equal(Languages.Length, shown.Distinct().Count());
            Assert.Equal("Русский", Language.Translate("Russian", "Russian"));
            // Reverse lookup of each shown name must give back the keys in their original order.
            Assert.Equal(Languages, shown.Select(s => Language.ReTranslate("Russian", s)));
        }
    }
}
