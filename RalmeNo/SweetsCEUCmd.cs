using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;

namespace RalmeNo
{
    /// <summary>
    /// Same flow as SweetsCADCmd, tagged with source "CEU".
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SweetsCEUCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Set before the try so the source is recorded even if the command fails.
            SweetsApp.PluginSource = "CEU";
            try
            {
                // An empty path means the project was never saved; the command stops.
                if (string.IsNullOrEmpty(commandData.Application.ActiveUIDocument.Document.PathName))
                {
                    TaskDialog.Show("Sweets Product Data", "Project file has not been saved since it was created. Please save the project file and run the command again");
                    return Result.Cancelled;
                }
                Element element;
               
                ICollection<ElementId> ids = commandData.Application.ActiveUIDocument.Selection.GetElementIds();
                // Without a selection, picking repeats until an element of a known category is
                // chosen.
                if (ids.Count == 0)
                {
                    do
                    {
                        Reference reference = commandData.Application.ActiveUIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "Pick Sweets known family instance to add a TAG");
                        element = commandData.Application.ActiveUIDocument.Document.GetElement(reference);

                    } while (element == null || !element.Category.Name.IsKnownCategory());

                }
                else
                {
                    var collector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document, ids);
                    var logicalOrFilter = AlviRo.GetSweetLogicalOrFilter();
                    // Only the first preselected element that passes the filter is tagged.
                    element = collector.WherePasses(logicalOrFilter).FirstElement();

                    if (element != null && !element.Category.Name.IsKnownCategory())
                    {
                        element = null;
                    }
                }
                if (element == null)
                {
                    TaskDialog.Show("Sweets Product Data", "This Category is currently not supported by the Sweets App for Revit, please check back later for future release support.", TaskDialogCommonButtons.Ok);
                    return Result.Cancelled;
                }
                AlviRo.SweetTaggingItemSelectDialog(commandData, element);
            }
            catch (Exception)
            {
                return Result.Cancelled;
            }
            return Result.Succeeded;
        }
    }
}
