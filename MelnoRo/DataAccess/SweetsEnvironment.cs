using System;
using System.Runtime.Serialization.Json;

namespace MelnoRo.DataAccess
{
	/// <summary>
	/// a static class that models the sweets environment; by environment it is mean dev, prod, etc.
	/// </summary>
	public static class SweetsEnvironment
	{
		#region [ Private Members ]

		private const String DEV_BASE_URL = "https://dev-api.catalog-service.example/v1/";
		private const String PROD_BASE_URL = "https://api.catalog-service.example/v1/";
		private const String LOCAL_BASE_URL = "http://localhost:8080/BELSADEX-API/v1/";

		/// <summary>
		/// Production is the default until SetEnvironment is called.
		/// </summary>
		private static EnvironmentMgt.EnvironmentTypes _currentEnvironment = EnvironmentMgt.EnvironmentTypes.Production;

		private static string _baseURL = PROD_BASE_URL;

		#endregion

		#region [ Public Members ]

		/// <summary>
		/// Keeps CurrentEnvironment and BaseURL in step. Setting either property directly changes
		/// only that one.
		/// </summary>
		public static void SetEnvironment(EnvironmentMgt.EnvironmentTypes newEnvironment)
		{
			CurrentEnvironment = newEnvironment;
			BaseURL = GetEnvironmentURL(newEnvironment);
		}
		
		/// <summary>
		/// Any value other than Local or Development maps to production.
		/// </summary>
		private static String GetEnvironmentURL(EnvironmentMgt.EnvironmentTypes env)
		{
			if (env == EnvironmentMgt.EnvironmentTypes.Local)
				return LOCAL_BASE_URL;
			else if (env == EnvironmentMgt.EnvironmentTypes.Development)
				return DEV_BASE_URL;
			else 
				return PROD_BASE_URL;
		}
		
		public static string BaseURL
		{
			get { return _baseURL; }
			set { _baseURL = value; }
		}

		public static EnvironmentMgt.EnvironmentTypes CurrentEnvironment
		{
			get { return _currentEnvironment; }
			set { _currentEnvironment = value; }
		}

		/// <summary>
		/// tests the given environement and returns a bool indicating if connection was succesffull
		/// </summary>
		/// <param name="env"></param>
		/// <returns></returns>
		public static Boolean TestConnection(EnvironmentMgt.EnvironmentTypes env)
		{
			// This tests whether the server is reachable, not whether login works: it sends a GET
			// on sessions with an empty session id.
			try
			{
				var envURL = GetEnvironmentURL(env);

				if (envURL != null)
				{
					var restClient = new DataAccess.RESTClient();
					restClient.Method = DataAccess.MethodTypes.GET;
					restClient.BaseURL = envURL;
					restClient.EndPoint = "sessions";
					//restclient doesn't like null headers, so populate with non-null string
					restClient.Headers.Add("session-identifier", string.Empty);
					// Returning normally also counts as reachable.
					restClient.GetStringResultFromRequest();
				}

			}
			catch (System.Net.WebException wex)
			{
				// A WebException that carries a response means the server answered. A 401 returns
				// true here, and any other status falls through to the final true. Only a missing
				// response or a non-web exception gives false.
				if (wex.Response != null)
				{
					var response = wex.Response as System.Net.HttpWebResponse;
					if (response != null && response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
					{
						//if able to connect but login fails due to wrong credential, return true
						return true;
					}
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		public static Boolean TestConnection()
		{
			return TestConnection(SweetsEnvironment._currentEnvironment);
		}

		#endregion

	}
}
