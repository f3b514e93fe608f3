using System;
using System.Globalization;
using System.Windows.Data;
using C1.WPF.ReportViewer;
using C1.Silverlight.ReportViewer.Resources;

namespace C1.WPF.ReportViewer
{
	/// <summary>
	/// Converts the Zoom value to a more friendly Display value.
	/// </summary>
	public class ZoomConverter : IValueConverter
	{
		/// <summary>
		/// Converts to Display friendly output.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter,
		  CultureInfo culture)
		{
			if (value is double)
				return ((int)((double)value * 100.0f)) + "%";
			if (value is ViewMode)
			{
				var mode = (ViewMode)value;
				switch (mode)
				{
					case ViewMode.Normal:
						return C1_Silverlight_ReportViewer.ViewMode_Normal;
					case ViewMode.OnePage:
						return C1_Silverlight_ReportViewer.ViewMode_OnePage;
					case ViewMode.FitWidth:
						return C1_Silverlight_ReportViewer.ViewMode_FitWidth;
					case ViewMode.TwoPages:
						return C1_Silverlight_ReportViewer.ViewMode_TwoPages;
				}
			}
			// Unknown ViewMode values and other types give null, which shows as empty.
			return null;
		}

		/// <summary>
		/// Not Implemented.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter,
		  CultureInfo culture)
		{
			// Read-Only converter
			return null;
		}
	}
}
