/*
 * These tests run EN410_GOST.calculate on one synthetic pane against reference tables whose
 * weights are all 1, so the expected values can be worked out by hand. FlatReferences refills the
 * shared ReferenceValues instance and ClearPane builds a 4 mm pane with one measured spectrum.
 * En410Here picks EN 410 at the location that FlatReferences registers. The tests cover the
 * workbook export, the visible mean and the choice among several measurements of one pane.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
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
            // The instance is cleared first, so entries left by an earlier caller of
            // GetOnlyInstance don't mix with the flat tables built here.
            ReferenceValues rv = ReferenceValues.GetOnlyInstance();
            rv.Clear();
            // This loop covers 280 to 2500 nm in 5 nm steps, giving 445 entries per table, each
            // with weight 1.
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
            // The name must equal the Location that En410Here sets, or the calculation finds no
            // location.
            rv.AddLocation(new Location("Here", -5, 4));
            return rv;
        }

        private static Float ClearPane()
        {
            Float pane = new Float(4, 1, "M", "Clear", "Float", Color.White);
            Measurement m = new Measurement(4);
            // The spectrum runs from 300 to 2500 nm in 10 nm steps, giving 221 items: tau is 0.9
            // up to 580 nm and 0.8 above, and both rho values stay fixed.
            for (int l = 300; l <= 2500; l += 10)
            {
                m.MeasurementItems.Add(new MeasurementItem(l, l <= 580 ? 0.9 : 0.8, 0.08, 0.07));
            }
            pane.AddFloatMeasurement(m);
            return pane;
        }

        private static Constraints En410Here()
        {
            Constraints cons = new Constraints();
            cons.Norm = Norm.EN410;
            cons.Slope = 90;
            cons.Location = "Here";
            return cons;
        }

        [Fact]
        public void ExportWritesCoverSheetAndSpectralRows()
        {
            ExcelExportPropertys eep = new ExcelExportPropertys();
            eep.ProjectName = "Tower";
            eep.CompanyName = "Glazier";
            eep.UserName = "Ann";
            // The workbook stub writes through a stream, so the .xls name still holds an Open XML
            // file that ClosedXML can open again below.
            eep.FilePathName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xls");

            // Passing the export properties makes calculate write the workbook as a side effect;
            // the file is read back before it is deleted.
            INormResult result = new EN410_GOST().calculate(new List<IConfigurationElement> { ClearPane() }, FlatReferences(), En410Here(), eep);

            using (XLWorkbook book = new XLWorkbook(File.OpenRead(eep.FilePathName)))
            {
                IXLWorksheet cover = book.Worksheet("Description");
                // Single fails unless the caption appears exactly once. The project, company and
                // user values sit to the right of the caption row and of the two rows below it.
                IXLCell project = cover.Search("Project name:").Single();
                Assert.Equal("Tower", project.CellRight().GetString());
                Assert.Equal("Glazier", project.CellBelow().CellRight().GetString());
                Assert.Equal("Ann", project.CellBelow().CellBelow().CellRight().GetString());
                IXLWorksheet spectrum = book.Worksheet("300-2500nm, 10nm steps");
                Assert.Equal("Lambda", spectrum.Cell(1, 1).GetString());
                // Row 1 holds the headers, so row 2 is the first wavelength, 300 nm. Columns 2 and
                // 4 must hold the same Tau and RhoIn that the returned result carries.
                Assert.Equal(300, spectrum.Cell(2, 1).GetDouble());
                Assert.Equal(result.SpectralValues[300].Tau, spectrum.Cell(2, 2).GetDouble());
                Assert.Equal(result.SpectralValues[300].RhoIn, spectrum.Cell(2, 4).GetDouble());
                Assert.Equal(3, book.Worksheets.Count);
            }
            File.Delete(eep.FilePathName);
        }

        [Fact]
        public void SinglePaneLightTransmissionIsTheWeightedMeanOfItsSpectrum()
        {
            // With every D weight 1, TauV is the plain mean of the pane's visible tau: 34.9 / 41 ×
            // 100 = 85.12, which rounds to 85.1.
            INormResult result = new EN410_GOST().calculate(new List<IConfigurationElement> { ClearPane() }, FlatReferences(), En410Here());

            // 380..580 nm: 21 values of 0.9, 590..780 nm: 20 values of 0.8.
            Assert.Equal(System.Math.Round((21 * 0.9 + 20 * 0.8) / 41 * 100, 1), result.TauV);
        }

        [Fact]
        public void APaneIsConvertedFromTheMeasurementNearestToItsThickness()
        {
            // This pane keeps its 4 mm measurement but is declared 5 mm thick, so its values are
            // converted from 4 to 5 mm.
            Float measuredAt4 = ClearPane();
            measuredAt4.Thickness = 5;
            // The second 5 mm pane has two measurements, 8 mm and 4 mm. The 4 mm one is nearer
            // (distance 1 against 3), so it must be chosen over the darker 8 mm spectrum with tau
            // 0.5.
            Float alsoMeasuredAt8 = new Float(5, 1, "M", "Clear", "Float", Color.White);
            Measurement dark = new Measurement(8);
            for (int l = 300; l <= 2500; l += 10)
            {
                dark.MeasurementItems.Add(new MeasurementItem(l, 0.5, 0.08, 0.07));
            }
            alsoMeasuredAt8.AddFloatMeasurement(dark);
            // A fresh ClearPane supplies its only measurement, the 4 mm one, so both panes convert
            // the same spectrum.
            alsoMeasuredAt8.AddFloatMeasurement(ClearPane().FloatMeasurements[0]);

            // Each calculation gets its own FlatReferences call, which clears and refills the
            // shared tables first.
            double expected = new EN410_GOST().calculate(new List<IConfigurationElement> { measuredAt4 }, FlatReferences(), En410Here()).TauV;
            Assert.Equal(expected, new EN410_GOST().calculate(new List<IConfigurationElement> { alsoMeasuredAt8 }, FlatReferences(), En410Here()).TauV);
        }
    }
}
