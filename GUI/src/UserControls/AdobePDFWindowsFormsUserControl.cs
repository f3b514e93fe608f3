/*
 * Hosts an Acrobat PDF ActiveX viewer filling this Windows Forms control; ShowPDF passes a file
 * path to it.
 */
using System.Windows.Forms;

namespace GUI.UserControls
{
    public partial class AdobePDFWindowsFormsUserControl : UserControl
    {
        public AdobePDFWindowsFormsUserControl()
        {
            // Creates the viewer that ShowPDF depends on.
            InitializeComponent();
        }

        public void ShowPDF(string FileName)
        {
            axAcroPDF1.LoadFile(FileName);
        }
    }
}
