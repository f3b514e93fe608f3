/*
 * Builds an Excel workbook through COM interop and saves it under the file name given at
 * construction. The constructor starts Excel and adds one workbook. Each call to writeCoverSheet
 * or writeToWorksheet then fills the next sheet, adding a sheet at the end when the workbook has
 * too few. mWorksheetCount is the shared counter of filled sheets. save deletes any sheets past
 * that count and writes the file, and close shuts the workbook and Excel and releases their COM
 * objects, so calls run as construction, writes, save, then close. Most failing Excel calls are
 * rethrown as a plain Exception whose text adds the original message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Torbedex.GlassConfigurator.CalculationCore
{
    class ExcelWriter
    {
        //Local structures
        private struct Size2D
        {
            /// <summary>
            /// Extent in cells: height counts rows and width counts columns.
            /// </summary>
            public int height;
            public int width;
        }

        private struct Point2D
        {
            /// <summary>
            /// 1-based Excel coordinates, where x is the column and y the row, matching the
            /// Cells[y, x] indexing used below.
            /// </summary>
            public int x;
            public int y;
        }

        //Local variables
        private string mFileName; //Saved file name
        private Application mExcelApplication; //Excel application
        private Workbook mExcelWorkbook; //Excel file (workbook)
        private List<Worksheet> mExcelWorksheets = new List<Worksheet>(); //List of worksheets from Excel file
        /// <summary>
        /// Number of sheets filled so far, which is also the 1-based index of the sheet used by the
        /// last write; save deletes every sheet past it.
        /// </summary>
        private int mWorksheetCount;

        //Methods
        /// <summary>
        /// Constructor - creates new empty Excel application and Excel workbook.
        /// </summary>
        public ExcelWriter(string fileName)
        {
            // Kept until save, which passes it to SaveAs.
            mFileName = fileName;
            //Create new Excel application
            try
            {
                // Starts an Excel instance through COM; only the message of a failure survives in
                // the rethrown exception.
                mExcelApplication = new ApplicationClass();
            }

            catch (Exception e)
            {
                throw new Exception("Could not create Excel application! " + e.Message);
            }

            //Create new Excel workbook                            
            try
            {
                // Missing.Value leaves the template to Excel, giving a blank workbook whose
                // default sheets are reused by the write methods before any new sheet is added.
                mExcelWorkbook = mExcelApplication.Workbooks.Add(Missing.Value);
            }

            catch (Exception e)
            {
                throw new Exception("Could not add Excel workbook! " + e.Message);
            }
        }

        //Functions
        /// <summary>
        /// Writes values and descriptions of glazing and project data to Excel workbook.
        /// </summary>
        public void writeCoverSheet(Dictionary<string, List<string>> glazing, string projectName, string userName,
                                    string companyName)
        {
            // Claims the next sheet index first, so the check below compares the workbook's sheet
            // count with the index about to be written.
            mWorksheetCount++;
            //Adding worksheets to workbook if needed
            if (mExcelWorkbook.Worksheets.Count < mWorksheetCount)
            {
                try
                {
                    // Inserts after the current last sheet, so the new sheet lands at the end and
                    // index mWorksheetCount now exists; one sheet is enough because the counter
                    // rises by one per call.
                    mExcelWorkbook.Worksheets.Add(Missing.Value, mExcelWorkbook.Worksheets[mExcelWorkbook.Worksheets.Count], Missing.Value, Missing.Value);
                }

                catch (Exception e)
                {
                    throw new Exception("Could not add Excel worksheet! " + e.Message);
                }
            }

            //Use the next worksheet (Excel index starts at 1)
            Worksheet currentWorksheet;
            try
            {
                // Worksheets is 1-based in the interop API, so mWorksheetCount can be used directly
                // as the index.
                currentWorksheet = (Worksheet)mExcelWorkbook.Worksheets[mWorksheetCount];
            }

            catch (Exception e)
            {
                throw new Exception("Could not get Excel worksheet! " + e.Message);
            }

            //Get size of worksheet range
            int maximumNumberOfSets = 0;
            // The longest value list sets the table height; shorter lists leave blank cells at the
            // bottom of their column.
            foreach (var singleSet in glazing.Values)
            {
                maximumNumberOfSets = singleSet.Count > maximumNumberOfSets ? singleSet.Count : maximumNumberOfSets;
            }

            //2D structure initialization
            Size2D sizeofTitleCell = new Size2D();
            Point2D titleCellPosition = new Point2D();
            Point2D glazingTablePosition = new Point2D();
            Size2D glazingTableSize = new Size2D();
            Point2D projectDataPosition = new Point2D();

            // Rows of column captions above the values; it adds to the table height and bounds the
            // caption border.
            int explanationHeight = 1;
            // Blank rows left between the table and the project data.
            int subsequentProjectSpace = 2;

            //Title cell size
            sizeofTitleCell.height = 1;
            sizeofTitleCell.width = 1;

            //Title cell position
            titleCellPosition.y = 1;

            glazingTablePosition.x = 1;
            // The table starts in the row below the title, so with a one-row title it begins at
            // row 2.
            glazingTablePosition.y = titleCellPosition.y + sizeofTitleCell.height;

            //Glazing table size
            glazingTableSize.height = maximumNumberOfSets + explanationHeight;
            glazingTableSize.width = glazing.Keys.Count;

            // Centres the title over the table: 3 columns give 1.5, rounded away from zero to
            // column 2, and 4 columns give column 2.
            titleCellPosition.x = (int)Math.Round(glazingTableSize.width / 2d, MidpointRounding.AwayFromZero);

            //Project data position below the glazing table
            projectDataPosition.x = glazingTablePosition.x;
            // Example: lists of at most 3 values give height 4, so the table spans rows 2 to 5 and
            // project data starts at 2 + 4 + 2 = row 8, leaving rows 6 and 7 blank.
            projectDataPosition.y = glazingTablePosition.y + glazingTableSize.height + subsequentProjectSpace;

            //Adding project data and optical settings
            currentWorksheet.Cells[projectDataPosition.y, projectDataPosition.x] = "Project name:";
            ((Range)currentWorksheet.Cells[projectDataPosition.y, projectDataPosition.x]).Font.Bold = true;
            // Each label sits in column x with its value in the next column, one row per item.
            currentWorksheet.Cells[projectDataPosition.y, projectDataPosition.x + 1] = projectName;
            currentWorksheet.Cells[projectDataPosition.y + 1, projectDataPosition.x] = "Company name:";
            ((Range)currentWorksheet.Cells[projectDataPosition.y + 1, projectDataPosition.x]).Font.Bold = true;
            currentWorksheet.Cells[projectDataPosition.y + 1, projectDataPosition.x + 1] = companyName;
            currentWorksheet.Cells[projectDataPosition.y + 2, projectDataPosition.x] = "User name:";
            ((Range)currentWorksheet.Cells[projectDataPosition.y + 2, projectDataPosition.x]).Font.Bold = true;
            currentWorksheet.Cells[projectDataPosition.y + 2, projectDataPosition.x + 1] = userName;
            currentWorksheet.Cells[projectDataPosition.y + 3, projectDataPosition.x] = "Date:";
            ((Range)currentWorksheet.Cells[projectDataPosition.y + 3, projectDataPosition.x]).Font.Bold = true;
            // Writing DateTime.Now stores an Excel date, which the next line formats with day,
            // month, year and time.
            currentWorksheet.Cells[projectDataPosition.y + 3, projectDataPosition.x + 1] = DateTime.Now;
            ((Range)currentWorksheet.Cells[projectDataPosition.y + 3, projectDataPosition.x + 1]).NumberFormat = "dd.mm.yyyy  HH:MM:ss";

            //Resize first and second columns
            ((Range)currentWorksheet.Cells[1, projectDataPosition.x]).EntireColumn.AutoFit();
            ((Range)currentWorksheet.Cells[1, projectDataPosition.x + 1]).EntireColumn.AutoFit();

            //Write explanation
            currentWorksheet.Cells[titleCellPosition.y, titleCellPosition.x] = "Glazing from external to internal:";
            ((Range)currentWorksheet.Cells[titleCellPosition.y, titleCellPosition.x]).Font.Bold = true;

            //Write glazing to cells
            int actualRow = 0;
            int largestRowNumber = 0;
            int actualColumn;
            // Each column starts at the table's top row with its caption, and its values follow
            // below it in list order.
            int rowCounter = glazingTablePosition.y;
            int columnCounter = glazingTablePosition.x;
            foreach (var columnCaptionKey in glazing.Keys)
            {
                try
                {
                    //Write glazing
                    actualRow = rowCounter;
                    actualColumn = columnCounter;
                    currentWorksheet.Cells[actualRow, actualColumn] = columnCaptionKey;
                    ((Range)currentWorksheet.Cells[actualRow, actualColumn]).Font.Bold = true;
                    foreach (var glazingCell in glazing[columnCaptionKey])
                    {
                        // Incrementing before the write puts the first value directly under the
                        // caption.
                        actualRow++;
                        currentWorksheet.Cells[actualRow, actualColumn] = glazingCell;
                    }
                }

                catch (Exception e)
                {
                    throw new Exception("Could not write to worksheet cell! " + e.Message);
                }

                //Resize columns containing glazing
                ((Range)currentWorksheet.Cells[1, actualColumn]).EntireColumn.AutoFit();

                //Increase position variables
                largestRowNumber = largestRowNumber < actualRow ? actualRow : largestRowNumber;
                actualRow = rowCounter;
                columnCounter++;                
            }

            //Make around borders of tables
            Range rangeArea = currentWorksheet.get_Range(currentWorksheet.Cells[glazingTablePosition.y,
                                                                glazingTablePosition.x],
                                   currentWorksheet.Cells[glazingTablePosition.y + glazingTableSize.height - 1,
                                                          glazingTablePosition.x + glazingTableSize.width - 1]);
            // Frames the whole table, from its top row down height - 1 rows and across all width
            // columns.
            rangeArea.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, 1);

            Range rangeTitle = currentWorksheet.get_Range(currentWorksheet.Cells[glazingTablePosition.y,
                                                                glazingTablePosition.x],
                                   currentWorksheet.Cells[glazingTablePosition.y + explanationHeight - 1,
                                                          glazingTablePosition.x + glazingTableSize.width - 1]);
            // With explanationHeight = 1 this borders only the caption row, which sets it off
            // from the values.
            rangeTitle.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, 1);           

            //Make vertical separating lines between columns
            for (int i = 0; i < glazingTableSize.width; i++)
            {
                // Outlining each column separately draws the vertical lines between neighbouring
                // columns inside the outer frame.
                Range verticalLineRange = currentWorksheet.get_Range(currentWorksheet.Cells[glazingTablePosition.y,
                                                                        glazingTablePosition.x + i],
                                       currentWorksheet.Cells[glazingTablePosition.y + glazingTableSize.height - 1,
                                                              glazingTablePosition.x + i]);
                verticalLineRange.BorderAround(XlLineStyle.xlContinuous, XlBorderWeight.xlThin, XlColorIndex.xlColorIndexAutomatic, 1);
            }

            //Change Excel worksheet index name
            try
            {
                // Excel rejects a name already used by another sheet, so a second cover sheet in
                // the same workbook ends in the exception below.
                currentWorksheet.Name = "Description";
            }

            catch (Exception e)
            {
                throw new Exception("Could not alter worksheet name! " + e.Message);
            }
        }


        /// <summary>
        /// Writes values and signals from simulation table to Excel workbook and renames current worksheet (if needed).
        /// If needed adds new worksheet, if signals count is larger than default value.
        /// </summary>
        public void writeToWorksheet(Dictionary<string, List<double>> table, string name)
        {
            // Selects the sheet the same way as the cover sheet: claim the next index, add a sheet
            // if the workbook is short, then fetch it.
            mWorksheetCount++;
            //Adding worksheets to workbook if needed
            if (mExcelWorkbook.Worksheets.Count < mWorksheetCount)
            {
                try
                {
                    mExcelWorkbook.Worksheets.Add(Missing.Value, mExcelWorkbook.Worksheets[mExcelWorkbook.Worksheets.Count], Missing.Value, Missing.Value);
                }

                catch (Exception e)
                {
                    throw new Exception("Could not add Excel worksheet! " + e.Message);
                }
            }

            //Use the next worksheet (Excel index starts at 1)
            Worksheet currentWorksheet;
            try
            {
                currentWorksheet = (Worksheet)mExcelWorkbook.Worksheets[mWorksheetCount];
            }

            catch (Exception e)
            {
                throw new Exception("Could not get Excel worksheet! " + e.Message);
            }
            //Write captions
            int rowCounter = 1;
            int columnCounter = 0;
            // Each key becomes a caption in row 1 of its own column, in the dictionary's
            // enumeration order, with its values in the rows below.
            foreach (var simulationCaptionKey in table.Keys)
            {
                columnCounter++;
                try
                {
                    currentWorksheet.Cells[rowCounter, columnCounter] = simulationCaptionKey;

                    //Write steps
                    foreach (var simulationRow in table[simulationCaptionKey])
                    {
                        rowCounter++;
                        currentWorksheet.Cells[rowCounter, columnCounter] = simulationRow;
                    }
                }

                catch (Exception e)
                {
                    throw new Exception("Could not write to worksheet cell! " + e.Message);
                }
                // Resets to the caption row so the next column's values start again at row 2.
                rowCounter = 1;
            }

            //Change Excel worksheet index name
            try
            {
                // Excel rejects sheet names that are empty, too long, contain certain characters
                // or repeat another sheet's name; any such failure is rethrown below.
                currentWorksheet.Name = name;
            }

            catch (Exception e)
            {
                throw new Exception("Could not alter worksheet name! " + e.Message);
            }
        }

        /// <summary>
        /// Saves created Excel file.
        /// </summary>
        public void save()
        {
            //Delete empty worksheets
            try
            {
                // Because the write methods add sheets only when they need one, sheets past the
                // count are left over from the new workbook's defaults.
                if (mExcelWorkbook.Worksheets.Count > mWorksheetCount)
                {
                    // Deletes from the last sheet downward so that removing one never shifts the
                    // indices of those still to be visited.
                    for (int i = mExcelWorkbook.Worksheets.Count; i > mWorksheetCount; i--)
                    {
                        var worksheet = (Worksheet)mExcelWorkbook.Worksheets[i];
                        worksheet.Delete();
                    }
                }
            }

            catch (Exception e)
            {
                throw new Exception("Could not delete empty worksheets! " + e.Message);
            }

            //Save the Workbook
            try
            {
                // Saves in the xlWorkbookNormal format with exclusive access; every other argument
                // is left to Excel's default.
                mExcelWorkbook.SaveAs(mFileName, XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing,
                                      Type.Missing, Type.Missing, XlSaveAsAccessMode.xlExclusive, Type.Missing,
                                      Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }

            catch (Exception e)
            {
                throw new Exception("Could not save Excel file \"" + mFileName + "\" ! " + e.Message);
            }
        }

        /// <summary>
        /// Closes Excel workbook and application.
        /// </summary>
        public void close()
        {
            try
            {
                // The first argument asks Excel to save pending changes while closing.
                mExcelWorkbook.Close(true, Missing.Value, Missing.Value);
            }

            catch (Exception e)
            {
                throw new Exception("Could not close Excel workbook! " + e.Message);
            }

            try
            {
                // Quits the Excel instance before its COM references are released below.
                mExcelApplication.Quit();
            }

            catch (Exception e)
            {
                throw new Exception("Could not close Excel application! " + e.Message);
            }

            //Before releasing objects clean all worksheets
            foreach (var wrksht in mExcelWorksheets)
            {
                releaseObject(wrksht);
            }
            // The workbook is released before the application that owns it.
            releaseObject(mExcelWorkbook);
            releaseObject(mExcelApplication);
        }

        /// <summary>
        /// Clear managed or unmanaged Excel object (application, workbook, worksheet, cell)
        /// </summary>
        /// <param name="obj">Excel object to clean</param>
        private void releaseObject(Object obj)
        {
            //Commit the garbage collector
            try
            {
                // A managed object has no COM reference to release.
                if (Marshal.IsComObject(obj))
                    Marshal.ReleaseComObject(obj);
                obj = null;
            }

            catch (Exception e)
            {
                obj = null;
                throw new Exception("Exception occured while releasing object " + e.ToString());
            }

            finally
            {
                // Runs even when the release throws, forcing a garbage collection after each
                // release.
                GC.Collect();
            }
        }
    }
}
