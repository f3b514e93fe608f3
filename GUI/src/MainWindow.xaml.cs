/*
 * Runs the main window of a glass configurator. At startup it prepares the local database and the
 * user settings, then shows the current glass build-up as a stack of controls, and it turns a
 * calculation into a PDF report. Startup may swap in a downloaded database, ask for missing
 * settings, check an FTP server for application, database and document updates, and refuse a
 * database below a minimum version. The Closing handler sets markedForTerminating, and the
 * constructor and Startup check it so that setup stops once the window has begun closing. The
 * build-up itself lives in the shared controller: RedrawStackPanel rebuilds the controls from it,
 * and a details panel edits the selected element. A calculation runs as a chain of
 * BackgroundWorkers (calculate, write report XML, draw charts, write colour XML), where each
 * completion handler starts the next step and the last one fills the report template, renders the
 * PDF and opens it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Torbedex.GlassConfigurator.Controller;
using GUI.UserControls;
using Torbedex.GlassConfigurator.QuavoTix;
using System.Text;
using System.Windows.Media.Imaging;
using GUI.PDFs;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Media;
using System.Reflection;
using C1.C1Report;
using GUI.Report;
using Torbedex.GlassConfigurator.WindowsController;
using System.Windows.Controls;
using System.Drawing.Printing;
using System.Security.Principal;
using Translator = Torbedex.GlassConfigurator.WindowsController.Language;

namespace GUI
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared controller instance from GetOnlyInstance. It holds the configuration list, the
        /// active element index, the norm and the edition flags, and almost every handler here
        /// reads or writes it.
        /// </summary>
        private IControllerGUI myController;

        /// <summary>
        /// Editors for the selected element. At most one of them sits in dpConfigurationProperties
        /// at a time, and each new editor gets its changed event attached before it is added.
        /// </summary>
        private FloatDetails floatdetails;
        private FilmDetails filmdetails;
        private GasDetails gasdetails;

        private string currentLanguage;
        private string databaseLocation;
        /// <summary>
        /// Folder of the running assembly. Every Database, Report, PDFs and ExcelExports path in
        /// this window is built from it.
        /// </summary>
        private string currentLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Compared with the server's update number after its dots are removed, so "4.1.181" counts
        /// as 41181.
        /// </summary>
        private const string applicationVersion = "4.1.181";

        /// <summary>
        /// Backing field for IsUnrestricted. EditReportXML and CreateReport read the field
        /// directly, while UpdateLanguage reads it through the property.
        /// </summary>
        bool isUnrestricted;
        /// <summary>
        /// Set from the report dialog before each calculation. It decides the page count placed in
        /// the report and the PDF page limit.
        /// </summary>
        bool onlyFirstPage = true;
        bool withExcelExport = false;
        /// <summary>
        /// Set by MainWindow_Closing. The constructor and Startup check it after steps that can
        /// close the window, so no further setup runs.
        /// </summary>
        bool markedForTerminating = false;

        /// <summary>
        /// A database whose version, read as an integer, is below this value is refused at startup.
        /// </summary>
        int minimumDatabaseVersion = 20140224;

        private string ftpServer;
        private string ftpUser;
        private string ftpPassword;

        /// <summary>
        /// Created in Startup only when update checks are enabled. It is used by the update checks
        /// and by the document sync workers.
        /// </summary>
        private FTPclient ftp;
        /// <summary>
        /// bgwCheck and bgwSync live as long as the window. Their handlers are attached in
        /// CheckForNewDocuments and bgwCheck_RunWorkerCompleted, not here.
        /// </summary>
        private BackgroundWorker bgwCheck = new BackgroundWorker();
        private BackgroundWorker bgwSync = new BackgroundWorker();
        /// <summary>
        /// These three are created fresh for each calculation. The completion handler of each one
        /// starts the next.
        /// </summary>
        private BackgroundWorker bgwCalc;
        private BackgroundWorker bgwReport1;
        private BackgroundWorker bgwReport2;

        /// <summary>
        /// Result of the last calculation. bgwCalc writes it on its worker thread and the later
        /// report steps read it. For EN 410 reports, EditReportXML casts it to INormEN410Result.
        /// </summary>
        private INormResult calcResult;
        private FileTree fileTree; //for explorer to documents view

        /// <summary>
        /// Page count written into the report template. EditReportXML sets it to 1, 3 or 6 before
        /// it is used.
        /// </summary>
        private int pageCount = 6;

        /// <summary>
        /// Path of the workbook written by the last calculation that had Excel export. It is opened
        /// after the PDF viewer is shown.
        /// </summary>
        private string lastExcelFile = "";

        /// <summary>
        /// Setting this property also stores the value in the settings, passes it to the controller
        /// and calls LoadData(2). Every assignment therefore discards the current build-up and
        /// loads two default panes.
        /// </summary>
        private bool IsUnrestricted
        {
            get { return isUnrestricted; }
            set
            {
                isUnrestricted = value;
                GUI.Properties.Settings.Default.isUnrestricted = value;
                myController.IsUnrestricted = value;
                LoadData(2);
            }
        }

        /// <summary>
        /// Report viewers opened after each calculation. All of them are closed when the main
        /// window closes.
        /// </summary>
        List<GUI.Dialogs.PDFviewer> viewerInstances = new List<Dialogs.PDFviewer>();

        /// <summary>
        /// True while a calculation is being started, so RedrawStackPanel draws no red selection
        /// border on the build-up that later becomes the report image.
        /// </summary>
        private bool paintMode;
        /// <summary>
        /// Set by bgwCalc_DoWork when the calculation threw. bgwCalc_RunWorkerCompleted then skips
        /// all report steps.
        /// </summary>
        private bool canceled;

        /// <summary>
        /// Turned on by the Ctrl+Shift+P dialog and passed on to the controller.
        /// </summary>
        private bool godMode;

        public MainWindow()
        {
            // Both handlers are attached before InitializeComponent and Startup run, so a Close
            // during startup already goes through MainWindow_Closing.
            this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
            this.KeyDown += new KeyEventHandler(MainWindow_KeyDown);
            
            try
            {
                InitializeComponent();
                // Startup can close the window: a refused database, a cancelled settings dialog or
                // an update restart. markedForTerminating then skips the default build-up and the
                // key check.
                Startup();

                if (!markedForTerminating)
                {
                    // Loads two default panes, which matches rb2 being checked in Startup.
                    // CheckKey runs afterwards and reloads the build-up once more after setting
                    // the feature flags.
                    LoadData(2);
                    UpdateLanguage();
                    CheckKey();
                }
            }
            catch (Exception ex)
            {
                // Any exception from setup is shown as its full text instead of ending the
                // process.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Prepares the database file, the controller and the user settings, then runs the optional
        /// update checks, and checks the database version last. The controller gets its database
        /// location before anything asks it for servers, creation dates or the version. Any
        /// exception ends in a fixed message and closes the window.
        /// </summary>
        private void Startup()
        {
            try
            {
                miAbout.Click += new RoutedEventHandler(miAbout_Click);

                // The path and name are rewritten on every start, so they always point to the
                // Database folder next to the executable.
                GUI.Properties.Settings.Default.DatabaseLocationPath = currentLocation + "\\Database\\";
                GUI.Properties.Settings.Default.DatabaseName = "Torbedex_Flachglas_Konfigurator_vNxt.db";
                GUI.Properties.Settings.Default.Slope = 90;              

                // A database waiting as _new.db replaces the current one, and File.Replace keeps
                // the previous file as _old.db.
                if (File.Exists(currentLocation + "\\Database\\Torbedex_Flachglas_Konfigurator_vNxt_new.db"))
                    File.Replace(currentLocation + "\\Database\\Torbedex_Flachglas_Konfigurator_vNxt_new.db", currentLocation + "\\Database\\Torbedex_Flachglas_Konfigurator_vNxt.db", currentLocation + "\\Database\\Torbedex_Flachglas_Konfigurator_vNxt_old.db");

                // Every other .db file in the folder is deleted, including the _old.db just
                // written. Only the configured database remains.
                foreach (string file in Directory.EnumerateFiles(GUI.Properties.Settings.Default.DatabaseLocationPath))
                {
                    if (file != GUI.Properties.Settings.Default.DatabaseLocationPath + GUI.Properties.Settings.Default.DatabaseName && file.EndsWith(".db"))
                    {
                        File.Delete(file);
                    }
                }
            

                databaseLocation = currentLocation + "\\Database\\" + GUI.Properties.Settings.Default.DatabaseName;
                // The controller gets the database path, a fresh EN410_GOST calculation core and
                // the region settings before anything else uses it.
                myController = Torbedex.GlassConfigurator.Controller.ControllerGUI.GetOnlyInstance();
                myController.SetDatabaseLocation(databaseLocation);
                myController.SetEn410(new Torbedex.GlassConfigurator.CalculationCore.EN410_GOST());
                myController.Region = GUI.Properties.Settings.Default.Region;
                myController.AllRegionsAllowed = GUI.Properties.Settings.Default.AllRegionsAllowed;

                sbiUpdate.Content = "";

                // First start or incomplete settings. Defaults that can be derived are filled in,
                // and then the settings dialog is forced. That dialog closes the window if it is
                // cancelled or if no region results.
                if (string.IsNullOrEmpty(GUI.Properties.Settings.Default.Language) || string.IsNullOrEmpty(GUI.Properties.Settings.Default.UserName) ||
                    string.IsNullOrEmpty(GUI.Properties.Settings.Default.CompanyName) || string.IsNullOrEmpty(GUI.Properties.Settings.Default.Region))
                {
                    if (string.IsNullOrEmpty(GUI.Properties.Settings.Default.Language))
                    {
                        // InstalledUICulture is the language the operating system was installed
                        // with. For example, de-DE gives German, fr-FR gives French, and en-US or
                        // any other culture gives English.
                        switch (CultureInfo.InstalledUICulture.ToString())
                        {
                            case "de-DE":
                                GUI.Properties.Settings.Default.Language = "German";
                                break;
                            case "fr-FR":
                                GUI.Properties.Settings.Default.Language = "French";
                                break;
                            default:
                                GUI.Properties.Settings.Default.Language = "English";
                                break;
                        }
                        currentLanguage = GUI.Properties.Settings.Default.Language;
                        myController.SetCurrentLanguage(currentLanguage);
                    }
                    else
                    {
                        currentLanguage = GUI.Properties.Settings.Default.Language;
                        myController.SetCurrentLanguage(currentLanguage);
                    }

                    if (string.IsNullOrEmpty(GUI.Properties.Settings.Default.UserName))
                        GUI.Properties.Settings.Default.UserName = WindowsIdentity.GetCurrent().Name;

                    if (string.IsNullOrEmpty(GUI.Properties.Settings.Default.Location))
                        GUI.Properties.Settings.Default.Location = "Москва";

                    // The derived defaults are saved before the settings dialog opens.
                    GUI.Properties.Settings.Default.Save();

                    currentLanguage = GUI.Properties.Settings.Default.Language;
                    myController.SetCurrentLanguage(currentLanguage);

                    // Called directly with a dummy sender and dummy arguments. Its own result
                    // handling closes the window on cancel.
                    miApplicationSettings_Click(new Object(), new RoutedEventArgs());
                }

                // Set again on every path, because the settings dialog above may have changed the
                // language.
                currentLanguage = GUI.Properties.Settings.Default.Language;
                myController.SetCurrentLanguage(currentLanguage);
                // Default selection: two panes and the EN 410 norm.
                rb2.IsChecked = true;
                rbDin410.IsChecked = true;

                if (GUI.Properties.Settings.Default.CheckUpdates)
                {
                    // The FTP client is built from the controller's server list and the
                    // application folder.
                    ftp = new FTPclient(myController.GetServers(), currentLocation);

                    try
                    {
                        // Each check may close the window to launch an updater, and
                        // markedForTerminating then stops the checks after it. Exceptions from any
                        // check are swallowed, so startup continues without a server.
                        CheckForNewApplicationUpdates();
                        if (!markedForTerminating)
                        {
                            CheckForNewDatabase();
                            if (!markedForTerminating)
                            {
                                CheckForNewDocuments();
                            }
                        }
                    }
                    catch (Exception) { };
                };
    
                // The version check also runs after the update checks. A version string that does
                // not parse as an integer throws into the outer catch, which shows the generic
                // message and closes the window.
                if (Convert.ToInt32(myController.GetDatabaseVersion()) < minimumDatabaseVersion)
                {
                    MessageBox.Show(Translator.Translate("DownloadLatestDatabaseVersion", currentLanguage));
                    this.Close();
                }
            }
            catch (Exception ex)
            { 
                ex.ToString();
                // The message is fixed in English because the language setting may not be usable
                // at this point.
                MessageBox.Show("The database could not opened correctly, is invalid or too old");
                this.Close();
            }
        }

        /// <summary>
        /// Replaces the whole build-up with AnzahlScheiben default float panes from the controller.
        /// The details panel is cleared first, so no element shows a red selection border after the
        /// reload. Any failure, for example when the controller has no float to add, is reported as
        /// NoFloatsAvailable.
        /// </summary>
        private void LoadData(int AnzahlScheiben)        
        {
            try
            { 
                myController.ResetConfiguration();
                dpConfigurationProperties.Children.Clear();
                // The first redraw empties the stack before the new floats are added.
                RedrawStackPanel();

                for (int i = 0; i < AnzahlScheiben; i++)
                {
                    myController.AddFloat();
                }

                RedrawStackPanel();
            }
            catch  
            {
                MessageBox.Show(Translator.Translate("NoFloatsAvailable", currentLanguage));
            }
        }
        
        /// <summary>
        /// Rebuilds the stack from the controller's configuration list, in list order. Each float
        /// gets its left and right coating layer controls beside it when those layers exist. Only
        /// float, film and gas controls react to clicks, and each Tag keeps the model object so the
        /// click handler can reach it.
        /// </summary>
        private void RedrawStackPanel()
        {
            spConfiguration.Children.Clear();
            foreach (IConfigurationElement config in myController.GetConfigurationList())
            {
                if (config.GetType() == typeof(Float))
                {
                    if (((Float)config).LeftLayer != null)
                    {
                        LayerControl lc = new LayerControl(((Float)config).LeftLayer);
                        lc.Tag = ((Float)config).LeftLayer;
                        spConfiguration.Children.Add(lc);
                    }

                    FloatControl fc = new FloatControl((Float)config);
                    fc.Tag = (Float)config;
                    fc.MouseDown += new MouseButtonEventHandler(control_MouseDown);
                    spConfiguration.Children.Add(fc);

                    if (((Float)config).RightLayer != null)
                    {
                        LayerControl lc = new LayerControl(((Float)config).RightLayer);
                        lc.Tag = ((Float)config).RightLayer;
                        spConfiguration.Children.Add(lc);
                    }
                }

                if (config.GetType() == typeof(Film))
                {
                    FilmControl fc = new FilmControl((Film)config);
                    fc.Tag = (Film)config;
                    fc.MouseDown += new MouseButtonEventHandler(control_MouseDown);
                    spConfiguration.Children.Add(fc);
                }

                if (config.GetType() == typeof(GasMixture))
                {
                    GasControl gc = new GasControl((GasMixture)config);
                    gc.Tag = (GasMixture)config;
                    gc.MouseDown += new MouseButtonEventHandler(control_MouseDown);
                    spConfiguration.Children.Add(gc);
                }
            }

            // i2 counts only non-layer children, so it follows the configuration list index.
            // Example: for list [Float, Gas, Float] where the first float has a right layer, the
            // children are [Float, Layer, Gas, Float], and active index 1 marks child 2 red.
            int i2 = 0;
            for (int j = 0; j < spConfiguration.Children.Count; j++)
            {
                if (spConfiguration.Children[j].GetType() == typeof(LayerControl))
                { 
                    ((UserControl)spConfiguration.Children[j]).BorderBrush = Brushes.Transparent;
                    continue;
                };
                
                if (i2 == myController.CurrentActiveConfigurationControlIndex && paintMode == false)
                {
                    // The border is red only while a details editor is shown. After LoadData or
                    // during a calculation, nothing is highlighted.
                    if (dpConfigurationProperties.Children.Count > 0)
                        ((UserControl)spConfiguration.Children[j]).BorderBrush = Brushes.Red;
                }
                else
                    ((UserControl)spConfiguration.Children[j]).BorderBrush = Brushes.Transparent;

                i2++;
            }

            // A build-up thicker than 42 is shrunk by the ratio 42 divided by the thickness. At
            // 100 or more the slider value is left as it was, and at 42 or less it is reset to 1.
            if (myController.ConfigurationThickness > 42)
            {
                if (myController.ConfigurationThickness < 100)
                {
                    uiScaleSlider.Value = (42 / myController.ConfigurationThickness);
                };
            }
            else
            {
                uiScaleSlider.Value = 1;
            };
        
        }
        
        /// <summary>
        /// Reads the language from the settings again and passes it to the controller before
        /// translating the labels. The title suffix shows the restricted or unrestricted edition.
        /// </summary>
        private void UpdateLanguage()
        {
            currentLanguage = GUI.Properties.Settings.Default.Language;
            myController.SetCurrentLanguage(currentLanguage);
            miFile.Header = Translator.Translate("File", currentLanguage);
            miOptions.Header = Translator.Translate("Options", currentLanguage);
            miView.Header = Translator.Translate("View", currentLanguage);
            miClose.Header = Translator.Translate("CloseApplication", currentLanguage);
            miApplicationSettings.Header = Translator.Translate("Settings", currentLanguage);
            if (IsUnrestricted == false)
            {
                Title = Translator.Translate("Application Title", currentLanguage) + " - " + Translator.Translate("Kundenversion", currentLanguage);
            }
            else
            {
                Title = Translator.Translate("Application Title", currentLanguage) + " - " + Translator.Translate("Bearbeiterversion", currentLanguage);
            };
            miAbout.Header = Translator.Translate("About", currentLanguage);
            rb1.Content = Translator.Translate("1 Float", currentLanguage);
            rb2.Content = Translator.Translate("2 Floats", currentLanguage);
            rb3.Content = Translator.Translate("3 Floats", currentLanguage);
            rb4.Content = Translator.Translate("4 Floats", currentLanguage);
            rbDin410.Content = Translator.Translate("DinEn410", currentLanguage);
            rbRussNorm.Content = Translator.Translate("RussNorm", currentLanguage);
            btCalculate.Content = Translator.Translate("Calculate", currentLanguage);
            miActivationKey.Header = Translator.Translate("ActivationKey", currentLanguage);
            gbSubstrates.Header = Translator.Translate("Substrates", currentLanguage);
            gbNorm.Header = Translator.Translate("Norms", currentLanguage);
            miConfiguratorView.Header = Translator.Translate("ConfigurationView", currentLanguage);
            miDocumentView.Header = Translator.Translate("DocumentView", currentLanguage);
            miCertificationsView.Header = Translator.Translate("CertificationsView", currentLanguage);
            btAdditional.Content = Translator.Translate("Randbedingungen", currentLanguage);

            // The language change is forwarded only when exactly one detail editor is present.
            // Every editor placed there is treated as an IDetailControl.
            if (dpConfigurationProperties.Children != null && dpConfigurationProperties.Children.Count == 1)
            {
                ((IDetailControl)dpConfigurationProperties.Children[0]).UpdateLanguage();
            }
        }
       
        /// <summary>
        /// Forces a layout pass over the configuration area, so the panels are measured again at
        /// their current size. It is called after the build-up image is taken and after a chart is
        /// placed.
        /// </summary>
        private void Shake()
        {
            dpConfig.UpdateLayout();
            dpConfig.Measure(new System.Windows.Size(dpConfig.ActualWidth, dpConfig.ActualHeight));
            dpConfiguration.Measure(new System.Windows.Size(dpConfiguration.ActualWidth, dpConfiguration.ActualHeight));
        }

        /// <summary>
        /// Also called from Startup. OK applies the new language and region to the controller. Any
        /// other result closes the main window, and so does an empty region afterwards, so the
        /// window does not stay open without a region.
        /// </summary>
        private void miApplicationSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GUI.Dialogs.ApplicationSettings appSettings = new Dialogs.ApplicationSettings();
                if (appSettings.ShowDialog() == true)
                {
                    UpdateLanguage();
                    myController.Region = GUI.Properties.Settings.Default.Region;
                    myController.AllRegionsAllowed = GUI.Properties.Settings.Default.AllRegionsAllowed;
                }
                else
                {
                    this.Close();
                }

                if (GUI.Properties.Settings.Default.Region == "" || GUI.Properties.Settings.Default.Region == null)
                {
                    this.Close();
                };
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // A garbage collection is forced after the dialog closes.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Exactly Ctrl+Shift+P, with no other modifier, opens the password dialog. On a match, god
        /// mode is switched on, the window gets a red border, and the build-up is reset to two
        /// panes.
        /// </summary>
        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.P)
            {
                GUI.Dialogs.GodMode godModeDialog = new Dialogs.GodMode();
                // The dialog must return true and its password must equal the fixed string.
                if (godModeDialog.ShowDialog() == true && godModeDialog.Password == "<GOD_MODE_PASSWORD>")
                {
                    godMode = true;
                    this.BorderThickness = new Thickness(5);
                    this.BorderBrush = Brushes.Red;
                    myController.GodMode = godMode;
                    myController.ResetConfiguration();
                    LoadData(2);
                    UpdateLanguage();
                }
            }
        }
        private void miActivationKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog receives the current edition. On OK the key is checked again, which
                // resets the flags and the build-up.
                GUI.Dialogs.ActivationKey key = new Dialogs.ActivationKey(IsUnrestricted);
                if (key.ShowDialog() == true)
                {
                    CheckKey();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void miClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region miView_Click

        /// <summary>
        /// Removes the document tree and gives the configuration area automatic height again (NaN).
        /// </summary>
        private void miConfiguratorView_Click(object sender, RoutedEventArgs e)
        {
            dpDoc.Children.Clear();
            dpConfig.Height = double.NaN;
        }

        /// <summary>
        /// Collapses the configuration area to height 0 and shows a new FileTree. The clicked menu
        /// item's Tag names the subfolder under PDFs that is shown.
        /// </summary>
        private void miDocumentView_Click(object sender, RoutedEventArgs e)
        {
            dpDoc.Children.Clear();
            dpConfig.Height = 0;
            fileTree = new FileTree(currentLocation + "\\PDFs\\" + ((MenuItem)sender).Tag.ToString() + "\\");

            dpDoc.Children.Add(fileTree);
        }

        #endregion

        private void miAbout_Click(object sender, RoutedEventArgs e)
        {
            // The dialog shows the database version from the controller together with
            // applicationVersion.
            new GUI.Dialogs.AboutDialog(myController.GetDatabaseVersion(), applicationVersion).ShowDialog();
        }

        /// <summary>
        /// Clears every border and sets paintMode first, so the build-up image taken later in
        /// EditReportXML has no selection highlight. Only one of the two norm branches runs,
        /// because each norm's Checked handler unchecks the other. Calculate only starts the
        /// background work; the report is finished by the worker chain after this handler returns.
        /// </summary>
        private void btCalculate_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < spConfiguration.Children.Count; i++)
            {

                ((UserControl)spConfiguration.Children[i]).BorderBrush = Brushes.Transparent;
            }

            paintMode = true;

            if (rbDin410.IsChecked ?? false)
            {
                try
                {
                    // false opens the EN 410 variant of the report dialog; the second branch
                    // passes true for the Russian norm.
                    GUI.Dialogs.CreateReport createReportDialog = new GUI.Dialogs.CreateReport(false);
                    if (createReportDialog.ShowDialog() == true)
                    {
                        this.UpdateLayout();
                        // The dialog choices go into fields before Calculate starts, because the
                        // workers and the later steps read them from there.
                        onlyFirstPage = createReportDialog.OnlyFirstPage;
                        withExcelExport = createReportDialog.ExcelExport;

                        Calculate();
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }

                // This redraw happens while paintMode is still true, so the borders stay
                // transparent while the report is produced.
                RedrawStackPanel();
                this.UpdateLayout();
            };

            if (rbRussNorm.IsChecked ?? false)
            {
                try
                {
                    GUI.Dialogs.CreateReport createReportDialog = new GUI.Dialogs.CreateReport(true);
                    if (createReportDialog.ShowDialog() == true)
                    {
                        this.UpdateLayout();
                        onlyFirstPage = createReportDialog.OnlyFirstPage;
                        withExcelExport = createReportDialog.ExcelExport;

                        Calculate();
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }

                RedrawStackPanel();
                this.UpdateLayout();
            };

            // Reset here, before the workers finish. bgwReport2_RunWorkerCompleted restores the
            // red border itself once the image has been taken.
            paintMode = false;
        }

        private void btAdditional_Click(object sender, RoutedEventArgs e)
        {           
            // Passes the controller's locations plus two flags: the first is true for EN 410, the
            // second true for the Russian norm.
            Dialogs.Randbedingungen dlg = new GUI.Dialogs.Randbedingungen(myController.GetLocations(), !rbRussNorm.IsChecked.Value, rbRussNorm.IsChecked.Value);

            dlg.ShowDialog();
        }

        #region rb_Checked (Anzahl der Scheiben)

        /// <summary>
        /// The four pane-count buttons are kept exclusive by hand. Each selection discards the
        /// current build-up and loads that many default floats.
        /// </summary>
        private void rb1_Checked(object sender, RoutedEventArgs e)
        {
            rb2.IsChecked = false;
            rb3.IsChecked = false;
            rb4.IsChecked = false;
            LoadData(1);
        }

        private void rb2_Checked(object sender, RoutedEventArgs e)
        {
            rb1.IsChecked = false;
            rb3.IsChecked = false;
            rb4.IsChecked = false;
            LoadData(2);
        }

        private void rb3_Checked(object sender, RoutedEventArgs e)
        {
            rb2.IsChecked = false;
            rb1.IsChecked = false;
            rb4.IsChecked = false;
            LoadData(3);
        }

        private void rb4_Checked(object sender, RoutedEventArgs e)
        {
            rb2.IsChecked = false;
            rb3.IsChecked = false;
            rb1.IsChecked = false;
            LoadData(4);
        }

        private void rbDin410_Checked(object sender, RoutedEventArgs e)
        {
            rbRussNorm.IsChecked = false;
        }

        /// <summary>
        /// The Russian norm fixes the slope at 90 and saves it. Calculate later passes the stored
        /// slope to the controller.
        /// </summary>
        private void rbRussNorm_Checked(object sender, RoutedEventArgs e)
        {
            rbDin410.IsChecked = false;
            GUI.Properties.Settings.Default.Slope = 90;
            GUI.Properties.Settings.Default.Save();
        }

        #endregion

        /// <summary>
        /// Raised by the float editor; the editor is rebuilt so it shows the changed glass. A null
        /// Glas rebuilds from the controller's active element, which must be a Float for the cast.
        /// Otherwise the new glass is shown at the position of the editor that raised the event.
        /// The handler is attached again to each new editor.
        /// </summary>
        void floatdetails_FloatChangedEvent(object sender, MyFloatEventArgs e)
        {
            dpConfigurationProperties.Children.Clear();
            if (e.Glas == null)
            {
                floatdetails = new FloatDetails((Float)myController.GetConfigurationList()[myController.CurrentActiveConfigurationControlIndex], myController, myController.CurrentActiveConfigurationControlIndex);
            }
            else
            {
                floatdetails = new FloatDetails(e.Glas, myController, ((FloatDetails)sender).Glas.Position);
            };
            floatdetails.FloatChangedEvent += new EventHandler<MyFloatEventArgs>(floatdetails_FloatChangedEvent);
            dpConfigurationProperties.Children.Add(floatdetails);
            RedrawStackPanel();
        }

        /// <summary>
        /// When DeleteLayers is set, all coating layers are removed from the film's laminated
        /// element before the redraw.
        /// </summary>
        void filmdetails_FilmChangedEvent(object sender, MyFilmEventArgs e)
        {
            if (e.DeleteLayers)
            {
                myController.RemoveAllLayersFromVSG(e.Film);
            }
            
            RedrawStackPanel();
        }

        void gasdetails_GasChangedEvent(object sender, MyGasEventArgs e)
        {
            RedrawStackPanel();
        }
  
        /// <summary>
        /// Selects the clicked element. The sender is a control from an earlier redraw, but its Tag
        /// still points at the model, so it stays usable after the first RedrawStackPanel replaces
        /// the children.
        /// </summary>
        void control_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // This first redraw still uses the previous active index.
            RedrawStackPanel();
            dpConfigurationProperties.Children.Clear();
            if (sender.GetType() == typeof(FloatControl))
            {
                floatdetails = new FloatDetails((Float)((FloatControl)sender).Tag, myController, ((Float)((FloatControl)sender).Tag).Position);
                floatdetails.FloatChangedEvent += new EventHandler<MyFloatEventArgs>(floatdetails_FloatChangedEvent);
                dpConfigurationProperties.Children.Add(floatdetails);
                int i2 = 0;
                // Walks the children up to the element's position, counting coating controls in
                // i2. It marks red the child whose index equals the position plus i2, and clears
                // every other child it visits.
                for (int i = 0; i <= ((IConfigurationElement)((FloatControl)sender).Tag).Position; i++)
                {
                    if (spConfiguration.Children[i].GetType() == typeof(LayerControl))
                    {
                        i2++;
                        ((UserControl)spConfiguration.Children[i]).BorderBrush = Brushes.Transparent;
                    }
                    else
                    {
                        if (i == ((IConfigurationElement)((FloatControl)sender).Tag).Position + i2)
                        {
                            ((UserControl)spConfiguration.Children[i]).BorderBrush = Brushes.Red;
                        }
                        else
                        {
                            ((UserControl)spConfiguration.Children[i]).BorderBrush = Brushes.Transparent;
                        }
                    }
                }
                // Stores the new active index. The final RedrawStackPanel recomputes every border
                // from it, now with an editor present, so the clicked element ends up outlined
                // red.
                myController.CurrentActiveConfigurationControlIndex = ((IConfigurationElement)((FloatControl)sender).Tag).Position;
            }

            if (sender.GetType() == typeof(FilmControl))
            {
                filmdetails = new FilmDetails((Film)((FilmControl)sender).Tag, myController, ((Film)((FilmControl)sender).Tag).Position);
                filmdetails.FilmChangedEvent += new EventHandler<MyFilmEventArgs>(filmdetails_FilmChangedEvent);
                dpConfigurationProperties.Children.Add(filmdetails);
                int i2 = 0;
                for (int i = 0; i <= ((IConfigurationElement)((FilmControl)sender).Tag).Position; i++)
                {
                    if (spConfiguration.Children[i].GetType() == typeof(LayerControl))
                    {
                        i2++;
                        ((UserControl)spConfiguration.Children[i]).BorderBrush = Brushes.Transparent;
                    }
                    else
                    {

                        if (i == ((IConfigurationElement)((FilmControl)sender).Tag).Position + i2)
                        {
                            ((UserControl)spConfiguration.Children[i]).BorderBrush = Brushes.Red;

                        }
                        else
                        {
                            ((UserControl)spConfiguration.Children[i]).BorderBrush = Brushes.Transparent;
                        }
                    }
                }
                myController.CurrentActiveConfigurationControlIndex = ((IConfigurationElement)((FilmControl)sender).Tag).Position;
            }

            if (sender.GetType() == typeof(GasControl))
            {
                gasdetails = new GasDetails((GasMixture)((GasControl)sender).Tag, myController, ((GasMixture)((GasControl)sender).Tag).Position);
                gasdetails.GasChangedEvent += new EventHandler<MyGasEventArgs>(gasdetails_GasChangedEvent);
                dpConfigurationProperties.Children.Add(gasdetails);
                int i2 = 0;
                for (int i = 0; i <= ((IConfigurationElement)((GasControl)sender).Tag).Position; i++)
                {
                    if (spConfiguration.Children[i].GetType() == typeof(LayerControl))
                    {
                        i2++;
                        ((UserControl)spConfiguration.Children[i]).BorderBrush = Brushes.Transparent;
                    }
                    else
                    {
                        if (i == ((IConfigurationElement)((GasControl)sender).Tag).Position + i2)
                        {
                            ((UserControl)spConfiguration.Children[i]).BorderBrush = Brushes.Red;
                        }
                        else
                        {
                            ((UserControl)spConfiguration.Children[i]).BorderBrush = Brushes.Transparent;
                        }
                    }
                }
                myController.CurrentActiveConfigurationControlIndex = ((IConfigurationElement)((GasControl)sender).Tag).Position;
            }
            RedrawStackPanel();
        }

        /// <summary>
        /// Each cleanup step has its own try, so a missing folder or a locked file does not stop
        /// the others. Generated PDF reports and Excel exports are deleted, and open viewers are
        /// closed.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                foreach (string file in Directory.EnumerateFiles(currentLocation + "\\Report\\"))
                {
                    if (file != GUI.Properties.Settings.Default.DatabaseLocationPath + GUI.Properties.Settings.Default.DatabaseName && file.EndsWith(".pdf"))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception) { };

            try
            {
                foreach (string file in Directory.EnumerateFiles(currentLocation + "\\ExcelExports\\"))
                {
                    if (file.EndsWith(".xls"))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception) { };
            try
            {
                foreach (GUI.Dialogs.PDFviewer viewer in viewerInstances)
                {
                    viewer.Close();
                }
            }
            catch { }
            // Set last. The constructor and Startup check this flag.
            markedForTerminating = true;
        }

        /// <summary>
        /// Shows only the exception message. Callers carry on after it returns.
        /// </summary>
        private void HandleException(Exception ex)
        {
            try
            {
            }
            finally
            {
                MessageBox.Show(ex.Message);
            };
        }

        #region Report stuff 

        /// <summary>
        /// Runs on the UI thread. It copies the norm into the controller (1 for EN 410, 2 for the
        /// Russian norm) together with the slope and the location, disables Calculate until the
        /// chain ends, and starts the calculation worker.
        /// </summary>
        private void Calculate()
        {
            this.Cursor = Cursors.Wait;
            if (rbDin410.IsChecked != null && rbDin410.IsChecked ==true)
            {
                myController.CurrentIso = 1;
            }
            if (rbRussNorm.IsChecked != null && rbRussNorm.IsChecked == true)
            {
                myController.CurrentIso = 2;
            }

            btCalculate.IsEnabled = false;
            myController.Slope = GUI.Properties.Settings.Default.Slope;
            myController.CurrentLocation = GUI.Properties.Settings.Default.Location;
            
            // A new worker is created for each run, so its handlers are attached only once.
            bgwCalc = new BackgroundWorker();
            bgwCalc.DoWork += new DoWorkEventHandler(bgwCalc_DoWork);
            bgwCalc.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwCalc_RunWorkerCompleted);
            sbiUpdate.Content = Translator.Translate("Calculating...", currentLanguage);
            bgwCalc.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. Errors are caught here instead of reaching e.Error, and
        /// canceled tells the completion handler to stop. The full exception text is stored in the
        /// lastFTPError setting.
        /// </summary>
        private void bgwCalc_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A fresh calculation core is set for every run.
                myController.SetEn410(new Torbedex.GlassConfigurator.CalculationCore.EN410_GOST());
                canceled = false;
                if (!withExcelExport)
                {
                    calcResult = myController.CalculateKeyValues(null);
                };
                if (withExcelExport)
                {
                    Torbedex.GlassConfigurator.QuavoTix.ExcelExportPropertys excelPropertys = new Torbedex.GlassConfigurator.QuavoTix.ExcelExportPropertys();
                    excelPropertys.ProjectName = GUI.Properties.Settings.Default.ProjectName;
                    excelPropertys.CompanyName = GUI.Properties.Settings.Default.CompanyName;
                    excelPropertys.UserName = GUI.Properties.Settings.Default.UserName;
                    if (!Directory.Exists(currentLocation + "\\ExcelExports\\"))
                        Directory.CreateDirectory(currentLocation + "\\ExcelExports\\");
                    // For example, project "Hall" gives ExcelExports\Hall_ followed by a new GUID
                    // and .xls. The GUID keeps repeated runs from overwriting each other.
                    excelPropertys.FilePathName = currentLocation + "\\ExcelExports\\" + GUI.Properties.Settings.Default.ProjectName + "_" + System.Guid.NewGuid().ToString() + ".xls";
                    lastExcelFile = excelPropertys.FilePathName;
                    calcResult = myController.CalculateKeyValues(excelPropertys);                    
                };
            }
            catch(Exception ex)
            {
                canceled = true;
                MessageBox.Show(Translator.Translate("ErrorInCalculation",currentLanguage));
                GUI.Properties.Settings.Default.lastFTPError = ex.ToString();
                GUI.Properties.Settings.Default.Save();
            };
        }
        /// <summary>
        /// Runs on the UI thread. It either starts the first report worker or, after a failed
        /// calculation, re-enables the button and clears the status.
        /// </summary>
        private void bgwCalc_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!canceled)
            {
                sbiUpdate.Content = Translator.Translate("Creating Report...", currentLanguage);
                bgwReport1 = new BackgroundWorker();
                bgwReport1.DoWork += new DoWorkEventHandler(bgwReport1_DoWork);
                bgwReport1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwReport1_RunWorkerCompleted);
                bgwReport1.RunWorkerAsync(); 
            }
            else
            {
                btCalculate.IsEnabled = true;
                sbiUpdate.Content = "";
            }
        }

        /// <summary>
        /// Writes the three data XML files from calcResult; the static data is filled into a copy
        /// of its template file. An exception here reaches ReportFailed through e.Error.
        /// </summary>
        private void bgwReport1_DoWork(object sender, DoWorkEventArgs e)
        {
            CreateReportSourceStaticData(currentLocation + "\\Report\\ReportSourceStaticData_Template.xml", currentLocation + "\\Report\\ReportSourceStaticData.xml", calcResult);
            CreateReportingGlasConfigurationXML(currentLocation + "\\Report\\ReportGlasconfigurationData.xml");
            CreateReportingReportSpectralValuesXML(currentLocation + "\\Report\\ReportSpectralValues.xml", calcResult.SpectralValueList);
        }
        private void bgwReport1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (ReportFailed(e))
                return;
            // The chart is drawn on the UI thread because ImageExport is placed into dpChart
            // before it is saved as the two JPEGs that EditReportXML embeds.
            CreateReportingChart(calcResult.SpectralValueList);

            bgwReport2 = new BackgroundWorker();
            bgwReport2.DoWork += new DoWorkEventHandler(bgwReport2_DoWork);
            bgwReport2.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwReport2_RunWorkerCompleted);
            bgwReport2.RunWorkerAsync(); 
        }

        /// <summary>
        /// Writes the inside and outside colour value XML files, each from its own template.
        /// </summary>
        private void bgwReport2_DoWork(object sender, DoWorkEventArgs e)
        {
            CreateReportingReportColorValuesInside(currentLocation + "\\Report\\ReportColorValuesInsideTemplate.xml", currentLocation + "\\Report\\ReportColorValuesInside.xml", calcResult);
            CreateReportingReportColorValuesOutside(currentLocation + "\\Report\\ReportColorValuesOutsideTemplate.xml", currentLocation + "\\Report\\ReportColorValuesOutside.xml", calcResult);
        }
        /// <summary>
        /// A report step that threw ends the run with the error shown, as a failed calculation does.
        /// </summary>
        private bool ReportFailed(RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
                return false;
            MessageBox.Show(Translator.Translate("ErrorInCalculation", currentLanguage) + "\n\n" + e.Error.Message);
            btCalculate.IsEnabled = true;
            sbiUpdate.Content = "";
            return true;
        }

        /// <summary>
        /// Final step, on the UI thread. It picks the template by norm and ReportLanguage, for
        /// example Report_Template_EN410_ followed by the report language and .xml, writes
        /// Report.xml, renders the PDF, then opens it and the optional workbook. With neither norm
        /// checked, no new Report.xml is written in this run.
        /// </summary>
        private void bgwReport2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (ReportFailed(e))
                return;
            string pdfFile;

            if (rbDin410.IsChecked != null && rbDin410.IsChecked == true)
            {
                EditReportXML(currentLocation + "\\Report\\Report_Template_EN410_" + GUI.Properties.Settings.Default.ReportLanguage + ".xml", currentLocation + "\\Report\\Report.xml", currentLocation + "\\Report\\ReportSourceStaticData.xml", currentLocation + "\\Report\\ReportGlasconfigurationData.xml");
            }
            if (rbRussNorm.IsChecked != null && rbRussNorm.IsChecked == true)
            {
                EditReportXML(currentLocation + "\\Report\\Report_Template_ISO9050_" + GUI.Properties.Settings.Default.ReportLanguage + ".xml", currentLocation + "\\Report\\Report.xml", currentLocation + "\\Report\\ReportSourceStaticData.xml", currentLocation + "\\Report\\ReportGlasconfigurationData.xml");
            }
            
            sbiUpdate.Content = "";
            pdfFile = CreateReport();


            // The children hold the coatings too, so the active element is counted without them.
            int active = 0;
            // active++ sits after the type test in the && chain, so it advances only for non-layer
            // children, and the post-increment compares the count before this child. With children
            // [Float, Layer, Gas] and active index 1, only Gas turns red.
            foreach (UIElement child in spConfiguration.Children)
            {
                if (child.GetType() != typeof(LayerControl) && active++ == myController.CurrentActiveConfigurationControlIndex && dpConfigurationProperties.Children.Count > 0)
                    ((UserControl)child).BorderBrush = Brushes.Red;
            }

            try
            {
                // The viewer is kept so it can be closed at shutdown. A failure to open it is
                // ignored.
                Dialogs.PDFviewer viewer = new Dialogs.PDFviewer(pdfFile);
                viewerInstances.Add(viewer);
                viewer.Show();
            }
            catch (Exception) { };

            try
            {
                if (withExcelExport)
                    Process.Start(new ProcessStartInfo(lastExcelFile) { UseShellExecute = true });
            }
            catch { }
            // Labels, the button, the status and the cursor are restored only on this successful
            // path.
            UpdateLanguage();
            btCalculate.IsEnabled = true;
            sbiUpdate.Content = "";
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Renders the panel into a 96 dpi bitmap of its actual size. The layout transform is
        /// removed and the margin shifted, so the panel is drawn from the origin; for example, a
        /// margin of (10,5,10,5) becomes (0,0,0,0). Both are restored afterwards, and Shake then
        /// triggers a fresh layout pass.
        /// </summary>
        private BitmapSource ToImageSource(DockPanel obj)
        {
            var transform = obj.LayoutTransform;
            obj.LayoutTransform = null; 
            var margin = obj.Margin;
            obj.Margin = new Thickness(0, 0, margin.Right - margin.Left, margin.Bottom - margin.Top);
            var size = new Size(obj.ActualWidth, obj.ActualHeight); 
            obj.Measure(size); 
            obj.Arrange(new Rect(size)); 
            var bitmap = new RenderTargetBitmap((int)obj.ActualWidth, (int)obj.ActualHeight, 96, 96, PixelFormats.Pbgra32); 
            bitmap.Render(obj); 
            obj.LayoutTransform = transform; 
            obj.Margin = margin; 
            return bitmap; 
        }

        /// <summary>
        /// Returns the file bytes as Base64 for the image placeholders in the report template. A
        /// missing file throws to the caller.
        /// </summary>
        public string GetStringFromImage(string imagePath)
        {
            return Convert.ToBase64String(File.ReadAllBytes(imagePath));
        }

        /// <summary>
        /// Fills the report template placeholders and writes the result to targetXMLFile. The
        /// static-data and configuration paths come from the parameters, and the other paths are
        /// fixed files in the Report folder. It needs ChartRho.jpg and ChartTau.jpg from
        /// CreateReportingChart and captures Configuration.jpg itself. Any failure shows a German
        /// message with the details and skips the write, so CreateReport loads whatever Report.xml
        /// already exists.
        /// </summary>
        private void EditReportXML(string sourceXMLFile, string targetXMLFile, string sourceReportSourceStaticData, string sourceReportGlasconfigurationData)
        {
            try
            {
                // Same rules as MaxPages in CreateReport: first page only gives 1, a full report
                // in the restricted edition gives 3, and a full unrestricted report gives 6.
                pageCount = 6;
                if (onlyFirstPage == true)
                {
                    pageCount = 1;
                }
                if (onlyFirstPage == false && isUnrestricted != true)
                {
                    pageCount = 3;
                }
                
                StringBuilder builder = new StringBuilder();
                // The lines are joined again with AppendLine, so the output uses
                // Environment.NewLine line ends and ends with a line break.
                string[] lines = File.ReadAllLines(sourceXMLFile, Encoding.UTF8);

                foreach (string currentLine in lines)
                {
                    builder.AppendLine(currentLine);
                }

                string output = builder.ToString();

                BitmapSource source = this.ToImageSource(dpConfiguration);
                {
                    // The captured build-up is written as a JPEG at quality 100 and read back
                    // below for IMAGE_GLASCONFIGURATION.
                    FileStream outStream = new FileStream(currentLocation + "\\Report\\Configuration.jpg", FileMode.Create);
                    {
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                        encoder.QualityLevel = 100;

                        encoder.Frames.Add(BitmapFrame.Create(source));
                        encoder.Save(outStream);
                        outStream.Close();
                        this.Shake();

                        // These placeholders become file paths to the generated XML data files.
                        output = output.Replace("TEXT_PATHTOREPORTSOURCESTATICDATAXML", sourceReportSourceStaticData);
                        output = output.Replace("TEXT_PATHTOREPORTGLASCONFIGURATIONDATAXML", sourceReportGlasconfigurationData);
                        output = output.Replace("TEXT_PATHTOREPORTSPECTRALVALUESXML", currentLocation + "\\Report\\ReportSpectralValues.xml");
                        output = output.Replace("TEXT_PATHTOREPORTCOLORVALUESINSIDEXML", currentLocation + "\\Report\\ReportColorValuesInside.xml");
                        output = output.Replace("TEXT_PATHTOREPORTCOLORVALUESOUTSIDEXML", currentLocation + "\\Report\\ReportColorValuesOutside.xml");

                       
                        output = output.Replace("IMAGE_TORBEDEXLOGO", GetStringFromImage(currentLocation + "\\Report\\TorbedexLogo.jpg"));
                        output = output.Replace("IMAGE_CERTIFICATIONLOGO", GetStringFromImage(currentLocation + "\\Report\\CertificationLogo.jpg"));

                       


                        if (rbDin410.IsChecked != null && rbDin410.IsChecked == true)
                        {
                            // For EN 410, when Ug and DesignUg agree within 0.001 the plain
                            // caption is used, otherwise the design caption. Example: Ug 1.1 and
                            // DesignUg 1.2 give the design caption. A difference of exactly 0.001
                            // matches neither branch and leaves the placeholder. Without EN 410,
                            // the GOST caption is always used.
                            if (Math.Abs(((INormEN410Result)calcResult).Ug - ((INormEN410Result)calcResult).DesignUg) < 0.001)
                            {
                                output = output.Replace("TEXT_UVALUE_CAPTION", Translator.Translate("UValueEN", GUI.Properties.Settings.Default.ReportLanguage));
                            }
                            if (Math.Abs(((INormEN410Result)calcResult).Ug - ((INormEN410Result)calcResult).DesignUg) > 0.001)
                            {
                                output = output.Replace("TEXT_UVALUE_CAPTION", Translator.Translate("UDesignValueEN", GUI.Properties.Settings.Default.ReportLanguage));
                            }
                        }
                        else
                        {
                            output = output.Replace("TEXT_UVALUE_CAPTION", Translator.Translate("GOSTUValue", GUI.Properties.Settings.Default.ReportLanguage));
                        }

                        // The city-specific captions are filled in only for Russian-norm reports
                        // in Russian. Otherwise these placeholders stay as they are.
                        if (rbDin410.IsChecked == false)
                        {
                            if (GUI.Properties.Settings.Default.ReportLanguage == "Russian")
                            {
                                output = output.Replace("TEXT_UDESIGNVALUE_CAPTION", Translator.Translate("GOSTUValueCity", GUI.Properties.Settings.Default.ReportLanguage));
                                output = output.Replace("TEXT_RDESIGNVALUE_CAPTION", Translator.Translate("GOSTRValueCity", GUI.Properties.Settings.Default.ReportLanguage));
                            }
                        }

                        if (rbDin410.IsChecked != null && rbDin410.IsChecked == true)
                        {
                            if (Math.Abs(((INormEN410Result)calcResult).Ug - ((INormEN410Result)calcResult).DesignUg) < 0.001)
                            {
                                output = output.Replace("TEXT_RVALUE_CAPTION", Translator.Translate("RValueEN", GUI.Properties.Settings.Default.ReportLanguage));
                            }
                            if (Math.Abs(((INormEN410Result)calcResult).Ug - ((INormEN410Result)calcResult).DesignUg) > 0.001)
                            {
                                output = output.Replace("TEXT_RVALUE_CAPTION", Translator.Translate("RDesignValueEN", GUI.Properties.Settings.Default.ReportLanguage));
                            }
                        }
                        else
                        {
                            output = output.Replace("TEXT_RVALUE_CAPTION", Translator.Translate("GOSTRValue", GUI.Properties.Settings.Default.ReportLanguage));
                        }

                        output = output.Replace("IMAGE_GLASCONFIGURATION", GetStringFromImage(currentLocation + "\\Report\\Configuration.jpg"));
                        output = output.Replace("IMAGE_CHARTRHO", GetStringFromImage(currentLocation + "\\Report\\ChartRho.jpg"));
                        output = output.Replace("IMAGE_CHARTTAU", GetStringFromImage(currentLocation + "\\Report\\ChartTau.jpg"));
                        // The page count placeholder is written in square brackets in the
                        // template.
                        output = output.Replace("[VARIABLE_PAGECOUNT]", pageCount.ToString());

                        // An empty logo path and an unreadable logo file both remove the
                        // placeholder, so the report renders without a customer logo.
                        if (GUI.Properties.Settings.Default.CompanyLogoFullPath == "")
                            output = output.Replace("IMAGE_CUSTOMERLOGO", "");
                        else
                            try
                            {
                                output = output.Replace("IMAGE_CUSTOMERLOGO", GetStringFromImage(GUI.Properties.Settings.Default.CompanyLogoFullPath));
                            }
                            catch
                            {
                                output = output.Replace("IMAGE_CUSTOMERLOGO", "");
                            }


                        File.WriteAllText(targetXMLFile, output, Encoding.UTF8);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Es ist ein leider ein Fehler aufgetreten.\nFehlerdetails für Administratoren:\n" + e.ToString());
            };
        }

        /// <summary>
        /// Loads the MainReport definition from Report.xml on A4 paper and renders a PDF whose name
        /// contains DateTime.Now.Ticks, so every run gets a new file; these files are deleted on
        /// close. Returns the path, or null after showing the error.
        /// </summary>
        private string CreateReport()
        {
            try
            {
            C1Report myReport = new C1Report();
            myReport.Layout.PaperSize = PaperKind.A4;
            myReport.Load(currentLocation + "\\Report\\Report.xml", "MainReport");
            string pdfLocation = currentLocation + "\\Report\\";
            if (!Directory.Exists(pdfLocation))
            {
                Directory.CreateDirectory(pdfLocation);
            }

            string curPdfFile = pdfLocation + "\\PDFReport_" + DateTime.Now.Ticks + ".pdf";
            // MaxPages is set only for first-page or restricted reports. Full unrestricted reports
            // get no limit here.
            if (onlyFirstPage == true)
            {
                myReport.MaxPages = 1;
            }
            if (onlyFirstPage == false && isUnrestricted != true)
            {
                myReport.MaxPages = 3;
            }
            myReport.RenderToFile(curPdfFile, FileFormatEnum.PDF);
            return curPdfFile;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            };

            return null;
        }

        /// <summary>
        /// The ImageExport control has to be in the visual tree through dpChart and laid out by
        /// Shake before the Rho and Tau charts are saved as JPEG.
        /// </summary>
        private void CreateReportingChart(List<ChartData> ChartData)
        {
            ImageExport image = new ImageExport();
            dpChart.Content = image;
            image.CreateCharts(ChartData);
            this.Shake();
            image.SaveRho(currentLocation + "\\Report\\ChartRho.jpg");
            image.SaveTau(currentLocation + "\\Report\\ChartTau.jpg");
        }

        #endregion

        #region Key and machine code stuff and autoupdate

        /// <summary>
        /// Derives the edition and the options from the stored activation key. The key's first 36
        /// characters must equal the GUID form of an MD5 hash over a fixed prefix, the machine code
        /// and an index from 0 to 16. One prefix means the restricted edition, the other the
        /// unrestricted one, and the matching index selects the option bits. Any exception, such as
        /// a key shorter than 36 characters, is swallowed, leaving whatever was set before it.
        /// </summary>
        private void CheckKey()
        {
            try
            {
                // Starts from the restricted edition. Each assignment to IsUnrestricted reloads
                // the build-up.
                IsUnrestricted = false;
                int i = 0;

                for (int i2 = 0; i2 <= 16; i2++)
                {
                    Guid keyMachineCode = new Guid(
                        System.Security.Cryptography.MD5.Create()
                            .ComputeHash(
                                System.Text.ASCIIEncoding.Default.GetBytes("<RESTRICTED_KEY_SALT>" +
                                                                            CreateMachineCode() + i2)));

                    if (keyMachineCode.ToString() == GUI.Properties.Settings.Default.ActivationKey.Substring(0, 36))
                    {
                        IsUnrestricted = false;
                        i = i2;
                    };
                };
                // The unrestricted loop runs second, so if both loops match, its index and edition
                // win.
                for (int i2 = 0; i2 <= 16; i2++)
                {
                    Guid keyMachineCode = new Guid(
                        System.Security.Cryptography.MD5.Create()
                            .ComputeHash(
                                System.Text.ASCIIEncoding.Default.GetBytes("<UNRESTRICTED_KEY_SALT>" +
                                                                            CreateMachineCode() + i2)));

                    if (keyMachineCode.ToString() == GUI.Properties.Settings.Default.ActivationKey.Substring(0, 36))
                    {
                        IsUnrestricted = true;
                        i = i2;
                    };
                };

                // All option flags are cleared first. When nothing matches, i stays 0 and none of
                // them is set.
                GUI.Properties.Settings.Default.AllowExcelExport = false;
                GUI.Properties.Settings.Default.AllRegionsAllowed = false;
                GUI.Properties.Settings.Default.Coater = false;
                GUI.Properties.Settings.Default.TACplus = false;
                myController.ShowTACplusmanufacturer = false;

                // Read from the lowest bit: bit 1 is Excel export, bit 2 all regions, bit 3
                // TACplus, bit 4 Coater. Example: i=5 gives "0101", which sets Excel export and
                // TACplus. i=16 gives "10000", whose fifth position maps to no option, so no
                // option is set.
                string tokens = Convert.ToString(i, 2).PadLeft(4, '0');
                int index = 0;

                while (tokens.Length > 0)
                {
                    index++;

                    if (tokens.EndsWith("1") == true)
                    {
                        if (index == 1)
                        {
                            GUI.Properties.Settings.Default.AllowExcelExport = true;
                        }
                        if (index == 2)
                        {
                            GUI.Properties.Settings.Default.AllRegionsAllowed = true;
                        }
                        if (index == 3)
                        {
                            GUI.Properties.Settings.Default.TACplus = true;
                            myController.ShowTACplusmanufacturer = true;
                        }
                        if (index == 4)
                        {
                            GUI.Properties.Settings.Default.Coater = true;
                        }
                    }

                    tokens = tokens.Remove(tokens.Length - 1, 1);
                    GUI.Properties.Settings.Default.Save();

                }

                string manufacturerHash;
                string manufacturerHashCalc;

                // A longer key carries two more dash-separated groups after the five GUID groups.
                // Group 6 must equal a check value computed from group 5. When it does, group 5 is
                // read as hexadecimal and passed on in decimal, for example "1A" becomes "26".
                // When it does not, "key not valid" is shown and no manufacturers are added.
                if (GUI.Properties.Settings.Default.ActivationKey.Length > 36)
                {
                    manufacturerHash = (GUI.Properties.Settings.Default.ActivationKey).Split('-')[6];
                    manufacturerHashCalc = (GUI.Properties.Settings.Default.ActivationKey).Split('-')[5];

                    if (manufacturerHash == new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.ASCIIEncoding.Default.GetBytes(manufacturerHashCalc))).ToString().Split('-')[0])
                    {
                        myController.SetAdditionalManufacturers(int.Parse(manufacturerHashCalc, System.Globalization.NumberStyles.HexNumber).ToString());
                    }
                    else
                    {
                        MessageBox.Show("key not valid");
                    }
                    
                }
                // The region flag goes to the controller, and the build-up is reset to two panes.
                myController.AllRegionsAllowed = GUI.Properties.Settings.Default.AllRegionsAllowed;
                rb2.IsChecked = true;
                LoadData(2);
                UpdateLanguage();
            }
            catch (Exception)
            { };
        }

        /// <summary>
        /// Builds a GUID from an MD5 hash over the user domain, the machine name and the current
        /// directory. Starting the application from another working directory changes this code and
        /// therefore which keys match.
        /// </summary>
        private Guid CreateMachineCode()
        {
            Guid machineCode = new Guid(
                System.Security.Cryptography.MD5.Create()
                    .ComputeHash(
                        System.Text.ASCIIEncoding.Default.GetBytes(Environment.UserDomainName + Environment.MachineName +
                                                                    Environment.CurrentDirectory)));


            return machineCode;
        }

        /// <summary>
        /// Compares the local database's creation date with the server. On acceptance it downloads
        /// the database, starts ZentaLor.exe from the application folder and closes the window. A
        /// download error only shows a message.
        /// </summary>
        private void CheckForNewDatabase()
        {
            ftp.CheckForNewDatabase(myController.GetDatabaseCreationDate(databaseLocation));
            if (ftp.HasDatabaseUpdates)
            {
                Dialogs.SimpleMessageBox msg = new Dialogs.SimpleMessageBox(Translator.Translate("DatabaseUpdatesFound", currentLanguage) + "\n\n" + Translator.Translate("EstimatedSize", currentLanguage) + " " + ftp.DatabaseUpdateSizeKB + "kB\n\n" + Translator.Translate("WantUpdate", currentLanguage), Translator.Translate("Database Updates", currentLanguage));
                if (msg.ShowDialog() == true)
                {
                    try
                    {
                        MessageBox.Show(Translator.Translate("DownloadingDatabaseAndRestarting", currentLanguage));
                        ftp.SyncDatabase();
                        sbiUpdate.Content = Translator.Translate("DownloadingDatabase", currentLanguage);
                        string argument = currentLocation + "\\ZentaLor.exe ";
                        Process.Start(argument);
                        Close();
                    }
                    catch
                    {
                        MessageBox.Show(Translator.Translate("ErrorDownloadingDatabase", currentLanguage));
                    }
                };
            }
        }

        /// <summary>
        /// The server's number is compared with applicationVersion without dots (41181 here). On
        /// Yes, downloader.exe is started with the FTP address, user and password as arguments, and
        /// the window closes. All failures are ignored.
        /// </summary>
        private void CheckForNewApplicationUpdates()
        {
            try
            {
                int updateApplicationVersion = ftp.CheckForNewApplicationUpdate();
                if (updateApplicationVersion > Convert.ToInt32(applicationVersion.Replace(".", "")))
                {
                    if (MessageBox.Show(Translator.Translate("WantUpdateApplication", currentLanguage), Translator.Translate("ApplicationUpdateAvailable", currentLanguage), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        string argument = currentLocation + "\\downloader.exe ";

                        Process.Start(argument, ftp.Address + " " + ftp.User + " " + ftp.Password);
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Handlers are added to the long-lived bgwCheck here, so this method runs once per window.
        /// The check itself runs on a worker thread.
        /// </summary>
        private void CheckForNewDocuments()
        {
            bgwCheck.WorkerReportsProgress = true;
            bgwCheck.DoWork += new DoWorkEventHandler(bgwCheck_DoWork);
            bgwCheck.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(bgwCheck_RunWorkerCompleted);
            sbiUpdate.Content = Translator.Translate("CheckingUpdates", currentLanguage);
            bgwCheck.RunWorkerAsync();                                                                            
        }

        /// <summary>
        /// Runs on the UI thread after the check. An update size of 0 starts the sync without
        /// asking; otherwise the user is asked with the estimated size.
        /// </summary>
        private void bgwCheck_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (ftp.HasUpdates)
            { 
                if (ftp.UpdateSizeKB == 0)
                {
                    // WorkerReportsProgress must be true before ftp_ChangeProgress calls
                    // ReportProgress, which otherwise throws InvalidOperationException.
                    bgwSync.WorkerReportsProgress = true;
                    bgwSync.DoWork += new DoWorkEventHandler(bgwSync_DoWork);
                    bgwSync.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwSync_RunWorkerCompleted);
                    bgwSync.ProgressChanged += new ProgressChangedEventHandler(bgwSync_ProgressChanged);
                    ftp.ChangeProgress += new EventHandler(ftp_ChangeProgress);
                    sbiUpdate.Content = Translator.Translate("Updating", currentLanguage);
                    bgwSync.RunWorkerAsync();  
                    return;
                };

                Dialogs.SimpleMessageBox msg = new Dialogs.SimpleMessageBox(Translator.Translate("UpdatesFound", currentLanguage) + "\n\n" + Translator.Translate("EstimatedSize", currentLanguage) + " " + ftp.UpdateSizeKB + "kB\n\n" + Translator.Translate("WantUpdate", currentLanguage), Translator.Translate("Updates", currentLanguage));
                if (msg.ShowDialog() == true)
                {
                    bgwSync.WorkerReportsProgress = true;
                    bgwSync.DoWork += new DoWorkEventHandler(bgwSync_DoWork);
                    bgwSync.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwSync_RunWorkerCompleted);
                    bgwSync.ProgressChanged += new ProgressChangedEventHandler(bgwSync_ProgressChanged);
                    ftp.ChangeProgress += new EventHandler(ftp_ChangeProgress);
                    sbiUpdate.Content = Translator.Translate("Updating", currentLanguage);
                    bgwSync.RunWorkerAsync();
                }
                else
                    sbiUpdate.Content = "";
            }
            else
                sbiUpdate.Content = "";
        }
        private void bgwCheck_DoWork(object sender, DoWorkEventArgs e)
        {
            ftp.CheckForNewDocuments();
        }
        private void bgwSync_DoWork(object sender, DoWorkEventArgs e)
        {
            ftp.Sync();
        }
        private void bgwSync_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            sbiUpdate.Content = "";
        }
        private void bgwSync_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            sbiUpdate.Content = Translator.Translate("Updating", currentLanguage) + " " + e.ProgressPercentage + "%";
        }
        /// <summary>
        /// The FTP client raises this during Sync on the worker thread. ReportProgress forwards the
        /// percentage to ProgressChanged on the UI thread, where the status shows, for example,
        /// "Updating 40%".
        /// </summary>
        private void ftp_ChangeProgress(object sender, EventArgs e)
        {
            bgwSync.ReportProgress(((FTPclient.ProgressEventArgs)e).progress);
        }
        #endregion
    }
}
