using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace GUI.UserControls
{
    /// <summary>
    /// Interaction logic for AdobePDFviewer.xaml
    /// </summary>
    public partial class AdobePDFviewer : UserControl
    {
        public AdobePDFviewer()
        {
            InitializeComponent();
        }

        AdobePDFWindowsFormsUserControl apwfuc = new AdobePDFWindowsFormsUserControl();

        /// <summary>
        /// One WinForms control is reused for every document. It is set as the host child before
        /// loading, so that the reader control exists when the file is given to it.
        /// </summary>
        public void ShowPDF(String PDFpath)
        {
            this.wfhPDF.Child = apwfuc;
            apwfuc.ShowPDF(PDFpath);
        }
    }
}
