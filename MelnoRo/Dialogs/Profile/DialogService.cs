using System;
using System.Windows;

namespace MelnoRo.Dialogs.Profile
{
    /// <summary>
    /// The window fields are static, so every DialogService instance shares and replaces the same
    /// login and profile windows.
    /// </summary>
    public class DialogService : IDialogService
    {
        static Login _loginWindow = null;
        static ProfileWindow _profileWindow = null;
        //********************************************************************
        ///Name:         ShowLoginDialog
        ///Description:  This Method will load the Login Window
        //********************************************************************/
        public void ShowLoginDialog(SessionManagement.SessionManager sessionManager)
        {
            // The view model is rebuilt on each call, so no login state carries over between
            // dialogs.
            LoginViewModel viewModel = new LoginViewModel(sessionManager);
            //First load the username otherwise with null window restart login will fail
            viewModel.LoadUserName();
            //Pass the ViewModel to the Login with the window
            _loginWindow = new Login(this) { DataContext = viewModel };
            //Set the Owner of the window to main window for modal dialog mode
            System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
            // WindowInteropHelper lets the owner be set from a raw window handle instead of a WPF
            // Window reference.
            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(_loginWindow);
            // Owning the dialog by the process main window keeps it above that window and
            // minimises it with it; this only takes effect before ShowDialog.
            helper.Owner = process.MainWindowHandle;
            // ShowDialog blocks until the login window closes; _loginWindow keeps pointing to it
            // afterwards.
            _loginWindow.ShowDialog();

        }

        //********************************************************************
        ///Name:         ShowEditAccount
        ///Description:  This Method will load the Edit Account Window
        //********************************************************************/
        public void ShowEditAccount()
        {
            // Only one profile window is tracked, so editing and registering never create a second
            // one while the first is visible.
            if (_profileWindow != null
                && _profileWindow.IsVisible)
            {
                _profileWindow.BringIntoView();                    
            }
            else
            {
                //else create a new window
                _profileWindow = new ProfileWindow();
                // false selects edit mode; registration passes true.
                UserProfileWindowViewModel viewModel = new UserProfileWindowViewModel(false, _profileWindow);
                _profileWindow.DataContext = viewModel;
                System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
                System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(_profileWindow);
                helper.Owner = process.MainWindowHandle;
                _profileWindow.ShowDialog();
            }
        }

        //********************************************************************
        ///Name:         ShowRegisterAccount
        ///Description:  This Method will load the Account Registration Window
        //********************************************************************/
        public void ShowRegisterAccount(string recordSourceSystem="")
        {
            if (_profileWindow != null
                && _profileWindow.IsVisible)
            {
                _profileWindow.BringIntoView();
            }
            else
            {
                //else create a new window
                _profileWindow = new ProfileWindow();
                UserProfileWindowViewModel viewModel = new UserProfileWindowViewModel(true, _profileWindow);
                //is this a part of an external sw application
                viewModel.RecordSourceSystem = recordSourceSystem;
                _profileWindow.DataContext = viewModel;
                System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
                System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(_profileWindow);
                helper.Owner = process.MainWindowHandle;
                _profileWindow.ShowDialog();

                // This runs only after the registration dialog closes, because ShowDialog blocks.
                // An open login window is then closed and dropped once an account has been
                // created.
                if (viewModel.AccountCreated == true && _loginWindow != null)
                {
                    _loginWindow.Close();
                    _loginWindow = null;
                }
            }
        }

        //********************************************************************
        ///Name:         ShowEnvironmentDialog
        ///Description:  This Method will load the Environment Selector Window
        //********************************************************************/
        public void ShowEnvironmentDialog()
        {
            // A new selector is created on every call and is not tracked, so repeated calls each
            // open a fresh window.
            EnvironmentSelector environmentSelector = new EnvironmentSelector();
            System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(environmentSelector);
            helper.Owner = process.MainWindowHandle;
            environmentSelector.ShowDialog();
            
        }
    }
}
