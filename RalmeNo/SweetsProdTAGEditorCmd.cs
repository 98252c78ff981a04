/*
 * Checks that the project has been saved, finds one selected or picked element of a category
 * AlviRo knows, and opens the material editor window for it. The element and the command data are
 * kept in static fields, so the Cached properties and the closing handler see whatever the last
 * run stored. If something is already selected, AlviRo's category filter is applied and its first
 * match is used; with nothing selected, the user is asked to pick until a known element is chosen.
 * Any exception, including a cancelled pick, ends the command as Failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalmeNo.Dialogs;
using RalmeNo.MaterialDlg;
using RalmeNo.Utilities;

namespace RalmeNo
{
    /// <summary>
    /// In manual transaction mode, any model change has to open its own Transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class SweetsProdTAGEditorCmd : IExternalCommand
    {
        /// <summary>
        /// Set on each Execute run and read by the closing handler, so it holds the element from
        /// the most recent run.
        /// </summary>
        static Element famInstance;
        static ExternalCommandData _cachedCmdData;

        /// <summary>
        /// Valid only after Execute has run once; before that, _cachedCmdData is null and these
        /// properties throw.
        /// </summary>
        public static UIApplication CachedUiApp => _cachedCmdData.Application;
        public static Autodesk.Revit.ApplicationServices.Application CachedApp => CachedUiApp.Application;
        public static Document CachedDoc => CachedUiApp.ActiveUIDocument.Document;


        public Result Execute(ExternalCommandData commandData, ref string msg, ElementSet elemSet)
        {
            _cachedCmdData = commandData;
            SweetsApp.PluginSource = "ProductTAG";
            try
            {
                // An empty PathName means the document has never been saved.
                if (string.IsNullOrEmpty(commandData.Application.ActiveUIDocument.Document.PathName))
                {
                    Autodesk.Revit.UI.TaskDialog.Show("Sweets Product Data", "Project file has not been saved since it was created. Please save the project file and run the command again");
                    return Result.Failed;
                }

                // Make sure we have a known supported element selected before firing up the pane.
                ICollection<ElementId> selectedIds = commandData.Application.ActiveUIDocument.Selection.GetElementIds();
                // When anything is already selected the user is not prompted, and only the filter
                // below decides.
                if (selectedIds.Count == 0)
                {
                    do
                    {
                        // User didn't select anything, let him select
                        Reference r = commandData.Application.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Pick Sweets known family instance to add a TAG");
                        // Picking an element of an unknown category repeats the prompt; cancelling
                        // the pick throws and is caught below.
                        famInstance = commandData.Application.ActiveUIDocument.Document.GetElement(r);
                    } while (famInstance == null || !AlviRo.IsKnownCategory(famInstance.Category.Name));
                }

                else
                {

                    // Check top element if it's good, by filtering
                    FilteredElementCollector collector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document, selectedIds);
                    LogicalOrFilter catFilter = AlviRo.GetSweetLogicalOrFilter();
                    // FirstElement returns null when no selected element passes the filter.
                    famInstance = collector.WherePasses(catFilter).FirstElement();
                    if (famInstance != null && !AlviRo.IsKnownCategory(famInstance.Category.Name))
                    {
                        // We did find something selected, but it's not registered as sweets element, prob. not a revit sweets element of concern
                        famInstance = null;
                    }
                }

                // Null can only reach this point from the pre-selection branch, because the pick
                // loop cannot exit with null.
                if (famInstance == null)
                {
                    Autodesk.Revit.UI.TaskDialog.Show("Sweets Product Data", "This Category is currently not supported by the Sweets App for Revit, please check back later for future release support.", TaskDialogCommonButtons.Ok);
                    return Result.Failed;
                }

                // Fire up the Interop.WPF dialog
                SweetTaggingItemSelectDialog(commandData, famInstance);
            }
            catch (Exception)
            {
                return Result.Failed;
            }
            return Result.Succeeded;
        }
        


        public static void SweetTaggingItemSelectDialog(ExternalCommandData commandData, Element famInst)
        {
            // Screens taller than 1000 use 1000 and other screens lose 150, so a height of 900
            // gives 750; the result becomes the window's minimum height.
            Process thisProcess = Process.GetCurrentProcess();
            var height = SystemParameters.VirtualScreenHeight;
            if (height > 1000)
            {
                height = 1000;
            }
            else
            {
                height = height - 150;
            }
            var revitUserControl = new MaterialView();
            Window prodTagEditorDlg = new Window
            {
                Name = "SweetsProdTAGEditorDlg",
                Content = revitUserControl,
                Title = "Sweets App Assembly Editor",
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.NoResize,                 // default is CanResize
                WindowStyle = WindowStyle.SingleBorderWindow,   // default is SingleBorderWindow
                WindowStartupLocation = WindowStartupLocation.CenterScreen,  // default is WindowsDefaultLocation                
                Width = 900,
                MinWidth = 780,
                MinHeight = height,
                SizeToContent = SizeToContent.Height
            };
            var vm = new MaterialVm(commandData, famInst, prodTagEditorDlg);
            prodTagEditorDlg.DataContext = vm;
            // Let WPF know who owns the window, this is what makes the window modal but still interact-able 
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(prodTagEditorDlg);
            windowInteropHelper.Owner = thisProcess.MainWindowHandle;
            // ShowDialog blocks until the window closes, so Execute returns only after the editor
            // ends.
            prodTagEditorDlg.ShowDialog();
        }

        /// <summary>
        /// Returns early unless the data context is a ProductTAGEditorVM with no browser view open
        /// and an element is stored; otherwise it formats the element's known category into
        /// AlviRo.SweetsPostdataUrl to build a Uri.
        /// </summary>
        private static void ProdTAGEditorDlg_Closing(object sender, CancelEventArgs e)
        {
            var window = sender as Window;
            if (window != null)
            {
                var vm = window.DataContext as ProductTAGEditorVM;
                if (vm == null) return;

                if (vm.HasBrowserViewOpen) return;
                if (famInstance == null) return;
                var ourCat = AlviRo.GetKnownCategory(famInstance.Category.Name);
                var callback = new Uri(string.Format(AlviRo.SweetsPostdataUrl, ourCat));
            }
        }

    }
}
