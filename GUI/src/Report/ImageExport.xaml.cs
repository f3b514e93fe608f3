/*
 * Draws spectral curves into two chart controls and writes each chart to a PNG file. CreateCharts
 * takes one ChartData entry per wavelength. It builds two reflection series (RhoIn and RhoOut) on
 * chartRho and one transmission series (Tau) on chartTau. SaveRho and SaveTau then render a chart
 * as it currently stands, so the charts must be filled first or the image shows no curves. The
 * constructor sizes both charts at 500 by 250, the same size the export uses.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using C1.WPF.C1Chart;
using C1.WPF.C1Chart.Extended;
using Torbedex.GlassConfigurator.QuavoTix;

namespace GUI.Report {
    public partial class ImageExport : System.Windows.Controls.UserControl {

        /// <summary>
        /// Initialise charts to draw
        /// </summary>
        public ImageExport() {
            this.InitializeComponent();
            this.chartRho.Width = 500;
            this.chartRho.Height = 250;
            this.chartTau.Width = 500;
            this.chartTau.Height = 250;
        }

        /// <summary>
        /// Fill the reflection and transmission charts
        /// </summary>
        [STAThreadAttribute()]
        public void CreateCharts(List<ChartData> ChartData) {
            // Each chart's changes are batched between BeginUpdate and the EndUpdate calls at the
            // end. Clearing the old series first means repeated calls replace the curves instead
            // of stacking them.
            this.chartRho.BeginUpdate();
            this.chartRho.Data.Children.Clear();
            this.chartTau.BeginUpdate();
            this.chartTau.Data.Children.Clear();
            // The six arrays are parallel, so index i in every array comes from ChartData[i]. An
            // empty list yields empty series and blank charts.
            double[] xRho1 = new double[ChartData.Count];
            double[] yRho1 = new double[ChartData.Count];
            double[] xRho2 = new double[ChartData.Count];
            double[] yRho2 = new double[ChartData.Count];
            double[] xTau = new double[ChartData.Count];
            double[] yTau = new double[ChartData.Count];
            for (int i = 0; i < ChartData.Count; i++) {
                xRho1[i] = ChartData[i].Lambda;
                yRho1[i] = ChartData[i].TauRho.RhoIn;
                xRho2[i] = ChartData[i].Lambda;
                yRho2[i] = ChartData[i].TauRho.RhoOut;
                xTau[i] = ChartData[i].Lambda;
                yTau[i] = ChartData[i].TauRho.Tau;
            }
            // RhoIn (green) and RhoOut (blue) share the reflection chart, while Tau gets its own
            // red series on the second chart.
            this.chartRho.Data.Children.Add(new XYDataSeries() { XValuesSource = xRho1, ValuesSource = yRho1, SymbolSize = new Size(5, 5), SymbolFill = Brushes.Green, ConnectionFill = Brushes.Green });
            this.chartRho.Data.Children.Add(new XYDataSeries() { XValuesSource = xRho2, ValuesSource = yRho2, SymbolSize = new Size(5, 5), SymbolFill = Brushes.Blue, ConnectionFill = Brushes.Blue });
            this.chartTau.Data.Children.Add(new XYDataSeries() { XValuesSource = xTau, ValuesSource = yTau, SymbolSize = new Size(5, 5), SymbolFill = Brushes.Red, ConnectionFill = Brushes.Red });
            this.chartRho.ChartType = (ChartType)6;
            // Both charts use fixed axes rather than ranges taken from the data: X from 300 to
            // 2500 nm and Y from 0 to 1. A point at 250 nm or with a value of 1.2 lies outside the
            // plotted area.
            this.chartRho.View.AxisX.Min = 300;
            this.chartRho.View.AxisX.Max = 2500;
            this.chartRho.View.AxisX.Title = "Lambda [nm]";
            this.chartRho.View.AxisY.Min = 0;
            this.chartRho.View.AxisY.Max = 1;
            this.chartTau.ChartType = (ChartType)8;
            this.chartTau.View.AxisX.Min = 300;
            this.chartTau.View.AxisX.Max = 2500;
            this.chartTau.View.AxisX.Title = "Lambda [nm]";
            this.chartTau.View.AxisY.Min = 0;
            this.chartTau.View.AxisY.Max = 1;
            // EndUpdate closes the BeginUpdate opened at the start for each chart, so the batched
            // changes are applied.
            this.chartRho.EndUpdate();
            this.chartTau.EndUpdate();
        }

        /// <summary>
        /// save reflection curve as png
        /// </summary>
        /// <param name="Filename">File must end with .png</param>
        public void SaveRho(string Filename) {
            // Create truncates an older, larger file.
            System.IO.FileStream stream = new System.IO.FileStream(Filename, System.IO.FileMode.Create);
            // The export size of 500 by 250 matches the size set in the constructor, so the image
            // has the same layout as the control.
            Export.SaveImage(this.chartRho, stream, ImageFormat.Png, 500, 250);
            stream.Close();
        }
        /// <summary>
        /// save transmission curve as png
        /// </summary>
        /// <param name="Filename">File must end wiht .png</param>
        public void SaveTau(string Filename) {
            // Works the same way as SaveRho but writes the transmission chart.
            System.IO.FileStream stream = new System.IO.FileStream(Filename, System.IO.FileMode.Create);
            Export.SaveImage(this.chartTau, stream, ImageFormat.Png, 500, 250);
            stream.Close();
        }
    }
}
