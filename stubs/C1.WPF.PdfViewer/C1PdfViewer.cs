/*
 * Stand-in for the PDF viewer control C1.WPF.PdfViewer: a content control that is given the file
 * to show and the print command.
 */
using System.Windows.Controls;
using System.Windows.Input;
namespace C1.WPF.PdfViewer
{
    public class C1PdfViewer : ContentControl
    {
        public ICommand PrintCommand { get; set; }
        public void LoadDocument(string fileName) { }
        public void PrintDocument(string documentName) { }
    }
}
namespace C1.WPF { internal class Placeholder {} }
