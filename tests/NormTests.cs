/*
 * Each key-value test builds a stack through ControllerGUI, calls CalculateKeyValues, and then
 * recomputes the same figures in WorkOut. WorkOut reads the stack's own measured spectra and
 * weighs them with tables read straight from the shipped database by Table and Weighted. WorkOut
 * reads the panes, film and coating at fixed list positions, so it depends on LaminatedLowEStack
 * building the stack in exactly its current order. Further tests check that a coated laminate
 * behind a coated pane combines by the two-body formula, and that the sound reduction lookup
 * works.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Torbedex.GlassConfigurator.Controller;
using Torbedex.GlassConfigurator.QuavoTix;
using Xunit;

namespace Torbedex.GlassConfigurator.Tests
{
    /// <summary>
    /// Key values of a laminated low-E double glazing checked against a hand calculation from the
    /// shipped spectra: the panes are split into surface reflectance and internal transmittance,
    /// the film is laid between them, the two panes are combined by the usual multiple-reflection
    /// sums, and the gap follows the EN 673 correlations.
    /// </summary>
    public class NormTests
    {
        // Laminated outer pane (4 / PVB 0.38 / 4), 16 mm gap with 90 % argon, inner pane coated on face 3.
        private static ControllerGUI LaminatedLowEStack(int iso, string location)
        {
            // The ISO number selects the norm (1 for EN 410, 2 for GOST), and the location
            // supplies the climate used for design values.
            ControllerGUI c = Shipped.Controller();
            c.CurrentIso = iso;
            c.CurrentLocation = location;
            // These two calls give Float, GasMixture, Float.
            c.AddFloat();
            c.AddFloat();
            Float outer = (Float)c.GetConfigurationList()[0];
            // The film goes right after the outer pane, and a clone of that pane follows it. This
            // yields Float(0), Film(1), Float(2), GasMixture(3), Float(4).
            c.AddFilm(outer.Position + 1);
            c.AddFloat(outer.Clone(), outer.Position + 2);
            // The Left side of the pane at index 4 faces the gap, which makes it face 3.
            c.AddLayer((Float)c.GetConfigurationList()[4], FloatSite.Left);
            return c;
        }

        private static Dictionary<int, double> Table(string query)
        {
            Dictionary<int, double> table = new Dictionary<int, double>();
            // This opens the shipped database directly, not through the program's connector, so
            // the weights are independent of the code under test.
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + Shipped.Database))
            {
                con.Open();
                using (SQLiteDataReader reader = new SQLiteCommand(query, con).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Column 0 becomes the integer wavelength key and column 1 the value; a
                        // repeated key keeps the last row.
                        table[Convert.ToInt32(reader[0])] = Convert.ToDouble(reader[1]);
                    }
                }
            }
            return table;
        }

        private static double Weighted(Dictionary<int, double> values, Dictionary<int, double> weights)
        {
            // This is the weighted mean Σ v·w / Σ w over the weight table's wavelengths, and every
            // one of them must exist in values. For example, values {400: 0.5, 410: 0.7} with
            // weights {400: 1, 410: 3} give (0.5 + 2.1) / 4 = 0.65.
            return weights.Sum(w => values[w.Key] * w.Value) / weights.Values.Sum();
        }

        // Surface reflectance r and internal transmittance p of an uncoated pane from its tau and rho.
        private static void Split(double tau, double rho, out double r, out double p)
        {
            // Bisection searches r between 0 and rho, since one surface cannot reflect more than
            // the whole pane.
            double low = 0, high = rho;
            r = p = 0;
            for (int i = 0; i < 100; i++)
            {
                r = (low + high) / 2;
                // Solving tau = (1−r)²p / (1 − r²p²) for p gives the quadratic tau·r²·p² +
                // (1−r)²·p − tau = 0, whose positive root is taken. When tau·r² is near zero, the
                // quadratic reduces to the linear p = tau / (1−r)².
                p = tau * r * r < 1e-12 ? tau / ((1 - r) * (1 - r)) : (-(1 - r) * (1 - r) + Math.Sqrt(Math.Pow(1 - r, 4) + 4 * tau * tau * r * r)) / (2 * tau * r * r);
                // This is the pane reflectance that this r and p produce. If it is too high, r is
                // too large, and the upper bound moves down.
                double rhoOfR = r + (1 - r) * (1 - r) * r * p * p / (1 - r * r * p * p);
                if (rhoOfR > rho) high = r; else low = r;
            }
        }

        private class Hand
        {
            /// <summary>
            /// Tau holds the combined transmittance per wavelength. Ug is the standard-case value
            /// and DesignUg uses the design coefficients and temperatures.
            /// </summary>
            public Dictionary<int, double> Tau = new Dictionary<int, double>();
            public double Ug;
            public double DesignUg;
        }

        // EN 673 gap conductance for 10 % air and 90 % argon at a mean temperature in °C.
        private static double Gap(double celsius, double deltaT, double epsilon1, double epsilon2, double thickness)
        {
            // Properties are given at −10, 0 and +10 °C and interpolated linearly on the matching
            // half. At 5 °C, for example, the result is the midpoint of v[1] and v[2]; outside ±10
            // °C the line extends.
            Func<double[], double> at = v => celsius <= 0 ? v[0] + (v[1] - v[0]) * (celsius + 10) / 10 : v[1] + (v[2] - v[1]) * celsius / 10;
            double density = 0.1 * at(new[] { 1.326, 1.277, 1.232 }) + 0.9 * at(new[] { 1.829, 1.762, 1.699 });
            double viscosity = 0.1 * at(new[] { 1.661e-5, 1.711e-5, 1.761e-5 }) + 0.9 * at(new[] { 2.038e-5, 2.101e-5, 2.164e-5 });
            double conductivity = 0.1 * at(new[] { 2.336e-2, 2.416e-2, 2.496e-2 }) + 0.9 * at(new[] { 1.584e-2, 1.634e-2, 1.684e-2 });
            // The heat capacity has no temperature dependence here and is mixed with the same
            // 10/90 weights.
            double capacity = 0.1 * 1008 + 0.9 * 519;
            // Adding 273 rather than 273.15 is matched by the GOST test, which subtracts 273
            // again.
            double tm = celsius + 273;
            double s = thickness / 1000;
            // The code forms the Grashof number, then Nu = max(1, 0.035·(Gr·Pr)^0.38) with Pr =
            // μc/λ. Nu = 1 means pure conduction. The gap conductance is Nu·λ/s plus the radiative
            // term 4σTm³ / (1/ε1 + 1/ε2 − 1).
            double grashof = 9.81 * s * s * s * deltaT * density * density / (tm * viscosity * viscosity);
            double nusselt = Math.Max(1, 0.035 * Math.Pow(grashof * viscosity * capacity / conductivity, 0.38));
            return nusselt * conductivity / s + 4 * 5.67e-8 * tm * tm * tm / (1 / epsilon1 + 1 / epsilon2 - 1);
        }

        private static Hand WorkOut(ControllerGUI c, double he, double hi, double designHe, double qx0, double designCelsius, double designDeltaT)
        {
            List<IConfigurationElement> stack = c.GetConfigurationList();
            Float glass = (Float)stack[0];
            Film film = (Film)stack[1];
            Layer lowE = ((Float)stack[4]).LeftLayer;
            // Single throws unless the glass has exactly one 4 mm measurement; the film must have
            // one at its own thickness.
            Dictionary<int, MeasurementItem> g = glass.FloatMeasurements.Single(m => m.Thickness == 4).MeasurementItems.ToDictionary(m => m.Lambda);
            Dictionary<int, MeasurementItem> f = film.FilmMeasurements.Single(m => m.Thickness == film.Thickness).MeasurementItems.ToDictionary(m => m.Lambda);
            // The coating's first measurement is used as measured, substrate included.
            Dictionary<int, MeasurementItem> l = lowE.Measurements[0].MeasurementItems.ToDictionary(m => m.Lambda);

            Hand hand = new Hand();
            // The loop runs over the glass wavelengths, and the film and coating spectra must
            // contain every one of them.
            foreach (int lambda in g.Keys)
            {
                double r, p;
                Split(g[lambda].Tau, g[lambda].Rho, out r, out p);
                // The film is treated as a non-reflecting absorber between two internal passes
                // through the glass.
                double inner = p * f[lambda].Tau * p;
                // The laminate is then one slab with surface reflectance r on each outer face, and
                // the geometric series sums its inter-reflections.
                double tauLaminate = (1 - r) * (1 - r) * inner / (1 - r * r * inner * inner);
                double rhoLaminateInside = r + (1 - r) * (1 - r) * r * inner * inner / (1 - r * r * inner * inner);
                // The laminate and the coated pane combine by the two-body sum: τ1·τ2 / (1 −
                // ρ1,in·ρ2).
                hand.Tau[lambda] = tauLaminate * l[lambda].Tau / (1 - rhoLaminateInside * l[lambda].Rho);
            }

            // This is the emissivity of uncoated glass, used for face 2.
            double epsilon = 0.837;
            double coated = 0.037 * (1.1887 - 0.4967 * 0.037 + 0.2452 * 0.037 * 0.037); // EN 12898 corrected emissivity
            // Three 4 mm panes and 0.38 mm of film make 12.38 mm. Dividing the thickness in mm by
            // 1000 amounts to a glass conductivity of 1 W/(m·K), giving 0.01238 m²K/W.
            double glassResistance = (4 + 0.38 + 4 + 4) / 1000.0;
            // The standard case puts the gap at a 10 °C mean with a 15 K difference across it.
            hand.Ug = 1 / (1 / he + 1 / Gap(10, 15, epsilon, coated, 16) + glassResistance + 1 / hi);
            // The design case swaps in designHe, qx0 for the inside coefficient, and the design
            // temperatures.
            hand.DesignUg = 1 / (1 / designHe + 1 / Gap(designCelsius, designDeltaT, epsilon, coated, 16) + glassResistance + 1 / qx0);
            return hand;
        }

        [Fact]
        public void EN410KeyValuesOfLaminatedLowEDoubleGlazing()
        {
            ControllerGUI c = LaminatedLowEStack(1, "Berlin");
            INormEN410Result result = (INormEN410Result)c.CalculateKeyValues(null);
            // For EN 410, the design arguments repeat the standard ones, so DesignUg equals Ug.
            Hand hand = WorkOut(c, 25, 7.7, 25, 7.7, 10, 15);

            double tauV = Weighted(hand.Tau, Table("select Lambda, D from v_a_EN410_D_Lambda"));
            double tauE = Weighted(hand.Tau, Table("select Lambda, S_Global from v_a_EN410_S_Global"));
            Assert.Equal(Math.Round(100 * tauV, 1), result.TauV, 1);
            // The program rebuilds the coated pane from the glass's refractive index, the hand sum
            // takes the coating's spectrum as measured: the solar values agree within 0.3.
            Assert.InRange(result.TauE, 100 * tauE - 0.3, 100 * tauE + 0.3);
            Assert.Equal(hand.Ug, result.Ug, 2);
            // g must equal TauE plus qi, and qi must lie between 0.1 and the absorbed share
            // AlphaE.
            Assert.Equal(result.TauE + result.qi, result.g, 1);
            Assert.InRange(result.qi, 0.1, result.AlphaE);
            // The spectrum has 221 rows.
            Assert.Equal(221, result.SpectralValueList.Count);
            // The exported inside reflectance is the room-side spectrum that RhoVin weighs.
            Assert.Equal(result.RhoVin, 100 * Weighted(result.SpectralValues.ToDictionary(v => v.Key, v => v.Value.RhoIn), Table("select Lambda, D from v_a_EN410_D_Lambda")), 1);
        }

        // A laminate coated on face 2 and on face 4, alone or in a stack.
        private static void AddLaminateWithInnerAndOuterCoating(ControllerGUI c)
        {
            // AddFloat appends a pane, and a gap before it when a pane is already there, so the
            // laminate's first pane is the last element.
            c.AddFloat();
            Float first = (Float)c.GetConfigurationList()[c.GetConfigurationList().Count - 1];
            c.AddFilm(first.Position + 1);
            c.AddFloat(first.Clone(), first.Position + 2);
            // The Right side of the first pane is face 2 of the laminate, and the Right side of
            // its clone is face 4.
            c.UpdateLayerProduct(first, FloatSite.Right, c.GetLayerProducts("Torbedex", "Solar")[0]);
            c.UpdateLayerProduct((Float)c.GetConfigurationList()[first.Position + 2], FloatSite.Right, c.GetLayerProducts("Torbedex", "Low-E")[0]);
        }

        [Fact]
        public void ALaminateWithInnerCoatingBehindACoatedPaneKeepsEachPanesSpectrum()
        {
            ControllerGUI c = Shipped.Controller();
            c.AddFloat();
            c.UpdateLayerProduct((Float)c.GetConfigurationList()[0], FloatSite.Right, c.GetLayerProducts("Torbedex", "Low-E")[0]);
            // A single pane coated on its inner face serves as the front body.
            Dictionary<int, TauRhoInRhoOut> pane = c.CalculateKeyValues(null).SpectralValues;

            c = Shipped.Controller();
            AddLaminateWithInnerAndOuterCoating(c);
            Dictionary<int, TauRhoInRhoOut> laminate = c.CalculateKeyValues(null).SpectralValues;

            c = Shipped.Controller();
            c.AddFloat();
            c.UpdateLayerProduct((Float)c.GetConfigurationList()[0], FloatSite.Right, c.GetLayerProducts("Torbedex", "Low-E")[0]);
            AddLaminateWithInnerAndOuterCoating(c);
            // This order places the coated pane, then the gap, then the laminate, so the stack is
            // exactly the two bodies measured alone above.
            Assert.Equal("Float,GasMixture,Float,Film,Float", string.Join(",", c.GetConfigurationList().Select(e => e.GetType().Name)));
            Dictionary<int, TauRhoInRhoOut> stack = c.CalculateKeyValues(null).SpectralValues;

            foreach (int lambda in new[] { 400, 550, 1000 })
            {
                // The two-body sum of pane and laminate must match to 6 decimals. For example,
                // taus of 0.8 and 0.7 with RhoIn 0.1 and RhoOut 0.2 give 0.56 / 0.98 = 0.5714.
                double tau = pane[lambda].Tau * laminate[lambda].Tau / (1 - pane[lambda].RhoIn * laminate[lambda].RhoOut);
                Assert.Equal(tau, stack[lambda].Tau, 6);
            }
        }

        [Fact]
        public void SoundReductionFallsBackToTheReversedStack()
        {
            // With no reverse keys stored, a 6/16/4 stack is found only through its reversed key.
            ControllerGUI c = Shipped.Controller();
            // In this copy every reverse key is empty, so Rw 35 can only be found by reversing the
            // configuration's key.
            c.SetDatabaseLocation(Shipped.DatabaseCopy("update v_GlasConfiguration set GlasConfigurationReverseKey = ''"));
            c.AddFloat();
            c.AddFloat();
            c.UpdateFloatThickness((Float)c.GetConfigurationList()[2], 6);
            Assert.Equal(35, c.GetRwFromConfiguration().Rw);
            Shipped.Controller();
        }

        [Fact]
        public void GostKeyValuesUseTheLocationsWinter()
        {
            ControllerGUI c = LaminatedLowEStack(2, "Москва");
            INormGostResult result = (INormGostResult)c.CalculateKeyValues(null);
            // GOST: he and hi 23, Qi 8; the design case takes the wind (10 + 4.1 x 5 m/s) and
            // the winter temperature (-28 °C outside a 20 °C room), with Tm = 269.15 K.
            double tm = (20 + 273.15 + (-28 + 273.15)) / 2;
            // The GOST design outside coefficient is 10 + 4.1 × 5 = 30.5 with Qi 8. The design
            // mean is tm − 273 = −3.85 °C, which Gap turns back into 269.15 K, and the difference
            // is 20 − (−28) = 48 K.
            Hand hand = WorkOut(c, 23, 8, 10 + 4.1 * 5, 8, tm - 273, 48);

            Assert.Equal(Math.Round(100 * Weighted(hand.Tau, Table("select Lambda, D from v_a_ISO9050_D_Lambda")), 1), result.TauV, 1);
            // GOST reports resistances, so R is 1 / Ug.
            Assert.Equal(1 / hand.Ug, result.R, 2);
            Assert.Equal(1 / hand.DesignUg, result.DesignR, 2);
        }

        [Fact]
        public void SoundReductionComesFromTheStacksRow()
        {
            ControllerGUI c = Shipped.Controller();
            c.AddFloat();
            c.AddFloat();
            // The default two-pane stack has a stored row with Rw 31, C −1 and Ctr −5.
            SoundReductionResult rw = c.GetRwFromConfiguration();
            Assert.True(rw.HasValues);
            Assert.Equal(31, rw.Rw);
            Assert.Equal(-1, rw.C);
            Assert.Equal(-5, rw.Ctr);

            // A 12 mm gap gives a stack with no stored row, so HasValues turns false.
            c.UpdateGasMixtureThickness((GasMixture)c.GetConfigurationList()[1], 12);
            Assert.False(c.GetRwFromConfiguration().HasValues);
        }
    }
}
