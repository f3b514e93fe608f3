/*
 * Presents an already built list of elements as a paginated document with one element per page.
 * The page count equals the list length, and the page size is only stored.
 */
#region Using Directives

using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

#endregion

namespace C1.WPF.ReportViewer
{
	internal class HtmlPaginator : DocumentPaginator
	{
		private IList<FrameworkElement> _elements;
		private Size _pageSize = default(Size);

		public HtmlPaginator(IList<FrameworkElement> elements, Size pageSize)
		{
			_elements = elements;
			_pageSize = pageSize;
		}

		public override DocumentPage GetPage(int pageNumber)
		{
			// pageNumber is used directly as a zero-based list index.
			return new DocumentPage(_elements[pageNumber]);
		}

		public override bool IsPageCountValid
		{
			get { return true; }
		}

		public override int PageCount
		{
			get { return _elements.Count; }
		}

		public override Size PageSize
		{
			get { return _pageSize; }
			set { _pageSize = value; }
		}

		public override IDocumentPaginatorSource Source
		{
			get { return null; }
		}
	}
}
