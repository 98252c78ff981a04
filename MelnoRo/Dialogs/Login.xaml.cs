/*
 * Code-behind for the login window. Its LoginViewModel arrives as DataContext after construction,
 * and the user-name hint is hidden once a user name is present. The password is read straight from
 * the password box and passed to LoginViewModel.Login only when the login button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

using MelnoRo.SessionManagement;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace MelnoRo.Dialogs
{
	/// <summary>
	/// window class for a login form
	/// </summary>
	public partial class Login : Window
	{
		#region [ Private Members ]
		private const String USER_NAME_HINT = "Enter Sweets User Name here...";
		private IDialogService _dialogService;
		private string _recordSourceSystem = "Sweets app for Revit";
		#endregion

		#region [ Constructors ]
		public Login(IDialogService dialogService)
		{
			// Used only to open the register-account dialog.
			_dialogService = dialogService;

			InitializeComponent();
			this.DataContextChanged += new DependencyPropertyChangedEventHandler(Login_DataContextChanged);
		}

		#endregion

		#region [ Events ]

		void Login_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var vm = this.DataContext as LoginViewModel;
			// A stored user name that has been loaded into the view model hides the hint and moves
			// focus to the user-name box.
			if (vm != null && vm.UserName.Length > 0)
			{
				hideHint();
			}
		}

		#endregion

		private void hideHint()
		{
			this.userNameHintTextBlock.Visibility = System.Windows.Visibility.Hidden;
			this.userNameHintTextBlockMask.Visibility = System.Windows.Visibility.Hidden;
			this.userNameTextBox.Focus();
		}

		private void userNameHintTextBlockMask_MouseDown(object sender, MouseButtonEventArgs e)
		{
			hideHint();
		}

		private void userNameTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			hideHint();
		}

		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Process.Start opens the reset-password address with the system's default handler.
			Process.Start("https://sso.catalog-service.example/SingleSignOn/ResetPassword.aspx");
		}

		private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
		{
			// Passes _recordSourceSystem so the registration dialog knows which application it
			// came from.
			_dialogService.ShowRegisterAccount(_recordSourceSystem);
		}

		private void Button_Click_2(object sender, System.Windows.RoutedEventArgs e)
		{
			var vm = this.DataContext as LoginViewModel;
			// If DataContext is not a LoginViewModel, the click does nothing.
			if (vm != null)
			{
				if( vm.Login(passwordBox.Password))
				{
					this.Close();
				}
				else
				{
					MessageBox.Show("Login failed.");
				}
			}
		}
	}
}
