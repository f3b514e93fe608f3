#region Using Directives

using System;

#endregion

namespace C1.WPF.ReportViewer
{
	/// <summary>
	/// Provides information about the <see cref="E:ReportViewer.RequestNavigate"/> event.
	/// </summary>
	public class RequestNavigateEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RequestNavigateEventArgs"/> class.
		/// </summary>
		/// <param name="target">The value of the "target" attribute or null.</param>
		/// <param name="uri">The value of atribute target in form of a Uri.</param>
		public RequestNavigateEventArgs(string target, Uri uri)
		{
			// Target may be null when there is no "target" attribute.
			Target = target;
			// Stored as given, with no validation.
			Uri = uri;
		}

		/// <summary>
		/// Gets a string specifying the target of hyperlink.
		/// </summary>
		public string Target { get; private set; }

		/// <summary>
		/// Gets a target specifying the target in form of a Uri.
		/// </summary>
		public Uri Uri { get; private set; }
	}
}
