// Game server stand-in: the game's online server, played on this machine (WebSocket + HTTP on 127.0.0.1; see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer {
	/// <summary>Packet ids shared with the client (its NetworkProtocol).</summary>
	public static class Ids {
		public const int RequestAuth = 1, ResponseAuth = 2, Disconnect = 3, ConnectResponse = 4, Ping = 6;
		public const int RequestCreateMatch = 8, ResponseCreateMatch = 9, RequestJoinMatch = 10, ResponseJoinMatch = 11;
		public const int RequestStatus = 12, ResponseStatus = 13, RequestRemoveFromMatch = 14, RequestRooms = 15, ResponseRooms = 16;
		public const int RequestTables = 17, ResponseTables = 18, RequestRename = 19, ResponseRename = 20, RequestLeaders = 21, ResponseLeaders = 22;
		public const int RequestGoods = 23, ResponseGoods = 24, RequestAdChips = 25, ResponseAdChips = 26, AdFail = 27;
		public const int RequestAvatars = 28, ResponseAvatars = 29, RequestSetAvatar = 30, ResponseSetAvatar = 31;
		public const int RequestExchange = 32, ResponseExchange = 33, RequestPurchase = 34, ResponsePurchase = 35, TryBuy = 36;
		public const int RequestAchieves = 37, ResponseAchieves = 38, RequestAddBonus = 39, ResponseAddBonus = 40, AdminMsg = 41;
		public const int SendChat = 42, ReceiveChat = 43, ChatBan = 44, FailPurchase = 45, RequestLog = 46;
		public const int RequestChatTemplates = 47, ResponseChatTemplates = 48, RequestFriends = 49, ResponseFriends = 50;
		public const int RequestSearchFriend = 51, ResponseSearchFriend = 52, RequestAgreeFriend = 53, RequestAddFriend = 54;
		public const int RequestRemoveFriend = 55, RequestInviteFriendToTable = 56, RequestFriendChat = 57, ResponseFriendUnread = 58;
		public const int ResponseInviteToTable = 59, AdConfig = 60, RequestSetEmail = 61, ResponseSetEmail = 62;
		public const int RpcGift = 512, RpcGiftAll = 513, CmdLeave = 801;
		public const int RequestAllGifts = 371, ResponseAllGifts = 372, RequestUserGifts = 373, ResponseUserGifts = 374;
		public const int RequestBuyGift = 375, RemoveGift = 376, ResponseBuyGift = 377, ResponseRemoveGift = 378;
		public const int RequestBuyGiftAll = 379, ResponseBuyGiftAll = 380, ToAdmin = 405;
	}

	public partial class Server {
		public const string Salt = "SALT_PLACEHOLDER";
		/// <summary>Every handler runs under this lock; tests that touch the state directly take it too.</summary>
		public readonly object Sync = new object();
		public int Port { get; private set; }
		/// <summary>A client version lower than this is refused with "incorrect version".</summary>
		public string MinVersion = "0.1";
		/// <summary>Ids refused as banned; any game_service_id starting with "banned" is refused as well.</summary>
		public readonly HashSet<string> BannedIds = new HashSet<string>();
		public string BanReason = "cheating";
		public long BanSeconds = 86400;
		/// <summary>Seconds between keep-alive Ping packets (the client drops a silent link); 0 turns them off. Read by Start.</summary>
		public int HeartbeatSeconds = 5;
		public Action<string> Log = s => Console.WriteLine("[server] " + s);

		readonly List<Session> sessions = new List<Session>();
		readonly Dictionary<int, Action<Session, JObject>> handlers = new Dictionary<int, Action<Session, JObject>>();
		HttpListener listener;
		Timer heartbeat;
		int nextSession = 1;
		readonly Random random = new Random();

		public Server(int port) {
			Port = port;
			RegisterProfiles();
			RegisterLobby();
			RegisterSocial();
			RegisterRewards();
			RegisterPlay();
		}

		/// <summary>Table play (TablePlay.cs) registers its handlers here.</summary>
		partial void RegisterPlay();

		public void Start() {
			if (Port == 0) {
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Start();
			Task.Run(AcceptLoop);
			if (HeartbeatSeconds > 0) {
				heartbeat = new Timer(_ => { lock (Sync) foreach (var s in sessions) if (s.Key != null) s.Send(P(Ids.Ping)); },
					null, HeartbeatSeconds * 1000, HeartbeatSeconds * 1000);
			}
			Say("listening on ws://127.0.0.1:" + Port + "/ (avatars on http://127.0.0.1:" + Port + "/avatars/<n>.png)");
		}

		public void Stop() {
			if (heartbeat != null) heartbeat.Dispose();
			DropAllSockets();
			try { listener.Close(); } catch (Exception) { }
			Say("stopped");
		}

		/// <summary>Cuts every socket without a Disconnect packet (as a lost network would); seats are kept.</summary>
		public void DropAllSockets() {
			lock (Sync) foreach (var s in sessions.ToArray()) s.Drop();
		}

		public Profile FindProfile(string gameServiceId) {
			lock (Sync) { Profile p; return gameServiceId != null && Profiles.TryGetValue(gameServiceId, out p) ? p : null; }
		}

		public void SendAdminMessage(string gameServiceId, string eng, string rus) {
			lock (Sync) SendTo(FindProfile(gameServiceId), P(Ids.AdminMsg, "eng", eng, "rus", rus));
		}

		/// <summary>Asks the user's client for its log; the answer lands in Profile.Logs.</summary>
		public void RequestLogFrom(string gameServiceId) {
			lock (Sync) SendTo(FindProfile(gameServiceId), P(Ids.RequestLog));
		}

		void Say(string text) {
			var log = Log;
			if (log != null) log(text);
		}

		void On(int id, Action<Session, JObject> handler) { handlers[id] = handler; }

		void SendTo(Profile p, JObject packet) {
			if (p != null && p.Session != null) p.Session.Send(packet);
		}

		async Task AcceptLoop() {
			while (true) {
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
				if (ctx.Request.IsWebSocketRequest) _ = Task.Run(() => Serve(ctx));
				else ServeHttp(ctx);
			}
		}

		async Task Serve(HttpListenerContext ctx) {
			WebSocket ws;
			try { ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket; } catch (Exception) { ctx.Response.StatusCode = 500; ctx.Response.Close(); return; }
			Session s;
			lock (Sync) { s = new Session(nextSession++, ws, Say) { Context = ctx }; sessions.Add(s); }
			Say("#" + s.Number + " socket opened");
			var buffer = new byte[16384];
			var message = new MemoryStream();
			try {
				while (ws.State == WebSocketState.Open) {
					var r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (r.MessageType == WebSocketMessageType.Close) break;
					message.Write(buffer, 0, r.Count);
					if (!r.EndOfMessage) continue;
					string text = Encoding.UTF8.GetString(message.ToArray());
					message.SetLength(0);
					lock (Sync) Receive(s, text);
					if (s.Closing) break;
				}
			} catch (Exception) { }
			lock (Sync) Closed(s);
			s.Close();
		}

		void Receive(Session s, string text) {
			if (s.Key == null) {
				if (text != "connect") { Say("#" + s.Number + " expected \"connect\", got: " + text); return; }
				var chars = new char[16];
				for (int i = 0; i < chars.Length; i++) chars[i] = (char)('a' + random.Next(26));
				string key = new string(chars);
				s.Send(P(Ids.ConnectResponse, "key", key));
				s.Key = key + Salt;
				return;
			}
			JObject p;
			try { p = JObject.Parse(Session.Xor(text, s.Key)); } catch (Exception) { Say("#" + s.Number + " unreadable packet"); return; }
			int id = (int)Num(p, "id");
			if (id == Ids.Disconnect) {
				Say("#" + s.Number + " disconnect: " + Str(p, "reason"));
				s.Closing = true;
				if (s.Profile != null && s.Profile.Table != null) Unseat(s.Profile, "disconnect");
				return;
			}
			Action<Session, JObject> handler;
			if (!handlers.TryGetValue(id, out handler)) { Say("#" + s.Number + " no handler for packet " + id); return; }
			if (id != Ids.RequestAuth && s.Profile == null) { Say("#" + s.Number + " packet " + id + " before auth, ignored"); return; }
			if (id != Ids.Ping) Say("#" + s.Number + (s.Profile != null ? " (user " + s.Profile.Id + ")" : "") + " <- " + id);
			try { handler(s, p); } catch (Exception ex) { Say("#" + s.Number + " packet " + id + " failed: " + ex.Message); }
		}

		void Closed(Session s) {
			sessions.Remove(s);
			if (s.Profile != null && s.Profile.Session == s) s.Profile.Session = null;
			Say("#" + s.Number + " socket closed");
		}

		// ------------------------------ HTTP: avatar, gift and achievement images ------------------------------
		void ServeHttp(HttpListenerContext ctx) {
			try {
				string path = ctx.Request.Url.AbsolutePath;
				int n;
				if (ctx.Request.HttpMethod == "GET" && path.StartsWith("/avatars/") && path.EndsWith(".png")
					&& int.TryParse(path.Substring(9, path.Length - 13), out n) && n >= 1 && n <= AvatarCount) {
					byte[] png = Png(64, 64, (byte)(40 * n % 256), (byte)(90 + 20 * n % 160), (byte)(200 - 15 * n % 200));
					ctx.Response.ContentType = "image/png";
					ctx.Response.ContentLength64 = png.Length;
					ctx.Response.OutputStream.Write(png, 0, png.Length);
				} else if (ctx.Request.HttpMethod == "GET" && path.StartsWith("/images/") && path.EndsWith(".png")) {
					int h = path.GetHashCode() & 0xFFFFFF;
					byte[] png = Png(64, 64, (byte)(h >> 16), (byte)(h >> 8), (byte)h);
					ctx.Response.ContentType = "image/png";
					ctx.Response.ContentLength64 = png.Length;
					ctx.Response.OutputStream.Write(png, 0, png.Length);
				} else {
					ctx.Response.StatusCode = 404;
				}
				ctx.Response.Close();
			} catch (Exception) { }
		}

		/// <summary>A plain one-colour RGB PNG.</summary>
		static byte[] Png(int w, int h, byte r, byte g, byte b) {
			var raw = new byte[(w * 3 + 1) * h];
			for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) {
				int o = y * (w * 3 + 1) + 1 + x * 3;
				raw[o] = r; raw[o + 1] = g; raw[o + 2] = b;
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(png, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 2, 0, 0, 0 });
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data) {
			var body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			Array.Copy(data, 0, body, 4, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte v in body) {
				crc ^= v;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			crc = ~crc;
			s.Write(BE((uint)data.Length), 0, 4);
			s.Write(body, 0, body.Length);
			s.Write(BE(crc), 0, 4);
		}

		static byte[] BE(uint v) { return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		// ------------------------------ packet helpers ------------------------------
		public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

		/// <summary>A packet: the id, then field name / value pairs.</summary>
		public static JObject P(int id, params object[] fields) {
			var o = new JObject();
			o["id"] = id;
			for (int i = 0; i + 1 < fields.Length; i += 2) o[(string)fields[i]] = fields[i + 1] == null ? JValue.CreateNull() : JToken.FromObject(fields[i + 1]);
			return o;
		}

		/// <summary>A list sent inside a string field, as the client's AziJsonParser reads it.</summary>
		static string Json(object o) { return JsonConvert.SerializeObject(o); }

		static string Str(JObject p, string key) {
			var t = p[key];
			return t == null || t.Type == JTokenType.Null ? null : t.ToString();
		}

		static long Num(JObject p, string key) {
			var t = p[key];
			if (t == null || t.Type == JTokenType.Null) return 0;
			if (t.Type == JTokenType.Boolean) return (bool)t ? 1 : 0;
			double d;
			return double.TryParse(t.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? (long)d : 0;
		}

		static bool Bool(JObject p, string key) {
			var t = p[key];
			if (t == null) return false;
			if (t.Type == JTokenType.Boolean) return (bool)t;
			string s = t.ToString().ToLowerInvariant();
			return s == "true" || s == "1";
		}
	}
}
