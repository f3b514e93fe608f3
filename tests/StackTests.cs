/*
 * Builds, edits and takes apart pane stacks through the controller, and checks each result by the
 * kinds of its elements. Kinds joins the stack's type names with commas, so one string compare
 * checks both order and kind. Places come from an element's Position or its list index, and most
 * checks read elements back from a fresh GetConfigurationList.
 */
using System.Collections.Generic;
using System.Linq;
using Torbedex.GlassConfigurator.Controller;
using Torbedex.GlassConfigurator.QuavoTix;
using Xunit;

namespace Torbedex.GlassConfigurator.Tests
{
    public class StackTests
    {
        private static string Kinds(ControllerGUI c)
        {
            return string.Join(",", c.GetConfigurationList().Select(e => e.GetType().Name));
        }

        [Fact]
        public void PaneStackIsBuiltAndTakenApart()
        {
            ControllerGUI c = Shipped.Controller();
            c.AddFloat();
            c.AddFloat();
            Assert.Equal("Float,GasMixture,Float", Kinds(c));
            Float outer = (Float)c.GetConfigurationList()[0];
            Assert.Equal("Float Glass ExtraClear", outer.ProductName);
            // 4 + 16 + 4 = 24: two default panes of 4 and a default gap of 16.
            Assert.Equal(4.0 + 16 + 4, c.ConfigurationThickness);

            // A laminate as FloatDetails makes it: film after the pane, then a copy of the pane.
            c.AddFilm(outer.Position + 1);
            // Position + 2 puts the cloned pane after the film, forming pane, film, pane.
            c.AddFloat(outer.Clone(), outer.Position + 2);
            Assert.Equal("Float,Film,Float,GasMixture,Float", Kinds(c));
            Film film = (Film)c.GetConfigurationList()[1];
            // A new film defaults to clear PVB at 0.38.
            Assert.Equal("PVB Clear", film.ProductName);
            Assert.Equal(0.38, film.Thickness);

            Float inner = (Float)c.GetConfigurationList()[4];
            c.AddLayer(inner, FloatSite.Left);
            // A new left layer defaults to a low-E product, and removing it sets the side back to
            // null.
            Assert.Equal("ThermoPlus 1.1", inner.LeftLayer.ProductName);
            c.RemoveLayer(inner, FloatSite.Left);
            Assert.Null(((Float)c.GetConfigurationList()[4]).LeftLayer);

            Float laminated = (Float)c.GetConfigurationList()[2];
            c.AddLayer(laminated, FloatSite.Left);
            Assert.NotNull(((Float)c.GetConfigurationList()[2]).LeftLayer);
            // RemoveAllLayersFromVSG is given the film, yet clears the layer on the pane behind it
            // at index 2.
            c.RemoveAllLayersFromVSG(film);
            Assert.Null(((Float)c.GetConfigurationList()[2]).LeftLayer);

            c.CurrentActiveConfigurationControlIndex = 0;
            // Removing the laminate drops the film and the cloned pane, leaving pane, gap, pane.
            c.RemoveVSG((Float)c.GetConfigurationList()[0]);
            Assert.Equal("Float,GasMixture,Float", Kinds(c));

            // AddFloat with no position appends the pane with a gap in front, so the stack grows
            // by two. RemoveLastElementInConfiguration takes both off again.
            c.AddFloat(((Float)c.GetConfigurationList()[0]).Clone());
            Assert.Equal("Float,GasMixture,Float,GasMixture,Float", Kinds(c));
            c.RemoveLastElementInConfiguration();
            Assert.Equal("Float,GasMixture,Float", Kinds(c));

            c.ResetConfiguration();
            Assert.Empty(c.GetConfigurationList());
        }

        [Fact]
        public void LayersOfferedFollowPositionAndTheOtherSide()
        {
            ControllerGUI c = Shipped.Controller();
            c.AddFloat();
            c.AddFloat();
            // The list is read once, and outer and inner are its first and last panes.
            List<IConfigurationElement> stack = c.GetConfigurationList();
            Float outer = (Float)stack[0];
            Float inner = (Float)stack[2];

            // Solar coatings are allowed on face 2 only.
            Assert.Contains(c.GetAllowedLayersForSubstrate(outer, FloatSite.Right), l => l.ProductName == "SunGuard 50");
            Assert.DoesNotContain(c.GetAllowedLayersForSubstrate(inner, FloatSite.Left), l => l.ProductName == "SunGuard 50");
            // Own make first.
            Assert.Equal("Torbedex", c.GetAllowedLayersForSubstrate(inner, FloatSite.Left)[0].ManufacturerName);

            // With a coating on face 3, face 4 offers only what the layer/layer table allows beside it.
            c.UpdateLayerProduct(inner, FloatSite.Left, c.GetLayerProducts("Torbedex", "Solar")[0]);
            // Only one layer product may stand beside the solar coating, so the inner pane's right
            // side offers that one alone.
            Assert.Equal(new[] { "ThermoPlus 1.1" }, c.GetAllowedLayersForSubstrate(inner, FloatSite.Right).Select(l => l.ProductName));

            // A tinted pane takes no coating.
            Float green = c.GetFloatProducts("Vitrum", "Tinted")[0];
            // The tinted pane from the second manufacturer replaces the outer pane by list index,
            // with no added manufacturers set.
            c.UpdateFloatProduct(0, green);
            Assert.Empty(c.GetAllowedLayersForSubstrate((Float)c.GetConfigurationList()[0], FloatSite.Right));
        }

        [Fact]
        public void ElementsAreReplacedAndInsertedWhereTheyStand()
        {
            ControllerGUI c = Shipped.Controller();
            c.AddFloat();
            c.AddFloat();
            Float outer = (Float)c.GetConfigurationList()[0];
            // The same laminate as above: pane, film, pane, gap, pane.
            c.AddFilm(outer.Position + 1);
            c.AddFloat(outer.Clone(), outer.Position + 2);

            // A pane put in after another pane gets its gap in front of it, not at the end.
            c.AddFloat(outer.Clone(), 3);
            Assert.Equal("Float,Film,Float,GasMixture,Float,GasMixture,Float", Kinds(c));

            Film film = (Film)c.GetConfigurationList()[1];
            // Any film product with a different name is taken, so the replacement is a real
            // change.
            Film acoustic = c.GetFilmProducts("Torbedex", "PVB").First(f => f.ProductName != film.ProductName);
            c.UpdateFilmProduct(film, acoustic);
            // Assert.Same shows the product object itself now stands in the stack, so later edits
            // to that object show in the stack.
            Assert.Same(acoustic, c.GetConfigurationList()[1]);

            // Index 6 is the last pane after the insert.
            c.UpdateFloatManufacturer((Float)c.GetConfigurationList()[6], "Vitrum");
            Assert.Equal("Vitrum", ((Float)c.GetConfigurationList()[6]).ManufacturerName);
        }
    }
}
