using System.Windows;

namespace GUI.Dialogs
{
    /// <summary>
    /// Interaction logic for GodMode.xaml
    /// </summary>
    public partial class GodMode : Window
    {
        public GodMode()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns the password entered in the dialog
        /// </summary>
        public string Password
        {
            // This reads the box each time it is called, so check the dialog result before using
            // it.
            get { return pwBox.Password; }
        }

        /// <summary>
        /// Close the dialog and indicate success
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btOk_Click(object sender, RoutedEventArgs e)
        {
            // close window
            DialogResult = true;
            // ShowDialog then returns true. Pressing Enter also lands here, because OK is the
            // default button.
            Close();
        }
    }
}
