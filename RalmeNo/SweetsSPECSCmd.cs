using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalmeNo.Utilities;

namespace RalmeNo
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class SweetsSPECSCmd : IExternalCommand
    {
        /// <summary>
        /// Set on every Execute. The static accessors below throw if they are read before the first
        /// run.
        /// </summary>
        static ExternalCommandData _cachedCmdData;

        public static UIApplication CachedUiApp => _cachedCmdData.Application;
        public static Autodesk.Revit.ApplicationServices.Application CachedApp => CachedUiApp.Application;
        public static Document CachedDoc => CachedUiApp.ActiveUIDocument.Document;
        /// <summary>
        /// Same selection flow as the tag command, but the element is kept in a local variable and
        /// the dialog comes from AlviRo.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _cachedCmdData = commandData;
            SweetsApp.PluginSource = "SPECS";

            try
            {
                // An unsaved project, which has an empty PathName, is rejected before any
                // selection prompt appears.
                if (string.IsNullOrEmpty(commandData.Application.ActiveUIDocument.Document.PathName))
                {
                    Autodesk.Revit.UI.TaskDialog.Show("Sweets Product Data", "Project file has not been saved since it was created. Please save the project file and run the command again");
                    return Result.Failed;
                }

                Element famInstance;
                // Make sure we have a known supported element selected before firing up the pane.
                ICollection<ElementId> selectedIds = commandData.Application.ActiveUIDocument.Selection.GetElementIds();
                if (selectedIds.Count == 0)
                {
                    // Repeats the pick until the element is in a known category. Cancelling
                    // throws, and the catch returns Failed.
                    do
                    {
                        // User didn't select anything, let him select
                        Reference r = commandData.Application.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Pick Sweets known family instance to add a TAG");
                        famInstance = commandData.Application.ActiveUIDocument.Document.GetElement(r);
                    } while (famInstance == null || !AlviRo.IsKnownCategory(famInstance.Category.Name));
                }

                else
                {

                    // Check top element if it's good, by filtering
                    FilteredElementCollector collector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document, selectedIds);
                    LogicalOrFilter catFilter = AlviRo.GetSweetLogicalOrFilter();
                    // Only the first filtered element is considered, so the order of the selection
                    // decides which element is used.
                    famInstance = collector.WherePasses(catFilter).FirstElement();
                    // The filter alone is not enough, so the element's category name must also be
                    // known.
                    if (famInstance != null && !AlviRo.IsKnownCategory(famInstance.Category.Name))
                    {
                        // We did find something selected, but it's not registered as sweets element, prob. not a revit sweets element of concern
                        famInstance = null;
                    }
                }

                if (famInstance == null)
                {
                    Autodesk.Revit.UI.TaskDialog.Show("Sweets Product Data", "This Category is currently not supported by the Sweets App for Revit, please check back later for future release support.", TaskDialogCommonButtons.Ok);
                    return Result.Failed;
                }

                // Fire up the Interop.WPF dialog
                AlviRo.SweetTaggingItemSelectDialog(commandData, famInstance);
            }
            catch (Exception)
            {
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
