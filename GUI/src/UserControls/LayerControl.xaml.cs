/*
 * Displays a Layer as a fixed-width strip filled with the layer's GUI colour. While the mouse is
 * over it, a tooltip shows the layer's product name; the tooltip is created on each MouseEnter and
 * removed on MouseLeave.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Torbedex.GlassConfigurator.QuavoTix;
using System.Drawing;

namespace GUI.UserControls
{
    /// <summary>
    /// Interaction logic for Layercontrol.xaml
    /// </summary>
    public partial class LayerControl : UserControl
    {
        private Layer layer;
        public LayerControl(Layer Layer)
        {
            InitializeComponent();
            layer = Layer;
            // The width is fixed at 5 whatever the layer is.
            this.Width = 5;
            this.MouseEnter += new System.Windows.Input.MouseEventHandler(LayerControl_MouseEnter);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(LayerControl_MouseLeave);
            // Only the R, G and B values of GuiColor are copied. FromRgb sets full opacity, so any
            // alpha that GuiColor carries has no effect on the brush.
            Rec.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(layer.GuiColor.R, layer.GuiColor.G, layer.GuiColor.B));
        }
        /// <summary>
        /// Resets the Tooltip
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LayerControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ToolTip = null;
        }
        /// <summary>
        /// Shows the Tooltip
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LayerControl_MouseEnter(object sender, MouseEventArgs e)
        {
            ToolTip tool = new ToolTip();
            tool.Content = layer.ProductName;
            this.ToolTip = tool;
        }
    }
}
