/*
 * Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): a range of cells with
 * the value, font, number format, column width and border calls that the project makes.
 */
using System;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Puts the interop range calls onto a ClosedXML range, so values, fonts, number formats,
    /// column fits and borders end up in a ClosedXML worksheet.
    /// </summary>
    public class Range
    {
        private readonly IXLRange range;

        internal Range(IXLRange range)
        {
            this.range = range;
        }

        internal IXLCell FirstCell
        {
            get { return range.FirstCell(); }
        }

        /// <summary>
        /// The cell at row and column, counted from 1 inside this range.
        /// </summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get { return new Range(Cell(RowIndex, ColumnIndex).AsRange()); }
            set
            {
                IXLCell cell = Cell(RowIndex, ColumnIndex);
                switch (value)
                {
                    case null:
                        cell.Value = Blank.Value;
                        break;
                    case string text:
                        cell.Value = text;
                        break;
                    case DateTime date:
                        cell.Value = date;
                        break;
                    case bool flag:
                        cell.Value = flag;
                        break;
                    default:
                        cell.Value = Convert.ToDouble(value);
                        break;
                }
            }
        }

        public Font Font
        {
            get { return new Font(range.Style.Font); }
        }

        public object NumberFormat
        {
            get { return range.Style.NumberFormat.Format; }
            set { range.Style.NumberFormat.Format = (string)value; }
        }

        public Range EntireColumn
        {
            get
            {
                IXLWorksheet sheet = range.Worksheet;
                return new Range(sheet.Range(1, range.RangeAddress.FirstAddress.ColumnNumber,
                                             XLHelper.MaxRowNumber, range.RangeAddress.LastAddress.ColumnNumber));
            }
        }

        public object AutoFit()
        {
            range.Worksheet.Columns(range.RangeAddress.FirstAddress.ColumnNumber,
                                    range.RangeAddress.LastAddress.ColumnNumber).AdjustToContents();
            return true;
        }

        /// <summary>
        /// This stub ignores all four arguments, unlike Excel, which draws the border with the
        /// given line style, weight and colour.
        /// </summary>
        public object BorderAround(object LineStyle, XlBorderWeight Weight, XlColorIndex ColorIndex, object Color)
        {
            // Only the thin continuous line is asked for.
            range.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
            return true;
        }

        private IXLCell Cell(object row, object column)
        {
            return range.Cell(Convert.ToInt32(row), Convert.ToInt32(column));
        }
    }
}
