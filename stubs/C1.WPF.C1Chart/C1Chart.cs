/*
 * Stand-in for the chart control of C1.WPF.C1Chart: a canvas that draws its XY series as plain
 * WPF lines and dots inside the axes' ranges, with the members that ImageExport calls. The
 * chart assembly's own AxisCollection holds the axes.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.WPF.C1Chart
{
    public enum ChartType
    {
        Line = 6,
        LineSymbols = 8
    }

    public class Axis
    {
        public string Name { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public object Title { get; set; }
    }

    public class XYDataSeries
    {
        public double[] XValuesSource { get; set; }
        public double[] ValuesSource { get; set; }
        public Size SymbolSize { get; set; }
        public Brush SymbolFill { get; set; }
        public Brush ConnectionFill { get; set; }
    }

    public class ChartSeriesData
    {
        private readonly ObservableCollection<XYDataSeries> children = new ObservableCollection<XYDataSeries>();
        public ObservableCollection<XYDataSeries> Children
        {
            get { return children; }
        }
    }

    internal class ChartViewport2D : Canvas
    {
        internal void AddAxis(Axis axis) { }
        internal void RemoveAxis(Axis axis) { }
    }

    public class ChartView
    {
        private readonly AxisCollection axes = new AxisCollection();
        private readonly ChartViewport2D viewport = new ChartViewport2D();

        internal ChartView(C1Chart chart)
        {
            Chart = chart;
            axes.View = this;
            axes.Add(new Axis { Name = "AxisX", Max = 1 });
            axes.Add(new Axis { Name = "AxisY", Max = 1 });
        }

        internal C1Chart Chart { get; private set; }
        internal UIElement ViewElement
        {
            get { return viewport; }
        }
        public AxisCollection Axes
        {
            get { return axes; }
        }
        public Axis AxisX
        {
            get { return axes[0]; }
        }
        public Axis AxisY
        {
            get { return axes[1]; }
        }

        internal void AddAxis(Axis axis) { }
        internal void RemoveAxis(Axis axis) { }
    }

    public class C1Chart : Canvas
    {
        internal bool _invalidate;
        private int updates;
        private readonly ChartSeriesData data = new ChartSeriesData();
        private readonly ChartView view;

        public C1Chart()
        {
            view = new ChartView(this);
            Background = Brushes.White;
        }

        public ChartSeriesData Data
        {
            get { return data; }
        }
        public ChartView View
        {
            get { return view; }
        }
        public ChartType ChartType { get; set; }

        public void BeginUpdate()
        {
            updates++;
        }

        public void EndUpdate()
        {
            if (updates > 0) updates--;
            _invalidate = true;
            ForceUpdate();
        }

        /// <summary>Draws the series again unless an update is open.</summary>
        public void ForceUpdate()
        {
            if (updates > 0 || !_invalidate) return;
            _invalidate = false;
            Children.Clear();
            double width = double.IsNaN(Width) ? ActualWidth : Width;
            double height = double.IsNaN(Height) ? ActualHeight : Height;
            Axis x = view.AxisX, y = view.AxisY;
            Children.Add(new Rectangle { Width = width, Height = height, Stroke = Brushes.Black });
            if (x.Title != null) Children.Add(new TextBlock { Text = x.Title.ToString(), Margin = new Thickness(width / 2 - 30, height - 16, 0, 0) });
            foreach (XYDataSeries series in data.Children)
            {
                Polyline line = new Polyline { Stroke = series.ConnectionFill ?? Brushes.Black, StrokeThickness = 1 };
                for (int i = 0; i < series.ValuesSource.Length && i < series.XValuesSource.Length; i++)
                {
                    double vx = series.XValuesSource[i], vy = series.ValuesSource[i];
                    // Points outside the axis ranges are dropped, and the axes never widen to fit
                    // the data: Min stays 0 and Max stays 1 unless they are set, whereas C1Chart
                    // scales an axis to its data while Min and Max are left unset.
                    if (vx < x.Min || vx > x.Max || vy < y.Min || vy > y.Max) continue;
                    Point p = new Point((vx - x.Min) / (x.Max - x.Min) * width, height - (vy - y.Min) / (y.Max - y.Min) * height);
                    line.Points.Add(p);
                    if (ChartType == ChartType.LineSymbols)
                    {
                        Ellipse dot = new Ellipse { Width = series.SymbolSize.Width, Height = series.SymbolSize.Height, Fill = series.SymbolFill };
                        SetLeft(dot, p.X - dot.Width / 2);
                        SetTop(dot, p.Y - dot.Height / 2);
                        Children.Add(dot);
                    }
                }
                Children.Add(line);
            }
        }
    }

    /// <summary>
    /// An empty panel here: it shows no entries, whereas the library's legend lists the chart's
    /// series.
    /// </summary>
    public class C1ChartLegend : StackPanel
    {
    }
}
