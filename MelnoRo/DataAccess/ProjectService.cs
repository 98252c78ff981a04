using System;
using MelnoRo.DataAccess.DataTransferObjects;

namespace MelnoRo.DataAccess
{
	/// <summary>
	/// Service methods for the project object
	/// </summary>
	public class ProjectService
	{
		#region [ Constants ]
		private const string END_POINT = "projects";
		#endregion
		#region [ Constructors ]
		public ProjectService()
		{
		}
		#endregion

		/// <summary>
		/// Sends a model's post data for the given session; true when the service took it.
		/// </summary>
		/// <param name="project"></param>
		/// <param name="sessionID"></param>
		/// <returns></returns>
		public bool SendProjectRequest(ProjectTO project, string sessionID)
		{
			var restClient = new RESTClient();
			restClient.Method = MethodTypes.POST;
			restClient.BaseURL = SweetsEnvironment.BaseURL;
			restClient.EndPoint = END_POINT;
			restClient.Headers.Add("session-identifier", sessionID ?? string.Empty);
			restClient.PostData = restClient.SerializeToJSON(project);

			return restClient.ProcessRequest<TransferObjectBase>().Successful;
		}
	}
}
