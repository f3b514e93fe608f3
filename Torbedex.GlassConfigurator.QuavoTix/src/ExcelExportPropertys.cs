/*
 * Holds the text settings for a spreadsheet export; any field left unset stays null.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
    public class ExcelExportPropertys
    {
        public string ProjectName;
        public string CompanyName;
        public string UserName;
        public string FilePathName;
    }
}
