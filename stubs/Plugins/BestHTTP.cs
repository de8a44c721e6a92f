// Stand-in for BestHTTP's runtime classes (HTTPManager, HTTPRequest, HTTPResponse, HTTPMethods),
// handing on to System.Net.Http; the callback runs on the engine's main thread (see README).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PluginSupport;

namespace BestHTTP {
	public enum HTTPMethods {
		Get,
		Head,
		Post,
		Put,
		Delete,
		Patch
	}

	public static class HTTPManager {
		static HttpClient client;

		/// Read when the first request is sent.
		public static byte MaxConnectionPerServer = 4;
		/// Nothing is cached here, so this only records the setting.
		public static bool IsCachingDisabled = true;
		public static TimeSpan RequestTimeout = TimeSpan.FromSeconds( 60 );

		internal static HttpClient Client {
			get {
				if( client == null ) {
					client = new HttpClient( new SocketsHttpHandler { MaxConnectionsPerServer = Math.Max( 1, (int)MaxConnectionPerServer ) } );
					client.Timeout = Timeout.InfiniteTimeSpan;
				}
				return client;
			}
		}
	}

	public class HTTPRequest {
		public Uri Uri { get; private set; }
		public HTTPMethods MethodType { get; private set; }
		public HTTPResponse Response { get; private set; }

		readonly Action<HTTPRequest, HTTPResponse> callback;
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public HTTPRequest( Uri uri, HTTPMethods method, Action<HTTPRequest, HTTPResponse> callback ) {
			Uri = uri;
			MethodType = method;
			this.callback = callback;
		}

		/// A form field, sent url-encoded in the body.
		public void AddField( string name, string value ) {
			fields.Add( new KeyValuePair<string, string>( name, value ?? string.Empty ) );
		}

		/// Sends in the background; the callback gets the response, or null on a network error or timeout.
		public HTTPRequest Send() {
			PluginRunner.Ensure();
			HttpRequestMessage msg = new HttpRequestMessage( new HttpMethod( MethodType.ToString().ToUpperInvariant() ), Uri );
			if( fields.Count > 0 ) {
				msg.Content = new FormUrlEncodedContent( fields );
			}
			Task.Run( async () => {
				HTTPResponse response = null;
				try {
					using( var timeout = new CancellationTokenSource( HTTPManager.RequestTimeout ) )
					using( HttpResponseMessage answer = await HTTPManager.Client.SendAsync( msg, timeout.Token ) ) {
						byte[] data = await answer.Content.ReadAsByteArrayAsync( timeout.Token );
						response = new HTTPResponse( (int)answer.StatusCode, answer.ReasonPhrase, data );
					}
				} catch( Exception ex ) {
					UnityEngine.Debug.Log( "BestHTTP: request to " + Uri + " failed: " + ex.Message );
				}
				PluginRunner.Post( () => {
					Response = response;
					if( callback != null ) {
						callback( this, response );
					}
				} );
			} );
			return this;
		}
	}

	public class HTTPResponse {
		public int StatusCode { get; private set; }
		public string Message { get; private set; }
		public byte[] Data { get; private set; }

		public HTTPResponse( int statusCode, string message, byte[] data ) {
			StatusCode = statusCode;
			Message = message ?? string.Empty;
			Data = data ?? new byte[0];
		}

		public bool IsSuccess {
			get { return ( StatusCode >= 200 && StatusCode < 300 ) || StatusCode == 304; }
		}

		public string DataAsText {
			get { return Encoding.UTF8.GetString( Data ); }
		}
	}
}
