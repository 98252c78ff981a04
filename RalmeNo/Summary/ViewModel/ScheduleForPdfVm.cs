/*
 * Builds a FlowDocument that holds one table per selected Revit schedule. The list constructor
 * stores the category entries and calls WritetoPDF at once. WritetoPDF reads each selected
 * schedule's body cells through GetCellText and leaves the result in CaseFlowDocument. Writetorow
 * and Writetocolumn scan columns for six header names and collect the matching cell texts into
 * TableValues entries in A, working through the shared BodySection, i and j state rather than
 * through return values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Window = System.Windows.Window;

namespace RalmeNo.Summary.ViewModel
{
    public class ScheduleForPdfVm
    {

        /// <summary>
        /// Field i is never assigned in this class (Writetocolumn's i is its own parameter), so it
        /// stays 0 wherever it is read.
        /// </summary>
        int i;
        /// <summary>
        /// WritetoPDF overwrites j for every body row, and j is passed as the column index to
        /// Writetocolumn.
        /// </summary>
        int j;
        private string mReportTitleName;
        internal Window window1 = null;
        private System.Data.DataTable mTable;
        private FlowDocument mCaseFlowDocument;

        /// <summary>
        /// Category entries whose IsSelectedName and ScheduleList decide which schedules become
        /// tables.
        /// </summary>
        ObservableCollection<Export.CategoryNameList> lCategoryNameListvalues;
        public ScheduleForPdfVm()
        {
        }

        public ScheduleForPdfVm(TableSectionData bodySection, ObservableCollection<Export.CategoryNameList> lCategoryNameList)
        {
            BodySection = bodySection;
            lCategoryNameListvalues = lCategoryNameList;
            WritetoPDF();
        }

        public DataTable DataTable
        {
            get { return mTable; }
            set { mTable = value; }
        }

        public FlowDocument CaseFlowDocument
        {
            get { return mCaseFlowDocument; }
            set { mCaseFlowDocument = value; }
        }

        #region Additional Calculation Block to Fetch Values

        private void WritetoPDF()
        {
            // A is replaced on each run, so entries collected earlier are dropped.
            A = new List<TableValues>();
   
            FlowDocument caseflowdoc = new FlowDocument();

            // With a null body section or an empty list, no table is added and CaseFlowDocument is
            // still set to an empty document.
            if (BodySection != null && lCategoryNameListvalues != null && lCategoryNameListvalues.Count > 0)
            {
                foreach (var item in lCategoryNameListvalues)
                {
                    if (item.IsSelectedName && item.ScheduleList != null)
                    {
                        // BodySection is replaced by each selected schedule's body section, so the
                        // constructor's value matters only for the null check above.
                        BodySection = item.ScheduleList.GetTableData().GetSectionData(SectionType.Body);
                        int numberOfRows = BodySection.NumberOfRows;
                        int numberOfColumns = BodySection.NumberOfColumns;
                        ViewSchedule Schedule = item.ScheduleList;
                        TableRow header = new TableRow();

                        Table pTable = new Table();
                        for (int col = 0; col < numberOfColumns; col++)
                        {
                            pTable.Columns.Add(new TableColumn());
                        }
                        pTable.RowGroups.Add(new TableRowGroup());
                        SectionType sectype = SectionType.Body;
                        if (!string.IsNullOrEmpty(item.ScheduleList.Name))
                        {
                            pTable.RowGroups[0].Rows.Add(new TableRow());
                            // Since i is 0, header is the row just added, which is the first row
                            // of the table.
                            header = pTable.RowGroups[0].Rows[i];
                            header.Cells.Add(new TableCell(new Paragraph(new Run(item.ScheduleList.Name))));
                            

                            // The title cell spans six columns whatever the schedule's column
                            // count is.
                            header.Cells[i].ColumnSpan = 6;
                            for (int h = 0; h < header.Cells.Count; h++)
                            {
                                header.Cells[h].BorderBrush = Brushes.Black;
                                header.Cells[h].FontSize = 10;
                                header.Cells[h].FontWeight = FontWeights.Bold;
                            }
                        }
                        #region Schedule Table Creation for FlowDocument
                        for (int iRow = BodySection.FirstRowNumber; iRow < numberOfRows; iRow++)
                        {
                            j = iRow;
                            j++;
                            // k is one past iRow because table row 0 holds the title: with
                            // FirstRowNumber 0, schedule row 0 goes to table row 1 and row 1 to
                            // table row 2.
                            int k = j;
                          
                            pTable.RowGroups[0].Rows.Add(new TableRow());
                            TableRow row = pTable.RowGroups[0].Rows[k];
                            for (int iCol = BodySection.FirstColumnNumber; iCol < numberOfColumns; iCol++)
                            {
                                string cellText = Schedule.GetCellText(sectype, iRow, iCol);


                                row.Cells.Add(new TableCell(new Paragraph(new Run(cellText))));

                                // All cells added so far are restyled after each new one, so once
                                // the row is complete every cell has a 0.5 black border and size
                                // 10 text.
                                for (int c = 0; c < row.Cells.Count; c++)
                                {
                                    row.Cells[c].BorderThickness = new Thickness(0.5, 0.5, 0.5, 0.5);
                                    row.Cells[c].BorderBrush = Brushes.Black;
                                    row.Cells[c].FontSize = 10;
                                }
                            }
                        }
                        #endregion
                        // Zero spacing lets neighbouring cell borders touch.
                        pTable.CellSpacing = 0;
                        caseflowdoc.Blocks.Add(pTable);
                    }
                }
            }
            CaseFlowDocument = caseflowdoc;
        }

        void Writetorow(SectionType sectype, TableSectionData data, int numberOfRows, int iCol,
            TableValues iv, ViewSchedule Schedule, int iRow, int numberOfColumns)
        {
            string cellText = Schedule.GetCellText(sectype, iRow, iCol);

            // Only the six listed header texts start the collection; any other cell text returns
            // without changing A.
            if (cellText == "Image" || cellText == "Count" || cellText == "Mark" || cellText == "Manufacturer" || cellText == "Model" || cellText == "Cost")
            {
                for (int row = BodySection.FirstRowNumber; row < numberOfRows; row++)
                {

                    Writetocolumn(i, j, SectionType.Body, Schedule, iv, numberOfRows);

                }
            }
        }
        void Writetocolumn(int i, int j, SectionType sectype, ViewSchedule Schedule, TableValues iv, int numberOfRows)
        {
            // The loop reuses the parameter i as its row counter and reads column j. After a Mark,
            // Manufacturer, Model, Cost or Count match, j is set to that name's slot (0, 2, 3, 4
            // or 5), so later rows read that column instead.
            for (i = BodySection.FirstRowNumber; i < numberOfRows; i++)
            {
                string cellText = Schedule.GetCellText(sectype, i, j);

                if (cellText == "Image" || cellText == "Mark" || cellText == "Manufacturer" || cellText == "Model" || cellText == "Count" || cellText == "Cost")
                {
                    if (cellText == "Mark")
                    {
                        j = 0;
                    }
                    else if (cellText == " Image")
                    {
                        j = 1;
                    }
                    else if (cellText == "Manufacturer")
                    {
                        j = 2;
                    }
                    else if (cellText == "Model")
                    {
                        j = 3;
                    }
                    else if (cellText == "Cost")
                    {
                        j = 4;
                    }
                    else if (cellText == "Count")
                    {
                        j = 5;
                    }

                    // iv.Values must already be a list; the same iv is added to A once per match,
                    // so A can hold repeated references to one object.
                    iv.Values.Add(cellText);
                    A.Add(iv);

                }
            }
        }

        #endregion
        public List<TableValues> A { get; set; }

        public TableSectionData BodySection { get; set; }

        public string ReportTitleName
        {
            get { return mReportTitleName; }
            set { mReportTitleName = value; }
        }

        public class TableValues
        {

            /// <summary>
            /// TableValues does not initialize this list; callers must set it before Writetocolumn
            /// adds to it.
            /// </summary>
            public List<string> Values { get; set; }


        }
    }

}
