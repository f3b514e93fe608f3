using Torbedex.GlassConfigurator.Controller;

namespace GUI
{
    /// <summary>
    /// The fields that the report-data half of the program's MainWindow (linked as source) reads from its
    /// WPF half, which does not load on Linux.
    /// </summary>
    public partial class MainWindow
    {
        private IControllerGUI myController;
        private const string applicationVersion = "4.1.181";

        public MainWindow(IControllerGUI controller)
        {
            myController = controller;
        }
    }
}
