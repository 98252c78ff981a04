/*
 * Tracks one session in memory and keeps it in step with the session service and the current-user
 * registry. Validation, login, logout and post-registration saving each replace or reset the
 * in-memory session. Most of these paths then write SessionID and UserName to a registry key
 * chosen by the current environment. A failed login and an empty-ID validation are the exceptions
 * and write nothing. GetCurrentSession returns a copy, so callers cannot change the tracked
 * session.
 */
using System;
using MelnoRo.DataAccess.DataTransferObjects;
using MelnoRo.DataAccess;
using MelnoRo.Persistence;
using MelnoRo.Dialogs;

namespace MelnoRo.SessionManagement
{
    public class SessionManager
    {
        private Session _currentSession;

        public SessionManager()
        {
            _currentSession = new Session();
        }

        public Session GetCurrentSession()
        {
            return new Session(_currentSession);
        }


        public Boolean ValidateSession(String sessionID)
        {
            // An empty identifier fails straight away with no network call and nothing persisted;
            // the saved user name is kept for the next login, as on the failure path below.
            if (String.IsNullOrEmpty(sessionID))
            {
                _currentSession.UserName = GetPersistedUserName();
                return false;
            }


            Boolean retVal = false;

            SessionService service = new SessionService();

            SessionTO session = service.ValidateSession(sessionID);

            // A validated session replaces the current one. A failed one resets it to a blank
            // session that keeps only the persisted user name.
            if (session.Successful)
            {
                _currentSession = new Session
                { 
                    SessionID = session.Identifier,
                    UserName = session.Account.UserName,
                    Defaultrurl = session.Defaulturl,
                    HasBeenValidated = true
                };

                retVal = true;
            }
            else
            {
                _currentSession = new Session();
                _currentSession.UserName = GetPersistedUserName();
            }

            // Persisting on both outcomes overwrites a rejected identifier: the blank session's
            // null SessionID is stored as an empty string by the registry writer.
            PersistCurrentSession();

            return retVal;
        }

        public Boolean Login(String userName, String password)
        {
            Boolean retVal = false;

            SessionService service = new SessionService();
            SessionTO session = service.Login(userName, password);
            if (session.Successful)
            {
                _currentSession = new Session
                {
                    SessionID = session.Identifier,
                    UserName = session.Account.UserName,
                    Defaultrurl = session.Defaulturl,
                    HasBeenValidated = true
                };

                PersistCurrentSession();
                retVal = true;
            }
            else
            {
                // A failed login clears the identifier and validation flag in memory only. The
                // registry keeps its earlier values, and the user name is left unchanged.
                _currentSession.SessionID = "";
                _currentSession.HasBeenValidated = false;
            }

            return retVal;
        }

        /// <summary>
        /// Treats a session returned by registration as already validated and persists it without
        /// asking the session service.
        /// </summary>
        internal void SaveSessionAfterNewRegistration(String identifier, String userName, String defaultUrl)
        {
            _currentSession = new Session
            {
                SessionID = identifier,
                UserName = userName,
                Defaultrurl = defaultUrl,
                HasBeenValidated = true
            };

            PersistCurrentSession();
        }

        public void Logout(String sessionID)
        {
            // Without an identifier nothing is sent to the service, and neither memory nor the
            // registry changes.
            if (String.IsNullOrEmpty(sessionID))
            {
                return;
            }

            SessionService service = new SessionService();
            service.Logout(sessionID);

            _currentSession.SessionID = String.Empty;
            _currentSession.Defaultrurl = String.Empty;
            _currentSession.HasBeenValidated = false;
            // The user name is reloaded from the registry. After persisting, the stored SessionID
            // is empty while the stored user name is kept for the next login.
            _currentSession.UserName = GetPersistedUserName();

            PersistCurrentSession();
        }

        public String GetPersistedUserName()
        {
            IPersistenceReader regRdr = PersistenceFactory.GetReader(PersistenceType.Registry, getRegistryKey());
            // Reads from the environment-specific key and returns an empty string when nothing is
            // stored.
            return regRdr.GetValue("UserName");
        }

        public String GetPersistedSessionID()
        {
            IPersistenceReader regRdr = PersistenceFactory.GetReader(PersistenceType.Registry, getRegistryKey());
            return regRdr.GetValue("SessionID");
        }

        private void PersistCurrentSession()
        {
            IPersistenceWriter regWrt = PersistenceFactory.GetWriter(PersistenceType.Registry, getRegistryKey());
            // Both values go to the same environment-specific key. Write failures are swallowed by
            // the registry writer and ignored here.
            regWrt.SetValue("SessionID", _currentSession.SessionID);
            regWrt.SetValue("UserName", _currentSession.UserName);
        }

        public String getRegistryKey()
        {
            String path = String.Empty;

            // Local and Development each get their own key, which keeps their sessions apart. Any
            // other environment uses "Session".
            if (SweetsEnvironment.CurrentEnvironment == DataAccess.EnvironmentMgt.EnvironmentTypes.Local)
            {
                path = "LocalSession";
            }
            else if (SweetsEnvironment.CurrentEnvironment == DataAccess.EnvironmentMgt.EnvironmentTypes.Development)
            {
                path = "DevSession";
            }
            else
            { 
                path = "Session"; 
            }

            return path;
        }
    }
}
