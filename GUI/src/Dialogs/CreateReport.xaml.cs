/*
 * Asks, before a report is created, whether only the first page is wanted and whether an Excel
 * export should follow. The caller reads OnlyFirstPage and ExcelExport after ShowDialog returns
 * true, and nothing is saved here.
 */
using System.Windows;
using GUI.Properties;
using Translator = Torbedex.GlassConfigurator.WindowsController.Language;

namespace GUI.Dialogs
{
    /// <summary>
    /// Interaction logic for CreateReport.xaml: asked before a calculation, for the report's extent
    /// and the Excel export, which only a key that allows it offers.
    /// </summary>
    public partial class CreateReport : Window
    {
        public CreateReport(bool gost)
        {
            InitializeComponent();
            string currentLanguage = Settings.Default.Language;
            Title = Translator.Translate(gost ? "RussNorm" : "DinEn410", currentLanguage);
            cbOnlyFirstPage.Content = Translator.Translate("OnlyFirstPage", currentLanguage);
            cbExcelExport.Content = Translator.Translate("ExcelExport", currentLanguage);
            cbExcelExport.IsEnabled = Settings.Default.AllowExcelExport;
            btOk.Content = Translator.Translate("OK", currentLanguage);
            btCancel.Content = Translator.Translate("Cancel", currentLanguage);
        }

        public bool OnlyFirstPage
        {
            // IsChecked is nullable for three-state boxes; null counts as unticked.
            get { return cbOnlyFirstPage.IsChecked ?? false; }
        }

        public bool ExcelExport
        {
            // The box must be both enabled and ticked, so a tick on a disabled box still gives
            // false.
            get { return cbExcelExport.IsEnabled && (cbExcelExport.IsChecked ?? false); }
        }

        private void btOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
