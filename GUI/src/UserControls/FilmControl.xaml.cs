/*
 * Draws one film layer as a coloured rectangle whose width scales with the film's thickness. While
 * the mouse is over it, a tooltip shows the product name and thickness.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Torbedex.GlassConfigurator.QuavoTix;

namespace GUI.UserControls
{
    /// <summary>
    /// Interaction logic for FilmControl.xaml
    /// </summary>
    public partial class FilmControl : UserControl
    {
        Film film;

        public FilmControl(Film Film)
        {
            InitializeComponent();

            film = Film;
            // Thickness times 20 gives the width in device-independent units, so a 0.38 mm film is
            // 7.6 wide.
            this.Width = Film.Thickness * 20;
            lbThickness.Content = "";

            this.MouseEnter += new System.Windows.Input.MouseEventHandler(FloatControl_MouseEnter);
            this.MouseLeave+=new MouseEventHandler(FloatControl_MouseLeave);

            // FromRgb leaves alpha at 255, so the rectangle is opaque.
            Rec.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(film.GuiColor.R, film.GuiColor.G, film.GuiColor.B));
        }

        void FloatControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ToolTip = null;
        }

        void FloatControl_MouseEnter(object sender, MouseEventArgs e)
        {
            ToolTip tip = new ToolTip();
            tip.Content = film.ProductName + " (" + film.Thickness + "mm)";
            this.ToolTip = tip;
        }
    }
}
