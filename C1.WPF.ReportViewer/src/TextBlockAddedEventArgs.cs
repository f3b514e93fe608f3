using System;

namespace C1.WPF.ReportViewer
{
    /// <summary>
    /// Contains event data for <see cref="C1ReportViewer.TextBlockAdded"/> event.
    /// </summary>
    public class TextBlockAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Internal so that only the viewer creates these arguments.
        /// </summary>
        internal TextBlockAddedEventArgs()
        {
        }

        /// <summary>
        /// Gets the added text block object.
        /// </summary>
        public System.Windows.Controls.TextBlock TextBlock { get; internal set; }
    }
}
