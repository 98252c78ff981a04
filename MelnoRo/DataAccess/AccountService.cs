using System;
using MelnoRo.DataAccess.DataTransferObjects;

namespace MelnoRo.DataAccess
{
	/// <summary>
	/// Service methods for the account object. A failed call returns the unsuccessful object that
	/// RESTClient gives, so callers read Successful.
	/// </summary>
	public class AccountService
	{
		#region [ Constants ]
		private const string END_POINT = "accounts";
		#endregion
		#region [ Constructors ]
		public AccountService()
		{
		}
		#endregion

		/// <summary>
		/// Reads the account of the given session.
		/// </summary>
		/// <param name="sessionID"></param>
		/// <returns></returns>
		public AccountTO GetAccount(string sessionID)
		{
			var restClient = new RESTClient();
			restClient.Method = MethodTypes.GET;
			restClient.BaseURL = SweetsEnvironment.BaseURL;
			restClient.EndPoint = END_POINT;
			restClient.Headers.Add("session-identifier", sessionID ?? string.Empty);

			return restClient.ProcessRequest<AccountTO>();
		}

		/// <summary>
		/// Creates an account; the service opens a session for it and returns that session.
		/// </summary>
		/// <param name="account"></param>
		/// <returns></returns>
		public SessionTO SendNewAccountRequest(AccountTO account)
		{
			var restClient = new RESTClient();
			restClient.Method = MethodTypes.POST;
			restClient.BaseURL = SweetsEnvironment.BaseURL;
			restClient.EndPoint = END_POINT;
			restClient.PostData = restClient.SerializeToJSON(account);

			return restClient.ProcessRequest<SessionTO>();
		}

		/// <summary>
		/// Saves the account of the given session and returns the account as stored.
		/// </summary>
		/// <param name="account"></param>
		/// <param name="sessionID"></param>
		/// <returns></returns>
		public AccountTO SendAccountsRequest(AccountTO account, string sessionID)
		{
			var restClient = new RESTClient();
			restClient.Method = MethodTypes.PUT;
			restClient.BaseURL = SweetsEnvironment.BaseURL;
			restClient.EndPoint = END_POINT;
			restClient.Headers.Add("session-identifier", sessionID ?? string.Empty);
			restClient.PostData = restClient.SerializeToJSON(account);

			return restClient.ProcessRequest<AccountTO>();
		}
	}
}
