using System.Collections.Generic;
using System.Drawing;
using Torbedex.GlassConfigurator.CalculationCore;
using Torbedex.GlassConfigurator.QuavoTix;
using Xunit;

namespace Torbedex.GlassConfigurator.Tests
{
    public class CalculationTests
    {
        // Reference tables with flat weights, so that a weighted mean is the plain mean.
        private static ReferenceValues FlatReferences()
        {
            ReferenceValues rv = ReferenceValues.GetOnlyInstance();
            rv.Clear();
            for (int l = 280; l <= 2500; l += 5)
            {
                rv.AddD_lambdaItem(new D_lambdaItem(l, 1));
                rv.AddS_global_EN410Item(new S_global_EN410Item(l, 1));
                rv.AddU_lambdaItem(new U_lambdaItem(l, 1));
                rv.AddRa_betaItem(new Ra_betaItem(l, 0.5, 0.5, 0.5, 0.5, 0.5, 0.5, 0.5, 0.5));
                rv.AddS_D65_EN410Item(new S_D65_EN410Item(l, 1));
                rv.AddRa_xyzQuerItem(new Ra_xyzQuerItem(l, 1, 1, 1));
                rv.AddS_A_DIN5033Item(new S_A_DIN5033Item(l, 1));
                rv.AddS_C_DIN5033Item(new S_C_DIN5033Item(l, 1));
                rv.AddS_D65_DIN5033Item(new S_D65_DIN5033Item(l, 1));
                rv.AddSn2_DIN5033Item(new Sn2_DIN5033Item(l, 1, 1, 1));
                rv.AddSn10_DIN5033Item(new Sn10_DIN5033Item(l, 1, 1, 1));
            }
            for (int n = 1; n <= 8; n++)
            {
                rv.AddRa_UVWrItem(new Ra_UVWrItem(n, 0, 0, 50));
            }
            foreach (string light in new[] { "A", "C", "D65" })
            {
                rv.AddNormalized_Colorvalues2_DIN5033Item(new Normalized_Colorvalues2_DIN5033Item(light, 0.3, 0.3, 0.4, 95, 100, 108));
                rv.AddNormalized_Colorvalues10_DIN5033Item(new Normalized_Colorvalues10_DIN5033Item(light, 0.3, 0.3, 0.4, 95, 100, 108));
            }
            rv.AddLocation(new Location("Here", -5, 4));
            return rv;
        }

        [Fact]
        public void SinglePaneLightTransmissionIsTheWeightedMeanOfItsSpectrum()
        {
            Float pane = new Float(4, 1, "M", "Clear", "Float", Color.White);
            Measurement m = new Measurement(4);
            for (int l = 300; l <= 2500; l += 10)
            {
                m.MeasurementItems.Add(new MeasurementItem(l, l <= 580 ? 0.9 : 0.8, 0.08, 0.08));
            }
            pane.AddFloatMeasurement(m);
            Constraints cons = new Constraints();
            cons.Norm = Norm.EN410;
            cons.Slope = 90;
            cons.Location = "Here";

            INormResult result = new EN410_GOST().calculate(new List<IConfigurationElement> { pane }, FlatReferences(), cons);

            // 380..580 nm: 21 values of 0.9, 590..780 nm: 20 values of 0.8.
            Assert.Equal(System.Math.Round((21 * 0.9 + 20 * 0.8) / 41 * 100, 1), result.TauV);
        }
    }
}
