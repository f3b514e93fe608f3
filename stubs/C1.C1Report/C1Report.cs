/*
 * Stand-in for the report engine C1.C1Report: loads a report definition and renders it to a file.
 */
using System.Drawing.Printing;
namespace C1.C1Report
{
    public enum FileFormatEnum { PDF }
    public class Layout { public PaperKind PaperSize { get; set; } }
    public class C1Report
    {
        private readonly Layout layout = new Layout();
        public Layout Layout { get { return layout; } }
        public int MaxPages { get; set; }
        public void Load(string fileName, string reportName) { }
        public void RenderToFile(string fileName, FileFormatEnum format) { }
    }
}
