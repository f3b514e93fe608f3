/*
 * Wraps content in a Grid sized to a page. The content is laid out at its natural size, then
 * fitted with a render transform that shrinks it but never enlarges it. When page and content
 * differ in orientation, judged by content.Width against content.Height, the content is scaled,
 * rotated 90 degrees and shifted right by the page width.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System;

namespace C1.WPF.ReportViewer
{
	internal class PrintPageVisual : Grid
	{
		public PrintPageVisual(FrameworkElement content, Size pageSize)
		{
			// Put content content into this view element
			content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			content.Arrange(new Rect(new Point(), content.DesiredSize));
			Children.Add(content);

			// Scale the content as needed using a render transform
			var transformGroup = new TransformGroup();
			RenderTransform = transformGroup;

			if (pageSize.Width > pageSize.Height != content.Width > content.Height)
			{
				Width = pageSize.Height;
				Height = pageSize.Width;

				var st = new ScaleTransform();
				// After rotation the content's height runs along the page width. Example: a page
				// of 800x1000 with content of 1200x900 gives min(800/900, 1000/1200) = 0.833.
				var factor = Math.Min(pageSize.Width / content.Height, pageSize.Height / content.Width);
				st.ScaleX = st.ScaleY = Math.Min(1, factor);
				transformGroup.Children.Add(st);

				var rt = new RotateTransform();
				rt.Angle = 90;
				transformGroup.Children.Add(rt);

				var tt = new TranslateTransform();
				tt.X = pageSize.Width;
				transformGroup.Children.Add(tt);
			}
			else
			{
				// No orientation change
				Width = pageSize.Width;
				Height = pageSize.Height;

				var st = new ScaleTransform();
				var factor = Math.Min(pageSize.Width / content.Width, pageSize.Height / content.Height);
				st.ScaleX = st.ScaleY = Math.Min(1, factor);
				transformGroup.Children.Add(st);
			}

			// Setup size once more
			Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			Arrange(new Rect(new Point(), DesiredSize));
		}
	}
}
