using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace gc_commons.HttpModels {
	// Use for all Put/Post Requests
	public abstract class PostableModel : GettableModel {

		/// <summary>
		/// Timeout of Request in milliseconds.  Default is 5000
		/// </summary>
		protected virtual int Timeout { get { return 5000; } }


		// Use authKey to Post Requests that require authorization
		public Response Post(string IPAddress, string authKey = null) {
			return Send(IPAddress, "POST", authKey);
		}

		// Use authKey to Put Requests that require authorization
		public Response Put(string IPAddress, string authKey = null) {
			return Send(IPAddress, "PUT", authKey);
		}

		// Internal send method for PUT and POST requests
		private Response Send(string IPAddress, string method, string authKey = null) {
			// Create the request to your module
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + IPAddress + PATH);
			// This applies to GetRequestStream and GetResponse. GC200 Format raises it to 20000.
			request.Timeout = Timeout;

			request.Accept = "application/json";
			request.ContentType = "application/json";

			// Stuff for Authentication with auth Key
			if (authKey != null) request.Headers.Add("Authorization", "HostID " + authKey);
			request.Method = method;

			string postString;

			// Only public properties are written, so PATH, QUERY and Timeout never appear in the
			// body. Null properties are dropped, so a model with nothing set posts "{}".
			postString = JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });



			// Write to the request stream the POST/PUT data
			using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream())) {
				// The writer is disposed before GetResponse, which completes the request body.
				streamWriter.Write(postString);
			}

			try {
				// Send the data
				HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse();
				Response response = new Response(httpResponse);
				httpResponse.Close();

				return response;

			} catch (WebException e) {
				// With no HTTP response at all (timeout, refused connection), only the message is
				// kept. StatusCode stays 0, so Success is false.
				if (e.Response == null) return new Response { StatusDescription = e.Message };
				// An HTTP error status still comes back as a Response rather than an exception, so
				// callers check Success.
				using (HttpWebResponse errorResponse = (HttpWebResponse)e.Response) {
					return new Response(errorResponse);
				}
			}
		}
	}
}
