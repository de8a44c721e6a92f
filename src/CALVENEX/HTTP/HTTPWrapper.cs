/*
 * Sends all HTTP traffic through one persistent MonoBehaviour that wraps the BestHTTP client.
 * Request and RequestNew find or create this singleton, can reject a URL that is already in
 * flight, list the request in requestsOnProcess, and pass it by kind to a GET, POST or image-GET
 * sender. Each sender's BestHTTP callback, guarded by the request's finished flag, builds an
 * HTTPResponse, removes the request from the list and then calls the caller's callback.
 * CheckRequests force-finishes requests that stay listed far past the configured timeout.
 */
using NLExtensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

using System;
namespace CALVENEX.HTTP
{
	public class HTTPWrapper : MonoBehaviour
	{
		private static HTTPWrapper _instance;
		/// <summary>
		/// Requests that were sent but have not completed; Request searches it for duplicates and
		/// CheckRequests scans it for stalled entries.
		/// </summary>
		private List<HTTPRequest> requestsOnProcess = new List<HTTPRequest>();
		public static Action OnHttpFail;
		/// <summary>
		/// Finds an existing HTTPWrapper in the scene or creates a GameObject with one.
		/// AddComponent runs OnEnable immediately, which registers the new component and configures
		/// BestHTTP before this setter assigns it again.
		/// </summary>
		private static HTTPWrapper instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<HTTPWrapper>();
					
					if (_instance == null)
					{
						var obj = new GameObject("HTTPWrapper");
						instance = obj.AddComponent<HTTPWrapper>();
					}
				}
				
				return _instance;
			}
			set 
			{
				_instance = value;
			}
		}

		private float timeout
        {
			get
            {
				return HTTPParameters.timeout;
            }
        }
		private bool IsTextureValid(byte[] data)
		{
			// Accepts data only if it is longer than 137 bytes and its first bytes match one of
			// two fixed signatures, eight bytes long for the first and ten for the second. Any
			// other input, including null, is rejected before LoadImage is tried.
			return data != null && data.Length > 137 && (
													(data[0] == 137 && data[1] == 80 && data[2] == 78 && data[3] == 71 && data[4] == 13 && data[5] == 10 && data[6] == 26 && data[7] == 10) ||
													(data[0] == 0xff && data[1] == 0xd8 && data[2] == 0xff && data[3] == 0xe0 && data[4] == 0x00 && data[5] == 0x10 && data[6] == 0x4a && data[7] == 0x46 && data[8] == 0x49 && data[9] == 0x46)
													);
		}


		private void OnEnable()
		{
			// The first enabled instance becomes the singleton, survives scene loads and applies
			// the global BestHTTP settings once. A later duplicate destroys only its own
			// component, not its GameObject.
			if (_instance == null)
			{
				instance = this;
				DontDestroyOnLoad(gameObject);
				BestHTTP.HTTPManager.MaxConnectionPerServer = (byte)HTTPParameters.maxConnectionsPerServer;
				BestHTTP.HTTPManager.IsCachingDisabled = true;
				BestHTTP.HTTPManager.RequestTimeout = TimeSpan.FromSeconds(timeout);
			}
			else if (_instance != this)
			{
				Destroy(this);
			}
		}
		private void WaitForRequestGetImage(HTTPRequest request)
        {
			request.Start();
			request.start = Time.time;

			var www = new BestHTTP.HTTPRequest(new Uri(request.url), BestHTTP.HTTPMethods.Get, (req, resp) => {
				// This callback and CheckRequests can both complete the request; whichever sets
				// finished first wins, and the other does nothing.
				if (!request.finished)
				{
					request.finished = true;

					request.time = Time.time - request.start;
					HTTPResponse response;

					if (resp != null && resp.IsSuccess)
					{
						if (IsTextureValid(resp.Data))
						{
							var image = new Texture2D(1, 1);
							image.LoadImage(resp.Data);
							response = new HTTPResponseImage(request.url, true, string.Empty, image);
		
						}
						else
						{
							Logger.Log("HTTPWrapper: loaded non-valid image(" + request.time.ToString() + "s): " + request.url.TrimUrl() + ".");
							response = new HTTPResponseImage(request.url, false, string.Empty, null);
						}
					}
					else
					{
						Logger.Log("HTTPWrapper: failed load image(" + request.time.ToString() + "s) " + request.url.TrimUrl() + ". Error: " + (resp != null ? (resp.Message + " data: " +resp.StatusCode) : string.Empty) + ".");

						// A failed download returns a plain HTTPResponse, while an invalid image
						// returns an HTTPResponseImage with a null texture, so callers must check
						// the type before reading image.
						response = new HTTPResponse(request.url, false, (resp != null && resp.Message != null) ? resp.Message : string.Empty);
					}
					
					// The request is removed from the list before the callback runs, so the
					// callback can queue the same unique URL again.
					OnFinish(request);
					request.Finish(response);
				}
			});
			
			www.Send();
	}
		private void WaitForRequestGet(HTTPRequest request)
        {
			request.Start();
			Logger.Log("HTTPWrapper: Sending GET-request: " + request.url.TrimUrl());

			request.start = Time.time;
			var www = new BestHTTP.HTTPRequest(new Uri(request.url), BestHTTP.HTTPMethods.Get, (req, resp) => {
				if (!request.finished)
				{
					request.finished = true;
					request.time = Time.time - request.start;
					HTTPResponse response;

					if (resp != null && resp.IsSuccess)
					{
						Logger.Log("HTTPWrapper: Received reply to GET-request(" + request.time.ToString() + "s): " + request.url.TrimUrl() + " : " + resp.DataAsText);
						response = new HTTPResponse(request.url, true, resp.DataAsText);
					}
					else
					{
						Logger.Log("HTTPWrapper: Failed GET-request(" + request.time.ToString() + "s): " + request.url.TrimUrl() + " : " + (resp != null ? (resp.Message + " data: " + resp.StatusCode) : string.Empty));

						response = new HTTPResponse(request.url, false, (resp != null && resp.Message != null) ? resp.Message : string.Empty);
					}

					OnFinish(request);
					request.Finish(response);
				}
			});

			www.Send();
		}

		private void WaitForRequestPost(HTTPRequest request)
		{
            request.Start();

			// A POST-kind request built without fields is a plain HTTPRequest, so this cast gives
			// null and the body is sent with no fields.
			var requestPost = request as HTTPRequestPOST;

			Logger.Log("HTTPWrapper: Sending POST-request: " + request.url.TrimUrl() + " " + (requestPost != null ? requestPost.fields.FieldsToString(): string.Empty));
			request.start = Time.time;

			var www = new BestHTTP.HTTPRequest(new System.Uri(request.url), BestHTTP.HTTPMethods.Post, (req, resp) =>
			{
				if (!request.finished)
				{
					request.finished = true;
					request.time = Time.time - request.start;
					HTTPResponse response;

					if (resp != null && resp.IsSuccess)
					{
						Logger.Log("HTTPWrapper: Received reply to POST-request(" + request.time.ToString() + "s): " + request.url.TrimUrl() + " " + (requestPost != null ? requestPost.fields.FieldsToString() : string.Empty) + ": " + resp.DataAsText);
						response = new HTTPResponse(request.url, true, resp.DataAsText);
					}
					else
					{
						Logger.Log("HTTPWrapper: Failed POST-request(" + request.time.ToString() + "s): " + request.url.TrimUrl() + " " + (requestPost != null ? requestPost.fields.FieldsToString() : string.Empty) + ": " + (resp != null ? (resp.Message + " data: " + resp.StatusCode) : string.Empty));
						response = new HTTPResponse(request.url, false, (resp != null && resp.Message != null) ? resp.Message : string.Empty);
					}

					OnFinish(request);
					request.Finish(response);
				}
			});

			if (requestPost != null)
			{
				for (int i = 0; i < requestPost.fields.Length; i++)
				{
					www.AddField(requestPost.fields[i].variable, requestPost.fields[i].value);
				}
			}

			www.Send();
		}

        private void CheckRequests()
        {
			Logger.Log("HTTPWrapper: checking error requests."); 
			// A request counts as stalled only after four times the configured timeout; for
			// example, a 10-second timeout gives 40 seconds, so BestHTTP's own timeout, set to the
			// same value, normally fires first.
			var specialTime = timeout * 4;
			for (int i = 0; i < requestsOnProcess.Count; i++)
            {
				var request = requestsOnProcess[i];
				if(!request.finished && (Time.time - request.start) > specialTime)
                {
					request.finished = true;
					var response = new HTTPResponse(request.url, false, "timeout");
					// OnFinish removes the current item, so i-- keeps the next item from being
					// skipped; it runs first, so a retry from the callback is not a duplicate.
					OnFinish(request);
					request.Finish(response);
					Logger.Log("HTTPWrapper: finded BestHTTP error request: " + request.url);
					i--;
				}
            }
        }
		private void OnFinish(HTTPRequest request)
		{
			requestsOnProcess.Remove(request);
		}
		private void StartRequest(HTTPRequest request)
		{
			// A kind with no case here is never sent, but it stays in requestsOnProcess until
			// CheckRequests times it out.
			switch (request.kind)
			{
				case HTTPRequestKind.GET:

					WaitForRequestGet(request);

					break;

				case HTTPRequestKind.POST:

					WaitForRequestPost(request);

					break;

				case HTTPRequestKind.GETIMAGE:

					WaitForRequestGetImage(request);

					break;
			}
		}

		private void Add(HTTPRequest request)
		{
			requestsOnProcess.Add(request);	
			StartRequest(request);
		}

		/// <summary>
		/// Calls action every period seconds for as long as the coroutine runs; a null action ends
		/// the coroutine at once without waiting.
		/// </summary>
		private IEnumerator Cycle(System.Action action, float period)
		{
			if (action != null)
			{
				while (true)
				{
					yield return new WaitForSeconds(period);

					if (action != null)
						action();
				}
			}
		}

		public static void Request(HTTPRequest request)
		{
			if (request.checkUnique)
			{
				// Only other checkUnique requests with the same URL, compared with CompareTo,
				// count as duplicates; a plain request to that URL neither blocks nor is blocked.
				var check = instance.requestsOnProcess.Find(x => x.checkUnique && x.url.CompareTo(request.url) == 0);

				if (check != null)
				{
					Logger.Log("HTTPWRapper: not unique request: " + request.url);
					// The rejected request is dropped without calling its callback.
					return;
				}
			}

			instance.Add(request);
		}

		public static void RequestNew(string url, System.Action<HTTPResponse> onFinish, HTTPRequestKind kind, bool checkUnique = false)
		{
			HTTPRequest request = new HTTPRequest(url, onFinish, kind, checkUnique);
			Request(request);
		}

		/// <summary>
		/// Builds an HTTPRequestPOST even when kind is GET, and in that case the fields are never
		/// sent.
		/// </summary>
		public static void RequestNew(string url, System.Action<HTTPResponse> onFinish, HTTPRequestKind kind, WWWField[] fields, bool checkUnique = false)
		{
			var request = new HTTPRequestPOST(url, onFinish, kind, fields, checkUnique);
			Request(request);
		}
	}
}
