using System.Windows;
using Torbedex.GlassConfigurator.CalculationCore;
using Torbedex.GlassConfigurator.QuavoTix;

namespace GUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
