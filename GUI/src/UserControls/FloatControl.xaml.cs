/*
 * Draws one glass pane as a coloured rectangle sized by its thickness and labelled with that
 * thickness. While the mouse is over it, a tooltip shows its product name, and the pane stays
 * readable through Glas.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Torbedex.GlassConfigurator.QuavoTix;

namespace GUI.UserControls
{
    /// <summary>
    /// Interaction logic for FloatControl.xaml
    /// </summary>
    public partial class FloatControl : UserControl
    {
        Float glas;

        public Float Glas
        {
            get { return glas; }
        }

        public FloatControl(Float Glas)
        {
            InitializeComponent();

            glas = Glas;
            // Uses the same scale as the film control, 20 units per millimetre, so a 4 mm pane is
            // 80 wide and layers line up in proportion.
            this.Width = Glas.Thickness * 20;
            lbThickness.Content = Glas.Thickness;

            this.MouseEnter += new System.Windows.Input.MouseEventHandler(FloatControl_MouseEnter);
            this.MouseLeave+=new MouseEventHandler(FloatControl_MouseLeave);

            Rec.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(glas.GuiColor.R, glas.GuiColor.G, glas.GuiColor.B));
        }

        void FloatControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ToolTip = null;
        }

        void FloatControl_MouseEnter(object sender, MouseEventArgs e)
        {
            ToolTip tip = new ToolTip();
            tip.Content = glas.ProductName;
            this.ToolTip = tip;
        }
    }
}
