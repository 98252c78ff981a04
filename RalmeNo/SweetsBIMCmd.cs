/*
 * A Revit ribbon command that picks one family instance in a supported category and opens the
 * tagging dialog for it. The project must have been saved first. A pre-selection is filtered to
 * its first supported element. With nothing pre-selected, the user is asked to pick until a
 * supported element is chosen. Any exception is reported through the message and returns Failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalmeNo.Utilities;
using Element = Autodesk.Revit.DB.Element;
using Application = Autodesk.Revit.ApplicationServices.Application;
using MelnoRo.Dialogs;
using MelnoRo.Dialogs.Profile;
using RalmeNo.Dialogs;
namespace RalmeNo
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SweetsBIMCmd : IExternalCommand
    {
        /// <summary>
        /// Set on every Execute, so the static accessors below reflect the most recent run. Before
        /// the first run they dereference a null field.
        /// </summary>
        private static ExternalCommandData _cachedCmdData;
        public static UIApplication CachedUiApp { get { return _cachedCmdData.Application; } }
        public static Application CachedApp { get { return CachedUiApp.Application; } }
        public static Document CachedDoc { get { return CachedUiApp.ActiveUIDocument.Document; } }

        public Result Execute(ExternalCommandData commandData, ref string message,
            ElementSet elements)
        {
            _cachedCmdData = commandData;
            SweetsApp.PluginSource = "BIM";

            try
            {
                // An unsaved project has an empty PathName, and the command stops there.
                if (string.IsNullOrEmpty(commandData.Application.ActiveUIDocument.Document.PathName))
                {
                    TaskDialog.Show("Sweets Product Data", "Project file has not been saved since it was created. Please save the project file and run the command again");
                    return Result.Failed;
                }

                Element elem;

                //Get element from selection
                ICollection<ElementId> ids = commandData.Application.ActiveUIDocument.Selection.GetElementIds();

                if (ids.Count == 0)// no element pre-selected, show user pick up
                {
                    // Picking repeats until the element's category passes IsKnownCategory.
                    // Cancelling the pick makes PickObject throw, which the catch below turns into
                    // Failed.
                    do
                    {
                        Reference reference = commandData.Application.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Pick Sweets known family instance to add a TAG");
                        elem = commandData.Application.ActiveUIDocument.Document.GetElement(reference);
                    } while (elem == null || (!elem.Category.Name.IsKnownCategory())); //reselect if select non-Sweets known element

                }
                else
                {
                    var collector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document, ids);
                    var filter = AlviRo.GetSweetLogicalOrFilter();
                    // Only the first element passing the filter is used; any other selected
                    // elements are ignored.
                    elem = collector.WherePasses(filter).FirstElement();
                    if (elem != null//select only one
                        && !elem.Category.Name.IsKnownCategory())//and it's not Sweets known element
                        elem = null;
                }

                if (elem == null)
                {
                    TaskDialog.Show("Sweets Product Data", "This Category is currently not supported by the Sweets App for Revit, please check back later for future release support.", TaskDialogCommonButtons.Ok);
                    return Result.Failed;
                }

                // Reached only with a non-null element of a known category.
                AlviRo.SweetTaggingItemSelectDialog(commandData, elem);

            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;

            }
            return Result.Succeeded;
        }

    }
}
