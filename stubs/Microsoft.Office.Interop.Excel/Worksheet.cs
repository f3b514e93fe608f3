/*
 * Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): one worksheet over a
 * ClosedXML sheet.
 */
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        private readonly IXLWorksheet sheet;
        private readonly Sheets owner;

        internal Worksheet(IXLWorksheet sheet, Sheets owner)
        {
            this.sheet = sheet;
            this.owner = owner;
        }

        public string Name
        {
            get { return sheet.Name; }
            set { sheet.Name = value; }
        }

        /// <summary>
        /// All cells of the sheet; Cells[row, column] gives one cell as a Range, and assigning to
        /// it sets that cell's value.
        /// </summary>
        public Range Cells
        {
            get { return new Range(sheet.Range(1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber)); }
        }

        public Range get_Range(object Cell1, object Cell2)
        {
            IXLCell first = ((Range)Cell1).FirstCell;
            IXLCell last = ((Range)Cell2).FirstCell;
            return new Range(sheet.Range(first, last));
        }

        public void Delete()
        {
            owner.Remove(this);
            sheet.Delete();
        }
    }
}
