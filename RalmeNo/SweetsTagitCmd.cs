/*
 * Requires a saved project, then takes the first selected element that passes AlviRo's category
 * filter, or makes the user pick one of a known category. It then opens AlviRo's item select
 * dialog for that element. The chosen element and the command data are stored in static fields
 * shared by every run. Any exception, including a cancelled pick, returns Failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalmeNo.Dialogs;
using RalmeNo.Utilities;

namespace RalmeNo
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class SweetsTagitCmd : IExternalCommand
    {

        /// <summary>
        /// Overwritten on each run, so it holds the element from the most recent one.
        /// </summary>
        static Element famInstance;
        static ExternalCommandData _cachedCmdData;

        /// <summary>
        /// These throw until Execute has stored command data.
        /// </summary>
        public static UIApplication CachedUiApp => _cachedCmdData.Application;
        public static Autodesk.Revit.ApplicationServices.Application CachedApp => CachedUiApp.Application;
        public static Document CachedDoc => CachedUiApp.ActiveUIDocument.Document;


        public Result Execute(ExternalCommandData commandData, ref string msg, ElementSet elemSet)
        {

            _cachedCmdData = commandData;
            // Uses the same ProductTAG source value as the tag editor command.
            SweetsApp.PluginSource = "ProductTAG";
            try
            {
                // A document that has never been saved has an empty PathName, and the command
                // stops here.
                if (string.IsNullOrEmpty(commandData.Application.ActiveUIDocument.Document.PathName))
                {
                    Autodesk.Revit.UI.TaskDialog.Show("Sweets Product Data", "Project file has not been saved since it was created. Please save the project file and run the command again");
                    return Result.Failed;
                }

                // Make sure we have a known supported element selected before firing up the pane.
                ICollection<ElementId> selectedIds = commandData.Application.ActiveUIDocument.Selection.GetElementIds();
                if (selectedIds.Count == 0)
                {
                    do
                    {
                        // User didn't select anything, let him select
                        Reference r = commandData.Application.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Pick Sweets known family instance to add a TAG");
                        // Loops until the picked element's category is known; pressing Esc throws,
                        // and the command ends in the catch.
                        famInstance = commandData.Application.ActiveUIDocument.Document.GetElement(r);
                    } while (famInstance == null || !AlviRo.IsKnownCategory(famInstance.Category.Name));
                }

                else
                {

                    // Check top element if it's good, by filtering
                    FilteredElementCollector collector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document, selectedIds);
                    LogicalOrFilter catFilter = AlviRo.GetSweetLogicalOrFilter();
                    famInstance = collector.WherePasses(catFilter).FirstElement();
                    // A filter match whose category name AlviRo does not know is dropped, which
                    // leads to the unsupported-category message.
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
