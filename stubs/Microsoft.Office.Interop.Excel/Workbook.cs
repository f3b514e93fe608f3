/*
 * Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): one workbook, kept as
 * a ClosedXML workbook and written to disk as an Open XML spreadsheet.
 */
using System.IO;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbook
    {
        private XLWorkbook book = new XLWorkbook();
        private readonly Sheets worksheets;
        private string fileName;

        internal Workbook(int sheetCount)
        {
            worksheets = new Sheets(book);
            for (int i = 0; i < sheetCount; i++)
            {
                worksheets.Add(null, null, null, null);
            }
        }

        public Sheets Worksheets
        {
            get { return worksheets; }
        }

        /// <summary>
        /// Writes the workbook to the file; the format and access arguments are not needed for an
        /// Open XML file. It is written through a stream, so any file extension is kept.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
                           object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
                           object ConflictResolution, object AddToMru, object TextCodepage,
                           object TextVisualLayout, object Local)
        {
            fileName = (string)Filename;
            Write();
        }

        /// <summary>
        /// With SaveChanges true, a workbook that has a file is saved to it again first.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (book == null)
            {
                return;
            }
            if (SaveChanges is bool save && save && fileName != null)
            {
                Write();
            }
            book.Dispose();
            book = null;
        }

        /// <summary>
        /// ClosedXML reads a later save back from the stream it saved to, so that stays open.
        /// </summary>
        private void Write()
        {
            MemoryStream stream = new MemoryStream();
            book.SaveAs(stream);
            File.WriteAllBytes(fileName, stream.ToArray());
        }
    }
}
