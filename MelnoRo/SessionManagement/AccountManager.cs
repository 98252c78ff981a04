/*
 * Sends account operations to AccountService. It takes the session identifier from SessionProvider
 * for reads and saves, and records a new session after registration.
 */
using System;
using MelnoRo.DataAccess.DataTransferObjects;
using MelnoRo.DataAccess;
using MelnoRo.Persistence;

namespace MelnoRo.SessionManagement
{
    public class AccountManager
    {
        public AccountManager()
        { }

        public AccountTO GetAccount()
        {
            // Uses a snapshot of the current session, and its identifier is passed to the service
            // as it stands.
            String sessionID = SessionProvider.GetCurrentSession().SessionID;

            AccountService service = new AccountService();
            return service.GetAccount(sessionID);
        }

        public AccountTO CreateNewAccount(AccountTO account)
        { 
            AccountService service = new AccountService();

            SessionTO session = service.SendNewAccountRequest(account);


            // On success the returned account is flagged Successful, and the new session is stored
            // and persisted through SessionProvider, which also notifies listeners. Any other
            // outcome returns null, which the profile dialog shows as an error.
            if (session.Successful)
            {
                session.Account.Successful = true;
                SessionProvider.SaveSessionAfterNewRegistration(session.Identifier, session.Account.UserName, session.Defaulturl);
                return session.Account;
            }

            return null;
        }

        public AccountTO SaveAccount(AccountTO account)
        {
            String sessionID = SessionProvider.GetCurrentSession().SessionID;

            AccountService service = new AccountService();
            return service.SendAccountsRequest(account, sessionID);
        }

    }
}
