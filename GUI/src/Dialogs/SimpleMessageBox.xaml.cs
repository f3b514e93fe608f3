/*
 * Shows a message and title with Yes and No buttons whose captions are translated into the
 * language stored in the application settings, and reports the user's choice through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace GUI.Dialogs
{
    /// <summary>
    /// Interaction logic for SimpleMessageBox.xaml
    /// </summary>
    public partial class SimpleMessageBox : Window
    {
        public SimpleMessageBox(string message, string title)
        {
            InitializeComponent();
            tbMessage.Text = message;
            this.Title = title;
            string lang = GUI.Properties.Settings.Default.Language;
            btYes.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Yes", lang);
            btNo.Content = Torbedex.GlassConfigurator.WindowsController.Language.Translate("No", lang);
        }

        private void btYes_Click(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult only works when the window was opened with ShowDialog, which
            // then returns true here.
            this.DialogResult = true;
            this.Close();
        }

        private void btNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
