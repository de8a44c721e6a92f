// Game server stand-in: one client connection of the stand-in server (see README).
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer {
	/// <summary>
	/// One socket. Packets are sent in order by a single writer; after the handshake every text is
	/// XOR-encoded with Key (the handed-out key plus the salt).
	/// </summary>
	public class Session {
		public readonly int Number;
		/// <summary>The signed-in profile, null before auth.</summary>
		public Profile Profile;
		/// <summary>The room whose tables the client looked at last (or where it sits).</summary>
		public int RoomId;
		public string Key;
		public bool Closing;
		internal readonly WebSocket Socket;
		internal System.Net.HttpListenerContext Context;
		readonly Channel<string> outbox = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });
		readonly Action<string> log;

		internal Session(int number, WebSocket socket, Action<string> log) {
			Number = number;
			Socket = socket;
			this.log = log;
			Task.Run(WriteLoop);
		}

		public void Send(JObject packet) {
			string text = packet.ToString(Formatting.None);
			int id = (int)packet["id"];
			if (id != Ids.Ping && log != null) log("#" + Number + " -> " + (text.Length > 300 ? text.Substring(0, 300) + "..." : text));
			outbox.Writer.TryWrite(Key == null ? text : Xor(text, Key));
		}

		/// <summary>Cuts the connection at once, without a closing handshake.</summary>
		internal void Drop() {
			Socket.Abort();
			try { Context.Response.Abort(); } catch (Exception) { }
		}

		internal void Close() {
			outbox.Writer.TryComplete();
		}

		async Task WriteLoop() {
			try {
				while (await outbox.Reader.WaitToReadAsync()) {
					string text;
					while (outbox.Reader.TryRead(out text)) {
						await Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None);
					}
				}
				if (Socket.State == WebSocketState.Open) await Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
			} catch (Exception) { }
		}

		public static string Xor(string text, string key) {
			if (string.IsNullOrEmpty(key)) return text;
			var chars = new char[text.Length];
			for (int i = 0; i < text.Length; i++) chars[i] = (char)(text[i] ^ key[i % key.Length]);
			return new string(chars);
		}
	}
}
