/*
 * Shows the project report dialog from a Revit external command and, after the user closes it and
 * agrees to save, writes the dialog's values back into the model. ProjectReportDlg builds the WPF
 * window, binds it to a ProjectReportsDlgVm, parents it to the Revit main window and shows it
 * modally. The save question is asked only after ShowDialog returns. On Yes, the view model stores
 * its values and AlviRo.SendPostData runs. One transaction then writes name, address, author,
 * issue date, organization and the budget parameter into the document's project information.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using RalmeNo.Dialogs;
using RalmeNo.Utilities;
using Document = Autodesk.Revit.DB.Document;
using Window = System.Windows.Window;

namespace RalmeNo
{
    /// <summary>
    /// Manual transaction mode lets the command open its own Transaction, which the save step needs
    /// in order to change ProjectInformation.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class ProjectReportCmd : IExternalCommand
    {
        internal Window ProjectReportDlgBar = null;   
        internal Window ProgressBarDlg = null;
        /// <summary>
        /// View model bound to the window; it carries the user's edits out of the dialog and into
        /// the save step after the dialog has closed.
        /// </summary>
        private ProjectReportsDlgVm content;
        
        #region IExternalCommand Members
       
        /// <summary>
        /// Returns Succeeded whether or not the user chose to save.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ProjectReportDlg(commandData);

            return Result.Succeeded;
          

        }
        #endregion

        public void ProjectReportDlg(ExternalCommandData commandData)
        {

            UIDocument uidoc = commandData.Application.ActiveUIDocument;

            // Measures only the window setup and binding, not the time the dialog stays open,
            // because it is stopped before ShowDialog.
            var timerReportWindow = new Stopwatch();

            timerReportWindow.Start();
            
            var thisProcess = Process.GetCurrentProcess();

            ProjectReportDlgBar = new Window
            {
                Title = "Project Report",
                Content = new ProjectReportsDlg(),
                ShowInTaskbar = false,
                WindowStyle = System.Windows.WindowStyle.SingleBorderWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                Width = 900,
                Height = 700,
                ResizeMode = System.Windows.ResizeMode.NoResize

            };
            content = new ProjectReportsDlgVm(commandData, ProjectReportDlgBar);
            

            content.mProjectReportInfo = new Export.ProjectReportInfo();
            ProjectReportDlgBar.DataContext = content;

            // Making the Revit process's main window the owner keeps the WPF dialog in front of
            // Revit and ties it to that window.
            var reportWindowOwnerHandle = new System.Windows.Interop.WindowInteropHelper(ProjectReportDlgBar);

            reportWindowOwnerHandle.Owner = thisProcess.MainWindowHandle;
            
            timerReportWindow.Stop();

            MelnoRo.Logging.Logger.Log(string.Format("Time to generate report window for {0} is {1}", uidoc.Document.Title, timerReportWindow.Elapsed.ToString()));
            


            if (ProjectReportDlgBar != null)
            {
                // ShowDialog blocks until the user closes the window, so the save prompt below
                // appears only afterwards.
                ProjectReportDlgBar.ShowDialog();

            }

            if (ProjectReportDlgBar != null)
                
            {
                // The prompt comes after the dialog has closed, so answering No discards every
                // edit made in it and writes nothing to the model.
                var result = System.Windows.Forms.MessageBox.Show("Save the setting before closing the dialog ?", "Confirmation", System.Windows.Forms.MessageBoxButtons.YesNo);

                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                   // Stores the edited values in the view model's report info before the window is
                   // closed and before the model is written.
                   content.AddValuetoProjectreportInfo();
                    ProjectReportDlgBar.Close();
                    
                    AlviRo.SendPostData(uidoc);
                    

                    #region Project information update
                    UIApplication uiApp = commandData.Application;
                    var doc = uiApp.ActiveUIDocument.Document;

                    // One transaction covers every project-information write, so all of them are
                    // committed together as a single named change.
                    Transaction deleteUpdateTransaction = new Transaction(doc, "updating project info");

                    try
                    {
                        deleteUpdateTransaction.Start();

                        
                        var projectinfo = doc.ProjectInformation;

                        if (content != null)
                        {
                            // A failure here is reported but does not stop the commit, so
                            // properties assigned before the failing one are kept and later ones
                            // are skipped.
                            try
                            {
                                projectinfo.Name = content.ProjectName;
                                projectinfo.Address = content.Location;
                                projectinfo.Author = content.Author;
                                projectinfo.IssueDate = content.Date;
                                projectinfo.OrganizationName = content.Company;
                            }
                            catch (Exception ex)
                            {
                                TaskDialog.Show("Sweets Project Reports", "The project information could not be saved: " + ex.Message);
                            }
                            try
                            {
                                // Keeps only digits and dots, so "$1,250.50" becomes "1250.50" and
                                // parses as 1250.5 in any locale. Text with no digits, or several
                                // dots, makes double.Parse throw and the budget is skipped.
                                var projectcost =
                                    Regex.Replace(content.ProjectBudget, "[^0-9\\.]+", string.Empty);
                                var projectbudget = double.Parse(projectcost, CultureInfo.InvariantCulture);
                                // The budget is written only when the project parameter exists and
                                // can be found on ProjectInformation; otherwise nothing is stored
                                // and no message is shown.
                                if (AlviRo.HasProjectParameter(doc, AlviRo.ProjectBudget))
                                {
                                    var projectinformation = doc.ProjectInformation;
                                    if (projectinformation != null)
                                    {
                                        var sweetsParameter = AlviRo.GetParameter(projectinformation,
                                            AlviRo.ProjectBudget);
                                        if (sweetsParameter != null)
                                        {
                                            sweetsParameter.Set(projectbudget);
                                        }
                                    }
                                }

                            }
                            catch (Exception) { }

                        }
                        // Commit also runs after a reported or swallowed failure above, so partial
                        // writes are saved.
                        deleteUpdateTransaction.Commit();
                    }
                    finally
                    {
                        // Dispose runs even if Start or Commit throws.
                        if (deleteUpdateTransaction != null)
                            deleteUpdateTransaction.Dispose();
                    }

                    #endregion
                }
            }
        }
    }


}
