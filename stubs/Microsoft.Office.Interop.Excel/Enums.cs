/*
 * Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): the Xl constants that
 * the project names, with Excel's values.
 */
namespace Microsoft.Office.Interop.Excel
{
    public enum XlLineStyle
    {
        xlContinuous = 1
    }

    public enum XlBorderWeight
    {
        xlThin = 2
    }

    public enum XlColorIndex
    {
        xlColorIndexAutomatic = -4105
    }

    public enum XlFileFormat
    {
        xlWorkbookNormal = -4143
    }

    public enum XlSaveAsAccessMode
    {
        xlExclusive = 3
    }
}
