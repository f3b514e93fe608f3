/*
 * Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel): the application object.
 * There is no Excel process; workbooks are ClosedXML workbooks held in memory until saved.
 */
namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        private readonly Workbooks workbooks = new Workbooks();

        public Workbooks Workbooks
        {
            get { return workbooks; }
        }

        public void Quit()
        {
            workbooks.CloseAll();
        }
    }

    public class ApplicationClass : Application
    {
    }
}
