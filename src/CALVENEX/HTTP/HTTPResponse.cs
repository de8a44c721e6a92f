/*
 * Holds the result of an HTTPWrapper call: the URL, a success flag and the response text, with an
 * image variant for texture downloads. WWWField is the name-value pair used as a POST form field.
 */
using System;
using NLExtensions;

namespace CALVENEX.HTTP
{

	[Serializable]
	public class HTTPResponse
	{
		public bool success;
		public string url = string.Empty;
		public string response = string.Empty;

		public HTTPResponse (string url, bool success, string response)
		{
			this.url = url;
			this.success = success;
			this.response = response;
		}
    }

	public class HTTPResponseImage : HTTPResponse
	{
		public UnityEngine.Texture2D image;

		public HTTPResponseImage (string url, bool success, string response, UnityEngine.Texture2D image) : base (url, success, response)
		{
			this.url = url;
			this.success = success;
			this.response = response;
			this.image = image;		
		}
	}

	public struct WWWField
	{
		public string variable;
		public string value;
	
		public WWWField(string variable, string value)
		{
			this.variable = variable;
			this.value = value;
		}
		
		public WWWField(string variable, int value)
		{
			this.variable = variable;
			this.value = value.ToString();
		}
		
		/// <summary>
		/// Used for any value that is neither a string nor an int; a null value throws
		/// NullReferenceException from ToString.
		/// </summary>
		public WWWField(string variable, object value)
		{
			this.variable = variable;
			this.value = value.ToString();
		}
	}
}
