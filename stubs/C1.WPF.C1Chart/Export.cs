/*
 * Stand-in for the image export of C1.WPF.C1Chart (namespace C1.WPF.C1Chart.Extended): renders
 * the chart at the given size into a PNG stream with WPF's own bitmap encoder.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace C1.WPF.C1Chart.Extended
{
    public enum ImageFormat
    {
        Png
    }

    public static class Export
    {
        public static void SaveImage(FrameworkElement element, Stream stream, ImageFormat format, int width, int height)
        {
            element.Measure(new Size(width, height));
            element.Arrange(new Rect(0, 0, width, height));
            element.UpdateLayout();
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}
