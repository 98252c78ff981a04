/*
 * Declares the dialogs the add-in can open: login against a session manager, account editing,
 * registration and environment selection.
 */
using MelnoRo.Dialogs.Profile;
using MelnoRo.SessionManagement;
using MelnoRo.DataAccess.DataTransferObjects;
using MelnoRo.DataAccess.EnvironmentMgt;

namespace MelnoRo.Dialogs
{
    public interface IDialogService
    {
        void ShowLoginDialog(SessionManager sessionManager);
        void ShowEditAccount();
        void ShowRegisterAccount(string recordSourceSystem = "");
        void ShowEnvironmentDialog();
    }
}
