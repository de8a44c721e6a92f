/*
 * Describes one HTTP call: its URL, kind, completion callback and timing, plus a POST subclass
 * that carries form fields. HTTPWrapper calls Start when it sends the request, records start and
 * time, and sets finished on the first completion. It then calls Finish, which clears onProcess
 * and passes the response to the callback.
 */
using System;

namespace CALVENEX.HTTP
{
	[Serializable]
	public class HTTPRequest
	{
		public float start;
		public float time;
	
		public string url;
		/// <summary>
		/// When true, HTTPWrapper.Request drops this request if another checkUnique request with
		/// the same URL is still in progress.
		/// </summary>
		public bool checkUnique;
		/// <summary>
		/// Set on the first completion, whether a reply or the timeout sweep, so any later
		/// completion is ignored.
		/// </summary>
		public bool finished;
		
		private Action<HTTPResponse> onFinish;
		
		private bool _onProcess;
		private HTTPRequestKind _kind;

		public HTTPRequest(string url, System.Action<HTTPResponse> onFinish, HTTPRequestKind kind, bool checkUnique = false)
		{
			this.url = url;
			this.onFinish = onFinish;
			this.kind = kind;
			this.checkUnique = checkUnique;
		}
		
		public HTTPRequestKind kind { get => _kind; private set => _kind = value; }
		public bool onProcess { get => _onProcess; private set => _onProcess = value; }

		public void Start()
		{
			onProcess = true;
		}

		public void Finish(HTTPResponse response)
		{
			onProcess = false;
			
			if(onFinish != null) onFinish.Invoke(response);
		}

	}

	public class HTTPRequestPOST : HTTPRequest
	{
		public CALVENEX.HTTP.WWWField[] fields;

		public HTTPRequestPOST(string url, System.Action<HTTPResponse> onFinish, HTTPRequestKind kind, WWWField[] fields, bool checkUnique = false) : base (url, onFinish, kind, checkUnique)
		{
			this.fields = fields;
		}

		public void ProcessWWWForm(ref UnityEngine.WWWForm form)
		{
			for (int i = 0; i < fields.Length; i++)
			{
				form.AddField(fields[i].variable, fields[i].value);
			}
		}

		public System.Collections.Generic.Dictionary<string, string> GetData()
		{
			System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string,string>();
			for (int i = 0; i < fields.Length; i++)
			{
				// Dictionary.Add throws ArgumentException if two fields share a variable name,
				// while ProcessWWWForm adds both.
				data.Add(fields[i].variable, fields[i].value);
			}

			return data;
		}
	}
}
