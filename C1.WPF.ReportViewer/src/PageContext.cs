using System.Linq;
using System.ComponentModel;

namespace C1.WPF.ReportViewer
{
    /// <summary>
    /// Represents custom context for associating any data with a viewer page item.
    /// An instance of this class could be added to a viewer using <see cref="C1ReportViewer.ContextCreating" /> event.
    /// </summary>
    public class PageContext : INotifyPropertyChanged
    {
        /// <summary>
        /// Handles change of one of the properties of this class.
        /// Note: stub only, appropriate event not implemented.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // The event accepts and drops handlers, so subscribers are never notified of changes.
            add { }
            remove { }
        }

        /// <summary>
        /// Gets the source of a page from which a new page was being converted.
        /// </summary>
        public object Source { get; internal set; }

        /// <summary>
        /// Gets/sets the content of the page (some visual element, to display in UI).
        /// </summary>
        public object Content { get; internal set; }
    }
}
