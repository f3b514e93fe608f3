/*
 * Shows a window with the application and database version strings passed in by the caller, its
 * labels translated into the language stored in the settings, and a read-only rich text box filled
 * from an RTF licence file. The constructor stores the versions, builds the XAML controls,
 * translates the labels, wires the close button and then loads the file. A missing or unreadable
 * file leaves the text box empty.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Torbedex.GlassConfigurator.WindowsController;
using Translator = Torbedex.GlassConfigurator.WindowsController.Language;
using GUI.Properties;

namespace GUI.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        /// <summary>
        /// Read once from the settings in the constructor, so a later language change does not
        /// affect a dialog that is already open.
        /// </summary>
        string currentLanguage;

        string databaseVersion, applicationVersion;

        public AboutDialog(string DatabaseVersion, string ApplicationVersion)
        {
            databaseVersion = DatabaseVersion;
            applicationVersion = ApplicationVersion;

            InitializeComponent();

            // This must follow InitializeComponent because UpdateLanguage writes to the labels it
            // creates, and it must follow the version assignments because two of those labels
            // include the version strings.
            currentLanguage = Settings.Default.Language;
            UpdateLanguage();

            btClose.Click += new RoutedEventHandler(btClose_Click);

            rtbEula.IsReadOnly = true;
            FillRTB();
        }



        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }



        private void UpdateLanguage()
        {
            Title = Torbedex.GlassConfigurator.WindowsController.Language.Translate("About", currentLanguage);
            lbAppVersion.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Application Version:", currentLanguage) + " " + applicationVersion;
            lbDbVersion.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Database Version:", currentLanguage) + " " + databaseVersion;
            lbCopyright.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Copyright", currentLanguage);
            btClose.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Close", currentLanguage);
        }



        private void FillRTB()
        {
            rtbEula.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            rtbEula.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;

            try
            {
                FlowDocument fd = new FlowDocument();
                TextRange tr = new TextRange(fd.ContentStart, fd.ContentEnd);
                // The relative file name resolves against the process's current working directory,
                // which is not necessarily the executable's folder.
                using (FileStream fStream = new FileStream("Eula_enu.rtf", FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The stream is closed whether or not Load succeeds.
                    tr.Load(fStream, DataFormats.Rtf);
                }

                // The document is assigned only after a successful load; any exception skips this
                // line and is swallowed below.
                rtbEula.Document = fd;
            }
            catch { }
        }

    }
}
