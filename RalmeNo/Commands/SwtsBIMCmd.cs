/*
 * Revit command that opens a modal WPF window hosting BrowserViewDlg on AlviRo.BimSearchURL_Dev,
 * but only after the active project has been saved. Execute first caches the command data in a
 * static field and sets SweetsApp.PluginSource to "BIM". DisplayTagItBrowserWindow then reads the
 * active document back through that cached field, so it has to run after Execute has stored it. An
 * unsaved project shows a task dialog and returns Failed, and any exception also returns Failed
 * with its message.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;
using System.Windows.Interop;
using RalmeNo.Dialogs;
using System.Diagnostics;
using System.Windows.Forms;


namespace RalmeNo.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SwtsBIMCmd : IExternalCommand
    {
        #region Global Cached Variables
        static ExternalCommandData _cachedCmdData;
        public static UIApplication CachedUiApp
        {
            get { return _cachedCmdData.Application; }
        }
        public static Autodesk.Revit.ApplicationServices.Application CachedApp
        {
            get { return CachedUiApp.Application; }
        }
        public static Autodesk.Revit.DB.Document CachedDoc
        {
            get { return CachedUiApp.ActiveUIDocument.Document; }
        }

        #endregion

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _cachedCmdData = commandData;

            // This is set before the saved-file check, so the value changes even when the command
            // then fails.
            SweetsApp.PluginSource = "BIM";

            try
            {
                // PathName is empty for a project that has never been saved to disk, which stops
                // the browser from opening.
                if (String.IsNullOrEmpty( commandData.Application.ActiveUIDocument.Document.PathName))
                {
                    TaskDialog.Show("Sweet Download File", String.Format("Project file has not been saved since it was created. Please save the project file and run the command again"));

                    return Autodesk.Revit.UI.Result.Failed;
                }
                else
                {
                   DisplayTagItBrowserWindow();
                }
            }
            catch (Exception ex) 
            {
                message = ex.Message;
                return Autodesk.Revit.UI.Result.Failed;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public void DisplayTagItBrowserWindow()
        {
            // Always opens the development search URL from AlviRo.
            Uri sweetsPath = new Uri(AlviRo.BimSearchURL_Dev);

            BrowserViewDlg theBrowser =  new BrowserViewDlg(SwtsBIMCmd.CachedUiApp.ActiveUIDocument, sweetsPath, String.Empty);

            // With SizeToContent set to Manual, the window does not grow to fit the browser
            // content, and the user can resize it with the grip but not below 750 units high.
            System.Windows.Window SweetsBrowser = new System.Windows.Window()
            {
                Name = "SweetsBrowser",
                Content = theBrowser,
                Title = "Sweets App ",
                ShowInTaskbar = false,
                ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip,
                WindowStyle = System.Windows.WindowStyle.SingleBorderWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                MinHeight = 750,   
                SizeToContent = System.Windows.SizeToContent.Manual,
            };

            // set the parent 

            Process proc = Process.GetCurrentProcess();
            // Making Revit's main window the owner keeps this dialog in front of Revit. ShowDialog
            // then blocks until the user closes it, so Execute returns only after that.
            WindowInteropHelper parentWindow = new WindowInteropHelper(SweetsBrowser);
            parentWindow.Owner = proc.MainWindowHandle;
            SweetsBrowser.ShowDialog();
        }

        private void sweetBrowser_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            System.Windows.Window bw = sender as System.Windows.Window;
            if (bw != null)
            {
                if (bw.DialogResult.HasValue && bw.DialogResult.Value == true)
                {
                }
            }
        }
    }
}
