using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CALVENEX.Networking {
	/// <summary>
	/// One message to or from the server: a JSON object with its id under "id" and named fields.
	/// Getters convert the stored value to the type asked for; a missing or unconvertible field
	/// gives 0, false, an empty string or an empty array.
	/// </summary>
	public class Packet {
		public const int connect = NetworkProtocol.ConnectResponse;
		public const int ping = NetworkProtocol.Ping;

		readonly JObject data;

		public Packet(int id) {
			data = new JObject();
			data["id"] = id;
		}

		public Packet(int id, string key, object value) : this(id) {
			Set(key, value);
		}

		Packet(JObject data) {
			this.data = data;
		}

		public static Packet closePacket(string reason) {
			return new Packet(NetworkProtocol.Disconnect, "reason", reason);
		}

		public void Set(string key, object value) {
			data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
		}

		public object Get(string key) {
			JValue value = data[key] as JValue;
			return value != null ? value.Value : null;
		}

		public int GetId() {
			return GetInt("id");
		}

		public int GetInt(string key) {
			return Read(key, 0);
		}

		public long GetLong(string key) {
			return Read(key, 0L);
		}

		public float GetFloat(string key) {
			return Read(key, 0f);
		}

		/// <summary>
		/// Reads JSON true/false as well as the strings "true"/"false".
		/// </summary>
		public bool GetBool(string key) {
			return Read(key, false);
		}

		public string GetString(string key) {
			JToken token = data[key];
			return token == null || token.Type == JTokenType.Null ? string.Empty : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
		}

		/// <summary>
		/// Reads a JSON array of ints or a string holding one.
		/// </summary>
		public int[] GetIntArray(string key) {
			JToken token = data[key];
			if (token != null && token.Type == JTokenType.String) {
				int[] result;
				AziJsonParser.ParseIntArray((string)token, out result);
				return result;
			}
			return Read(key, new int[0]) ?? new int[0];
		}

		T Read<T>(string key, T fallback) {
			JToken token = data[key];
			try {
				return token == null || token.Type == JTokenType.Null ? fallback : token.ToObject<T>();
			} catch (Exception) {
				return fallback;
			}
		}

		public void Send() {
			ClientManager.Send(this);
		}

		public string Serialize() {
			return data.ToString(Formatting.None);
		}

		/// <summary>
		/// Null when the text is not a JSON object with an id, e.g. while it is still encrypted.
		/// </summary>
		public static Packet Deserialize(string text) {
			try {
				JObject obj = JsonConvert.DeserializeObject<JObject>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
				return obj != null && obj["id"] != null ? new Packet(obj) : null;
			} catch (Exception) {
				return null;
			}
		}

		public override string ToString() {
			return Serialize();
		}
	}
}
