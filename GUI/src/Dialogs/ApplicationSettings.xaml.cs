/*
 * A settings dialog that copies values from Settings.Default into its controls, shows every
 * caption in the dialog's own current language through Translator, and writes the values back and
 * saves them only on Save and Close. Picking a language refills the language list and recaptions
 * the dialog at once, but the choice is stored only on save. Choosing or clearing a logo saves
 * that setting straight away, apart from Save or Cancel. The user and company name boxes cap their
 * length and strip certain characters as the user types. The constructor must run
 * InitializeComponent before UpdateLanguage and LoadData, since both use the control fields that
 * Connect assigns.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GUI.Properties;
using Translator = Torbedex.GlassConfigurator.WindowsController.Language;

namespace GUI.Dialogs
{
    public partial class ApplicationSettings
    {
        /// <summary>
        /// Language key the dialog is displayed in; it starts from the saved setting and changes
        /// with the language combo without being saved.
        /// </summary>
        private string currentLanguage;
        /// <summary>
        /// Created once in LoadData and reused by btFilename_Click, which therefore relies on
        /// LoadData having run.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog ofd;

        public ApplicationSettings()
        {
            // Must be set before UpdateLanguage and LoadData, because both translate with it.
            currentLanguage = Settings.Default.Language;
            Closing += new CancelEventHandler(ApplicationSettings_Closing);
            InitializeComponent();
            UpdateLanguage();
            LoadData();
        }

        /// <summary>
        /// When both names are filled and a region is chosen, any close, including the title bar
        /// button, reports DialogResult true; otherwise DialogResult is left alone.
        /// </summary>
        private void ApplicationSettings_Closing(object sender, CancelEventArgs e)
        {
            if (tbUserName.Text != "" && tbCompanyName.Text != "")
            {
                if (cbRegion.SelectedItem == null)
                {
                    return;
                }
                DialogResult = true;
            }
        }

        /// <summary>
        /// Fetches each caption by key for currentLanguage; runs from the constructor and again
        /// after every language change.
        /// </summary>
        private void UpdateLanguage()
        {
            Title = Translator.Translate("Settings", currentLanguage);
            gbCompanyName.Header = Translator.Translate("CompanyName", currentLanguage);
            gbUserName.Header = Translator.Translate("UserName", currentLanguage);
            gbCompanyLogo.Header = Translator.Translate("CompanyLogo", currentLanguage);
            btCancel.Content = Translator.Translate("Cancel", currentLanguage);
            btSaveAndClose.Content = Translator.Translate("Save and Close", currentLanguage);
            gbLanguage.Header = Translator.Translate("Language", currentLanguage);
            gbRegion.Header = Translator.Translate("Region", currentLanguage);
            tiUser.Header = Translator.Translate("UserSettings", currentLanguage);
            tiApplication.Header = Translator.Translate("ApplicationSettings", currentLanguage);
            tiFTP.Header = Translator.Translate("FTPSettings", currentLanguage);
            cbVSGmessage.Content = Translator.Translate("HideVSGwarning", currentLanguage);
            gbFTPserver.Header = Translator.Translate("FTPserver", currentLanguage);
            gbFTPuser.Header = Translator.Translate("FTPuser", currentLanguage);
            gbFTPpassword.Header = Translator.Translate("FTPpassword", currentLanguage);
            cbCheckFTP.Content = Translator.Translate("CheckUpdates", currentLanguage);
            btLogoClear.Content = Translator.Translate("ClearLogo", currentLanguage);
            btFilename.Content = Translator.Translate("SelectFile", currentLanguage);
        }

        private void LoadData()
        {
            FillLanguageComboBox();
            FillRegionComboBox();
            ofd = new System.Windows.Forms.OpenFileDialog();
            // Selects the language's own name translated into itself, which matches an entry only
            // when currentLanguage is one of the keys FillLanguageComboBox lists.
            cbLanguage.SelectedItem = Translator.Translate(currentLanguage, currentLanguage);
            // Cancel and Save are wired here rather than in Connect, so LoadData must run only
            // once or the handlers would fire twice.
            btCancel.Click += new RoutedEventHandler(btCancel_Click);
            btSaveAndClose.Click += new RoutedEventHandler(btSaveAndClose_Click);
            tbFileName.Text = Settings.Default.CompanyLogoFullPath;
            try
            {
                // An empty path skips loading and leaves the preview blank; a path that fails to
                // form an absolute Uri or to load lands in the catch, which prefixes the
                // translated not-found text.
                if (Settings.Default.CompanyLogoFullPath != "")
                {
                    BitmapImage logo = new BitmapImage();
                    logo.BeginInit();
                    logo.UriSource = new Uri(Settings.Default.CompanyLogoFullPath, UriKind.Absolute);
                    logo.EndInit();
                    imgPreview.Source = logo;
                    tbFileName.Text = Settings.Default.CompanyLogoFullPath;
                }
            }
            catch (Exception)
            {
                tbFileName.Text = Translator.Translate("ImageNotFound", currentLanguage) + ": " + Settings.Default.CompanyLogoFullPath;
            }
            tbUserName.Text = Settings.Default.UserName;
            tbCompanyName.Text = Settings.Default.CompanyName;
            tbUpdateLocation.Text = Settings.Default.DatabaseUpdateLocation;
            tbFTPserver.Text = Settings.Default.ftpServer;
            tbFTPuser.Text = Settings.Default.ftpUser;
            tbFTPpassword.Password = Settings.Default.ftpPassword;
            cbVSGmessage.IsChecked = Settings.Default.HideVSGmessage;
            cbCheckFTP.IsChecked = Settings.Default.CheckUpdates;
        }

        /// <summary>
        /// Stays open with a message unless user name, company name and region are all set;
        /// otherwise every field is copied to Settings.Default and saved in one Save call.
        /// </summary>
        private void btSaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            if (tbUserName.Text == "" || tbCompanyName.Text == "" || cbRegion.SelectedItem == null)
            {
                MessageBox.Show(Translator.Translate("EnterUserAndCompanyAndRegion", currentLanguage));
                return;
            }
            Settings.Default.UserName = tbUserName.Text;
            Settings.Default.CompanyName = tbCompanyName.Text;
            Settings.Default.DatabaseUpdateLocation = tbUpdateLocation.Text;
            Settings.Default.ftpServer = tbFTPserver.Text;
            Settings.Default.ftpUser = tbFTPuser.Text;
            Settings.Default.ftpPassword = tbFTPpassword.Password;
            Settings.Default.HideVSGmessage = cbVSGmessage.IsChecked.Value;
            Settings.Default.CheckUpdates = cbCheckFTP.IsChecked.Value;
            // The list shows names in currentLanguage, so ReTranslate turns the shown name back
            // into the language key that is stored.
            Settings.Default.Language = Translator.ReTranslate(currentLanguage, cbLanguage.SelectedItem.ToString());
            // Stored as the displayed string, which is what FillRegionComboBox later matches
            // against.
            Settings.Default.Region = cbRegion.SelectedItem.ToString();
            Settings.Default.Save();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Saves nothing, but still reports DialogResult true when the required fields are filled;
        /// any logo change was already saved.
        /// </summary>
        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            if (tbUserName.Text == "" || tbCompanyName.Text == "" || cbRegion.SelectedItem == null)
            {
                Close();
                return;
            }
            DialogResult = true;
            Close();
        }

        private void cbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The old currentLanguage is passed because the list items are still in the previous
            // language; the list is then rebuilt in the new one.
            currentLanguage = Translator.ReTranslate(currentLanguage, cbLanguage.SelectedItem.ToString());
            FillLanguageComboBox();
            UpdateLanguage();
        }

        private void FillLanguageComboBox()
        {
            // Detached while rebuilding, because Clear empties the selection and would otherwise
            // call the handler with a null SelectedItem and recurse into this method.
            cbLanguage.SelectionChanged -= new SelectionChangedEventHandler(cbLanguage_SelectionChanged);
            cbLanguage.Items.Clear();
            cbLanguage.Items.Add(Translator.Translate("Czech", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("Dutch", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("English", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("French", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("German", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("Hungarian", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("Italian", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("Polish", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("Romanian", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("Russian", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("Spanish", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("Swedish", currentLanguage));
            cbLanguage.Items.Add(Translator.Translate("Turkish", currentLanguage));
            cbLanguage.SelectedItem = Translator.Translate(currentLanguage, currentLanguage);
            cbLanguage.SelectionChanged += new SelectionChangedEventHandler(cbLanguage_SelectionChanged);
        }

        private void FillRegionComboBox()
        {
            // Items are added without clearing, so this must run once; the saved region is
            // selected only if it equals one of these strings.
            foreach (string region in Translator.GetRegions())
            {
                cbRegion.Items.Add(region);
            }
            if (!string.IsNullOrEmpty(Settings.Default.Region))
            {
                cbRegion.SelectedItem = Settings.Default.Region;
            }
        }

        private void btLogoClear_Click(object sender, RoutedEventArgs e)
        {
            // Takes effect at once and is not undone by Cancel.
            Settings.Default.CompanyLogoFullPath = "";
            Settings.Default.Save();
            imgPreview.Source = null;
            tbFileName.Text = "";
        }

        private void btFilename_Click(object sender, RoutedEventArgs e)
        {
            // The first filter entry limits the list to BMP, JPG and GIF files; the second shows
            // all files.
            ofd.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                tbFileName.Text = ofd.FileName;
                // A file that is no image is not taken as the logo.
                try
                {
                    BitmapImage logo = new BitmapImage();
                    logo.BeginInit();
                    logo.UriSource = new Uri(ofd.FileName, UriKind.Absolute);
                    logo.EndInit();
                    imgPreview.Source = logo;
                    // The path is stored and saved only after the preview source is set, and
                    // Cancel does not undo it.
                    Settings.Default.CompanyLogoFullPath = ofd.FileName;
                    Settings.Default.Save();
                }
                catch (Exception)
                {
                    tbFileName.Text = Translator.Translate("ImageNotFound", currentLanguage) + ": " + ofd.FileName;
                }
            }
        }

        private void tbCompanyName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Dropping the last character and setting Text raises TextChanged again, so a paste
            // that gives 75 characters is trimmed 75, 74, and so on down to 70.
            if (tbCompanyName.Text.Length > 70)
            {
                tbCompanyName.Text = tbCompanyName.Text.Substring(0, tbCompanyName.Text.Length - 1);
                tbCompanyName.Select(tbCompanyName.Text.Length, 0);
            }
            // After the length check, forbidden characters are stripped; the reassignment raises
            // the event once more, which then finds nothing left to change.
            if (tbCompanyName.Text != AdjustPath(tbCompanyName.Text))
            {
                tbCompanyName.Text = AdjustPath(tbCompanyName.Text);
                tbCompanyName.Select(tbCompanyName.Text.Length, 0);
            }
        }

        /// <summary>
        /// Same length cap and character filter as the company name box.
        /// </summary>
        private void tbUserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbUserName.Text.Length > 70)
            {
                tbUserName.Text = tbUserName.Text.Substring(0, tbUserName.Text.Length - 1);
                tbUserName.Select(tbUserName.Text.Length, 0);
            }
            if (tbUserName.Text != AdjustPath(tbUserName.Text))
            {
                tbUserName.Text = AdjustPath(tbUserName.Text);
                tbUserName.Select(tbUserName.Text.Length, 0);
            }
        }

        private string AdjustPath(string Input)
        {
            // Removes every backslash, slash, colon, asterisk, question mark, double quote, angle
            // bracket, pipe, percent and ampersand; for example "R&D: 50%" becomes "RD 50".
            return Regex.Replace(Input, "[\\\\/:*?\"<>|%&]", string.Empty);
        }
    }
}
