using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO;
using System.Net;
using System.Text;
using MelnoRo.DataAccess.DataTransferObjects;
using MelnoRo.Logging;

namespace MelnoRo.DataAccess
{
	/// <summary>
	/// This class servces as a REST client
	/// </summary>
	public class RESTClient
	{
		#region [ Constructors ]
		/// <summary>
		/// constructor
		/// </summary>
		public RESTClient()
		{
			// Every request starts with a JSON content type and the client-version header. Callers
			// add more headers to this same dictionary, and adding client-version again would
			// throw on the duplicate key.
			this.ContentType = "application/json";
			this.Headers = new Dictionary<string, string>();
			this.Headers.Add("client-version", AddinInfo.Version);
		} 
		#endregion

		#region [ Properties ]

		/// <summary>
		/// The HTTP method.  GET, PUT, POST, DELETE, HEAD can be used.
		/// </summary>
		public MethodTypes Method { get; set; }
		/// <summary>
		/// The base URL for the service.
		/// </summary>
		public string BaseURL { get; set; }
		/// <summary>
		/// The end-point for the service method being invoked.
		/// </summary>
		public string EndPoint { get; set; }
		/// <summary>
		/// The content type for the request.
		/// </summary>
		public string ContentType { get; set; }
		/// <summary>
		/// Data to be sent with a POST of PUT request
		/// </summary>
		public string PostData { get; set; }
		/// <summary>
		/// Any additional headers. e.g. session-identifier
		/// </summary>
		public Dictionary<string, string> Headers { get; set; }
		
		#endregion


		#region [ Public Methods ]

		/// <summary>
		/// Returns the results of the webservice call
		/// for the given method.
		/// </summary>
		/// <returns></returns>
		public string GetStringResultFromRequest()
		{
			return GetStringResultFromRequest(string.Empty);
		}

		
		/// <summary>
		/// Returns the results of the webservice call
		/// for the given method and path parameters.
		/// </summary>
		/// <param name="parameters">path parameters e.g. /foo</param>
		/// <returns></returns>
		public string GetStringResultFromRequest(string parameters)
		{
			HttpWebRequest request = CreateRequest(parameters);
			AddPOSTData(request);
			return GetResponseString(request);
		}

		/// <summary>
		/// Returns the results of the webservice call as
		/// a serialized object.
		/// </summary>
		/// <typeparam name="T">the return typ</typeparam>
		/// <returns></returns>
		public T ProcessRequest<T>() where T : TransferObjectBase, new()
		{
			return ProcessRequest<T>(string.Empty);
		}

		/// <summary>
		/// Gets the webservice resutls as a serialized object
		/// for the given method and path.
		/// </summary>
		/// <param name="parameters">path parameters e.g. /foo</param>
		/// <typeparam name="T">the return type</typeparam>
		/// <returns></returns>
		public T ProcessRequest<T>(string parameters) where T : TransferObjectBase, new()
		{
			//create the http request
			HttpWebRequest request = CreateRequest(parameters);
			//add post data is applicable
			AddPOSTData(request);
			//return the object result
			return GetSerializedResponse<T>(request);
		} 
		#endregion


		#region [ Private Methods ]

		/// <summary>
		/// populates a webRequest with various properties
		/// </summary>
		/// <param name="parameters"></param>
		/// <returns></returns>
		private HttpWebRequest CreateRequest(string parameters)
		{
			// The URL is joined with no separators added, so BaseURL must end with "/" and
			// EndPoint must not start with one. For example ".../v1/" + "sessions" + "" gives
			// ".../v1/sessions". Parameters are appended as given, so they carry their own leading
			// "/".
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(this.BaseURL + this.EndPoint + parameters );
			webRequest.Method = this.Method.ToString();
			// Zero is the length for requests without a body; AddPOSTData overwrites it when it
			// writes a body.
			webRequest.ContentLength = 0;
			webRequest.ContentType = this.ContentType;
			if (this.Headers.Count > 0)
			{
				foreach(var item in this.Headers)
				{
					webRequest.Headers.Add(item.Key, item.Value);
				}
			}
			
			return webRequest;
		}

		/// <summary>
		/// adds post data for the given request
		/// </summary>
		/// <param name="request"></param>
		private void AddPOSTData(HttpWebRequest request)
		{
			// Only POST and PUT send a body, and PostData is ignored for other methods. An empty
			// PostData leaves ContentLength at zero.
			if (this.Method == MethodTypes.POST || this.Method == MethodTypes.PUT)
			{
				if (string.IsNullOrEmpty(this.PostData))
				    return;
				byte[] byteArray = Encoding.GetEncoding("UTF-8").GetBytes(this.PostData);
				// ContentLength is the UTF-8 byte count, not the character count, and it must be
				// set before the request stream is opened.
				request.ContentLength = byteArray.Length;
				using (Stream dataStream = request.GetRequestStream())
				{
					dataStream.Write(byteArray, 0, byteArray.Length);
				}
			}
		}

		/// <summary>
		/// calls a web service request and returns the result
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		private string GetResponseString(HttpWebRequest request)
		{
			String responseData = string.Empty;
			try
			{
				using (HttpWebResponse response = (HttpWebResponse) request.GetResponse())
				{
					// GetResponse throws WebException for error statuses, so this check only sees
					// non-error codes such as 204. Any of them other than 200 is treated as a
					// failure.
					if (response.StatusCode != HttpStatusCode.OK)
					{
						String message = String.Format("Request failed. Received HTTP {0}", response.StatusCode);
						throw new ApplicationException(message);
					}

					using (Stream responseStream = response.GetResponseStream())
					{
						if (responseStream != null)
							using (var reader = new StreamReader(responseStream))
							{
								responseData = reader.ReadToEnd();

							}
					}
				}
			}
			catch (Exception exception)
			{
				//rethrow
				throw exception;
				
			}

			// Stays empty when the response has no stream.
			return responseData;
		}

		/// <summary>
		/// Takes a given web request and returns the results as a serialized object
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="request"></param>
		/// <returns></returns>
		private T GetSerializedResponse<T>(HttpWebRequest request) where T : TransferObjectBase, new()
		{
			// Stays null if the response stream is null, in which case this method returns null.
			object returnVal = null;
			try
			{
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					// Non-error statuses other than 200 give a new T marked unsuccessful, and the
					// body is not read.
					if (response.StatusCode != HttpStatusCode.OK)
					{
						returnVal = new T();
						((TransferObjectBase)returnVal).StatusCode = response.StatusCode;
						((TransferObjectBase)returnVal).Successful = false;
						Logger.Log(response.StatusCode.ToString() + " " + this.Method + " " + this.EndPoint);
						return (T) returnVal;
					}


                    // The base type has no payload, so the body is not parsed. Logout uses this
                    // and ignores the result.
                    if (typeof(T) == typeof(TransferObjectBase))
                    {
                        returnVal = new TransferObjectBase();
                        ((TransferObjectBase)returnVal).StatusCode = HttpStatusCode.OK;
                        ((TransferObjectBase)returnVal).Successful = true;
                        Logger.Log(response.StatusCode.ToString() + " " + this.Method + " " + this.EndPoint);
                    }
                    else
                    {
    					using (Stream responseStream = response.GetResponseStream())
    					{
    						if (responseStream != null)
    						{
    							// Deserialization errors are not WebExceptions, so they are not
    							// caught below and reach the caller.
    							var serializer = new DataContractJsonSerializer(typeof (T));
    							returnVal = serializer.ReadObject(responseStream);
    							((TransferObjectBase) returnVal).StatusCode = HttpStatusCode.OK;
    							((TransferObjectBase) returnVal).Successful = true;
    							Logger.Log(response.StatusCode.ToString() + " " + this.Method + " " + this.EndPoint);
    						}
    					}
                    }
				}
			}
			catch (WebException wex)
			{
				// Error statuses arrive here as WebException. The result is a new T with
				// Successful false, plus the status code when the server answered. Without a
				// response, for example on a timeout, StatusCode keeps its default.
				Logger.LogException(this.Method + " " + this.EndPoint, wex);
				returnVal = new T();
				var response = wex.Response as HttpWebResponse;
				if (response != null)
				{
					((T) returnVal).StatusCode = response.StatusCode;
					response.Close();
				}
				((T) returnVal).Successful = false;
			}


			return (T)returnVal;
		} 
		#endregion

		/// <summary>
		/// serializes a DataTransferObject to JSON
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="objectToSerialize"></param>
		/// <returns></returns>
		public string SerializeToJSON<T>(T objectToSerialize) where T : TransferObjectBase
		{
			var serializer = new DataContractJsonSerializer(typeof(T));
			using (var ms = new MemoryStream())
			{
				serializer.WriteObject(ms, objectToSerialize);
				// The JSON is returned as UTF-8 text, ready to assign to PostData.
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}
	}
}
