/*
 * Edits one float glass entry in a configuration held by an IControllerGUI, at the index kept in
 * position. Cascading combo boxes pick manufacturer, category, product and thickness. Each choice
 * is written to the controller, the lists below it are refilled, and FloatChangedEvent reports the
 * new glass. Two expanders add or remove a layer on the left or right side. A button builds a
 * laminate (a film plus a copy of the glass) or removes it, depending on whether a neighbouring
 * entry is a Film. Handlers are detached while lists are filled, so changes made by code do not
 * write back to the controller.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Torbedex.GlassConfigurator.Controller;
using Torbedex.GlassConfigurator.QuavoTix;
using Torbedex.GlassConfigurator.WindowsController;
using Translator = Torbedex.GlassConfigurator.WindowsController.Language;

namespace GUI.UserControls
{
    /// <summary>
    /// Interaction logic for FloatDetails.xaml
    /// </summary>
    public partial class FloatDetails : UserControl, IDetailControl
    {
        #region Private_Members
        /// <summary>
        /// The glass being edited. Handlers replace it with the product the user picks or with the
        /// entry read back from the controller, and it is the value passed on in FloatChangedEvent.
        /// </summary>
        private Float glas;

        public Float Glas
        {
            get { return glas; }
            set { glas = value; }
        }


        /// <summary>
        /// Index of this glass in the controller's configuration list. The entries at position - 1
        /// and position + 1 decide vsgMode.
        /// </summary>
        private int position;
        private string currentLanguage;
        private IControllerGUI myController;
        private bool isUnrestricted = Properties.Settings.Default.isUnrestricted;
        /// <summary>
        /// True when a neighbouring entry is a Film. It picks the button caption and whether a
        /// click removes a laminate or creates one.
        /// </summary>
        Boolean vsgMode = false;
        #endregion


        #region Constructors/Destructors

        /// <summary>
        /// The fields are assigned before InitializeComponent and UpdateLanguage because
        /// UpdateLanguage ends in InitiateFloatDetails. That method reads glas, position and
        /// myController to fill the lists and attach the handlers.
        /// </summary>
        public FloatDetails(Float Glas, IControllerGUI GuiController, int Position)
        {
            glas = Glas;
            position = Position;
            this.myController = GuiController;

            InitializeComponent();

            UpdateLanguage();

            // A lookup that throws, such as one past either end of the list for the first or last
            // entry, is caught and counts as no Film on that side.
            try
            {
                if (myController.GetConfigurationList()[position + 1].GetType() == typeof(Film))            
                {
                    vsgMode = true;
                }
            }
            catch{ }
            try
            {
                if (myController.GetConfigurationList()[position - 1].GetType() == typeof(Film))
                {
                    vsgMode = true;
                }
            }
            catch { }

            if (vsgMode)
            {
                btCreateVSG.Content = Translator.Translate("DeleteVSG", currentLanguage);
            }
            else
            {
                btCreateVSG.Content = Translator.Translate("CreateVSG", currentLanguage);
            }
        }

        /// <summary>
        /// Refills all four lists and both layer expanders from glas, then attaches the handlers so
        /// that later user changes reach the controller. The removals first ensure that no handler
        /// is attached twice when this runs again after a language change. Removing a handler that
        /// is not attached does nothing.
        /// </summary>
        private void InitiateFloatDetails(Float glas)
        {
            try
            {
                cbManufacturer.SelectionChanged -= new SelectionChangedEventHandler(CBmanufacturer_SelectionChanged);
                cbCategory.SelectionChanged -= new SelectionChangedEventHandler(CBCategory_SelectionChanged);
                cbProduct.SelectionChanged -= new SelectionChangedEventHandler(CBproduct_SelectionChanged);
                cbThickness.SelectionChanged -= new SelectionChangedEventHandler(CBthickness_SelectionChanged);
                expLeft.Expanded -= new RoutedEventHandler(expLeft_Expanded);
                expLeft.Collapsed -= new RoutedEventHandler(expLeft_Collapsed);
                expRight.Expanded -= new RoutedEventHandler(expRight_Expanded);
                expRight.Collapsed -= new RoutedEventHandler(expRight_Collapsed);
            }
            catch { }

            try
            {
                cbManufacturer.SelectionChanged -= new SelectionChangedEventHandler(CBmanufacturer_SelectionChanged);
                cbCategory.SelectionChanged -= new SelectionChangedEventHandler(CBCategory_SelectionChanged);
                cbProduct.SelectionChanged -= new SelectionChangedEventHandler(CBproduct_SelectionChanged);
                cbThickness.SelectionChanged -= new SelectionChangedEventHandler(CBthickness_SelectionChanged);
            }
            catch { }

            try
            {
                cbManufacturer.SelectionChanged -= new SelectionChangedEventHandler(CBmanufacturer_SelectionChanged);
                cbCategory.SelectionChanged -= new SelectionChangedEventHandler(CBCategory_SelectionChanged);
                cbProduct.SelectionChanged -= new SelectionChangedEventHandler(CBproduct_SelectionChanged);
                cbThickness.SelectionChanged -= new SelectionChangedEventHandler(CBthickness_SelectionChanged);
            }
            catch { }

            FillFloatManufacturerList(glas);

            // This runs while the Expanded handlers are detached, so setting IsExpanded there
            // does not call AddLayer.
            InitiateLayerDetails();

            // Selection handlers are attached only after the lists are filled, so the initial
            // selection does not fire them. FillFloatManufacturerList has already re-attached the
            // manufacturer handler, so it is taken off once before it is attached here.
            cbManufacturer.SelectionChanged -= CBmanufacturer_SelectionChanged;
            cbManufacturer.SelectionChanged += CBmanufacturer_SelectionChanged;
            cbCategory.SelectionChanged += CBCategory_SelectionChanged;
            cbProduct.SelectionChanged += CBproduct_SelectionChanged;
            cbThickness.SelectionChanged += CBthickness_SelectionChanged;

            expLeft.Expanded += new RoutedEventHandler(expLeft_Expanded);
            expLeft.Collapsed += new RoutedEventHandler(expLeft_Collapsed);
            expRight.Expanded += new RoutedEventHandler(expRight_Expanded);
            expRight.Collapsed += new RoutedEventHandler(expRight_Collapsed);

            try
            {
                if (myController.GetConfigurationList()[position + 1].GetType() == typeof(Film))
                {
                    vsgMode = true;
                }
            }
            catch { }
            try
            {
                if (myController.GetConfigurationList()[position - 1].GetType() == typeof(Film))
                {
                    vsgMode = true;
                }
            }
            catch { }

            if (vsgMode)
            {
                btCreateVSG.Content = Translator.Translate("DeleteVSG", currentLanguage);
            }
            else
            {
                btCreateVSG.Content = Translator.Translate("CreateVSG", currentLanguage);
            }
        }
        #endregion



        #region Events


        /// <summary>
        /// Closing the right expander removes that side's layer in the controller and on glas,
        /// reports the change and rebuilds the expander contents. ClearLayersOnChange also ends up
        /// here by collapsing the expanders.
        /// </summary>
        private void expRight_Collapsed(object sender, RoutedEventArgs e)
        {
            myController.RemoveLayer(glas, FloatSite.Right);
            glas.RightLayer = null;
            FloatChanged(glas);
            InitiateLayerDetails();
        }

        /// <summary>
        /// Opening the right expander asks the controller for a layer on that side. If that throws,
        /// a message says no layers are available. The wait cursor is still reset because the
        /// exception is caught first.
        /// </summary>
        private void expRight_Expanded(object sender, RoutedEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                myController.AddLayer(glas, FloatSite.Right);
                // glas is read back from the list at position, so the layer check in
                // InitiateLayerDetails sees the entry the controller now holds.
                glas = (Float)myController.GetConfigurationList()[position];

                FloatChanged(glas);
                InitiateLayerDetails();
            }
            catch
            {
                System.Windows.MessageBox.Show(Translator.Translate("NoLayersAvailable",currentLanguage));
            }
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Mirrors expRight_Collapsed for FloatSite.Left.
        /// </summary>
        private void expLeft_Collapsed(object sender, RoutedEventArgs e)
        {
            myController.RemoveLayer(glas, FloatSite.Left);
            glas.LeftLayer = null;
            FloatChanged(glas);
            InitiateLayerDetails();
        }

        /// <summary>
        /// Mirrors expRight_Expanded for FloatSite.Left, except that the failure message also
        /// includes the exception text.
        /// </summary>
        private void expLeft_Expanded(object sender, RoutedEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                myController.AddLayer(glas, FloatSite.Left);
                glas = (Float)myController.GetConfigurationList()[position];
                FloatChanged(glas);
                InitiateLayerDetails();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(Translator.Translate("NoLayersAvailable", currentLanguage) + "\n\n" + ex.ToString());
            }
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }



        private void CBthickness_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            if (((ComboBox)sender).SelectedItem != null)
            {
                myController.UpdateFloatThickness(glas, Convert.ToDouble(((ComboBox)sender).SelectedItem));
                glas.Thickness = Convert.ToDouble(((ComboBox)sender).SelectedItem);
                FloatChanged(glas);
            }
        }

        /// <summary>
        /// Layers are cleared first, while glas still refers to the old product, because the
        /// collapse handlers remove the layers of glas. The selected Float then becomes glas, and
        /// only the thickness list below it is refilled.
        /// </summary>
        private void CBproduct_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ComboBox)sender).SelectedItem != null)
            {
                ClearLayersOnChange();
                myController.UpdateFloatProduct(position, (Float)((ComboBox)sender).SelectedItem);
                glas = (Float)((ComboBox)sender).SelectedItem;
                FillFloatThicknessList((Float)((ComboBox)sender).SelectedItem);
                FloatChanged(glas);
            }
        }

        /// <summary>
        /// A new manufacturer resets the glass to the first product of its first category, so both
        /// lists must be non-empty or indexing with [0] throws. The category handler is detached
        /// while FillFloatCategoryList selects an item, so that selection does not run
        /// CBCategory_SelectionChanged and replace this product.
        /// </summary>
        private void CBmanufacturer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cbCategory.SelectionChanged -= CBCategory_SelectionChanged;
            ClearLayersOnChange();
            myController.UpdateFloatProduct(position, myController.GetFloatProducts((String)((ComboBox)sender).SelectedItem, myController.GetFloatCategories((String)((ComboBox)sender).SelectedItem)[0])[0]);
            FillFloatCategoryList(myController.GetFloatProducts((String)((ComboBox)sender).SelectedItem, myController.GetFloatCategories((String)((ComboBox)sender).SelectedItem)[0])[0]);
            glas = myController.GetFloatProducts((String)((ComboBox)sender).SelectedItem, myController.GetFloatCategories((String)((ComboBox)sender).SelectedItem)[0])[0];
            FloatChanged(glas);
            cbCategory.SelectionChanged += CBCategory_SelectionChanged;
        }

      
        /// <summary>
        /// The combo box shows translated names, so the selection is mapped back with ReTranslate,
        /// and the Substrate_ prefix added by FillFloatCategoryList is stripped to get the
        /// controller's category key. The first product with thickness 4 is chosen, or else the
        /// first product: for example, [X 6, Y 4, Z 4] gives Y.
        /// </summary>
        private void CBCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ClearLayersOnChange();
            // Detached while FillFloatProductList selects an item, so that selection does not
            // clear layers and write the product a second time.
            cbProduct.SelectionChanged -= CBproduct_SelectionChanged;
            Float checkThick = myController.GetFloatProducts(glas.ManufacturerName, Translator.ReTranslate(currentLanguage, (String)((ComboBox)sender).SelectedItem).Replace("Substrate_", ""))[0];

            foreach (Float flo in myController.GetFloatProducts(glas.ManufacturerName, Translator.ReTranslate(currentLanguage, (String)((ComboBox)sender).SelectedItem).Replace("Substrate_", "")))
            {
                if (flo.Thickness == 4)
                {
                    checkThick = flo;
                    break;
                }
            }
            glas = checkThick;
            glas.Position = position;
            myController.UpdateFloatProduct(position, checkThick);
            FillFloatProductList(checkThick);
            FloatChanged(glas);
            cbProduct.SelectionChanged += CBproduct_SelectionChanged;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Lists every manufacturer and selects the one of glas. With a single manufacturer the box
        /// is disabled because there is nothing to choose. It then fills the categories, which
        /// chains on to products and thicknesses.
        /// </summary>
        private void FillFloatManufacturerList(Float glas)
        {
            cbManufacturer.Items.Clear();

            foreach (String list in myController.GetFloatManufacturers())
            {
                
                cbManufacturer.Items.Add(list);
            }

            cbManufacturer.SelectionChanged -= CBmanufacturer_SelectionChanged;
            cbManufacturer.SelectedItem = glas.ManufacturerName;
            cbManufacturer.SelectionChanged += CBmanufacturer_SelectionChanged;

            if (cbManufacturer.Items.Count == 1) { cbManufacturer.IsEnabled = false; };
            
            FillFloatCategoryList(glas);
        }

        /// <summary>
        /// Adds each category of the manufacturer once, as the translated text of Substrate_ plus
        /// the category key. Duplicates are found by comparing the translated texts. The item
        /// matching glas.Category is then selected, and the products are filled.
        /// </summary>
        private void FillFloatCategoryList(Float glas)
        {
            cbCategory.Items.Clear();

            


            Boolean bo;
            foreach (String item in myController.GetFloatCategories(glas.ManufacturerName))
            {
                bo = true;
                foreach (String itm in cbCategory.Items)
                {
                    
                    if (itm == Translator.Translate("Substrate_" + item, currentLanguage))
                    {
                        bo = false;
                    }
                }

                if (bo == true)
                {
                    cbCategory.Items.Add(Translator.Translate("Substrate_" + item, currentLanguage));
                }
            }
            foreach (String item in cbCategory.Items)
            {
                if (item == Translator.Translate("Substrate_" + glas.Category, currentLanguage))
                {
                    cbCategory.SelectedItem = item;
                }

            }
            FillFloatProductList(glas);
        }

        /// <summary>
        /// Lists one entry per ProductName, although the controller returns one Float per
        /// thickness. The thickness 4 pass runs first, so a product that has a variant of thickness
        /// 4 is listed by that variant, and any other product by the first variant found. For
        /// example, [A 6, A 4, B 8] gives A 4 and B 8. Each added item is stamped with this
        /// control's position.
        /// </summary>
        private void FillFloatProductList(Float glas)
        {
            cbProduct.Items.Clear();

            Boolean bo;
            foreach (var item in myController.GetFloatProducts(glas.ManufacturerName, glas.Category))
            {
                if (item.Thickness == 4)
                {
                    bo = true;
                    foreach (Float itm in cbProduct.Items)
                    {
                        if (itm.ProductName == item.ProductName) { bo = false; }

                    }

                    if (bo == true)
                    {
                        item.Position = position;
                        cbProduct.Items.Add(item);
                    }
                }
            }

            Boolean bo1;
            foreach (var item in myController.GetFloatProducts(glas.ManufacturerName, glas.Category))
            {
                if (item.Thickness != 4)
                {
                    bo1 = true;
                    foreach (Float itm in cbProduct.Items)
                    {
                        if (itm.ProductName == item.ProductName) { bo1 = false; }

                    }

                    if (bo1 == true)
                    {
                        item.Position = position;
                        cbProduct.Items.Add(item);
                    }
                }
            }

            Boolean bo2;
            foreach (var item in myController.GetFloatProducts(glas.ManufacturerName, glas.Category))
            {
                if (item.Thickness == 6)
                {
                    bo2 = true;
                    foreach (Float itm in cbProduct.Items)
                    {
                        if (itm.ProductName == item.ProductName) { bo2 = false; }

                    }

                    if (bo2 == true)
                    {
                        item.Position = position;
                        cbProduct.Items.Add(item);
                    }
                }
            }

            Boolean bo3;
            foreach (var item in myController.GetFloatProducts(glas.ManufacturerName, glas.Category))
            {
                if (item.Thickness != 6 && item.Thickness != 4)
                {
                    bo3 = true;
                    foreach (Float itm in cbProduct.Items)
                    {
                        if (itm.ProductName == item.ProductName) { bo3 = false; }

                    }

                    if (bo3 == true)
                    {
                        item.Position = position;
                        cbProduct.Items.Add(item);
                    }
                }
            }

            // Selection matches on ProductName, so the listed variant is selected even when glas
            // has a different thickness.
            foreach (Float flo in cbProduct.Items)
            {
                if (flo.ProductName == glas.ProductName) { cbProduct.SelectedItem = flo; }
            }



            FillFloatThicknessList(glas);
        }

        /// <summary>
        /// Lists the thicknesses the controller offers for this glass as doubles and selects the
        /// one equal to glas.Thickness. With no exact match, nothing is selected.
        /// </summary>
        private void FillFloatThicknessList(Float glas)
        {
            cbThickness.Items.Clear();
            double valueToPut;
            foreach (var item in myController.GetFloatThicknesses(glas))
            {
                valueToPut = (double)item;
                cbThickness.Items.Add(valueToPut);
            }

            foreach (double item in cbThickness.Items)
            {
                if (item == glas.Thickness)
                {
                    cbThickness.SelectedItem = item;
                }
            }
        }

        #endregion

        #region Events


        /// <summary>
        /// Raised when the glass, a layer or the laminate changes. Glas is null after the laminate
        /// is removed.
        /// </summary>
        public event EventHandler<MyFloatEventArgs> FloatChangedEvent;

        /// <summary>
        /// Stamps the current position on the glass before raising the event. Exceptions thrown by
        /// listeners are swallowed, so the calling handler still runs its remaining steps.
        /// </summary>
        protected virtual void FloatChanged(Float glas)
        {
            try
            {
                if (FloatChangedEvent != null)
                {
                    MyFloatEventArgs e = new MyFloatEventArgs();

                    if (glas != null) { glas.Position = position; }

                    e.Glas = glas;
                    FloatChangedEvent(this, e);
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens each expander whose side has a layer and puts a new LayerDetails editor in it,
        /// whose edits are reported as a change to this glass. In WPF, setting IsExpanded to the
        /// value it already has raises no Expanded event, so calls from the expand handlers do not
        /// add a layer again.
        /// </summary>
        private void InitiateLayerDetails()
        {
            if (glas.LeftLayer != null)
            {
                expLeft.IsExpanded = true;

                LayerDetails leftLayerDetails = new LayerDetails(glas.LeftLayer, glas, FloatSite.Left, myController);
                
                leftLayerDetails.LayerChangedEvent += new EventHandler<MyLayerEventArgs>(ld_LayerChangedEvent);
                expLeft.Content = leftLayerDetails;

            }

            if (glas.RightLayer != null)
            {
                expRight.IsExpanded = true;

                LayerDetails rightLayerDetails = new LayerDetails(glas.RightLayer, glas, FloatSite.Right, myController);
                rightLayerDetails.LayerChangedEvent += new EventHandler<MyLayerEventArgs>(ld_LayerChangedEvent);
                expRight.Content = rightLayerDetails;

            }
            try
            {
                if (myController.GetConfigurationList()[position + 1].GetType() == typeof(Film))
                
                {
                    vsgMode = true;
                    
                }
            }
            catch { }
            try
            {
                if (myController.GetConfigurationList()[position - 1].GetType() == typeof(Film))
                {
                    vsgMode = true;
                }
            }
            catch { }

            if (vsgMode)
            {
                btCreateVSG.Content = Translator.Translate("DeleteVSG", currentLanguage);
            }
            else
            {
                btCreateVSG.Content = Translator.Translate("CreateVSG", currentLanguage);
            }

        }

        /// <summary>
        /// A layer edit is reported as a change to the whole glass.
        /// </summary>
        private void ld_LayerChangedEvent(object sender, MyLayerEventArgs e)
        {
            FloatChanged(glas);
        }

        /// <summary>
        /// In vsgMode the click removes the laminate and reports null. Otherwise it creates a
        /// laminate, asking for confirmation through the CreateVSG dialog unless the HideVSGmessage
        /// setting skips it. Any exception while creating shows the NoFilmsAvailable message.
        /// </summary>
        private void btCreateVSG_Click(object sender, RoutedEventArgs e)
        {
            if (vsgMode)
            {
                myController.RemoveVSG(glas);
                FloatChanged(null);
            }
            else
            {
                try
                {
                    if (Properties.Settings.Default.HideVSGmessage)
                    {
                        CreateVSG();
                    }
                    else
                    {
                        Dialogs.CreateVSG cvsg = new Dialogs.CreateVSG();
                        if (cvsg.ShowDialog() == true)
                        {
                            CreateVSG();
                        }
                    }
                }
                catch
                {
                    System.Windows.MessageBox.Show(Translator.Translate("NoFilmsAvailable", currentLanguage));
                }
            }
        }

        /// <summary>
        /// Builds a laminate from this glass: a film right after it and a copy of the glass after
        /// the film, so a glass at 2 gives a film at 3 and a copy at 4. The layers are cleared
        /// before Clone is called, so they are not on this glass when it is copied.
        /// </summary>
        private void CreateVSG()
        {
            myController.AddFilm(glas.Position + 1);
            glas.LeftLayer = null;
            glas.RightLayer = null;
            myController.AddFloat(glas.Clone(), glas.Position + 2);
            FloatChanged(glas);
        }

        #endregion

        /// <summary>
        /// Collapsing both expanders fires their Collapsed handlers when those are attached. The
        /// handlers remove the layers from the controller, so the old product's layers are gone
        /// before the product changes.
        /// </summary>
        private void ClearLayersOnChange()
        {
            expRight.IsExpanded = false;
            expLeft.IsExpanded = false;
        }

        #region Localisation
        /// <summary>
        /// Rereads the language setting and retranslates the headers and the laminate button. It
        /// then rebuilds every list through InitiateFloatDetails so that category names appear in
        /// the new language. The constructor relies on this call for the first fill.
        /// </summary>
        public void UpdateLanguage()
        {
            currentLanguage = Properties.Settings.Default.Language;
            gbManufacturer.Header = Translator.Translate("Manufacturer", currentLanguage);
            gbProduct.Header = Translator.Translate("Product", currentLanguage);
            gbThickness.Header = Translator.Translate("Thickness", currentLanguage);
            gbCategory.Header = Translator.Translate("Category", currentLanguage);
            expLeft.Header = Translator.Translate("Layer", currentLanguage);
            expRight.Header = Translator.Translate("Layer", currentLanguage);

            try
            {
                if (myController.GetConfigurationList()[position + 1].GetType() == typeof(Film))
                {
                    vsgMode = true;
                }
            }
            catch { }
            try
            {
                if (myController.GetConfigurationList()[position - 1].GetType() == typeof(Film))
                {
                    vsgMode = true;
                }
            }
            catch { }
            if (vsgMode)
            {
                btCreateVSG.Content = Translator.Translate("DeleteVSG", currentLanguage);
            }
            else
            {
                btCreateVSG.Content = Translator.Translate("CreateVSG", currentLanguage);
            }
            InitiateFloatDetails(glas);
        }
        #endregion
    }
}
