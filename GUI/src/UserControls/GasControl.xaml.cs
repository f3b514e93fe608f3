/*
 * Displays a GasMixture as a control whose width is proportional to the mixture's thickness, with
 * the thickness shown as a label. While the mouse is over it, a tooltip lists the gas composition.
 * The tooltip is built fresh on each MouseEnter from the stored mixture and dropped on MouseLeave,
 * so it reflects the mixture's percentages at the moment the mouse enters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torbedex.GlassConfigurator.QuavoTix;

namespace GUI.UserControls
{
    /// <summary>
    /// Interaction logic for Gascontrol.xaml
    /// </summary>
    public partial class GasControl : UserControl
    {
        /// <summary>
        /// Kept so the MouseEnter handler can read the component percentages each time.
        /// </summary>
        private GasMixture gas;
        public GasControl(GasMixture Gas)
        {
            InitializeComponent();
            gas = Gas;
            // Twenty units of width per unit of thickness; for example, a thickness of 16 gives a
            // width of 320.
            this.Width = Gas.Thickness * 20;
            lbThickness.Content = Gas.Thickness;
            this.MouseEnter += new System.Windows.Input.MouseEventHandler(GasControl_MouseEnter);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(GasControl_MouseLeave);
        }
        /// <summary>
        /// Resets the Tooltip
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void GasControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ToolTip = null;
        }
        /// <summary>
        /// Shows the Tooltip
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void GasControl_MouseEnter(object sender, MouseEventArgs e)
        {
            string lang = GUI.Properties.Settings.Default.Language;
            ToolTip tool = new ToolTip();
            // Only components with a positive percentage are listed, one per line, in the order
            // air, argon, crypton, xenon, SF6. Content starts as null, and concatenating null with
            // text yields just the text, so 10 air and 90 argon gives "10% Air\n90% Argon\n"
            // before translation. If no percentage is positive, Content stays null.
            if (gas.Air.Percentage > 0)
                tool.Content = tool.Content + gas.Air.Percentage.ToString() + "% " + Torbedex.GlassConfigurator.WindowsController.Language.Translate("Air", lang) + "\n";
            if (gas.Argon.Percentage > 0)
                tool.Content = tool.Content + gas.Argon.Percentage.ToString() + "% " + Torbedex.GlassConfigurator.WindowsController.Language.Translate("Argon", lang) + "\n";
            if (gas.Crypton.Percentage > 0)
                tool.Content = tool.Content + gas.Crypton.Percentage.ToString() + "% " + Torbedex.GlassConfigurator.WindowsController.Language.Translate("Crypton", lang) + "\n";
            if (gas.Xenon.Percentage > 0)
                tool.Content = tool.Content + gas.Xenon.Percentage.ToString() + "% " + Torbedex.GlassConfigurator.WindowsController.Language.Translate("Xenon", lang) + "\n";
            if (gas.SF6.Percentage > 0)
                tool.Content = tool.Content + gas.SF6.Percentage.ToString() + "% " + Torbedex.GlassConfigurator.WindowsController.Language.Translate("SF6", lang) + "\n";
            this.ToolTip = tool;
        }
    }
}
