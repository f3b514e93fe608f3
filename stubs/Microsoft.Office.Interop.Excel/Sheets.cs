/*
 * Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): a workbook's sheets,
 * numbered from 1 as in Excel.
 */
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Sheets
    {
        private readonly XLWorkbook book;
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        internal Sheets(XLWorkbook book)
        {
            this.book = book;
        }

        public int Count
        {
            get { return sheets.Count; }
        }

        public object this[object Index]
        {
            get { return sheets[(int)Index - 1]; }
        }

        /// <summary>
        /// Adds one sheet after the last one, named SheetN with the first free N.
        /// </summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            int number = 1;
            while (book.Worksheets.Contains("Sheet" + number))
            {
                number++;
            }
            Worksheet sheet = new Worksheet(book.Worksheets.Add("Sheet" + number), this);
            sheets.Add(sheet);
            return sheet;
        }

        internal void Remove(Worksheet sheet)
        {
            sheets.Remove(sheet);
        }
    }
}
