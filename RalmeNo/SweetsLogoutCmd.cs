/*
 * A Revit ribbon command that ends the session through SessionProvider and then disables the
 * ribbon buttons. It records "Logout" as the plugin source and caches the command data for the
 * static accessors.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;
using MelnoRo.SessionManagement;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace RalmeNo
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SweetsLogoutCmd : IExternalCommand
    {
        private static ExternalCommandData _cachedCmdData;
        public static UIApplication CachedUiApp { get { return _cachedCmdData.Application; } }
        public static Application CachedApp { get { return CachedUiApp.Application; } }
        public static Document CachedDoc { get { return CachedUiApp.ActiveUIDocument.Document; } }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _cachedCmdData = commandData;
            SweetsApp.PluginSource = "Logout";

            try
            {
                SessionProvider.Logout();

                // Runs only after Logout returns normally. If Logout throws, the buttons stay as
                // they were.
                SweetsApp.SetRibbonButtonsEnabled(false);

                return Result.Succeeded;
            }
            catch (Exception)
            {

                // Failure is returned without a message, so Revit shows no error text.
                return Result.Failed;
            }
        }
    }
}
