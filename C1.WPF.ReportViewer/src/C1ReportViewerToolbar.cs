/*
 * Provides a templated toolbar that drives a C1ReportViewer and mirrors its state. OnApplyTemplate
 * looks up each named template part and wires its input events. Those events write page, zoom,
 * view mode and find text to the viewer. Assigning Viewer moves the subscription to the viewer's
 * change events, and those events call the Update helpers to refresh the parts. Every handler
 * checks Viewer for null, and every helper checks its part for null, so the toolbar works with no
 * viewer and with a template that omits parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using C1.Silverlight;
using System.Windows.Data;
using C1.Silverlight.ReportViewer.Resources;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace C1.WPF.ReportViewer
{
    /// <summary>
    /// Represents a C1ReportViewerToolbar instance.
    /// </summary>
    [TemplatePart(Name = TwoPagesElementName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = FitWidthElementName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = OnePageElementName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = FindElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = ZoomElementName, Type = typeof(C1ComboBox))]
    [TemplatePart(Name = PageNumberElementName, Type = typeof(TextBox))]
    public class C1ReportViewerToolbar : Control
    {
        #region Template part names

        /// <summary>
        /// These names must match the x:Name values in the control template, because
        /// OnApplyTemplate passes them to GetTemplateChild.
        /// </summary>
        internal const string PageNumberElementName = "PageNumber";

        internal const string ZoomElementName = "Zoom";

        internal const string FindElementName = "Find";

        internal const string FitWidthElementName = "FitWidth";

        internal const string OnePageElementName = "OnePage";

        internal const string TwoPagesElementName = "TwoPages";

        #endregion Template part names

        #region Variables

        /// <summary>
        /// Set true once OnApplyTemplate starts looking up parts, and set back to false if the
        /// template check reported an error.
        /// </summary>
        internal bool _isLoaded;

        /// <summary>
        /// Each part field stays null when the template lacks that part, which is why the helpers
        /// test each field before using it.
        /// </summary>
        internal TextBox _elementPageNumber;

        internal C1ComboBox _elementZoom;

        internal TextBox _elementFind;

        internal ToggleButton _elementFitWidth;

        internal ToggleButton _elementOnePage;

        internal ToggleButton _elementTwoPages;

        #endregion Variables

        #region Events handling

        /// <summary>
        /// Detaching from the old viewer first stops its events from still refreshing this toolbar
        /// after a new viewer is assigned. The new viewer's state is then pushed into the two-page
        /// button and zoom list right away, because otherwise they would wait for the next change
        /// event.
        /// </summary>
        private void OnViewerChanged(C1ReportViewer old)
        {
            // Unsubscribe
            if (old != null)
            {
                old.ZoomChanged -= ReportViewer_ZoomChanged;
                old.IsFlowingChanged -= ReportViewer_IsFlowingChanged;
                old.ViewModeChanged -= ReportViewer_ViewModeChanged;
                old.FindCountChanged -= ReportViewer_FindCountChanged;
                old.FindTextChanged -= ReportViewer_FindTextChanged;
                old.FindNumberChanged -= ReportViewer_FindNumberChanged;
                old.PageCountChanged -= Viewer_PageCountChanged;
            }
            // Subsribe
            if (Viewer != null)
            {
                Viewer.ZoomChanged += ReportViewer_ZoomChanged;
                Viewer.IsFlowingChanged += ReportViewer_IsFlowingChanged;
                Viewer.ViewModeChanged += ReportViewer_ViewModeChanged;
                Viewer.FindCountChanged += ReportViewer_FindCountChanged;
                Viewer.FindTextChanged += ReportViewer_FindTextChanged;
                Viewer.FindNumberChanged += ReportViewer_FindNumberChanged;
                Viewer.PageCountChanged += Viewer_PageCountChanged;

                // update pay attention on two pages mode
                UpdateTwoPageButton();

                // update combo
                UpdateZoomCombo();

            }
        }

        /// <summary>
        /// The page count decides whether the TwoPages button is enabled and whether TwoPages
        /// appears in the zoom list, so both are refreshed.
        /// </summary>
        void Viewer_PageCountChanged(object sender, PropertyChangedEventArgs<int> e)
        {
            UpdateTwoPageButton();
            UpdateZoomCombo();
        }

        /// <summary>
        /// The three find events all rebuild the same FindResults text, since it combines text,
        /// number and count.
        /// </summary>
        void ReportViewer_FindNumberChanged(object sender, PropertyChangedEventArgs<int> e)
        {
            UpdateFindResults();
        }

        void ReportViewer_FindTextChanged(object sender, PropertyChangedEventArgs<string> e)
        {
            UpdateFindResults();
        }

        void ReportViewer_FindCountChanged(object sender, PropertyChangedEventArgs<int> e)
        {
            UpdateFindResults();
        }


        /// <summary>
        /// Besides the zoom selection, the toggle buttons are re-synced here, which unchecks the
        /// other toggles when one mode is chosen.
        /// </summary>
        private void ReportViewer_ViewModeChanged(object sender, PropertyChangedEventArgs<ViewMode> e)
        {
            UpdateZoomCombo();
            UpdateViewToggles();
        }

        /// <summary>
        /// Flowing mode changes which items the zoom list holds, so the list is rebuilt rather than
        /// only reselected.
        /// </summary>
        void ReportViewer_IsFlowingChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            UpdateZoomCombo();
        }

        void ReportViewer_ZoomChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            UpdateZoomCombo();
        }

        #endregion Events handling

        #region Parts initialization

        /// <summary>
        /// A page change is committed only when Enter is pressed and the text parses as an integer.
        /// Other keys or text that does not parse do nothing.
        /// </summary>
        private void InitializePageNumberPart()
        {
            // change page event when we hit enter
            _elementPageNumber.KeyDown += (s, e) =>
                {
                    if (Viewer == null) return;

                    int page;
                    if (e.Key == Key.Return && Int32.TryParse(_elementPageNumber.Text, out page))
                        Viewer.GoToPage(page);
                };

            // create a binding
            var binding_number = new Binding { StringFormat = "{0:d}" }.From(this, x => x.Viewer.PageNumber);
            // The binding shows the viewer's current page with the "d" integer format.
            _elementPageNumber.SetBinding(TextBox.TextProperty, binding_number);
            // Re-applying the binding on focus loss re-reads Viewer.PageNumber, so text typed but
            // not confirmed with Enter is replaced by the actual page.
            _elementPageNumber.LostFocus += (a, b) => _elementPageNumber.SetBinding(TextBox.TextProperty, binding_number);
            //focusing text box
            _elementPageNumber.GotFocus += (a, b) => _elementPageNumber.SelectAll();
        }

        /// <summary>
        /// The combo is editable so the user can type a zoom. The converter turns typed text such
        /// as "150%" into 1.5.
        /// </summary>
        private void InitializeZoomPart()
        {
            _elementZoom.IsEditable = true;
            _elementZoom.ItemConverter = new ZoomTypeConverter();

            _elementZoom.SelectedItemChanged += (a, b) =>
                {
                    if (Viewer == null) return;

                    // The selected item is either a double zoom factor or a ViewMode entry,
                    // matching the list that UpdateZoomCombo builds. A numeric zoom first switches
                    // the viewer to Normal mode, then applies the factor.
                    object item = _elementZoom.SelectedItem;
                    if (item is double)
                    {
                        // normal zoom
                        Viewer.ViewMode = ViewMode.Normal;
                        Viewer.Zoom = (double)item;
                    }
                    else if (item is ViewMode)
                    {
                        Viewer.ViewMode = (ViewMode)item;
                    }
                };
            // The list is filled now in case Viewer was set before the template was applied. With
            // no viewer the call returns at once.
            UpdateZoomCombo();
        }

        /// <summary>
        /// Each text edit updates Viewer.FindText immediately. Enter moves to the next match.
        /// </summary>
        private void InitializeFindPart()
        {
            _elementFind.KeyDown += (s, e) =>
                {
                    if (Viewer == null) return;
                    if (e.Key == Key.Return)
                        Viewer.FindNext();
                };
            _elementFind.TextChanged += (s, e) =>
                {
                    if (Viewer == null) return;
                    Viewer.FindText = _elementFind.Text;
                };
            //focusing text box
            _elementFind.GotFocus += (a, b) => _elementFind.SelectAll();
        }

        /// <summary>
        /// A checked toggle selects its mode, and unchecking it returns the viewer to Normal. The
        /// same pattern is used by the OnePage and TwoPages toggles below.
        /// </summary>
        private void InitializeFitWidthPart()
        {
            _elementFitWidth.Click += (a, b) =>
                {
                    if (Viewer != null)
                        Viewer.ViewMode = _elementFitWidth.IsChecked == true ? ViewMode.FitWidth : ViewMode.Normal;
                };
        }

        private void InitializeOnePagePart()
        {
            _elementOnePage.Click += (a, b) =>
            {
                if (Viewer != null)
                    Viewer.ViewMode = _elementOnePage.IsChecked == true ? ViewMode.OnePage : ViewMode.Normal;
            };
        }

        private void InitializeTwoPagesPart()
        {
            _elementTwoPages.Click += (a, b) =>
            {
                if (Viewer != null)
                    Viewer.ViewMode = _elementTwoPages.IsChecked == true ? ViewMode.TwoPages : ViewMode.Normal;
            };
            // Disables the button at once when the viewer already has a single page.
            UpdateTwoPageButton();
        }

        #endregion Parts initialization

        #region Common helpers and stuff

        /// <summary>
        /// The toolbar shares the viewer's static list of preset zoom factors.
        /// </summary>
        double[] FixedZooms { get { return C1ReportViewer.FixedZooms; } }

        /// <summary>
        /// Rebuilds ItemsSource only when its layout no longer fits the viewer, then selects the
        /// matching item.
        /// </summary>
        void UpdateZoomCombo()
        {
            if (Viewer == null || _elementZoom == null) return;

            // update values in the list, if something changed, the page count included
            if (Viewer.IsFlowing && _elementZoom.Items.Contains(ViewMode.FitWidth))
            {
                // In flowing mode the page-fit modes are dropped and only the preset zooms remain.
                _elementZoom.ItemsSource = FixedZooms.Cast<object>();
            }
            else if (!Viewer.IsFlowing && (!_elementZoom.Items.Contains(ViewMode.FitWidth) || _elementZoom.Items.Contains(ViewMode.TwoPages) != Viewer.PageCount > 1))
            {
                var list = new List<object>();
                list.Add(ViewMode.FitWidth);
                list.Add(ViewMode.OnePage);
                if (Viewer.PageCount > 1)
                    list.Add(ViewMode.TwoPages);
                list.AddRange(FixedZooms.Cast<object>());
                _elementZoom.ItemsSource = list;
            }

            // A numeric zoom is selected in Normal or flowing mode. Otherwise the entry for the
            // active ViewMode is selected.
            if (Viewer.ViewMode == ViewMode.Normal || Viewer.IsFlowing)
                _elementZoom.SelectedItem = Viewer.Zoom;
            else
                _elementZoom.SelectedItem = Viewer.ViewMode;
        }

        /// <summary>
        /// An empty search gives empty text, and a search with no hits gives "0". Otherwise the
        /// resource format receives FindNumber and then FindCount as its two arguments, for example
        /// 1 and 15.
        /// </summary>
        void UpdateFindResults()
        {
            if (Viewer == null || String.IsNullOrEmpty(Viewer.FindText))
                FindResults = String.Empty;
            else if (Viewer.FindCount == 0)
                FindResults = "0";
            else
                FindResults = String.Format(C1_Silverlight_ReportViewer.FindResults, Viewer.FindNumber, Viewer.FindCount);
        }

        /// <summary>
        /// Each toggle is checked only when it matches the viewer's current mode, so at most one is
        /// checked at a time.
        /// </summary>
        private void UpdateViewToggles()
        {
            if (Viewer == null) return;
            if (_elementFitWidth != null)
                _elementFitWidth.IsChecked = Viewer.ViewMode == ViewMode.FitWidth;
            if (_elementOnePage != null)
                _elementOnePage.IsChecked = Viewer.ViewMode == ViewMode.OnePage;
            if (_elementTwoPages != null)
                _elementTwoPages.IsChecked = Viewer.ViewMode == ViewMode.TwoPages;
        }

        /// <summary>
        /// Two-page view needs at least two pages. With a PageCount of 0 or 1 the button is
        /// disabled.
        /// </summary>
        private void UpdateTwoPageButton()
        {
            if (_elementTwoPages != null && Viewer != null)
                _elementTwoPages.IsEnabled = Viewer.PageCount > 1;
        }
        #endregion Common helpers and stuff
        #region Public members

        /// <summary>
        /// Gets/sets an associated C1ReportViewer instance.
        /// </summary>
        public C1ReportViewer Viewer
        {
            get { return (C1ReportViewer)GetValue(ViewerProperty); }
            set { SetValue(ViewerProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Viewer" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewerProperty =
            DependencyProperty.Register(
                "Viewer",
                typeof(C1ReportViewer),
                typeof(C1ReportViewerToolbar),
                new PropertyMetadata(OnViewerPropertyChanged));

        /// <summary>
        /// The new value is read through the Viewer property inside OnViewerChanged, so only the
        /// old value is passed along.
        /// </summary>
        static void OnViewerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toolbar = d as C1ReportViewerToolbar;
            var oldViewer = (C1ReportViewer)e.OldValue;
            toolbar.OnViewerChanged(oldViewer);
        }

        /// <summary>
        /// Gets or sets the text, that display results for find text results ( for instance: 1 of 15 occurences).
        /// </summary>
        public string FindResults
        {
            get { return (string)GetValue(FindResultsProperty); }
            private set { SetValue(FindResultsProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="FindResults" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty FindResultsProperty =
            DependencyProperty.Register("FindResults", typeof(string), typeof(C1ReportViewerToolbar), null);

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ReportViewerToolbar"/> class.
        /// </summary>
        public C1ReportViewerToolbar()
        {
            // Set the default style key.
            DefaultStyleKey = typeof(C1ReportViewerToolbar);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. 
        /// In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Collects validation messages from all part lookups, so every problem is reported
            // together rather than stopping at the first one.
            string errorMessage = String.Empty;

            base.OnApplyTemplate();
            _isLoaded = true;

            _elementPageNumber = GetTemplateChild<TextBox>(
                PageNumberElementName, false, ref errorMessage);
            if (_elementPageNumber != null)
            {
                InitializePageNumberPart();
            }
            _elementZoom = GetTemplateChild<C1ComboBox>(
                ZoomElementName, false, ref errorMessage);
            if (_elementZoom != null)
            {
                InitializeZoomPart();
            }
            _elementFind = GetTemplateChild<TextBox>(
                FindElementName, false, ref errorMessage);
            if (_elementFind != null)
            {
                InitializeFindPart();
            }
            _elementFitWidth = GetTemplateChild<ToggleButton>(
                FitWidthElementName, false, ref errorMessage);
            if (_elementFitWidth != null)
            {
                InitializeFitWidthPart();
            }
            _elementOnePage = GetTemplateChild<ToggleButton>(
                OnePageElementName, false, ref errorMessage);
            if (_elementOnePage != null)
            {
                InitializeOnePagePart();
            }
            _elementTwoPages = GetTemplateChild<ToggleButton>(
                TwoPagesElementName, false, ref errorMessage);
            if (_elementTwoPages != null)
            {
                InitializeTwoPagesPart();
            }

            // A non-empty message marks the toolbar as not loaded. The message is thrown only at
            // run time, so a designer can still render a partial template.
            if (!String.IsNullOrEmpty(errorMessage))
            {
                _isLoaded = false;
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1ReportViewerToolbar.\nDetails: {0}",
                        errorMessage));
                }
            }
        }

        /// <summary>
        /// Gets the child of the templated parent associated with the specified
        /// name and validates that the child is of the specified type.
        /// </summary>
        /// <typeparam name="T">
        /// The type the child should be validated against.
        /// </typeparam>
        /// <param name="childName">
        /// The name of the child to retrieve.
        /// </param>
        /// <param name="required">
        /// A value indicating whether the specified template part is required.
        /// </param>
        /// <param name="errors">
        /// A reference to a error message that must be updated
        /// if validation is not successful.
        /// </param>
        /// <returns>
        /// Returns the specified child element if validation is successful; otherwise, null.
        /// </returns>
        private T GetTemplateChild<T>(string childName, bool required, 
            ref string errors) where T : class
        {
            // The child is fetched without a type check. ApplyTemplateHelper decides what to
            // append to errors, and the "as" cast returns null for a missing or mistyped part.
            var childAsDependencyObject = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part",
                childName, childAsDependencyObject, required, ref errors);
            return childAsDependencyObject as T;
        }
        /// <summary>
        /// Looks up a resource in the root element's Resources by key instead of in the visual
        /// tree, and checks it the same way as a template part.
        /// </summary>
        private static T GetTemplateChildResource<T>(
            FrameworkElement root, string resourceName,
            bool required, ref string errors) where T : class
        {
            object childAsObject = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource",
                resourceName, childAsObject, required, ref errors);
            return childAsObject as T;
        }
        /// <summary>
        /// A convenience overload of the lookup above that fixes the type to Storyboard.
        /// </summary>
        private static Storyboard GetTemplateChildResource(
            FrameworkElement root, string resourceName,
            bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root,
        resourceName, required, ref errors);
        }

        #endregion Public members
    }
    #region Helper items

    /// <summary>
    /// Converts zoom combo items to display values and typed text back to items. Each converted
    /// display value is remembered with its item so it can be turned back into the same object.
    /// </summary>
    class ZoomTypeConverter : TypeConverter
    {
        private Dictionary<object, object> _cache = new Dictionary<object, object>();

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null)
            {
                var c = new ZoomConverter();
                var newValue = c.Convert(value, destinationType, null, null);
                if (newValue != null)
                {
                    // The cache maps a converted value to its original item. This lets a ViewMode
                    // entry, which cannot be parsed as a percentage, round-trip when its text is
                    // selected or re-entered.
                    _cache[newValue] = value;
                    return newValue;
                }
            }
            // A null value, or one the ZoomConverter cannot convert, gives null.
            return null;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null)
            {
                // Trimming makes " 150% " look up and parse the same as "150%".
                var text = value.ToString().Trim();
                object item;
                if (_cache.TryGetValue(text, out item))
                    return item;

                // Only a single trailing percent sign is removed, so "150%" becomes "150".
                if (text.EndsWith("%"))
                    text = text.Substring(0, text.Length - 1);

                int zoom;
                // NumberStyles.None accepts digits only, with no sign, decimal point or
                // separators. "150" gives 150 / 100.0 = 1.5, while "1.5" or "-50" fails to parse.
                if (Int32.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out zoom))
                    return zoom / 100.0;
            }
            // Null or unparseable input falls back to a factor of 1.0, which is 100%.
            return 1.0;
        }
    }
    #endregion
}
