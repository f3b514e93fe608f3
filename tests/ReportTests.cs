/*
 * These tests drive the report pipeline without the WPF window. Calculated builds and computes a
 * coated double glazing, and WriteReportData invokes MainWindow's private report-data methods by
 * reflection, writing the five XML files into a fresh temp folder. The first two tests read those
 * files back and compare them with the calculation. The last fills the report template's
 * placeholders by text replacement, renders it to PDF with C1Report, and reads the page text with
 * PdfSharp.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using C1.C1Report;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Torbedex.GlassConfigurator.Controller;
using Torbedex.GlassConfigurator.QuavoTix;
using Xunit;

namespace Torbedex.GlassConfigurator.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// The report templates and the logo are read from a Report folder beside the test
        /// binaries.
        /// </summary>
        private static readonly string Templates = Path.Combine(AppContext.BaseDirectory, "Report");

        // Double glazing with a coating on face 3, calculated to EN 410 (1) or GOST (2) as the
        // settings' location gives it.
        private static INormResult Calculated(int iso, string location, out ControllerGUI c)
        {
            c = Shipped.Controller();
            c.CurrentIso = iso;
            c.CurrentLocation = location;
            // Settings.Default is shared by every test in the process, so each call sets the
            // location again instead of relying on an earlier test.
            GUI.Properties.Settings.Default.Location = location;
            c.AddFloat();
            c.AddFloat();
            // The Left side of the pane at index 2 faces the gap, which makes it face 3.
            c.AddLayer((Float)c.GetConfigurationList()[2], FloatSite.Left);
            return c.CalculateKeyValues(null);
        }

        // MainWindow's report-data steps, in the order that the report's background workers run them.
        private static string WriteReportData(ControllerGUI c, INormResult result)
        {
            // Each call gets a new temp folder, so tests never read each other's files.
            string dir = Directory.CreateTempSubdirectory().FullName;
            GUI.MainWindow window = new GUI.MainWindow(c);
            // GetMethod returns null when a name no longer matches, and Invoke wraps any exception
            // the method throws in a TargetInvocationException.
            Action<string, object[]> run = (name, args) =>
                typeof(GUI.MainWindow).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, args);
            // The static data and both colour files start from templates; the stack data comes
            // from the controller passed to the window.
            run("CreateReportSourceStaticData", new object[] { Path.Combine(Templates, "ReportSourceStaticData_Template.xml"), Path.Combine(dir, "ReportSourceStaticData.xml"), result });
            run("CreateReportingGlasConfigurationXML", new object[] { Path.Combine(dir, "ReportGlasconfigurationData.xml") });
            run("CreateReportingReportSpectralValuesXML", new object[] { Path.Combine(dir, "ReportSpectralValues.xml"), result.SpectralValueList });
            run("CreateReportingReportColorValuesInside", new object[] { Path.Combine(Templates, "ReportColorValuesInsideTemplate.xml"), Path.Combine(dir, "ReportColorValuesInside.xml"), result });
            run("CreateReportingReportColorValuesOutside", new object[] { Path.Combine(Templates, "ReportColorValuesOutsideTemplate.xml"), Path.Combine(dir, "ReportColorValuesOutside.xml"), result });
            return dir;
        }

        [Fact]
        public void ReportDataIsFilledFromTheCalculation()
        {
            ControllerGUI c;
            INormEN410Result result = (INormEN410Result)Calculated(1, "Berlin", out c);
            string dir = WriteReportData(c, result);

            XElement values = XDocument.Load(Path.Combine(dir, "ReportSourceStaticData.xml")).Root.Element("values");
            Assert.Equal(String.Format("{0:F1}", Math.Round(result.TauV, 1)), (string)values.Attribute("transmission"));
            Assert.Equal(String.Format("{0:F1}", Math.Round(result.g, 1)), (string)values.Attribute("gvalue"));
            // UgRounded is already rounded, so it is only formatted here.
            Assert.Equal(String.Format("{0:F1}", result.UgRounded), (string)values.Attribute("ugvalue"));
            Assert.Equal(String.Format("{0:F1}", Math.Round(c.GetRwFromConfiguration().Rw, 1)), (string)values.Attribute("soundreductionrw"));

            XElement stack = XDocument.Load(Path.Combine(dir, "ReportGlasconfigurationData.xml")).Root.Element("glasconfiguration");
            Assert.Equal("2", (string)stack.Attribute("glasquantity"));
            // The second pane's entry must include the name of the coating on face 3.
            Assert.Contains(((Float)c.GetConfigurationList()[2]).LeftLayer.ProductName, (string)stack.Attribute("glas2"));

            // The table leaves out the wavelengths below 300 nm.
            List<XElement> rows = XDocument.Load(Path.Combine(dir, "ReportSpectralValues.xml")).Descendants("row").ToList();
            Assert.Equal("300", (string)rows[0].Attribute("lambda"));
            // The first row's tau is given to three decimals.
            Assert.Equal(String.Format("{0:F3}", Math.Round(result.SpectralValueList[0].TauRho.Tau, 3)), (string)rows[0].Attribute("tau"));

            foreach (string side in new[] { "Inside", "Outside" })
            {
                // No VAR_ placeholder may remain, which means every variable in both colour
                // templates was filled.
                Assert.DoesNotContain("VAR_", File.ReadAllText(Path.Combine(dir, "ReportColorValues" + side + ".xml")));
            }
        }

        [Fact]
        public void GostReportDataTakesTheDesignCaseOfTheLocation()
        {
            ControllerGUI c;
            INormGostResult result = (INormGostResult)Calculated(2, "Москва", out c);
            XElement values = XDocument.Load(Path.Combine(WriteReportData(c, result), "ReportSourceStaticData.xml")).Root.Element("values");

            // Moscow's winter makes the design U value differ from the measured one, so the
            // English report gives the design values.
            Assert.True(Math.Abs(result.Ug - result.DesignUg) > 0.001);
            // The resistance, U value and wind speed written here all come from the design case of
            // the location.
            Assert.Equal(String.Format("{0:F2}", result.DesignRrounded), (string)values.Attribute("rrealvalue"));
            Assert.Equal(String.Format("{0:F1}", result.DesignUg), (string)values.Attribute("ugvalue"));
            Assert.Equal(String.Format("{0:F2}", c.GetWindspeed("Москва")), (string)values.Attribute("windspeed"));
            Assert.Equal("Москва", (string)values.Attribute("locationname"));
        }

        [Fact]
        public void ReportIsRenderedUpToTheLicensedPages()
        {
            ControllerGUI c;
            INormEN410Result result = (INormEN410Result)Calculated(1, "Berlin", out c);
            string dir = WriteReportData(c, result);

            // What EditReportXML puts in beside the pictures that WPF draws, which the blank logo
            // stands in for here.
            string definition = File.ReadAllText(Path.Combine(Templates, "Report_Template_EN410_English.xml"))
                .Replace("TEXT_PATHTOREPORTSOURCESTATICDATAXML", Path.Combine(dir, "ReportSourceStaticData.xml"))
                .Replace("TEXT_PATHTOREPORTGLASCONFIGURATIONDATAXML", Path.Combine(dir, "ReportGlasconfigurationData.xml"))
                .Replace("TEXT_PATHTOREPORTSPECTRALVALUESXML", Path.Combine(dir, "ReportSpectralValues.xml"))
                .Replace("TEXT_PATHTOREPORTCOLORVALUESINSIDEXML", Path.Combine(dir, "ReportColorValuesInside.xml"))
                .Replace("TEXT_PATHTOREPORTCOLORVALUESOUTSIDEXML", Path.Combine(dir, "ReportColorValuesOutside.xml"))
                .Replace("TEXT_UVALUE_CAPTION", "U value")
                .Replace("[VARIABLE_PAGECOUNT]", "3")
                .Replace("IMAGE_CUSTOMERLOGO", "");
            // The one logo, as base64, fills all five picture placeholders.
            string logo = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Templates, "TorbedexLogo.jpg")));
            foreach (string image in new[] { "IMAGE_TORBEDEXLOGO", "IMAGE_CERTIFICATIONLOGO", "IMAGE_GLASCONFIGURATION", "IMAGE_CHARTRHO", "IMAGE_CHARTTAU" })
            {
                definition = definition.Replace(image, logo);
            }
            File.WriteAllText(Path.Combine(dir, "Report.xml"), definition);

            // The report is rendered twice, limited to 3 pages and then to 1, and each PDF must
            // have exactly that many pages.
            foreach (int maxPages in new[] { 3, 1 })
            {
                C1Report report = new C1Report();
                report.Layout.PaperSize = PaperKind.A4;
                report.Load(Path.Combine(dir, "Report.xml"), "MainReport");
                report.MaxPages = maxPages;
                string pdfFile = Path.Combine(dir, "PDFReport_" + maxPages + ".pdf");
                report.RenderToFile(pdfFile, FileFormatEnum.PDF);

                PdfDocument pdf = PdfReader.Open(pdfFile, PdfDocumentOpenMode.Import);
                Assert.Equal(maxPages, pdf.PageCount);
                // This collects the strings shown by every Tj operator on page 1, in drawing
                // order.
                List<string> lines = ContentReader.ReadContent(pdf.Pages[0]).OfType<COperator>()
                    .Where(o => o.OpCode.Name == "Tj").Select(o => ((CString)o.Operands[0]).Value).ToList();
                int caption = lines.IndexOf("Light transmission TauV [%]");
                // The value must be the first string drawn after the caption; if the caption is
                // missing, IndexOf gives −1 and the check compares lines[0] instead.
                Assert.Equal(String.Format("{0:F1}", Math.Round(result.TauV, 1)), lines[caption + 1]);
                Assert.Contains("U value [W/(m2K)]", lines);
                // The page total stays 3 even when only one page is rendered, because the count
                // was replaced into the definition as fixed text.
                Assert.Contains("Page 1 of 3", lines);
            }
        }
    }
}
