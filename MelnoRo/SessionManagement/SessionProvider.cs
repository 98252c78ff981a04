using System;
using MelnoRo.Dialogs;

namespace MelnoRo.SessionManagement
{
    /// <summary>
    /// Process-wide holder of the current session. SessionManager instances do the work, and their
    /// result is copied in here before listeners are notified.
    /// </summary>
    public static class SessionProvider
    {
        public delegate void SessionValidationEventHandler(object sender, SessionValidationEventArgs e);

        public static String UriPrefix
        {
            get
            {
                // Empty or null until a validation, a login or a registration has filled in the
                // default URL.
                return _currentSession.Defaultrurl; 
            }
        }

        public static event SessionValidationEventHandler SessionValidationChanged;

        #region Data Members
        private static Session _currentSession;
        #endregion

        /// <summary>
        /// Starts from the values persisted in the registry and marks them unvalidated, so the
        /// first EnsureValidSession checks the stored identifier with the service.
        /// </summary>
        static SessionProvider()
        {
            SessionManager sm = new SessionManager();
            _currentSession = new Session();

            _currentSession.UserName = sm.GetPersistedUserName();
            _currentSession.SessionID = sm.GetPersistedSessionID();
            _currentSession.HasBeenValidated = false;
        }

        /// <summary>
        /// Reloads the persisted session, which is needed after the current environment changes
        /// because each environment reads a different registry subkey.
        /// </summary>
        public static void ResetEnvironment()
        {
            SessionManager sm = new SessionManager();
            _currentSession = new Session();

            _currentSession.UserName = sm.GetPersistedUserName();
            _currentSession.SessionID = sm.GetPersistedSessionID();
            _currentSession.HasBeenValidated = false;
        }

        public static Session GetCurrentSession()
        {
            return new Session(_currentSession);
        }

        #region Public Methods
        public static void SaveSessionAfterNewRegistration(String identifier, String userName, String defaultUrl)
        {
            SessionManager sm = new SessionManager();
            sm.SaveSessionAfterNewRegistration(identifier, userName, defaultUrl);
            // The session is copied out of the manager because the manager's own session is a
            // separate object.
            _currentSession = sm.GetCurrentSession();

            NotifyListenersOfChange();
        }

        /// <summary>
        /// Login shows a login dialog to the user and validates that the user provides valid credentials.
        /// </summary>
        /// <param name="service"></param>
        /// <returns>A boolean value indicating whether the session was successfully validated.</returns>
        public static Boolean Login(IDialogService service)
        {
            // The dialog is shown only when the stored session cannot be validated.
            if (!EnsureValidSession())
            {
                SessionManager sm = new SessionManager();
                service.ShowLoginDialog(sm);
                // The dialog is expected to log in through the manager passed to it. Its result is
                // copied in only while the cached session is still unvalidated.
                if (!_currentSession.HasBeenValidated)
                {
                    _currentSession = sm.GetCurrentSession();
                }

                // Listeners are notified whether or not the login succeeded.
                NotifyListenersOfChange();
                return _currentSession.HasBeenValidated;
            }

            return true;
        }

        /// <summary>
        /// Checks for a valid session or tries to authenticate against the service. 
        /// If a valid session is already established, no network call is made
        /// </summary>
        /// <returns>A boolean value indicating whether the session was successfully validated.</returns>
        public static Boolean EnsureValidSession()
        {
            // First see if there is an already valid session
            if (_currentSession.HasBeenValidated)
            {
                return true;
            }

            // No already valid session...try to authenticate
            SessionManager sm = new SessionManager();
            // Whether this succeeds or fails, the manager has persisted its result, and the
            // failure path below copies in the manager's session with the identifier cleared.
            if (sm.ValidateSession(_currentSession.SessionID))
            {
                _currentSession = sm.GetCurrentSession();
                NotifyListenersOfChange();
                return true;
            }

            _currentSession = sm.GetCurrentSession();
            NotifyListenersOfChange();
            // This is always false at this point, because the manager's session is unvalidated
            // after a failed validation.
            return _currentSession.HasBeenValidated;
        }

        /// <summary>
        /// Logout should only be called if the user wants to invalidate their current session.
        /// After a user is logged out, they will be required to login before further communications
        /// with Sweets.
        /// </summary>
        public static void Logout()
        {
            SessionManager sm = new SessionManager();
            // With an empty session identifier the manager does nothing, but the copy and the
            // notification below still happen.
            sm.Logout(_currentSession.SessionID);
            _currentSession = sm.GetCurrentSession();
            NotifyListenersOfChange();
        }
        #endregion

        private static void NotifyListenersOfChange()
        {
            if (SessionValidationChanged != null)
            {
                // The session object itself is passed as the sender, not a copy.
                SessionValidationChanged(_currentSession, new SessionValidationEventArgs(_currentSession.HasBeenValidated));
            }
        }
    }

    public class SessionValidationEventArgs : EventArgs
    {
        public SessionValidationEventArgs(Boolean isValid)
        {
            IsValid = isValid;
        }

        public Boolean IsValid { get; set; }
    }
}
