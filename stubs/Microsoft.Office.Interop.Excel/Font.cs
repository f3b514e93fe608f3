/*
 * Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): the font of a range.
 */
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Font
    {
        private readonly IXLFont font;

        internal Font(IXLFont font)
        {
            this.font = font;
        }

        public object Bold
        {
            get { return font.Bold; }
            set { font.Bold = (bool)value; }
        }
    }
}
