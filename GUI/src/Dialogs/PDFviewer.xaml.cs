/*
 * Shows a PDF file in a window built in code: a C1PdfViewer loads the file, becomes the window's
 * content and takes a MyCommands instance as its print command, which prints the same file by
 * path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.WPF;
using C1.WPF.PdfViewer;

namespace GUI.Dialogs
{
    /// <summary>
    /// Interaction logic for PDFviewer.xaml
    /// </summary>
    public partial class PDFviewer : Window
    {
        public PDFviewer(String fileName)
        {            
            InitializeComponent();
            

            C1PdfViewer viewer = new C1PdfViewer();
            viewer.LoadDocument(fileName);

            MyCommands cmd = new MyCommands(fileName);
            viewer.PrintCommand = cmd;

            this.Content = viewer;
        }
    }

    public class MyCommands : ICommand
    {
        private String pdf;

        public MyCommands(String filename)
        {
            pdf = filename;
        }

        #region ICommand Members

        public void Execute(object obj)
        {
            // Printing loads the file again into a new viewer, so it depends only on the stored
            // path and not on the viewer that is on screen.
            C1PdfViewer viewer = new C1PdfViewer();
            viewer.LoadDocument(pdf);
            viewer.PrintDocument(pdf);
        }

        public bool CanExecute(object obj)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
