/*
 * Base of every HTTP model: a subclass supplies PATH and an optional QUERY, and Get sends a GET to
 * that path on the given host over plain http, then deserializes the JSON reply into the type
 * asked for.
 */
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace gc_commons.HttpModels {
	// Use for all Get Requests
	public abstract class GettableModel {
		protected abstract string PATH { get; }
		protected abstract string QUERY { get; }

		// Returns an Object to be deserialized from a JSON response
		public T Get<T>(string IPAddress) {
			string request = "http://" + IPAddress + PATH;
			if (QUERY != null) request += QUERY;

			HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(request);

			httpRequest.Accept = "application/json";
			httpRequest.ContentType = "application/json";
			httpRequest.Method = "GET";

			// HttpWebRequest throws WebException for error status codes, so those reach the caller
			// instead of a result.
			HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();

			string response;
			using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream())) {
				response = streamReader.ReadToEnd();
			}
			httpResponse.Close();

			return JsonConvert.DeserializeObject<T>(response);
		}
	}
}
