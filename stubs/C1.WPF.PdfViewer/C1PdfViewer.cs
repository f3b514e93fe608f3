/*
 * Stand-in for the PDF viewer control C1.WPF.PdfViewer: the viewer of C1.WPF.ReportViewer
 * (C1ReportViewer) showing the file through its PdfDocumentSource, with a print button that runs
 * PrintCommand, which prints the document unless the program sets its own.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.WPF.ReportViewer;

namespace C1.WPF.PdfViewer
{
    public class C1PdfViewer : C1ReportViewer
    {
        private string documentName;

        public C1PdfViewer()
        {
            PrintCommand = new RoutedCommand();
            CommandBindings.Add(new CommandBinding(PrintCommand, (s, e) => PrintDocument(documentName)));
            Button print = new Button { Content = "Print", HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(2) };
            print.Click += (s, e) => PrintCommand.Execute(null);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(print, Dock.Top);
            panel.Children.Add(print);
            UIElement pages = (UIElement)Content;
            Content = panel;
            panel.Children.Add(pages);
        }

        public ICommand PrintCommand { get; set; }

        public void LoadDocument(string fileName)
        {
            documentName = fileName;
            using (FileStream stream = File.OpenRead(fileName))
            {
                DocumentSource = new PdfDocumentSource(stream);
            }
        }

        public void PrintDocument(string documentName)
        {
            DocumentSource.PrintDocument(documentName);
        }
    }
}
