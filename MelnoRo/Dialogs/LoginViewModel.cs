/*
 * Sits between the login window and SessionManager. It holds the user name and forwards login,
 * session checks and logout, which all use the persisted or current session identifier.
 */
using System;
using System.Linq;
using MelnoRo.SessionManagement;
using RalmeNo.Utilities;

namespace MelnoRo.Dialogs
{
	/// <summary>
	/// ViewModel for the Login Window
	/// </summary>
	public class LoginViewModel:ViewModelBase
	{
		#region [ Private Members ]
		private SessionManager _sessionManager;
		private String _UserName = string.Empty;
		private String _Password = string.Empty;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sessionManager"></param>
		public LoginViewModel(SessionManager sessionManager)
		{
			_sessionManager = sessionManager;
		}

		public void LoadUserName()
		{
			this.UserName = _sessionManager.GetPersistedUserName();
		}

		public String UserName
		{
			get{ return _UserName;}
			set
			{
				// PropertyChanged is raised only when the value actually changes.
				if (value != _UserName)
				{
					_UserName = value;
					OnPropertyChanged("UserName");
				}
			}
		}

		public Boolean Login(String password)
		{
			// A name failing the check returns false without contacting the session manager.
			if (!validateUserName())
				return false;

			return _sessionManager.Login(_UserName, password);
		}


		private Boolean validateUserName()
		{
			// Both characters only need to appear somewhere in the name, in any order. For
			// example, "a@b" fails and "a.b@c" passes.
			if (_UserName.Contains("@") && _UserName.Contains("."))
				return true;
			else
				return false;
		}

		internal bool ValidateSessionID()
		{
			return _sessionManager.ValidateSession(_sessionManager.GetPersistedSessionID());
		}

		internal void Logout()
		{
			_sessionManager.Logout(SessionProvider.GetCurrentSession().SessionID);
		}
	}
}
