/*
 * Stand-in for the document base of the viewer assembly (C1.WPF.ReportViewer): it holds the
 * pages of a document in a panel, scaled by the zoom, and gives its subclass (PdfDocumentSource)
 * the page clipping, navigation and events that it calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace C1.WPF.ReportViewer
{
    /// <summary>
    /// The panel that the pages panel is placed in; a ScrollViewer around the document scrolls it.
    /// </summary>
    internal class ScrollPresenter : Grid
    {
        public void ScrollIntoView(Rect rect)
        {
            if (Children.Count > 0)
            {
                ((FrameworkElement)Children[0]).BringIntoView(rect);
            }
        }
    }

    public abstract class DocumentSource : ContentControl
    {
        private readonly ScrollPresenter scrollPresenter = new ScrollPresenter();
        private readonly StackPanel pagesPanel = new StackPanel();
        private DataTemplate pageTemplate;
        private double zoom = 1;

        public event EventHandler<RequestNavigateEventArgs> RequestNavigate;
        public event EventHandler<TextBlockAddedEventArgs> TextBlockAdded;

        internal DocumentSource()
        {
            SelectionBackground = new SolidColorBrush(Color.FromArgb(0x60, 0x33, 0x99, 0xFF));
        }

        public new FrameworkElement Content
        {
            get { return (FrameworkElement)base.Content; }
            set { base.Content = value; }
        }

        internal ScrollPresenter ScrollPresenter { get { return scrollPresenter; } }
        internal StackPanel PagesPanel { get { return pagesPanel; } }
        internal int PageCount { get; set; }
        internal Brush SelectionBackground { get; set; }

        internal double Zoom
        {
            get { return zoom; }
            set
            {
                zoom = value;
                pagesPanel.LayoutTransform = new ScaleTransform(value, value);
            }
        }

        /// <summary>
        /// Each page is made from this template, with a PageContext whose Content is the page.
        /// </summary>
        internal DataTemplate PageTemplate
        {
            get { return pageTemplate; }
            set
            {
                DataTemplate old = pageTemplate;
                pageTemplate = value;
                OnPageTemplateChanged(old);
            }
        }

        internal virtual void OnPageTemplateChanged(DataTemplate old) { }
        internal virtual void SuspendLayout() { }
        internal virtual void ContinueLayout() { }

        internal abstract string Text { get; }
        internal abstract int SelectionStart { get; }
        internal abstract int SelectionLength { get; }
        internal abstract void Select(int start, int length);
        internal abstract int ViewportStart { get; }
        internal abstract string FileExtension { get; }
        internal abstract void SaveDocument(Stream stream);
        internal abstract void PrintDocument(string documentName);
        internal abstract Size ActualPageSize { get; }
        internal abstract string GetSelectedText();
        internal abstract void ClipboardCopy();
        internal abstract IList<FrameworkElement> GetPages();

        /// <summary>
        /// Shows the page with the given one-based number at the top.
        /// </summary>
        internal void GoToPage(int pageNumber)
        {
            if (pageNumber >= 1 && pageNumber <= pagesPanel.Children.Count)
            {
                ((FrameworkElement)pagesPanel.Children[pageNumber - 1]).BringIntoView();
            }
        }

        /// <summary>
        /// The part of a page that lies in the scrolled view, in the page's own coordinates; empty
        /// when none of it does.
        /// </summary>
        internal Rect GetClip(int index)
        {
            FrameworkElement page = (FrameworkElement)pagesPanel.Children[index];
            Rect bounds = new Rect(page.RenderSize);
            DependencyObject parent = this;
            while (parent != null && !(parent is ScrollViewer))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            ScrollViewer viewer = parent as ScrollViewer;
            if (viewer == null || !viewer.IsAncestorOf(page))
            {
                return bounds;
            }
            GeneralTransform toViewer = page.TransformToAncestor(viewer);
            Rect visible = toViewer.TransformBounds(bounds);
            visible.Intersect(new Rect(0, 0, viewer.ViewportWidth, viewer.ViewportHeight));
            return visible.IsEmpty ? Rect.Empty : toViewer.Inverse.TransformBounds(visible);
        }

        internal void OnRequestNavigate(RequestNavigateEventArgs e)
        {
            if (RequestNavigate != null)
            {
                RequestNavigate(this, e);
            }
        }

        internal void OnTextBlockAdded(TextBlockAddedEventArgs e)
        {
            if (TextBlockAdded != null)
            {
                TextBlockAdded(this, e);
            }
        }
    }

    /// <summary>
    /// The pages of a PDF as elements, each loaded in full.
    /// </summary>
    internal class PdfPagesList : List<FrameworkElement>
    {
        public PdfPagesList(PdfParser parser)
        {
            foreach (PdfPage page in parser.Pages)
            {
                PdfPageElement element = new PdfPageElement(page);
                element.LoadHeader();
                element.ContinueLoadingCommands(TimeSpan.Zero);
                element.LoadAnnotations();
                Add(element);
            }
        }
    }

    /// <summary>
    /// Prints the pages of a PDF like this assembly's HtmlPaginator, each scaled onto the printer's page.
    /// </summary>
    internal class PdfPaginator : HtmlPaginator
    {
        private readonly PdfPagesList pages;

        public PdfPaginator(PdfParser parser) : this(new PdfPagesList(parser))
        {
        }

        private PdfPaginator(PdfPagesList pages) : base(pages, default(Size))
        {
            this.pages = pages;
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            return new DocumentPage(new PrintPageVisual(pages[pageNumber], PageSize));
        }
    }
}
