/*
 * Edits the coating on one side of a pane with three cascading lists: manufacturer, then that
 * manufacturer's categories, then its products in the chosen category. The allowed coatings are
 * fetched from the controller once, in the constructor, and every list is filled from that one
 * snapshot. A selection in any list picks a coating, which ChangeLayer places on the pane and
 * reports to the controller. ChangeLayer then refills all three lists to match and raises
 * LayerChangedEvent. Handlers are attached only after the first fill, and they are detached during
 * each refill, so setting selections from code never loops back into ChangeLayer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Torbedex.GlassConfigurator.QuavoTix;
using Torbedex.GlassConfigurator.Controller;
using Translator = Torbedex.GlassConfigurator.WindowsController.Language;
using GUI.Properties;

namespace GUI.UserControls {
    /// <summary>
    /// Editor of one coating of a pane. It offers only the coatings that the controller allows on
    /// this side of the substrate, narrowed by manufacturer and category.
    /// </summary>
    public partial class LayerDetails : UserControl, IDetailControl {

        private Layer layer;
        private Float glas;
        private FloatSite site;
        private IControllerGUI myController;
        private string currentLanguage;
        /// <summary>
        /// Fixed after the constructor; the order of this list decides which coating FirstAllowed
        /// picks.
        /// </summary>
        private List<Layer> allowedLayers;

        public event EventHandler<MyLayerEventArgs> LayerChangedEvent;

        public LayerDetails(Layer Layer, Float Glas, FloatSite Site, IControllerGUI GuiController) {
            layer = Layer;
            glas = Glas;
            site = Site;
            myController = GuiController;

            this.InitializeComponent();
            UpdateLanguage();

            // InitializeComponent must run before this, because the fill methods write to the
            // combo boxes.
            allowedLayers = myController.GetAllowedLayersForSubstrate(glas, site);
            FillManufacturerList();

            // These are attached after the first fill, so the initial selections don't count as
            // user changes.
            cbManufacturer.SelectionChanged += new SelectionChangedEventHandler(cbManufacturer_SelectionChanged);
            cbCategory.SelectionChanged += new SelectionChangedEventHandler(cbCategory_SelectionChanged);
            cbProduct.SelectionChanged += new SelectionChangedEventHandler(cbProduct_SelectionChanged);
        }

        private void FillManufacturerList() {
            cbManufacturer.Items.Clear();
            foreach (Layer item in allowedLayers) {
                if (!cbManufacturer.Items.Contains(item.ManufacturerName)) {
                    cbManufacturer.Items.Add(item.ManufacturerName);
                }
            }
            // If the current manufacturer is not among the allowed coatings, nothing is selected
            // here.
            cbManufacturer.SelectedItem = layer.ManufacturerName;
            // Only one manufacturer means there is nothing to choose, so the list is disabled.
            cbManufacturer.IsEnabled = cbManufacturer.Items.Count > 1;
            FillCategoryList();
        }

        private void FillCategoryList() {
            cbCategory.Items.Clear();
            foreach (Layer item in allowedLayers) {
                // Only categories of the current coating's manufacturer are offered, each category
                // once.
                if (item.ManufacturerName == layer.ManufacturerName && !cbCategory.Items.Contains(item.Category)) {
                    cbCategory.Items.Add(item.Category);
                }
            }
            cbCategory.SelectedItem = layer.Category;
            FillProductList();
        }

        private void FillProductList() {
            cbProduct.Items.Clear();
            foreach (Layer item in allowedLayers) {
                if (item.ManufacturerName == layer.ManufacturerName && item.Category == layer.Category) {
                    // The list holds Layer objects, not names, so cbProduct_SelectionChanged can
                    // pass the item straight to ChangeLayer.
                    cbProduct.Items.Add(item);
                    if (item.ProductName == layer.ProductName) {
                        // If several items share the product name, the last one stays selected.
                        cbProduct.SelectedItem = item;
                    }
                }
            }
        }

        /// <summary>
        /// The first allowed coating that matches the given manufacturer and, if set, category.
        /// </summary>
        private Layer FirstAllowed(string manufacturerName, string category) {
            // A null category matches any category. Picking manufacturer "B" thus takes the first
            // "B" coating in list order, and its category and product become the new selection.
            // Find returns null when nothing matches.
            return allowedLayers.Find(item => item.ManufacturerName == manufacturerName && (category == null || item.Category == category));
        }

        private void cbManufacturer_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (cbManufacturer.SelectedItem != null) {
                ChangeLayer(FirstAllowed((string)cbManufacturer.SelectedItem, null));
            }
        }

        private void cbCategory_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (cbCategory.SelectedItem != null) {
                ChangeLayer(FirstAllowed(layer.ManufacturerName, (string)cbCategory.SelectedItem));
            }
        }

        private void cbProduct_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (cbProduct.SelectedItem != null) {
                ChangeLayer((Layer)cbProduct.SelectedItem);
            }
        }

        /// <summary>
        /// Puts the chosen coating on the pane, refills the lists without raising their handlers and
        /// tells the pane editor.
        /// </summary>
        private void ChangeLayer(Layer newLayer) {
            // A null coating comes from FirstAllowed finding no match and leaves everything
            // unchanged.
            if (newLayer == null) {
                return;
            }
            // The clone, not the list entry, is what the controller, the pane and the event
            // receive.
            layer = newLayer.Clone();
            myController.UpdateLayerProduct(glas, site, layer);
            // Any side other than Left is written to the right coating.
            if (site == FloatSite.Left) {
                glas.LeftLayer = layer;
            } else {
                glas.RightLayer = layer;
            }

            // The fill methods set SelectedItem, which would raise these handlers and re-enter
            // ChangeLayer. Removing them with new delegates works because delegates compare equal
            // by target and method.
            cbManufacturer.SelectionChanged -= new SelectionChangedEventHandler(cbManufacturer_SelectionChanged);
            cbCategory.SelectionChanged -= new SelectionChangedEventHandler(cbCategory_SelectionChanged);
            cbProduct.SelectionChanged -= new SelectionChangedEventHandler(cbProduct_SelectionChanged);
            FillManufacturerList();
            cbManufacturer.SelectionChanged += new SelectionChangedEventHandler(cbManufacturer_SelectionChanged);
            cbCategory.SelectionChanged += new SelectionChangedEventHandler(cbCategory_SelectionChanged);
            cbProduct.SelectionChanged += new SelectionChangedEventHandler(cbProduct_SelectionChanged);

            // The event is raised after the lists are refilled, so listeners see the control
            // already showing the new coating.
            if (LayerChangedEvent != null) {
                MyLayerEventArgs args = new MyLayerEventArgs();
                args.Layer = layer;
                LayerChangedEvent(this, args);
            }
        }

        /// <summary>
        /// Updates the language of the according controls.
        /// </summary>
        public void UpdateLanguage() {
            // The language is read again on each call, so calling this again after the setting
            // changes relabels the group headers.
            currentLanguage = Settings.Default.Language;
            gbManufacturer.Header = Translator.Translate("Manufacturer", currentLanguage);
            gbCategory.Header = Translator.Translate("Category", currentLanguage);
            gbProduct.Header = Translator.Translate("Product", currentLanguage);
        }
    }
}
