using System;
using MelnoRo.DataAccess.DataTransferObjects;

namespace MelnoRo.DataAccess
{
	/// <summary>
	/// Service methods for the session object
	/// </summary>
	public class SessionService
	{
		#region [ Constants ]
		private const string END_POINT = "sessions";
		#endregion
		#region [ Constructors ]
		public SessionService()
		{
		}
		#endregion


		/// <summary>
		/// Validates a session.
		/// </summary>
		/// <param name="sessionID"></param>
		/// <returns></returns>
		public SessionTO ValidateSession(string sessionID)
		{
			// No request is sent for an empty id, and the caller gets null rather than an
			// unsuccessful SessionTO.
			if (string.IsNullOrEmpty(sessionID))
				return null;

			var restClient = new RESTClient();
			restClient.Method = MethodTypes.GET;
			restClient.BaseURL = SweetsEnvironment.BaseURL;
			restClient.EndPoint = END_POINT;
			restClient.Headers.Add("session-identifier", sessionID);

			var returnValue = restClient.ProcessRequest<SessionTO>();

			return returnValue;
		}

		/// <summary>
		/// Logs in a users and gets a sessionID.
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public SessionTO Login(string userName, string password)
		{
			var restClient = new RESTClient();
			restClient.Method = MethodTypes.POST;
			restClient.BaseURL = SweetsEnvironment.BaseURL;
			restClient.EndPoint = END_POINT;
			// The body is built by hand, and both values go through EscapeJson so that quotes or
			// backslashes stay inside the string literals.
			var post = "{\"username\":\"" + EscapeJson(userName) + "\",\"password\":\"" + EscapeJson(password) + "\"}";
			
			restClient.PostData = post;

			var returnValue = restClient.ProcessRequest<SessionTO>();

			return returnValue;
		}

		/// <summary>
		/// Destroys the given sessionID
		/// </summary>
		/// <param name="sessionID"></param>
		public void Logout(string sessionID)
		{
			if (string.IsNullOrEmpty(sessionID))
				return;

			var restClient = new RESTClient();
			restClient.Method = MethodTypes.DELETE;
			restClient.BaseURL = SweetsEnvironment.BaseURL;
			restClient.EndPoint = END_POINT;
			restClient.Headers.Add("session-identifier", sessionID);

			// The result is discarded, so a failed logout goes unreported.
			restClient.ProcessRequest<TransferObjectBase>();
		}

		/// <summary>
		/// Escapes a value for use inside a JSON string literal.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static string EscapeJson(string value)
		{
			// A null value is returned as null, which concatenates as empty text.
			if (string.IsNullOrEmpty(value))
				return value;

			// Quotes, backslashes and control characters are escaped. For example a"b becomes
			// a\"b, a\b becomes a\\b, and a tab becomes \t.
			return System.Web.HttpUtility.JavaScriptStringEncode(value);
		}

	}
}
