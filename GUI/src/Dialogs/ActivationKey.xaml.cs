/*
 * Lets the user type the activation key in a modal window whose captions are translated into the
 * language stored in the settings, with the field prefilled from the saved key. OK trims the text,
 * saves it to the settings and ends the dialog with a true result for the caller.
 */
using System.Windows;
using GUI.Properties;
using Translator = Torbedex.GlassConfigurator.WindowsController.Language;

namespace GUI.Dialogs
{
    /// <summary>
    /// Interaction logic for ActivationKey.xaml
    /// </summary>
    public partial class ActivationKey : Window
    {
        public ActivationKey(bool isUnrestricted)
        {
            InitializeComponent();
            string currentLanguage = Settings.Default.Language;
            Title = Translator.Translate("ActivationKey", currentLanguage);
            // isUnrestricted only chooses which of two translated edition labels is shown; nothing
            // else in the window depends on it.
            tbVersion.Text = Translator.Translate(isUnrestricted ? "Bearbeiterversion" : "Kundenversion", currentLanguage);
            btOk.Content = Translator.Translate("OK", currentLanguage);
            btCancel.Content = Translator.Translate("Cancel", currentLanguage);
            tbKey.Text = Settings.Default.ActivationKey;
        }

        /// <summary>
        /// Stores the entered key; MainWindow checks it with CheckKey after the dialog returns true.
        /// </summary>
        private void btOk_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.ActivationKey = tbKey.Text.Trim();
            Settings.Default.Save();
            DialogResult = true;
            Close();
        }
    }
}
