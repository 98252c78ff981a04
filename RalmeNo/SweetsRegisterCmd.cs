/*
 * Sends AlviRo post data for the active document and then shows the account registration dialog,
 * marking this app as the source. An exception from either step returns Failed.
 */
using System;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;
using MelnoRo.Dialogs.Profile;

namespace RalmeNo
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class SweetsRegisterCmd : IExternalCommand
    {
        /// <summary>
        /// Passed to the registration dialog as the name of the source system.
        /// </summary>
        private string _recordSourceSystem = "Sweets app for Revit";
        static ExternalCommandData _cachedCmdData;

        public static UIApplication CachedUiApp => _cachedCmdData.Application;
        public static Autodesk.Revit.ApplicationServices.Application CachedApp => CachedUiApp.Application;
        public static Document CachedDoc => CachedUiApp.ActiveUIDocument.Document;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _cachedCmdData = commandData;
            SweetsApp.PluginSource = "Register";

            try
            {
                // Runs before the dialog, so post data is sent even if the user then closes the
                // dialog.
                AlviRo.SendPostData(CachedUiApp.ActiveUIDocument);
                var ds = new DialogService();
                ds.ShowRegisterAccount(_recordSourceSystem);
            }
            catch (Exception)
            {
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
