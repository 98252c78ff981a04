/*
 * Runs a Revit command that picks one family instance of a recognized category and opens a modal
 * WPF editor for it. The instance comes from the current selection if there is one, or otherwise
 * from repeated interactive picks. Execute stores the command data in a static field that the
 * Cached* properties read. The chosen instance is kept in the static famInstance field, which the
 * window's Closing handler also reads. When the window closes without a browser view open, the
 * handler posts data for the active document. The project must have been saved first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalmeNo.MaterialDlg;
using RalmeNo.Utilities;

namespace RalmeNo {
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SweetsTagitCmd2 : IExternalCommand {
        // members
        private static Element famInstance;
        private static ExternalCommandData _cachedCmdData;

        /// <summary>
        /// These accessors dereference _cachedCmdData, so they throw a NullReferenceException if
        /// Execute has not run yet; CachedDoc reads whichever document is active at the time of the
        /// call.
        /// </summary>
        public static UIApplication CachedUiApp {
            get {
                return _cachedCmdData.Application;
            }
        }
        public static Autodesk.Revit.ApplicationServices.Application CachedApp {
            get {
                return CachedUiApp.Application;
            }
        }
        public static Document CachedDoc {
            get {
                return CachedUiApp.ActiveUIDocument.Document;
            }
        }

        public Result Execute(ExternalCommandData commandData, ref string msg, ElementSet elemSet) {
            _cachedCmdData = commandData;
            SweetsApp.PluginSource = "ProductTAG";
            try {
                // An unsaved project has an empty PathName, so this stops before any selection or
                // dialog work.
                if (string.IsNullOrEmpty(commandData.Application.ActiveUIDocument.Document.PathName)) {
                    TaskDialog.Show("Sweets Product Data", "Project file has not been saved since it was created. Please save the project file and run the command again");
                    return Result.Cancelled;
                }
                ICollection<ElementId> selElements = commandData.Application.ActiveUIDocument.Selection.GetElementIds();
                if (selElements.Count == 0) {
                    // Keeps prompting until the picked element's category name is recognized.
                    // Pressing Esc throws OperationCanceledException, which the handler below
                    // turns into Cancelled.
                    do {
                        var instanceOfType = ObjectType.Element;
                        var instRef = commandData.Application.ActiveUIDocument.Selection.PickObject(instanceOfType, "Pick Sweets known family instance to add a TAG");
                        famInstance = commandData.Application.ActiveUIDocument.Document.GetElement(instRef);
                    } while (famInstance is null || !AlviRo.IsKnownCategory(famInstance.Category.Name));
                } else {
                    // find instances in the selset already selected in other plugin util
                    var collector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document, selElements);
                    var catFilter = AlviRo.GetSweetLogicalOrFilter();
                    // FirstElement returns null when nothing passes the filter; when several
                    // selected elements match, only the first is edited.
                    famInstance = collector.WherePasses(catFilter).FirstElement();
                    // The category name is checked again after the filter, and a failed check
                    // clears the instance so the unsupported-category message below is shown.
                    if (famInstance != null && !AlviRo.IsKnownCategory(famInstance.Category.Name))
                    {
                        famInstance = null;
                    }
                }

                if (famInstance == null) {
                    TaskDialog.Show("Sweets Product Data", "This Category is currently not supported by the Sweets App for Revit, please check back later for future release support.", TaskDialogCommonButtons.Ok);
                    return Result.Cancelled;
                }

                // ShowDialog blocks, so Succeeded is returned only after the editor window has
                // closed.
                SweetMaterialSelectDialog(commandData, famInstance);
            } catch (Autodesk.Revit.Exceptions.OperationCanceledException) {
                return Result.Cancelled;
            } catch (Exception ex) {
                // The exception text goes back to Revit through the ref msg parameter alongside
                // Failed.
                msg = ex.Message;
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        public static void SweetMaterialSelectDialog(ExternalCommandData commandData, Element famInst) {
            var curprocess = Process.GetCurrentProcess();

            // Minimum height rule: screens taller than 1000 give 1000, smaller ones lose 150. For
            // example, 1080 gives 1000 and 900 gives 750. Because MinHeight outranks Height, the
            // window opens at this height rather than 450, and NoResize then fixes it.
            double height = SystemParameters.VirtualScreenHeight;
            if (height > 1000)
                height = 1000;
            else
                height -= 150;  // remove vscroll problem. 

            var win = new Window {
                Name = "SweetsMaterialBrowser",
                Content = new MaterialView(),
                Title = "Sweets App Assembly Editor",
                ShowInTaskbar = false,

                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.SingleBorderWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Width = 800,
                Height = 450,
                MinWidth = 720,
                MinHeight = height,
                SizeToContent = SizeToContent.Manual
            };
            var model = new MaterialVm(commandData, famInst, win) {
                IsSweetsConstruction = true
            };

            win.DataContext = model;

            // Owning the window by Revit's main window handle keeps the dialog in front of Revit
            // while it is shown.
            var helper = new WindowInteropHelper(win);
            helper.Owner = curprocess.MainWindowHandle;
            // The handler must be attached before ShowDialog, because that call does not return
            // until the window is closed.
            win.Closing += MaterialDlg_Closing;
            win.ShowDialog();
        }

        /// <summary>
        /// This handler uses the static famInstance, not the famInst argument passed to the dialog.
        /// Nothing is posted if the sender is not a Window, its DataContext is not a MaterialVm, or
        /// the model still reports a browser view open.
        /// </summary>
        private static void MaterialDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            var win = sender as Window;
            if (win != null) {
                var model = win.DataContext as MaterialVm;
                if (model != null && !model.HasBrowserViewOpen) {
                    // force delivery new Compound Elevation Construction String because the Construction String Editor was closed .
                    if (famInstance != null) {
                        AlviRo.SendPostData(CachedUiApp.ActiveUIDocument);
                    }
                }
            }
        }
    }
}
