using System.Collections.Generic;

namespace C1.WPF.ReportViewer
{
    /// <summary>
    /// Represents an outline (bookmark) node of the Viewer pdf document.
    /// </summary>
    public class Bookmark
    {
        /// <summary>
        /// Every public member reads through this node, so a Bookmark must never be used before
        /// Node is set.
        /// </summary>
        internal PdfOutlineNode Node;

        /// <summary>
        /// Gets the title text of an outline item.
        /// </summary>
        public string Title { get { return Node.Title; } }

        /// <summary>
        /// Gets a collection of Bookmark objects that represents child outline items of this item.
        /// </summary>
        public IEnumerable<Bookmark> Children
        {
            get
            {
                // Each enumeration wraps the outline nodes in new Bookmark objects, so two passes
                // never return the same instances.
                foreach (PdfOutlineNode node in Node.Children)
                {
                    yield return new Bookmark
                    {
                        Node = node
                    };
                }
            }
        }

        /// <summary>
        /// Gets a page number that is associated with the outline item (the page that is displayed when you follow a link)
        /// </summary>
        public int Page
        {
            get
            {
                // PageIndex is zero-based while Page is one-based: a target at index 0 reports
                // page 1.
                return Node.TargetPage.PageIndex + 1;
            }
        }
    }
}
