/*
 * Revit external command that finds one element of a supported category and hands it to AlviRo's
 * tag selection dialog. Execute first caches the command data in a static field and marks the
 * plugin source as "CAD", then refuses unsaved documents. If nothing is preselected the user picks
 * elements until one has a known category; otherwise the preselection is filtered and its first
 * matching element used. User cancel maps to Cancelled, and any other exception maps to Failed
 * with its message.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalmeNo.Utilities;

namespace RalmeNo
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SweetsCADCmd : IExternalCommand
    {
        #region Fields
        /// <summary>
        /// keep commanddata alive for programmatically import still abailable 
        /// </summary>
        static ExternalCommandData _cachedCmdData;

        #endregion

        #region Properties

        /// <summary>
        /// Valid only after Execute has run once; before that the static field is null and this
        /// throws NullReferenceException.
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

        /// <summary>
        /// Reads the active document at access time, which may differ from the one open when the
        /// command ran.
        /// </summary>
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
            SweetsApp.PluginSource = "CAD";
            try
            {
                // An empty PathName means the document was never saved, so the command stops
                // before any selection.
                if (string.IsNullOrEmpty(commandData.Application.ActiveUIDocument.Document.PathName))
                {
                    TaskDialog.Show("Sweets Product Data", "Project file has not been saved since it was created. Please save the project file and run the command again");
                    return Result.Cancelled;
                }
                Element element;
                ICollection<ElementId> ids = commandData.Application.ActiveUIDocument.Selection.GetElementIds();
                if (ids.Count == 0)
                {
                    // Loops until the pick has a known category; pressing Esc throws
                    // OperationCanceledException, caught below as Cancelled. An element without a
                    // category throws at Category.Name and ends as Failed.
                    do
                    {

                        Reference reference = commandData.Application.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Pick Sweets known family instance to add a TAG");
                        element = commandData.Application.ActiveUIDocument.Document.GetElement(reference);

                    } while (element == null || !element.Category.Name.IsKnownCategory());

                }
                else
                {
                    var collector = new FilteredElementCollector(commandData.Application.ActiveUIDocument.Document, ids);
                    var logicalOrFilter = AlviRo.GetSweetLogicalOrFilter();
                    element = collector.WherePasses(logicalOrFilter).FirstElement();

                    // Only the first element passing the filter is checked; if its category is
                    // unknown, no other selected element is tried.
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
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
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
