/*
 * Stand-in for the viewer control of the viewer assembly (C1.WPF.ReportViewer): it scrolls a
 * DocumentSource, zooms it, fits it to the view and finds text in it, with the members and change
 * events that C1ReportViewerToolbar calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace C1.WPF.ReportViewer
{
    public enum ViewMode { Normal, FitWidth, OnePage, TwoPages }

    public class C1ReportViewer : ContentControl
    {
        public static readonly double[] FixedZooms = { 0.25, 0.5, 0.75, 1, 1.25, 1.5, 2, 4 };

        private readonly ScrollViewer scroller = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
        private DocumentSource source;
        private ViewMode viewMode;
        private double zoom = 1;
        private int pageNumber = 1;
        private string findText = "";
        private int findCount;
        private int findNumber;

        public event EventHandler<PropertyChangedEventArgs<double>> ZoomChanged;
        public event EventHandler<PropertyChangedEventArgs<bool>> IsFlowingChanged;
        public event EventHandler<PropertyChangedEventArgs<ViewMode>> ViewModeChanged;
        public event EventHandler<PropertyChangedEventArgs<int>> FindCountChanged;
        public event EventHandler<PropertyChangedEventArgs<string>> FindTextChanged;
        public event EventHandler<PropertyChangedEventArgs<int>> FindNumberChanged;
        public event EventHandler<PropertyChangedEventArgs<int>> PageCountChanged;

        public C1ReportViewer()
        {
            Content = scroller;
            scroller.SizeChanged += (s, e) => ApplyViewMode();
        }

        /// <summary>
        /// The document shown; each page is shown in a ContentPresenter with a margin.
        /// </summary>
        internal DocumentSource DocumentSource
        {
            get { return source; }
            set
            {
                int oldCount = PageCount;
                source = value;
                scroller.Content = value;
                value.Zoom = zoom;
                value.PageTemplate = (DataTemplate)XamlReader.Parse(
                    "<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
                    "<Border Margin='8' Background='White'><ContentPresenter Content='{Binding Content}' /></Border></DataTemplate>");
                Raise(PageCountChanged, oldCount, PageCount);
                FindText = findText;
            }
        }

        public int PageCount { get { return source == null ? 0 : source.PageCount; } }
        /// <summary>
        /// Only GoToPage changes this value here, so scrolling leaves it unchanged, whereas the
        /// viewer's own page number follows the page scrolled into view.
        /// </summary>
        public int PageNumber { get { return pageNumber; } }
        public bool IsFlowing { get { return false; } }

        public double Zoom
        {
            get { return zoom; }
            set
            {
                double old = zoom;
                zoom = value;
                if (source != null)
                {
                    source.Zoom = value;
                }
                Raise(ZoomChanged, old, value);
            }
        }

        public ViewMode ViewMode
        {
            get { return viewMode; }
            set
            {
                ViewMode old = viewMode;
                viewMode = value;
                ApplyViewMode();
                Raise(ViewModeChanged, old, value);
            }
        }

        private void ApplyViewMode()
        {
            if (source == null || source.PageCount == 0 || viewMode == ViewMode.Normal)
            {
                return;
            }
            Size page = source.ActualPageSize;
            // TwoPages only halves the width used to pick the zoom; the pages still stand in one
            // column of the pages StackPanel, whereas the viewer's own TwoPages mode places them
            // side by side.
            double width = (scroller.ViewportWidth - 16) / (viewMode == ViewMode.TwoPages ? 2 : 1) / page.Width;
            double height = (scroller.ViewportHeight - 16) / page.Height;
            if (width > 0 && height > 0)
            {
                Zoom = viewMode == ViewMode.FitWidth ? width : Math.Min(width, height);
            }
        }

        public void GoToPage(int page)
        {
            if (source != null)
            {
                source.GoToPage(page);
                pageNumber = page;
            }
        }

        public string FindText
        {
            get { return findText; }
            set
            {
                string old = findText;
                findText = value ?? "";
                int oldCount = findCount;
                findCount = findText == "" || source == null ? 0 : CountMatches(source.Text, int.MaxValue);
                Raise(FindTextChanged, old, findText);
                Raise(FindCountChanged, oldCount, findCount);
                SetFindNumber(0);
            }
        }

        public int FindCount { get { return findCount; } }
        public int FindNumber { get { return findNumber; } }

        /// <summary>
        /// Selects the next match after the selection, starting again at the top after the last;
        /// FindNumber counts from 1.
        /// </summary>
        public void FindNext()
        {
            if (findCount == 0)
            {
                return;
            }
            string text = source.Text;
            int index = text.IndexOf(findText, source.SelectionStart + source.SelectionLength, StringComparison.CurrentCultureIgnoreCase);
            if (index < 0)
            {
                index = text.IndexOf(findText, StringComparison.CurrentCultureIgnoreCase);
            }
            source.Select(index, findText.Length);
            SetFindNumber(CountMatches(text, index + 1));
        }

        /// <summary>
        /// The matches of FindText that start before end, taken one after another without overlap.
        /// </summary>
        private int CountMatches(string text, int end)
        {
            int count = 0;
            for (int i = text.IndexOf(findText, StringComparison.CurrentCultureIgnoreCase); i >= 0 && i < end;
                i = text.IndexOf(findText, i + findText.Length, StringComparison.CurrentCultureIgnoreCase))
            {
                count++;
            }
            return count;
        }

        private void SetFindNumber(int value)
        {
            int old = findNumber;
            findNumber = value;
            Raise(FindNumberChanged, old, value);
        }

        private void Raise<T>(EventHandler<PropertyChangedEventArgs<T>> handler, T oldValue, T newValue)
        {
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs<T>(oldValue, newValue));
            }
        }
    }
}
