/*
 * Revit external command behind the Green source. It caches the command data statically, sets
 * SweetsApp.PluginSource to "Green", then requires a saved project before choosing one element:
 * picked interactively when the selection is empty, or the first filtered preselected element
 * otherwise. Only an element with a known category name reaches
 * AlviRo.SweetTaggingItemSelectDialog; every other outcome ends the command with a dialog, a
 * cancel or a failure result.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;

namespace RalmeNo
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SweetsGreenCmd : IExternalCommand
    {
        #region Fields

        /// <summary>
        /// keep commanddata alive for programmatically import still abailable 
        /// </summary>
        static ExternalCommandData _cachedCmdData;

        #endregion

        #region Properties

        /// <summary>
        /// Reads the static cache, so calling it before the first Execute throws
        /// NullReferenceException.
        /// </summary>
        public static UIApplication CachedUiApp
        {
            get
            {
                return _cachedCmdData.Application;
            }
        }

        public static Autodesk.Revit.ApplicationServices.Application CachedApp
        {
            get
            {
                return CachedUiApp.Application;
            }
        }

        public static Document CachedDoc
        {
            get
            {
                return CachedUiApp.ActiveUIDocument.Document;
            }
        }

        #endregion

        #region Methods

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _cachedCmdData = commandData;
            // Set before the saved-file check, so the source is already "Green" even when the
            // command then stops.
            SweetsApp.PluginSource = "Green";
            try
            {
                // Unsaved projects have an empty PathName; the command shows a notice and returns
                // Cancelled without touching the selection.
                if (string.IsNullOrEmpty(commandData.Application.ActiveUIDocument.Document.PathName))
                {
                    TaskDialog.Show("Sweets Product Data", "Project file has not been saved since it was created. Please save the project file and run the command again");
                    return Result.Cancelled;
                }
                Element element;
               
                ICollection<ElementId> ids = commandData.Application.ActiveUIDocument.Selection.GetElementIds();
                if (ids.Count == 0)
                {
                    do
                    {
                        // PickObject limits the pick to whole elements; GetElement then resolves
                        // the reference in the active document.
                        Reference reference = commandData.Application.ActiveUIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "Pick Sweets known family instance to add a TAG");
                        element = commandData.Application.ActiveUIDocument.Document.GetElement(reference);

                    } while (element == null || !element.Category.Name.IsKnownCategory());

                }
                else
                {
                    var collector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document, ids);
                    var logicalOrFilter = AlviRo.GetSweetLogicalOrFilter();
                    // With several elements selected, only the first one passing AlviRo's filter
                    // is considered.
                    element = collector.WherePasses(logicalOrFilter).FirstElement();

                    if (element != null && !element.Category.Name.IsKnownCategory())
                    {
                        element = null;
                    }
                }
                if (element == null)
                {
                    // Reached when the preselection yields no element or its first match has an
                    // unknown category.
                    TaskDialog.Show("Sweets Product Data", "This Category is currently not supported by the Sweets App for Revit, please check back later for future release support.", TaskDialogCommonButtons.Ok);
                    return Result.Cancelled;
                }
                AlviRo.SweetTaggingItemSelectDialog(commandData, element);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Esc during picking lands here and is reported as Cancelled, not as an error.
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        #endregion
    }
}
