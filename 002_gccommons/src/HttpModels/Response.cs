using System.Net;
using System.IO;

namespace gc_commons.HttpModels {
	public class Response {
		public HttpStatusCode StatusCode { get; set; }
		public string StatusDescription { get; set; }
		public string Message { get; set; }

		public Response(HttpWebResponse response) {
			StatusCode = response.StatusCode;
			StatusDescription = response.StatusDescription;
			// The body is read here, while the stream is still open. Callers close the response
			// only after this returns.
			Message = new StreamReader(response.GetResponseStream()).ReadToEnd();
		}

		// Blank Constructor
		public Response() { }


		// True if OK, Accepted, or Created, else otherwise there is an error
		public bool Success {
			// Every other code counts as failure, including 204 and the 0 left by the blank
			// constructor.
			get {
				return StatusCode == HttpStatusCode.OK ||
					StatusCode == HttpStatusCode.Accepted
					|| StatusCode == HttpStatusCode.Created;
			}
		}
	}
}
