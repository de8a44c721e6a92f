/*
 * Wraps a WebuSocket connection as a packet client. Connect opens the socket, and its callbacks
 * turn incoming text into Packet objects: the connect packet finishes the handshake and enqueues a
 * connected event, and every other valid packet goes into the packets queue. Init schedules
 * CheckPackets every 0.5 seconds to drain that queue into the handlers registered by id, so
 * handlers get nothing until Init has run. The key from the handshake XOR-encrypts outgoing
 * messages and decrypts incoming text that does not parse as plain text. Close and error callbacks
 * reset the state and enqueue a failed or disconnected event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PlaynomicsPlugin;
using UnityEngine;
using WebuSocketCore;

namespace CALVENEX.Networking {

	public class Client {
		public Client() {
		}
		public float lastPacketTime { get { return _lastPacketTime;} set { _lastPacketTime = value; } }
		public float startConnect { get { return _startConnect; } private set { _startConnect = value; } }
		public bool isConnected { get { return _isConnected; } private set { _isConnected = value; } }
		public bool connecting { get { return _connecting; } private set { _connecting = value; } }

		public void Init() {
			Delayer.Cycle(0.5f, CheckPackets);
		}
		public void Connect( string host, int port ) {
			Connect("ws://" + host + ":" + port );
		}

		/// <summary>
		/// When a connection exists or is pending, this disconnects and calls itself again. It
		/// relies on Disconnect clearing connecting, and on CloseWs clearing isConnected, so the
		/// second call takes the first branch.
		/// </summary>
		public void Connect( string url ) {
			if( !isConnected && !connecting ) {
				connecting		= true;
				startConnect	= Time.time;

				Logger.Log( "Client: connecting to " + url );
				this.url	= url;
				
				// Detaching the old socket's callbacks first stops its late close or error from
				// running OnClose and wiping the new connection's state.
				CloseWs();
				InitWs( url );
			}else {
				Logger.LogError( "Client: request to connect, but already connected to " + this.url );
				Disconnect( "clear old connection" );
				Connect( url );
			}
		}
	
		/// <summary>
		/// The close packet is sent encrypted before the socket is dropped. Because CloseWs removes
		/// OnClosed, a requested disconnect enqueues no disconnected event.
		/// </summary>
		public void Disconnect( string reason ) {
			if( isConnected ) {
				Logger.Log( "Client: disconnecting from " + url );
				SendMsg( Packet.closePacket(reason) );
			}
			if( ws != null ) {
				CloseWs();
			}
			connecting	= false;
		}

		/// <summary>
		/// Unlike Disconnect, this calls OnClose directly, so listeners receive a disconnected
		/// event as if the server had dropped the link.
		/// </summary>
		public void SimulateDisconnect() {
			if( isConnected ) {
				Logger.Log( "Client: simulating disconnect" );
				if( ws != null ) {
					CloseWs();
				}
				OnClose(string.Empty);
			}
		}

		/// <summary>
		/// Packets are dropped silently until the handshake has set isConnected.
		/// </summary>
		public void SendMsg( Packet packet ) {
			if( isConnected ) {
				Send( packet.Serialize() );
			}
        }
        
        /// <summary>
        /// A null action is ignored. A duplicate id replaces the earlier handler after logging an
        /// error.
        /// </summary>
        public void RegisterHandler( int id, Action<Packet> action ) {
			if( action == null ) {
				return;
			}
			if( handlers.ContainsKey(id) ) {
				Logger.LogError( "Client: handlers already contains " + id  );
				handlers[id] = action;
			}else {
				handlers.Add( id, action );
			}
		}

		public void UnregisterHandler( int id ) {
			handlers.Remove( id );
		}
		// ============================================= PRIVATE  ========================================
		private const string salt = "SALT_PLACEHOLDER";
		private bool _connecting = false;

		private WebuSocket ws = null;
		private bool _isConnected = false;
        private string key = String.Empty;
		private string url = String.Empty;
		
		private float _startConnect	= 0;
		private float _lastPacketTime = 0;
        

		private Dictionary<int, Action<Packet>>			handlers = new Dictionary<int, Action<Packet>>();
		/// pass our requests to app main thread
		public ConcurrentQueue<NetworkEvent>			events  = new ConcurrentQueue< NetworkEvent >();
		/// packets received from server
		public ConcurrentQueue<Packet>					packets  = new ConcurrentQueue< Packet >();

		

		/// <summary>
		/// Stops a handler that triggers CheckPackets from draining the queue while another handler
		/// is still running.
		/// </summary>
		bool checking = false;
		private void CheckPackets () {
			if( !checking ) {
				checking = true;
				while( packets.Count > 0 ) {
					// The time is stamped when a packet is dispatched, not when it arrived.
					lastPacketTime = Time.time;
					Packet packet = packets.Dequeue();
					int id = packet.GetId();
					// Packets whose id has no handler are dequeued and discarded.
					if( handlers.ContainsKey( id ) ) {
						Action<Packet> action = handlers[id];
						if( action != null ) {
							// A failing handler loses its own packet, not the ones after it.
							try {
								action( packet );
							} catch( Exception e ) {
								Logger.LogError( "Client: handler of " + id + " failed: " + e );
							}
						}
					}
				}
				checking = false;
			}
		}

		void WsOnMessage (Queue<ArraySegment<byte>> datas) {
			while( 0 < datas.Count ) {
				ArraySegment<byte> segment = datas.Dequeue();
				byte[] bytes = new byte[segment.Count];
				// Each segment is copied into its own array because the payload starts at
				// segment.Offset inside a shared buffer.
				Buffer.BlockCopy(segment.Array, segment.Offset, bytes, 0, segment.Count);
				OnTextMsg( Encoding.UTF8.GetString(bytes) );
			}
		}

		/// <summary>
		/// Plain parsing comes first because the handshake reply and the synthetic ping packets are
		/// not encrypted. Only when that fails is the text XOR-decrypted with the session key.
		/// </summary>
		private void OnTextMsg( string txt ) {
			Packet packet = Packet.Deserialize( txt );			
			if( packet == null ) {
				txt		= NLExtensions.CryptoExtensions.DecryptXor( txt, key );
				packet	= Packet.Deserialize( txt );
				if( packet == null ) {
					Logger.Log( "Client: cannot encrypt packet: " + txt );
					return;
				}
			}
			int id = packet.GetId();
			// Ids of zero or below are logged and dropped.
			if( id > 0 ) {
				switch( id ) {
					case Packet.connect: {
						Logger.Log( "Client: connect packet received" );
						// The salt is appended to the server's key, and the result is the XOR key
						// for the rest of the session.
						key				= packet.Get( "key" ) + salt;
						isConnected		= true;
						connecting		= false;
						events.Enqueue( new NetworkEvent( NetworkEvent.connected ) );
						break;
					}
					default: {
						packets.Enqueue( packet );
						break;
					}
				}
			}else {
				Logger.Log( "Client: incorrect packet id: " + txt );
			}
		}
		
		void WsOnError (WebuSocketErrorEnum en, Exception ex) {
			string exception = (ex != null)? ex.ToString() : string.Empty;
			Logger.Log( "Client: ws error: " + en + ", ex: " + exception );
			OnClose( en.ToString()+". " + (ex != null ? ex.Message : string.Empty) );
		}

		void WsOnClose (WebuSocketCloseEnum en) {
			Logger.Log( "Client: ws closed: " + en );
			OnClose( string.Empty );
		}

		void OnClose( string error = "" ) {
			isConnected		= false;
			// Reading connecting before clearing it decides the event. A socket that closes before
			// the connect packet yields failed, and one that closes after it yields disconnected.
			events.Enqueue( new NetworkEvent(connecting ? NetworkEvent.failed : NetworkEvent.disconnected, error) );
			connecting		= false;
            key = String.Empty;
			url = String.Empty;
		}

		void WsOnOpen () {
			Logger.Log( "Client: ws opened. Sending init message" );
			// Sent unencrypted, since no key exists until the server replies.
			Send( "connect", false );
		}

		void WsOnPing () {
			// A ping goes through OnTextMsg like server text, so it reaches any handler registered
			// for Packet.ping.
			OnTextMsg( new Packet( Packet.ping ).Serialize() );
		}
		
		void CloseWs() {
			try {
				if( ws != null ) {
					ws.OnConnected	= null;
					ws.OnClosed		= null;
					ws.OnError		= null;
					ws.OnMessage	= null;
					if( ws.IsConnected() ) {
						ws.Disconnect( WebuSocketCloseEnum.CLOSED_FORCIBLY );
					}
					ws				= null;
					isConnected		= false;
				}
			}catch( Exception ex ) {
				Logger.Log( "Client: CloseWs exception: " + ex );
			}
		}
        
        void InitWs( string url ) {
			ws = new WebuSocket( url, 1024, 
				WsOnOpen, // onConnectHandler
				WsOnMessage, // onTextMsgHandler
				WsOnPing, // onPingHandler
				WsOnClose, // onDisconnectHandler
				WsOnError // onErrorHandler
			);
		}

		/// <summary>
		/// Detaches callbacks and force-closes a socket still open when the client is collected.
		/// </summary>
		~Client() {
			CloseWs();
		}

		/// <summary>
		/// Encryption is the default, and only the handshake passes false.
		/// </summary>
		void Send( string str, bool encrypt  = true ) {
			if( ws != null ) {
				if( encrypt ) {
					str = NLExtensions.CryptoExtensions.EncryptXor( str, key );
				}
          		ws.SendString(str);
			}else {
				Logger.LogError( "Client: cannot send message: not connected, ws is null or closed" );
			}
        }
	}
}
