/*
 * Lets the user choose the film for one position through four cascading combo boxes: manufacturer,
 * category, product and thickness. Filling runs top-down: each Fill method clears its box, loads
 * choices from the controller, preselects the current film's value and calls the next method. Each
 * selection handler reports the choice to the controller under the stored position, replaces the
 * shared film field and raises FilmChangedEvent. deleteLayers is true for manufacturer, category
 * and product changes and false for thickness changes. Some handlers are detached while boxes are
 * refilled, so that preselection in code does not trigger a second round of updates.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Torbedex.GlassConfigurator.QuavoTix;
using Torbedex.GlassConfigurator.Controller;
using Torbedex.GlassConfigurator.WindowsController;
using Translator = Torbedex.GlassConfigurator.WindowsController.Language;
using GUI.Properties;

namespace GUI.UserControls {
    public partial class FilmDetails : UserControl, IDetailControl {


        #region Properties

        /// <summary>
        /// The film currently shown. The selection handlers replace it, and the Fill methods read
        /// from whichever film they are passed.
        /// </summary>
        private Film film;
        /// <summary>
        /// Passed to every controller update and stamped on each product item, so that changes are
        /// applied to this slot.
        /// </summary>
        private int position;
        private IControllerGUI myController;
        /// <summary>
        /// Set by UpdateLanguage. It is used both to translate category names for display and to
        /// translate them back in the category handler.
        /// </summary>
        private string currentLanguage;
        /// <summary>
        /// Backing delegate behind FilmChangedEvent's accessors, so that FilmChanged can invoke it
        /// directly.
        /// </summary>
        private event EventHandler<MyFilmEventArgs> _FilmChanged;
        public Film Film {
            get {
                return this.film;
            }
            set {
                this.film = value;
            }
        }
        private bool isUnrestricted = Settings.Default.isUnrestricted;

        #endregion Properties


        #region c'tor

        /// <summary>
        /// Interaction logic for FilmDetails.xaml
        /// </summary>
        public FilmDetails(Film Film, IControllerGUI GuiController, int Position) {
            film = Film;
            position = Position;
            myController = GuiController;

            // Initialize the components (controls) of this user control
            this.InitializeComponent();

            // This must run before the lists are filled, because FillFilmCategoryList translates
            // category names with currentLanguage.
            UpdateLanguage();

            InitiateFilmDetails(film);

        }

        #endregion c'tor


        #region Methods

        /// <summary>
        /// Initiate and hook eventhandler.
        /// </summary>
        private void InitiateFilmDetails(Film film) {
            FillFilmManufacturerList(film);

            // FillFilmManufacturerList has already re-attached the manufacturer handler, so it is
            // taken off once before it is attached here.
            cbManufacturer.SelectionChanged-=new SelectionChangedEventHandler(CBmanufacturer_SelectionChanged);
            cbManufacturer.SelectionChanged+=new SelectionChangedEventHandler(CBmanufacturer_SelectionChanged);
            // The category, product and thickness handlers are attached only after the
            // constructor's fill has run. The initial preselection therefore does not call the
            // controller or raise events.
            cbCategory.SelectionChanged+=new SelectionChangedEventHandler(cbCategory_SelectionChanged);
            cbProduct.SelectionChanged+=new SelectionChangedEventHandler(CBproduct_SelectionChanged);
            cbThickness.SelectionChanged+=new SelectionChangedEventHandler(CBthickness_SelectionChanged);
        }

        private void CBthickness_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (((ComboBox)sender).SelectedItem != null) {
                myController.UpdateFilmThickness(film, Convert.ToDouble(((ComboBox)sender).SelectedItem), position);
                film.Thickness = Convert.ToDouble(((ComboBox)sender).SelectedItem);
                FilmChanged(film, false);
            }
        }

        private void CBproduct_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (((ComboBox)sender).SelectedItem != null) {

                // The new product becomes the current film before the thickness list is refilled,
                // with the product's own thickness preselected, so the thickness handler sees it.
                myController.UpdateFilmProduct(position, (Film)((ComboBox)sender).SelectedItem);
                film = (Film)((ComboBox)sender).SelectedItem;
                FillFilmThicknessList((Film)((ComboBox)sender).SelectedItem);
                FilmChanged(film, true);
            }
        }

        /// <summary>
        /// The displayed category name is translated back and its "Film_" prefix stripped to get
        /// the controller's key. The first product listed for that category becomes the film, and
        /// an empty product list makes [0] throw.
        /// </summary>
        private void cbCategory_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The product handler is detached so that refilling and preselecting products does not
            // report the same product again. The thickness handler stays attached, so preselecting
            // a thickness can still call UpdateFilmThickness.
            cbProduct.SelectionChanged-=new SelectionChangedEventHandler(CBproduct_SelectionChanged);

            film = myController.GetFilmProducts(film.ManufacturerName, Torbedex.GlassConfigurator.WindowsController.Language.ReTranslate(currentLanguage, (string)((ComboBox)sender).SelectedItem).Replace("Film_", ""))[0];

            myController.UpdateFilmProduct(position, film);
            FillFilmProductList(film);

            FilmChanged(film , true);

             cbProduct.SelectionChanged+=new SelectionChangedEventHandler(CBproduct_SelectionChanged);
        }

        private void CBmanufacturer_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Only the category handler is detached. The product and thickness preselection that
            // runs inside FillFilmCategoryList can still fire those handlers before film is set
            // below.
            cbCategory.SelectionChanged-=new SelectionChangedEventHandler(cbCategory_SelectionChanged);
            // The first category of the new manufacturer and that category's first product are
            // looked up again at each of the next three steps. Any one result is used both for the
            // controller update and as the new film.
            myController.UpdateFilmProduct(position, myController.GetFilmProducts((string)((ComboBox)sender).SelectedItem, myController.GetFilmCategories((string)((ComboBox)sender).SelectedItem)[0])[0]);
            FillFilmCategoryList(myController.GetFilmProducts(((string)((ComboBox)sender).SelectedItem), (myController.GetFilmCategories((string)((ComboBox)sender).SelectedItem))[0])[0]);
            film = myController.GetFilmProducts(((string)((ComboBox)sender).SelectedItem), (myController.GetFilmCategories((string)((ComboBox)sender).SelectedItem))[0])[0];
            FilmChanged(film, true);
            cbCategory.SelectionChanged+=new SelectionChangedEventHandler(cbCategory_SelectionChanged);
        }

        private void FillFilmManufacturerList(Film film) {
            cbManufacturer.Items.Clear();
            foreach (string name in myController.GetFilmManufacturers()) {
                cbManufacturer.Items.Add(name);
            }
            cbManufacturer.SelectionChanged-=new SelectionChangedEventHandler(CBmanufacturer_SelectionChanged);
            cbManufacturer.SelectedItem = film.ManufacturerName;
            cbManufacturer.SelectionChanged+=new SelectionChangedEventHandler(CBmanufacturer_SelectionChanged);
            // With a single manufacturer there is nothing to choose, so the box is disabled.
            // Nothing here enables it again.
            if (cbManufacturer.Items.Count == 1) {
                cbManufacturer.IsEnabled = false;
            }
            FillFilmCategoryList(film);
        }

        private void FillFilmCategoryList(Film film) {
            cbCategory.Items.Clear();
            foreach (string name in myController.GetFilmCategories(film.ManufacturerName)) {
                cbCategory.Items.Add(Torbedex.GlassConfigurator.WindowsController.Language.Translate("Film_" + name, currentLanguage));
            }
            // Selection matches the translated string, so it works only if it equals one of the
            // items added above.
            cbCategory.SelectedItem = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Film_"+film.Category, currentLanguage);
            FillFilmProductList(film);
        }

        private void FillFilmProductList(Film film) {
            cbProduct.Items.Clear();
            bool addItem;
            // Duplicate product names are dropped, and the first film with each name is kept. Each
            // kept film gets this control's Position before it goes into the box.
            foreach (Film item in myController.GetFilmProducts(film.ManufacturerName, film.Category)) {
                addItem = true;
                foreach (Film itemInBox in cbProduct.Items) {
                    if (itemInBox.ProductName == item.ProductName) {
                        addItem = false;
                    }
                }
                if (addItem) {
                    item.Position = position;
                    cbProduct.Items.Add(item);
                }
            }
            // If no item matches the film's product name, the box has no selection, because Clear
            // removed the old one. The product handler ignores a null selection.
            foreach (Film itemInBox in cbProduct.Items) {
                if (itemInBox.ProductName == film.ProductName) {
                    cbProduct.SelectedItem = itemInBox;
                }
            }
            // The thickness list is built from the film passed in, not from the product item just
            // selected.
            FillFilmThicknessList(film);
        }

        private void FillFilmThicknessList(Film film) {
            cbThickness.Items.Clear();
            double item;
            foreach (double itemFor in myController.GetFilmThicknesses(film)) {
                item = (Double)itemFor;
                cbThickness.Items.Add(item);
            }
            // Exact double equality is used. A film thickness that is not exactly one of the
            // listed values leaves the box with no selection.
            foreach (double itemInBox in cbThickness.Items) {
                if (itemInBox == film.Thickness) {
                    cbThickness.SelectedItem = itemInBox;
                }
            }
        }

        #region Event FilmChanged

        /// <summary>
        /// Wird aufgerufen, wenn Schicht geändert werden soll.
        /// </summary>
        protected virtual void FilmChanged(Film film, bool deleteLayers) {
            // Exceptions thrown by subscribers are caught and dropped, so the selection handler
            // that raised the event still finishes.
            try {
                if (this._FilmChanged != null) {
                    MyFilmEventArgs e = new MyFilmEventArgs();
                    // Werte zuweisen
                    e.Film = film;
        
                    e.DeleteLayers = deleteLayers;
                    // Ereignis auslösen
                    this._FilmChanged(this, e);
                }
            } catch { }
        }

        #endregion Event FilmChanged

        /// <summary>
        /// Updates the language of the according controls.
        /// </summary>
        public void UpdateLanguage() {
            // Only the group box headers are retranslated here. Category items already in the box
            // keep their old text, while currentLanguage changes for later translations.
            currentLanguage = Settings.Default.Language;
            gbManufacturer.Header = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Manufacturer", currentLanguage);
            gbProduct.Header = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Product", currentLanguage);
            gbThickness.Header = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Thickness", currentLanguage);
            gbCategory.Header = Torbedex.GlassConfigurator.WindowsController.Language.Translate("Category", currentLanguage);
        }
        #endregion Methods

        #region Event FilmChangedEvent
        /// <summary>
        /// These accessors route subscriptions to the private _FilmChanged delegate, which
        /// FilmChanged invokes.
        /// </summary>
        public event EventHandler<MyFilmEventArgs> FilmChangedEvent {
            add {
                this._FilmChanged+=value;
            }
            remove {
                this._FilmChanged-=value;
            }
        }
        #endregion Event FilmChangedEvent
    }
}
