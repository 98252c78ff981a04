/*
 * Keeps the environment list and the stored environment in step. On load, the list is set to match
 * SweetsEnvironment.CurrentEnvironment. After that, each selection is saved through
 * EnvironmentManager, and Development or Local is saved only if SweetsEnvironment.TestConnection
 * reports true for it. Every post-load selection ends by calling SessionProvider.ResetEnvironment
 * and then EnsureValidSession.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MelnoRo.DataAccess;
using MelnoRo.DataAccess.EnvironmentMgt;
using MelnoRo.SessionManagement;

namespace MelnoRo.Dialogs
{
	/// <summary>
	/// class defines the enviromenet selector window
	/// </summary>
	public partial class EnvironmentSelector : Window
	{
		/// <summary>
		/// Stays false until the Loaded handler has chosen the initial item, so that choice is not
		/// saved again or connection-tested.
		/// </summary>
		Boolean _isLoaded = false;

		/// <summary>
		/// constructor
		/// </summary>
		public EnvironmentSelector()
		{
			InitializeComponent();

			this.Loaded += new RoutedEventHandler(EnvironmentSelector_Loaded);
		}

		/// <summary>
		/// Window loaded event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void EnvironmentSelector_Loaded(object sender, RoutedEventArgs e)
		{
			// The list order is Production, Development, Local, matching indexes 0, 1 and 2 in the
			// selection handler.
			switch (SweetsEnvironment.CurrentEnvironment)
			{
				case EnvironmentTypes.Production:
					environmentListBox.SelectedIndex = 0;
					break;
				case EnvironmentTypes.Development:
					environmentListBox.SelectedIndex = 1;
					break;
				case EnvironmentTypes.Local:
					environmentListBox.SelectedIndex = 2;
					break;
			}
			_isLoaded = true;
		}

		/// <summary>
		/// Environment Selection Changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void environmentListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!_isLoaded)
				return;

			var mgr = new EnvironmentManager();
			if( environmentListBox.SelectedIndex == 0)
			{
				mgr.PersistEnvironment(EnvironmentTypes.Production);
			}
			else if (environmentListBox.SelectedIndex == 1)
			{
				if (!SweetsEnvironment.TestConnection(EnvironmentTypes.Development))
				{
					MessageBox.Show("Could not connect to environment. Switching to Production.");
					// Setting index 0 raises SelectionChanged again, and that nested run saves
					// Production.
					environmentListBox.SelectedIndex = 0;
				}
				else
				{
					mgr.PersistEnvironment(EnvironmentTypes.Development);
				}
			}
			else if (environmentListBox.SelectedIndex == 2)
			{
				if (!SweetsEnvironment.TestConnection(EnvironmentTypes.Local))
				{
					MessageBox.Show("Could not connect to environment. Switching to Production.");
					environmentListBox.SelectedIndex = 0;
				}
				else
				{
					mgr.PersistEnvironment(EnvironmentTypes.Local);
				}
			}

			SessionProvider.ResetEnvironment();
			SessionProvider.EnsureValidSession();
		}
	}
}
