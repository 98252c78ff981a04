using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;

namespace RalmeNo.Commands
{
    /// <summary>
    /// Revit command that saves the active document's post data to a JSON file the user chooses,
    /// through AlviRo.SavePostdata; any exception is reported to Revit as Failed.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SavePostData : IExternalCommand
    {
        static ExternalCommandData _cachedCmdData;
        public static UIApplication CachedUiApp
        {
            get { return _cachedCmdData.Application; }
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _cachedCmdData = commandData;
            try
            {
                if (CachedUiApp != null)
                {
                    AlviRo.SavePostdata(CachedUiApp.ActiveUIDocument);
                }
            }
            catch (Exception)
            {
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
