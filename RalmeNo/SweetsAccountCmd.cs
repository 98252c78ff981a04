/*
 * A Revit ribbon command that opens the account-editing dialog, but only after
 * SessionProvider.EnsureValidSession returns true.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MelnoRo.Dialogs.Profile;
using MelnoRo.SessionManagement;

namespace RalmeNo
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SweetsAccountCmd : IExternalCommand
    {
        #region IExternalCommand Members

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // ensure that the user is logged in
            if (SessionProvider.EnsureValidSession())
            {
                MelnoRo.Dialogs.IDialogService dialogService = new MelnoRo.Dialogs.Profile.DialogService();
                dialogService.ShowEditAccount();

                return Result.Succeeded;
            }

            // Reached when no valid session could be ensured; the command fails without setting a
            // message.
            return Result.Failed;
        }

        #endregion
    }
}
