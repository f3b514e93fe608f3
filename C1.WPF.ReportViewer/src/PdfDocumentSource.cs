/*
 * Shows a parsed PDF as a scrollable stack of page views and supports text selection, copying,
 * saving and printing. The constructor parses the stream, wraps each page in a fixed-size
 * PdfPageElementWrapper, and on every layout update pushes each page's visible clip into its
 * wrapper. A wrapper that turns visible attaches its PdfPageElement and queues itself in the
 * shared PdfPageLoader, which loads pages in short time slices on the UI dispatcher. Selection is
 * a start and length over the concatenated PageText of all pages, and the helpers convert between
 * that global index, a page, and the TextBlocks in each page's TextBlockIndex, measuring those
 * blocks to hit-test points and size highlight rectangles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Size = System.Windows.Size;
using Clipboard = System.Windows.Clipboard;
using TextBlock = System.Windows.Controls.TextBlock;

namespace C1.WPF.ReportViewer
{
    internal class PdfDocumentSource : DocumentSource
    {
        /// <summary>
        /// Time budget for one Load callback, also handed to ContinueLoadingCommands as its own
        /// budget. The budget is checked only between steps, so a callback can overrun it when a
        /// step starts late.
        /// </summary>
        private const int MAX_MILLISECONDS_TO_RUN = 40;

        /// <summary>
        /// Cooperative loader shared by all wrappers: it keeps pages waiting to load and works on
        /// one visible page per dispatcher callback, reposting itself while work remains.
        /// </summary>
        private class PdfPageLoader
        {
            /// <summary>
            /// A page moves through these states in order; Commands may take several slices before
            /// it completes.
            /// </summary>
            private enum PdfPageLoadingState { Header, Commands, Annotations, Done };

            /// <summary>
            /// Pairs a wrapper with its progress, so loading resumes at the right step across
            /// callbacks.
            /// </summary>
            private class ItemToLoad
            {
                public PdfPageElementWrapper PageWrapper { get; set; }
                public PdfPageLoadingState State { get; set; }
            }

            /// <summary>
            /// Order is priority: Load takes the first entry whose page is visible, and Add and
            /// MakeFirst insert at index 0.
            /// </summary>
            private List<ItemToLoad> _pending = new List<ItemToLoad>();
            /// <summary>
            /// Taken from the first wrapper added, because the loader exists before any wrapper;
            /// every later Load is posted to this dispatcher.
            /// </summary>
            private System.Windows.Threading.Dispatcher _uiDispatcher;

            /// <summary>
            /// Read for its Zoom when a finished page updates its bitmap cache, so it must be set
            /// before any page completes.
            /// </summary>
            public PdfDocumentSource Source
            {
                get;
                set;
            }

            /// <summary>
            /// Set by SuspendLayout and cleared by ContinueLayout; it also stops the LayoutUpdated
            /// and link handlers.
            /// </summary>
            public bool IsSuspended
            {
                get;
                set;
            }

            public void Add(PdfPageElementWrapper pageWrapper)
            {
                if (_uiDispatcher == null)
                {
                    _uiDispatcher = pageWrapper.Dispatcher;
                }

                // New pages go to the front so the most recently shown page loads first; a page
                // already pending keeps its place and state, and a loaded page is not loaded
                // again. Each Add also posts its own Load, so several Load callbacks may be queued
                // at once.
                if (!pageWrapper.IsFullyLoaded && !_pending.Any(i => i.PageWrapper == pageWrapper))
                    _pending.Insert(0, new ItemToLoad() { State = PdfPageLoadingState.Header, PageWrapper = pageWrapper });
                PlatformIndependent.BeginInvoke(_uiDispatcher, new System.Action(() => Load()));
            }

            /// <summary>
            /// Picks the first pending page with a non-empty LayoutClip, meaning it is visible.
            /// Hidden pending pages are skipped but stay queued. When no pending page is visible,
            /// nothing is reposted, so loading waits for the next Add or ContinueLayout.
            /// </summary>
            public void Load()
            {
                // While suspended the posted callback just ends without rescheduling; loading
                // picks up again on a later Add or on the Load that ContinueLayout posts.
                if (IsSuspended)
                    return;

                ItemToLoad item = _pending.Where(i => !i.PageWrapper.LayoutClip.IsEmpty).FirstOrDefault();
                if (item != null)
                {
                    DateTime start = DateTime.Now;
                    // Only this one item is advanced in a callback; the next page waits for the
                    // reposted Load.
                    while ((DateTime.Now - start).TotalMilliseconds < MAX_MILLISECONDS_TO_RUN)
                    {
                        switch (item.State)
                        {
                            case PdfPageLoadingState.Header:
                                item.PageWrapper.PageElement.LoadHeader();
                                item.State = PdfPageLoadingState.Commands;
                                break;
                            case PdfPageLoadingState.Commands:
                                // A true result means all commands are loaded and moves the page
                                // on; false leaves it in Commands for the next pass or callback.
                                if (item.PageWrapper.PageElement.ContinueLoadingCommands(TimeSpan.FromMilliseconds(MAX_MILLISECONDS_TO_RUN)))
                                    item.State = PdfPageLoadingState.Annotations;
                                break;
                            case PdfPageLoadingState.Annotations:
                                item.PageWrapper.PageElement.LoadAnnotations();
                                item.State = PdfPageLoadingState.Done;
                                // Removed from the queue before it is flagged loaded; the local
                                // item still holds the wrapper.
                                _pending.Remove(item);

                                // Cache that page
                                item.PageWrapper.UpdateBitmapCache(Source.Zoom);
                                // From now on Add and MakeFirst ignore this page, and
                                // ContinueLayout keeps its bitmap cache instead of removing it.
                                item.PageWrapper.IsFullyLoaded = true;
                                break;
                        }
                    }
                    // Reposting between slices lets other dispatcher work run; a queue that holds
                    // only hidden pages ends the chain on the next callback.
                    if (_pending.Count > 0)
                        PlatformIndependent.BeginInvoke(_uiDispatcher, new System.Action(() => Load()));
                }
            }

            // After visible page was loaded, mark next visible page as next
            internal void MakeFirst(PdfPageElementWrapper wrapper)
            {
                // Called on every arrange of a visible wrapper, so the wrapper arranged last in a
                // layout pass ends up first in the queue; loaded pages are never requeued.
                if (wrapper.IsFullyLoaded)
                    return;

                var item = _pending.Where(i => i.PageWrapper == wrapper).FirstOrDefault();
                if (item != null)
                {
                    _pending.Remove(item);
                    _pending.Insert(0, item);
                }
            }
        }

        /// <summary>
        /// ContentPresenter that holds a page's PdfPageElement only while the page is visible. It
        /// gets its size up front, so the panel can lay out and scroll the whole document before
        /// any page content exists.
        /// </summary>
        private class PdfPageElementWrapper : ContentPresenter
        {
            /// <summary>
            /// Rect.Empty marks the page as hidden; the LayoutUpdated handler sets this from
            /// GetClip.
            /// </summary>
            private Rect _clip = Rect.Empty;
            /// <summary>
            /// Marks a PageElement attached during the current arrange, so it is not arranged
            /// explicitly in the same pass.
            /// </summary>
            private bool _addedInThisLayoutPass = false;

            private double _zoom;

            /// <summary>
            /// Setting a non-empty clip on a wrapper with no content invalidates its arrange, and
            /// ArrangeOverride then attaches the page element and queues it for loading.
            /// </summary>
            public Rect LayoutClip
            {
                get { return _clip; }
                set
                {
                    if (_clip != value)
                    {
                        _clip = value;
                        if ((Content == null) & (_clip != Rect.Empty))
                            this.InvalidateArrange();
                    }
                }
            }

            public PdfPage Page { get; set; }
            public PdfPageElement PageElement { get; set; }
            public bool RemoveFromVisualTree { get; set; }
            public bool IsFullyLoaded { get; set; }
            public PdfPageLoader Loader { get; set; }

            /// <summary>
            /// A hidden page drops its content when RemoveFromVisualTree is set. A visible page
            /// attaches and queues its PageElement the first time, and each arrange moves it to the
            /// front of the loader queue.
            /// </summary>
            protected override Size ArrangeOverride(Size finalSize)
            {
                _addedInThisLayoutPass = false;

                if (LayoutClip.IsEmpty)
                {
                    // Save memory
                    if (RemoveFromVisualTree)
                    {
                        if (Content != null)
                            Content = null;
                    }
                }
                else
                {
                    // Attaching happens only once per visibility period, so Loader.Add runs when a
                    // page becomes visible again after being dropped.
                    if (Content == null)
                        if (PageElement != null)
                        {
                            _addedInThisLayoutPass = true;
                            Content = PageElement;
                            Loader.Add(this);
                        }

                    Loader.MakeFirst(this);
                }

                if (Content != null)
                {
                    // An element attached in this pass is skipped here and is arranged at the full
                    // final size on later passes.
                    if (!_addedInThisLayoutPass)
                        PageElement.Arrange(new Rect(new Point(0, 0), finalSize));
                }

                return finalSize;
            }

            internal void UpdateBitmapCache(double newZoom)
            {
            }

            internal void RemoveBitmapCache()
            {
            }
        }

        /// <summary>
        /// Holds the parsed pages and the original bytes in DocumentStream that SaveDocument writes
        /// back.
        /// </summary>
        internal PdfParser _pdfParser = new PdfParser();
        /// <summary>
        /// One wrapper per parsed page, in the same order as _pdfParser.Pages, so an index i refers
        /// to both lists.
        /// </summary>
        private List<PdfPageElementWrapper> _pagesWrappers;
        /// <summary>
        /// Lazily built concatenation of all page text; null means it has not been built yet.
        /// </summary>
        private string _text;
        private PdfPageLoader _loader;

        public PdfDocumentSource(Stream stream)
        {
            _loader = new PdfPageLoader() { IsSuspended = false, Source = this };
            _pagesWrappers = new List<PdfPageElementWrapper>();
            _text = null;

            _pdfParser.Parse(stream);
            PageCount = _pdfParser.Pages.Count;


            foreach (var page in _pdfParser.Pages)
            {
                // Both the wrapper size and ActualPageSize scale the page rectangle by
                // PlatformIndependent.DPI.
                var rect = page.PageRectangle;
                // page size
                Size pageSize = new Size(rect.Width * PlatformIndependent.DPI,
                    rect.Height * PlatformIndependent.DPI);

                // RemoveFromVisualTree is true for every page, so each page drops its element when
                // it scrolls out of view.
                _pagesWrappers.Add(new PdfPageElementWrapper()
                {
                    Page = page,
                    PageElement = new PdfPageElement(page),
                    Width = pageSize.Width,
                    Height = pageSize.Height,
                    Loader = _loader,
                    IsFullyLoaded = false,
                    RemoveFromVisualTree = true
                });
            }
            ((Panel)ScrollPresenter).Children.Add(PagesPanel);

            this.Content = ScrollPresenter;

            // After each layout pass, refreshes every page's LayoutClip; setting the clip triggers
            // the attach and load path of newly visible pages. While suspended, clips stay frozen.
            ScrollPresenter.LayoutUpdated += (s, e) =>
            {
                if (_loader.IsSuspended)
                    return;

                // PagesPanel is empty until a page template fills it, and clips are meaningless
                // while it is not in the visual tree.
                if (PagesPanel.Children.Count == 0 || !PlatformIndependent.IsInVisualTree(PagesPanel))
                    return;
                for (int i = 0; i < _pagesWrappers.Count; i++)
                {
                    _pagesWrappers[i].LayoutClip = GetClip(i);
                }
            };

            // Add selection handlers
            var helper = new C1MouseHelper(Content);
            // Left button down places a caret, or extends the selection while Shift is held;
            // dragging and double-clicking are handled by the mouse helper.
            Content.MouseLeftButtonDown += OnMouseLeftButtonDown;
            helper.MouseDragMove += OnMouseDragMove;
            helper.MouseDoubleClick += OnMouseDoubleClick;
            // A URI link is raised as RequestNavigate, and a page link jumps to that page. The
            // empty catch ignores any exception, such as a UriFormatException thrown by new Uri
            // for a malformed string.
            _pdfParser.NavigateLink += (s, e) =>
            {
                try
                {
                    if (_loader.IsSuspended)
                        return;
                    if (!string.IsNullOrEmpty(e.Uri))
                    {
                        OnRequestNavigate(new RequestNavigateEventArgs(string.Empty, new Uri(e.Uri)));
                    }
                    else if (e.PageIndex > -1)
                    {
                        // PageIndex is zero-based and is passed as PageIndex + 1, so index 0
                        // becomes GoToPage(1); the call is posted to run after the current event.
                        Dispatcher.BeginInvoke(new System.Action(() => { GoToPage(e.PageIndex + 1); }));
                    }
                }
                catch { }
            };
            // Forwards each text block the parser reports to OnTextBlockAdded.
            _pdfParser.TextBlockAdded += (s, e) => OnTextBlockAdded(e);
        }

        /// <summary>
        /// Stops the loader and the clip updates, then refreshes the bitmap cache of every page
        /// that is currently visible at the present Zoom.
        /// </summary>
        internal override void SuspendLayout()
        {
            base.SuspendLayout();
            _loader.IsSuspended = true;
            foreach (var wrapper in _pagesWrappers)
            {
                // Cache visible pages
                if (!wrapper.LayoutClip.IsEmpty)
                    wrapper.UpdateBitmapCache(Zoom);
            }
        }

        internal override void ContinueLayout()
        {
            base.ContinueLayout();
            _loader.IsSuspended = false;
            // Visible pages still loading when layout was suspended go on loading.
            PlatformIndependent.BeginInvoke(Dispatcher, new System.Action(() => _loader.Load()));
            // Fully loaded pages refresh their cache at the current Zoom, and pages still loading
            // drop it.
            foreach (var wrapper in _pagesWrappers)
            {
                // Cache visible pages
                if (wrapper.IsFullyLoaded)
                    wrapper.UpdateBitmapCache(Zoom);
                else
                    wrapper.RemoveBitmapCache();
            }
        }

        /// <summary>
        /// Rebuilds PagesPanel with one template instance per page, each bound through a
        /// PageContext whose Content is that page's wrapper.
        /// </summary>
        internal override void OnPageTemplateChanged(DataTemplate old)
        {
            PageCount = _pdfParser.Pages.Count;

            PagesPanel.Children.Clear();
            // A null template leaves the panel empty, which also makes the LayoutUpdated handler
            // return early.
            if (PageTemplate == null)
                return;
            for (int i = 0; i < _pdfParser.Pages.Count; i ++)
            {
                FrameworkElement page = (FrameworkElement)PageTemplate.LoadContent();
                page.DataContext = new PageContext() { Source = this, Content = _pagesWrappers[i] };
                PagesPanel.Children.Add(page);
            }
        }

        /// <summary>
        /// Page texts are joined with no separator, and every global selection index in this class
        /// is an offset into this string.
        /// </summary>
        internal override string Text
        {
            get
            {
                if (_text == null)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (PdfPage page in _pdfParser.Pages)
                        sb.Append(page.PageText);
                    _text = sb.ToString();
                }
                return _text;
            }
        }

        int _selectionStart;
        internal override int SelectionStart
        {
            get { return _selectionStart; }
        }

        int _selectionLength;
        internal override int SelectionLength
        {
            get { return _selectionLength; }
        }

        /// <summary>
        /// Does nothing when the range is unchanged, so there is no repaint or scroll. Otherwise it
        /// repaints the highlights and scrolls the start into view.
        /// </summary>
        internal override void Select(int start, int length)
        {
            if (start != _selectionStart || length != _selectionLength)
            {
                _selectionStart = start;
                _selectionLength = length;
                UpdateSelection();
                ScrollIntoView(start);
            }
        }

        /// <summary>
        /// Walks the pages and adds up their text lengths. The first page with attached content
        /// returns the index of its first TextBlock, in TextBlockIndex order, whose top is at or
        /// below the top of the ScrollPresenter; if there is none, it returns the end of that page.
        /// With lengths 100 and 80 and a matching block at offset 30 on page two, the result is
        /// 130. With no content attached the result is 0.
        /// </summary>
        internal override int ViewportStart
        {
            get
            {
                int index = 0;
                foreach (PdfPageElementWrapper wrapper in _pagesWrappers)
                {
                    if (wrapper.Content != null)
                    {
                        foreach (KeyValuePair<TextBlock, int> pair in wrapper.PageElement.TextBlockIndex)
                        {
                            if (pair.Key.TransformToVisual(ScrollPresenter).Transform(new Point()).Y >= 0)
                                return index + pair.Value;
                        }
                        return index + wrapper.Page.PageText.Length;
                    }
                    index += wrapper.Page.PageText.Length;
                }
                return 0;
            }
        }

        internal override string FileExtension { get { return "pdf"; } }

        /// <summary>
        /// Position is reset so the copy starts from the first byte however the stream was read
        /// before.
        /// </summary>
        internal override void SaveDocument(System.IO.Stream stream)
        {
            MemoryStream ms = _pdfParser.DocumentStream;
            ms.Position = 0;
            Util.CopyTo(ms, stream);
        }

        /// <summary>
        /// Nothing is printed unless the dialog returns true; the paginator is sized to the
        /// printer's printable area.
        /// </summary>
        internal override void PrintDocument(string documentName)
        {
            var printDialog = new System.Windows.Controls.PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                var paginator = new PdfPaginator(_pdfParser);
                paginator.PageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
                printDialog.PrintDocument(paginator, documentName); 
            }
        }

        /// <summary>
        /// Uses the first page only, scaled like the wrappers; other pages may have different
        /// sizes.
        /// </summary>
        internal override Size ActualPageSize
        {
            get
            {
                var rect = _pdfParser.Pages[0].PageRectangle;
                return new Size(rect.Width * PlatformIndependent.DPI,
                    rect.Height * PlatformIndependent.DPI);
            }
        }

        /// <summary>
        /// Converts the global selection into page-local ranges. With page lengths 100 and 80,
        /// start 90 and length 30: page 0 paints from 90, and length becomes 30 - (100 - 90) = 20.
        /// startIndex becomes max(90 - 100, 0) = 0, page 1 paints 0..20, and length then drops
        /// below zero, which ends the loop.
        /// </summary>
        private void UpdateSelection()
        {
            ClearHighlights();
            var startIndex = SelectionStart;
            var length = SelectionLength;
            // The length passed on may run past the page end; PaintHighlights only paints blocks
            // that intersect the range.
            for (int index = 0; index < _pdfParser.Pages.Count && length > 0; index++)
            {
                var pageLength = _pdfParser.Pages[index].PageText.Length;
                if (startIndex < pageLength)
                {
                    PdfPageElement pageElement = _pagesWrappers[index].PageElement;
                    PaintHighlights(pageElement, startIndex, length);
                    length -= pageLength - startIndex;
                }
                startIndex = Math.Max(startIndex - pageLength, 0);
            }
        }

        /// <summary>
        /// 1 when the selection start is the fixed end and the moving end is on the right; -1 or
        /// the initial 0 make the selection end the fixed end.
        /// </summary>
        int _selectionExtend;
        // currently always scrolls into view
        void MoveSelection(int tail, bool extend)
        {
            // Without extend the selection collapses to a caret at tail. With extend the fixed
            // head stays put: from start 10, length 5 and extend 1, head is 10, so tail 20 selects
            // (10,10), and then tail 4 selects (4,6) with extend -1, whose head 4 + 6 is still 10.
            if (!extend)
            {
                Select(tail, 0);
            }
            else
            {
                int head = _selectionExtend == 1 ? _selectionStart : _selectionStart + _selectionLength;
                if (tail > head)
                {
                    Select(head, tail - head);
                    _selectionExtend = 1;
                }
                else
                {
                    Select(tail, head - tail);
                    _selectionExtend = -1;
                }
            }
            // Select scrolls to the selection start, and this second scroll keeps the moving end
            // in view.
            ScrollIntoView(tail);
        }

        /// <summary>
        /// Subtracts page lengths until the index falls inside a page, then scrolls to the first
        /// block whose range contains it. An index at or past the end of all the text scrolls
        /// nowhere.
        /// </summary>
        private void ScrollIntoView(int index)
        {
            foreach (PdfPageElementWrapper wrapper in _pagesWrappers)
            {
                // Converts the global index to a page and then to the text block that holds it.
                if (index < wrapper.Page.PageText.Length)
                {
                    foreach (KeyValuePair<TextBlock, int> pair in wrapper.PageElement.TextBlockIndex)
                    {
                        // The end bound is inclusive, so a caret just after a block's last
                        // character still matches that block.
                        if (pair.Value <= index && index <= pair.Value + pair.Key.Text.Length)
                        {
                            ScrollIntoView(wrapper, pair.Key);
                            break;
                        }
                    }
                    break;
                }
                index -= wrapper.Page.PageText.Length;
            }
        }

        /// <summary>
        /// Builds the block's on-screen rectangle. Its origin and its measured far corner are
        /// pushed through the block's RenderTransform, the page element's RenderTransform and the
        /// wrapper-to-PagesPanel transform, and ScrollPresenter then scrolls that rectangle into
        /// view.
        /// </summary>
        private void ScrollIntoView(PdfPageElementWrapper pageWrapper, TextBlock textBlock)
        {
            var endPoint = new Point();
            var startPoint = default(Point);
            startPoint = textBlock.RenderTransform.Transform(startPoint);
            startPoint = pageWrapper.PageElement.RenderTransform.Transform(startPoint);

            var size = GetSize(textBlock);
            endPoint = new Point(size.Width, size.Height);
            endPoint = textBlock.RenderTransform.Transform(endPoint);
            endPoint = pageWrapper.PageElement.RenderTransform.Transform(endPoint);

            var rect = Extensions.C1TransformToVisual(pageWrapper, PagesPanel).TransformBounds(new Rect(startPoint, endPoint));
            ScrollPresenter.ScrollIntoView(rect);
        }

        /// <summary>
        /// Uses the same page walk as UpdateSelection and joins the text of each touched page with
        /// CRLF.
        /// </summary>
        internal override string GetSelectedText()
        {
            StringBuilder sb = new StringBuilder();
            var startIndex = SelectionStart;
            var length = SelectionLength;
            for (int index = 0; index < _pdfParser.Pages.Count && length > 0; index++)
            {
                var pageLength = _pdfParser.Pages[index].PageText.Length;
                if (startIndex < pageLength)
                {
                    if (sb.Length > 0)
                    {
                        // new page
                        sb.Append("\r\n");
                    }
                    PdfPageElement pageElement = _pagesWrappers[index].PageElement;
                    sb.Append(GetText(pageElement, startIndex, length));
                    length -= pageLength - startIndex;
                }
                startIndex = Math.Max(startIndex - pageLength, 0);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A SecurityException from Clipboard.SetText is ignored, so in that case the copy does
        /// nothing.
        /// </summary>
        internal override void ClipboardCopy()
        {
            try
            {
                Clipboard.SetText(GetSelectedText());
            }
            catch (System.Security.SecurityException) { }
        }

        /// <summary>
        /// Builds a new list over the parser's pages on each call.
        /// </summary>
        internal override System.Collections.Generic.IList<FrameworkElement> GetPages()
        {
            return new PdfPagesList(_pdfParser);
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(ScrollPresenter);
            MoveSelection(GetIndexFromPoint(point), KeyboardUtil.Shift);
        }

        /// <summary>
        /// A drag always extends from the fixed end to the point under the mouse.
        /// </summary>
        private void OnMouseDragMove(object sender, MouseDragEventArgs e)
        {
            var point = e.MouseEventArgs.GetPosition(ScrollPresenter);
            MoveSelection(GetIndexFromPoint(point), true);
        }

        /// <summary>
        /// Selects the word under the point. In a single block reading "hello world", a click at
        /// index 7 reads forward "orld" and stops at its end (endIndex 11), then reads backward in
        /// "hello w" and stops at the space (startIndex 6), so it selects (6,5), which is "world".
        /// The forward scan reads at most 100 characters.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var point = e.GetPosition(ScrollPresenter);
            PdfPageElementWrapper pageWrapper = GetPageFromPoint(point);
            point = Extensions.C1TransformToVisual(ScrollPresenter, pageWrapper).Transform(point);

            int indexInPage = GetIndexInPage(pageWrapper.PageElement, point);
            string s = GetText(pageWrapper.PageElement, indexInPage, 100);
            int endIndex;
            for (int i = 0; ; i++)
            {
                endIndex = indexInPage + i;
                if (i == s.Length || (char.IsWhiteSpace(s[i])))
                    break;
            }
            s = GetText(pageWrapper.PageElement, 0, indexInPage);
            int startIndex;
            for (int i = 0; ; i++)
            {
                startIndex = indexInPage - i;
                if (i == s.Length || char.IsWhiteSpace(s[s.Length - 1 - i]))
                    break;
            }

            int beginIndex = startIndex;
            // Converts the page-local start to a global index by adding the text lengths of all
            // earlier pages.
            for (int i = 0; i < _pagesWrappers.Count && _pagesWrappers[i] != pageWrapper; i++)
            {
                beginIndex += _pagesWrappers[i].Page.PageText.Length;
            }

            Select(beginIndex, endIndex - startIndex);
        }

        /// <summary>
        /// Collects the selected part of each intersecting block in TextBlockIndex order. It
        /// inserts a space or CRLF between blocks based on gaps in their indices and on their
        /// vertical positions.
        /// </summary>
        private string GetText(PdfPageElement pageElement, int selectionStart, int selectionLength)
        {
            StringBuilder sb = new StringBuilder();
            // blockEnd -1 and whiteSpaceSkipped true mean no block has been taken yet, so the
            // first block gets no leading separator.
            double blockBottom = 0, blockTop = 0;
            int blockEnd = -1;
            bool whiteSpaceSkipped = true;

            foreach (KeyValuePair<TextBlock, int> pair in pageElement.TextBlockIndex)
            {
                // We should take the block if it intersects with the selection.
                var textBlock = pair.Key;
                var blockStart = pair.Value;
                var text = textBlock.Text;
                // Overlap test for half-open ranges; with a block at 10 of length 5 and a
                // selection at 12 of length 10, the block is taken.
                if (blockStart < selectionStart + selectionLength && selectionStart < blockStart + text.Length)
                {
                    // In that example the substring runs from max(12 - 10, 0) = 2 to min(22 - 10,
                    // 5) = 5.
                    int blockSubstringStart = Math.Max(selectionStart - blockStart, 0);
                    int blockSubstringEnd = Math.Min(selectionStart + selectionLength - blockStart, text.Length);
                    // We use the top of the block to determine line breaking.

                    double blockTop2 = textBlock.RenderTransform.Transform(new Point()).Y; ;

                    // Also we want a small offset from end of one block to the other when comparing tops.
                    double rowBreakOffset = 0.25;

                    var lineBreak = blockTop2 <= blockBottom * (1 - rowBreakOffset) + blockTop * rowBreakOffset;
                    if (blockEnd >= 0 && blockEnd < blockStart)
                    {
                        // blocks that do not immediately follow need a whitespace delimiter even if they
                        // are not broken into several lines.
                        sb.Append(lineBreak
                            ? "\r\n"
                            : " ");
                    }
                    else if (!whiteSpaceSkipped && !string.IsNullOrEmpty(text))
                    {
                        // Adjacent blocks that have been formatted to a new line need a line break.
                        // Do not append whitespace if preceding block ended on whitespace
                        if (lineBreak)
                            sb.Append("\r\n");
                    }
                    sb.Append(text.Substring(blockSubstringStart, blockSubstringEnd - blockSubstringStart));
                    // Records the previous block's bottom, top, end index and trailing space,
                    // which decide the separator before the next block.
                    blockBottom = textBlock.RenderTransform.Transform(new Point(0, textBlock.ActualHeight)).Y;
                    blockTop = blockTop2;
                    blockEnd = blockStart + text.Length;
                    if (text.Length > 0)
                        whiteSpaceSkipped = (text[text.Length - 1] == ' ');
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Highlight rectangles added to page elements for the current selection, kept so
        /// ClearHighlights can remove them.
        /// </summary>
        private readonly List<FrameworkElement> _selectionHighlights = new List<FrameworkElement>();

        /// <summary>
        /// Removes each rectangle from its parent panel when it still has one, then forgets them
        /// all.
        /// </summary>
        private void ClearHighlights()
        {
            foreach (FrameworkElement element in _selectionHighlights)
            {
                Panel panel = element.Parent as Panel;
                if (panel != null)
                {
                    panel.Children.Remove(element);
                }
            }
            _selectionHighlights.Clear();
        }

        /// <summary>
        /// For each intersecting block, it measures the unselected prefix and suffix by setting
        /// Text to them in turn. It then restores Text and paints the full width minus both parts.
        /// Selecting "ell" in "Hello" clips the width of "H" on the left and of "o" on the right.
        /// </summary>
        private void PaintHighlights(PdfPageElement pageElement, int selectionStart, int selectionLength)
        {
            Rect lastSize = Rect.Empty;
            foreach (var entry in pageElement.TextBlockIndex)
            {
                var textBlock = entry.Key;
                var blockStart = entry.Value;
                var text = textBlock.Text;
                if (blockStart < selectionStart + selectionLength && selectionStart < blockStart + text.Length)
                {
                    int blockSubsSrtart = Math.Max(selectionStart - blockStart, 0);
                    int blockSubsEnd = Math.Min(selectionStart + selectionLength - blockStart, text.Length);
                    double leftClip = 0;
                    double rightClip = 0;
                    // Measuring swaps the Text of the displayed TextBlock, so every path must
                    // restore the original text.
                    if (blockSubsSrtart > 0)
                    {
                        textBlock.Text = text.Substring(0, blockSubsSrtart);
                        var size = GetSize(textBlock);
                        leftClip = size.Width; // for measure the text position is irrelevant
                    }
                    if (blockSubsEnd < text.Length)
                    {
                        textBlock.Text = text.Substring(blockSubsEnd, text.Length - blockSubsEnd);
                        rightClip = GetSize(textBlock).Width; // for arrange the text position is irrelevant
                    }
                    textBlock.Text = text;
                    var textBlockSize = GetSize(textBlock);
                    // The zero floor keeps the width from going negative when the separately
                    // measured parts are wider than the whole block.
                    lastSize = PaintHighlight(pageElement, textBlock.RenderTransform, lastSize, new Rect(leftClip, 0, Math.Max(textBlockSize.Width - leftClip - rightClip, 0), textBlockSize.Height));
                }
            }
        }

        /// <summary>
        /// Adds one highlight rectangle to the page element and returns its page-space rectangle,
        /// which the next call uses for joining.
        /// </summary>
        private Rect PaintHighlight(PdfPageElement pageElement, Transform transform, Rect previousRect, Rect rect)
        {
            var matrixTransform = transform as MatrixTransform;
            if (matrixTransform != null && IsScaleTranslate(matrixTransform.Matrix))
            {
                // flooring the coordinates is not required for correctness but for visual outcome, and only for combining
                Rect transformedRect = transform.TransformBounds(rect);
                // Rect.Empty has a Right of negative infinity, so the first rectangle never snaps.
                // With a previous Right of 120, a left edge at 120.7 or 119.3 floors to 120 or 119
                // and snaps to 120, so adjacent highlights meet without a gap.
                var left = Math.Floor(transformedRect.Left);
                if (Math.Abs(left - previousRect.Right) <= 1)
                {
                    left = previousRect.Right;
                }
                transformedRect = new Rect(new Point(Math.Floor(left), Math.Floor(transformedRect.Top)),
                    new Point(Math.Floor(transformedRect.Right), Math.Floor(transformedRect.Bottom)));
                Rectangle result = new Rectangle
                {
                    Fill = SelectionBackground,
                    RenderTransform = new TranslateTransform { X = transformedRect.X, Y = transformedRect.Y },
                    Width = transformedRect.Width,
                    Height = transformedRect.Height
                };
                pageElement.Children.Add(result);
                _selectionHighlights.Add(result);
                return transformedRect;
            }
            {
                // For rotated or skewed blocks, the rectangle is placed in block space by an
                // offset followed by the block's own transform. Returning Rect.Empty stops the
                // next rectangle from snapping to it.
                TranslateTransform offset = new TranslateTransform { X = rect.X, Y = rect.Y };
                {
                    var result = new Rectangle
                    {
                        Fill = SelectionBackground,
                        RenderTransform = new TransformGroup
                        {
                            Children = { offset, transform }
                        },
                        Width = rect.Width,
                        Height = rect.Height
                    };
                    pageElement.Children.Add(result);
                    _selectionHighlights.Add(result);
                }
                return Rect.Empty;
            }
        }

        /// <summary>
        /// Zero off-diagonal terms mean the transform keeps axes aligned, so TransformBounds gives
        /// the exact rectangle.
        /// </summary>
        private static bool IsScaleTranslate(Matrix matrix)
        {
            return matrix.M12 == 0 && matrix.M21 == 0;
        }

        /// <summary>
        /// Returns the index of the nearest page's start plus the in-page index under the point, or
        /// 0 when there are no pages.
        /// </summary>
        private int GetIndexFromPoint(Point point)
        {
            PdfPageElementWrapper pageWrapper = GetPageFromPoint(point);
            if (pageWrapper != null)
            {
                int startIndex = 0;
                for (int i = 0; i < _pagesWrappers.Count && _pagesWrappers[i] != pageWrapper; i++)
                {
                    startIndex += _pagesWrappers[i].Page.PageText.Length;
                }
                point = Extensions.C1TransformToVisual(ScrollPresenter, pageWrapper).Transform(point);
                return startIndex + GetIndexInPage(pageWrapper.PageElement, point);
            }
            return 0;
        }

        /// <summary>
        /// Uses the Distance to each wrapper's bounds. Strict less-than keeps the earliest page on
        /// ties, so when the point lies inside several pages, the first one with distance 0 wins.
        /// </summary>
        private PdfPageElementWrapper GetPageFromPoint(Point point)
        {
            // Take the nearest page to the point.
            PdfPageElementWrapper nearestPage = null;
            double nearestDist = double.PositiveInfinity;
            foreach (var wrapper in _pagesWrappers)
            {
                Point pointInPage = Extensions.C1TransformToVisual(ScrollPresenter, wrapper).Transform(point);
                double dist = Distance(pointInPage, new Size(wrapper.ActualWidth, wrapper.ActualHeight));
                if (dist < nearestDist)
                {
                    nearestDist = dist;
                    nearestPage = wrapper;
                }
            }
            return nearestPage;
        }

        /// <summary>
        /// Maps the point into page-element space and then into each block's space, and picks the
        /// block at the smallest Distance. A point left of that block gives its start, and a point
        /// right of it gives its end. Otherwise the characters are walked as described below.
        /// </summary>
        private static int GetIndexInPage(PdfPageElement pageElement, Point point)
        {
            double nearestDist = double.PositiveInfinity;
            TextBlock nearestBlock = null;
            int nearestIndex = 0;
            Point nearestPointInBlock = default(Point);
            // The point arrives in wrapper space; the inverse of the page element's transform puts
            // it in the space the blocks' transforms are relative to.
            point = pageElement.RenderTransform.Inverse.Transform(point); // translate to page element space
            foreach (var entry in pageElement.TextBlockIndex)
            {
                var textBlock = entry.Key;
                GeneralTransform inverse;
                try
                {
                    // A singular transform, such as one with zero scale, has no Inverse; such
                    // blocks can never be hit.
                    inverse = textBlock.RenderTransform.Inverse;
                }
                catch
                {
                    // matrix not invertible
                    continue;
                }
                // A block whose inverse transform is null cannot be hit.
                if (inverse == null)
                    continue;
                var pointInBlock = inverse.Transform(point);
                var dist = Distance(pointInBlock, GetSize(textBlock));
                if (dist < nearestDist)
                {
                    nearestDist = dist;
                    nearestBlock = textBlock;
                    nearestIndex = entry.Value;
                    nearestPointInBlock = pointInBlock;
                }
            }
            if (nearestBlock == null)
            {
                return 0;
            }
            if (nearestPointInBlock.X <= 0)
            {
                return nearestIndex;
            }
            var size = GetSize(nearestBlock);
            if (nearestPointInBlock.X >= size.Width)
            {
                return nearestIndex + nearestBlock.Text.Length;
            }
            string text = nearestBlock.Text;
            int i;
            // Measures each character on its own and returns the first one whose midpoint lies
            // right of the point. With 6-unit characters and X = 8: 8 < 3 fails, X becomes 2, then
            // 2 < 3 returns start + 1.
            for (i = 0; i < text.Length; i++)
            {
                nearestBlock.Text = new string(text[i], 1); // the text position is irrelevant when just asking for the size
                size = GetSize(nearestBlock);
                if (nearestPointInBlock.X < size.Width / 2)
                {
                    nearestBlock.Text = text;
                    return nearestIndex + i;
                }
                nearestPointInBlock.X -= size.Width;
            }
            nearestBlock.Text = text;
            return nearestIndex + nearestBlock.Text.Length;
        }

        /// <summary>
        /// Sum of the horizontal and vertical gaps between the point and the box (0,0,size), which
        /// is zero inside. A point (-3,50) against a 100x40 box gives 3 + 10 = 13.
        /// </summary>
        private static double Distance(Point point, Size size)
        {
            return (point.X < 0 ? -point.X : Math.Max(point.X - size.Width, 0)) + (point.Y < 0 ? -point.Y : Math.Max(point.Y - size.Height, 0));
        }

        /// <summary>
        /// Measuring with unbounded space makes DesiredSize the natural size of the current Text;
        /// callers swap Text before calling to measure substrings.
        /// </summary>
        private static Size GetSize(TextBlock textBlock)
        {
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return textBlock.DesiredSize; // can be inaccurate if Block.TextAlignment is set to other than TextAlignment.Left
        }
    }
}
