/*
 * Confirms creating a laminate with translated captions; on OK it saves whether the notice should
 * stay hidden and ends the dialog with a true result.
 */
using System.Windows;
using GUI.Properties;
using Translator = Torbedex.GlassConfigurator.WindowsController.Language;

namespace GUI.Dialogs
{
    /// <summary>
    /// Interaction logic for CreateVSG.xaml: confirms building a laminate; the notice can be hidden
    /// for later ones through HideVSGmessage.
    /// </summary>
    public partial class CreateVSG : Window
    {
        public CreateVSG()
        {
            InitializeComponent();
            string currentLanguage = Settings.Default.Language;
            Title = Translator.Translate("CreateVSG", currentLanguage);
            cbHideVSGwarning.Content = Translator.Translate("HideVSGwarning", currentLanguage);
            btOk.Content = Translator.Translate("OK", currentLanguage);
            btCancel.Content = Translator.Translate("Cancel", currentLanguage);
        }

        private void btOk_Click(object sender, RoutedEventArgs e)
        {
            // The setting is overwritten with the box's current state, so OK with the box unticked
            // sets HideVSGmessage back to false; null counts as unticked.
            Settings.Default.HideVSGmessage = cbHideVSGwarning.IsChecked ?? false;
            Settings.Default.Save();
            DialogResult = true;
            Close();
        }
    }
}
