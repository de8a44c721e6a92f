/*
 * Callback signatures for HTTP requests: header-send and redirect hooks, header enumeration,
 * completion, and progress. The redirect hook returns a bool, and the progress delegates pass
 * counts so far and totals as long.
 */
namespace BestHTTP
{
		public delegate void OnBeforeHeaderSendDelegate(HTTPRequest req);
		public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, System.Uri redirectUri);
		public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);
		public delegate void OnHeaderEnumerationDelegate(string header, System.Collections.Generic.List<string> values);
		public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
		public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);
}
