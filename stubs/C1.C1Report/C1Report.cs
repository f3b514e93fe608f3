/*
 * Stand-in for the report engine C1.C1Report. It reads a report definition in the plain form of
 * the program's Report/ templates: a report names its data files and holds pages of texts, images
 * and tables, and a text's {data:attribute} fields take the first such attribute of that data
 * file. RenderToFile writes the pages, up to MaxPages, as a PDF with PDFsharp in Helvetica.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace C1.C1Report
{
    public enum FileFormatEnum { PDF }

    public class Layout { public PaperKind PaperSize { get; set; } }

    public class C1Report
    {
        private readonly Layout layout = new Layout();
        private readonly Dictionary<string, XDocument> data = new Dictionary<string, XDocument>();
        private XElement report;

        public Layout Layout { get { return layout; } }

        /// <summary>
        /// The number of pages rendered; 0 renders all of them.
        /// </summary>
        public int MaxPages { get; set; }

        public void Load(string fileName, string reportName)
        {
            report = XDocument.Load(fileName).Descendants("Report").First(r => (string)r.Attribute("Name") == reportName);
            data.Clear();
            foreach (XElement source in report.Elements("Data"))
            {
                data[(string)source.Attribute("Name")] = XDocument.Load((string)source.Attribute("File"));
            }
        }

        /// <summary>
        /// The format argument is ignored and a PDF is always written, whereas the real C1Report
        /// exports to the format it is given.
        /// </summary>
        public void RenderToFile(string fileName, FileFormatEnum format)
        {
            PdfDocument document = new PdfDocument();
            IEnumerable<XElement> pages = report.Elements("Page");
            if (MaxPages > 0)
            {
                pages = pages.Take(MaxPages);
            }
            foreach (XElement definition in pages)
            {
                PdfPage page = document.AddPage();
                page.Size = Enum.TryParse(layout.PaperSize.ToString(), out PageSize size) ? size : PageSize.A4;
                StringBuilder text = new StringBuilder();
                using (XGraphics gfx = XGraphics.FromPdfPage(page))
                {
                    foreach (XElement item in definition.Elements())
                    {
                        double x = Millimeter(item, "X"), y = Millimeter(item, "Y");
                        double fontSize = (double?)item.Attribute("Size") ?? 10;
                        switch (item.Name.LocalName)
                        {
                            case "Text":
                                Write(text, page, x, y, fontSize, Fill(item.Value));
                                break;
                            case "Image":
                                if (item.Value.Trim() != "")
                                {
                                    XImage image = XImage.FromStream(new MemoryStream(Convert.FromBase64String(item.Value.Trim())));
                                    gfx.DrawImage(image, x, y, Millimeter(item, "Width"), Millimeter(item, "Height"));
                                }
                                break;
                            case "Table":
                                string[] columns = ((string)item.Attribute("Columns")).Split(' ');
                                double rowHeight = Millimeter(item, "RowHeight"), columnWidth = Millimeter(item, "ColumnWidth");
                                foreach (XElement row in data[(string)item.Attribute("Data")].Descendants((string)item.Attribute("Element")))
                                {
                                    if (y > page.Height.Point - rowHeight)
                                    {
                                        break;
                                    }
                                    for (int i = 0; i < columns.Length; i++)
                                    {
                                        Write(text, page, x + i * columnWidth, y, fontSize, (string)row.Attribute(columns[i]) ?? "");
                                    }
                                    y += rowHeight;
                                }
                                break;
                        }
                    }
                }
                PdfDictionary helvetica = new PdfDictionary(document);
                helvetica.Elements["/Type"] = new PdfName("/Font");
                helvetica.Elements["/Subtype"] = new PdfName("/Type1");
                helvetica.Elements["/BaseFont"] = new PdfName("/Helvetica");
                helvetica.Elements["/Encoding"] = new PdfName("/WinAnsiEncoding");
                PdfDictionary fonts = new PdfDictionary(document);
                fonts.Elements["/F1"] = helvetica;
                page.Resources.Elements["/Font"] = fonts;
                page.Contents.AppendContent().CreateStream(Encoding.Latin1.GetBytes(text.ToString()));
            }
            document.Save(fileName);
        }

        private static double Millimeter(XElement item, string name)
        {
            return XUnit.FromMillimeter((double?)item.Attribute(name) ?? 0).Point;
        }

        /// <summary>
        /// Puts each {data:attribute} field's value in place; a missing one becomes empty.
        /// </summary>
        private string Fill(string text)
        {
            return Regex.Replace(text, @"\{(\w+):(\w+)\}", field =>
                data.TryGetValue(field.Groups[1].Value, out XDocument source)
                    ? source.Descendants().Select(e => (string)e.Attribute(field.Groups[2].Value)).FirstOrDefault(v => v != null) ?? ""
                    : "");
        }

        /// <summary>
        /// One line of text whose top lies y points below the page's top edge.
        /// </summary>
        private static void Write(StringBuilder content, PdfPage page, double x, double y, double fontSize, string line)
        {
            string escaped = line.Trim().Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            content.AppendFormat(CultureInfo.InvariantCulture, "BT /F1 {0} Tf {1:F2} {2:F2} Td ({3}) Tj ET\n",
                fontSize, x, page.Height.Point - y - fontSize, escaped);
        }
    }
}
