/*
 * A Revit ribbon command that runs the login flow through SessionProvider with a profile dialog
 * service. It sets the ribbon buttons from the outcome: enabled after a successful login and
 * disabled otherwise. It also records "Login" as the plugin source and caches the command data for
 * the static accessors.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalmeNo.Utilities;
using MelnoRo.Dialogs.Profile;
using MelnoRo.SessionManagement;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace RalmeNo
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SweetsLoginCmd : IExternalCommand
    {
        private static ExternalCommandData _cachedCmdData;
        public static UIApplication CachedUiApp { get { return _cachedCmdData.Application; } }
        public static Application CachedApp { get { return CachedUiApp.Application; } }
        public static Document CachedDoc { get { return CachedUiApp.ActiveUIDocument.Document; } }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _cachedCmdData = commandData;
            SweetsApp.PluginSource = "Login";

            try
            {
                var dialogService = new MelnoRo.Dialogs.Profile.DialogService();

                // The dialog service is passed in so that SessionProvider can show whatever login
                // prompts it needs.
                bool hasLoggedIn = SessionProvider.Login(dialogService);

                if (hasLoggedIn)
                {
                    SweetsApp.SetRibbonButtonsEnabled(true);
                    return Result.Succeeded;
                }
                else
                {
                    // A failed or cancelled login disables the buttons even if they were enabled
                    // before.
                    SweetsApp.SetRibbonButtonsEnabled(false);
                    return Result.Failed;
                }
            }
            catch (Exception)
            {

                // The exception is swallowed without setting a message, and the ribbon buttons
                // keep their previous state.
                return Result.Failed;
            }
        }
    }
}
