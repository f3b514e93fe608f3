/*
 * Stand-in for the ActiveX control of the Adobe PDF reader (AxAcroPDFLib.AxAcroPDF). There is no
 * reader control to host: the control keeps the file it is given and shows its name.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace AxAcroPDFLib
{
    public class AxAcroPDF : Control, ISupportInitialize
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxHost.State OcxState { get; set; }

        public bool LoadFile(string fileName)
        {
            Text = fileName;
            return System.IO.File.Exists(fileName);
        }

        public void BeginInit() { }

        public void EndInit() { }
    }
}
