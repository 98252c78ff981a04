/*
 * A Revit ribbon command that records "Environment" as the plugin source and opens the environment
 * dialog. It caches the command data in a static field for the static accessors. Any exception
 * from the dialog becomes the command's failure message.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;
using MelnoRo.DataAccess.DataTransferObjects;
using MelnoRo.SessionManagement;
using Application = Autodesk.Revit.ApplicationServices.Application;
namespace RalmeNo
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SweetsEnvironmentCmd : IExternalCommand
    {
        private static ExternalCommandData _cachedCmdData;
        public static UIApplication CachedUiApp { get { return _cachedCmdData.Application; } }
        public static Application CachedApp { get { return CachedUiApp.Application; } }
        public static Document CachedDoc { get { return CachedUiApp.ActiveUIDocument.Document; } }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Cached before anything else, so the static accessors work even if the dialog later
            // throws.
            _cachedCmdData = commandData;
            SweetsApp.PluginSource = "Environment";

            try
            {
                var dialogService = new MelnoRo.Dialogs.Profile.DialogService();
                dialogService.ShowEnvironmentDialog();

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Revit shows this message to the user when the command returns Failed.
                message = ex.Message;
                return Result.Failed;
            }
        }
    }

}
