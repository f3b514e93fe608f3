/*
 * Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): the application's
 * collection of open workbooks.
 */
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks
    {
        private readonly List<Workbook> open = new List<Workbook>();

        /// <summary>
        /// A new workbook holds three empty sheets, as Excel's default does.
        /// </summary>
        public Workbook Add(object template)
        {
            Workbook workbook = new Workbook(3);
            open.Add(workbook);
            return workbook;
        }

        internal void CloseAll()
        {
            foreach (Workbook workbook in open)
            {
                workbook.Close(false, null, null);
            }
            open.Clear();
        }
    }
}
