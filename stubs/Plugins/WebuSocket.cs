// Stand-in for the WebuSocketCore client (WebuSocket and its enums), handing on to
// System.Net.WebSockets.ClientWebSocket; callbacks run on the socket's thread (see README).
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WebuSocketCore {
	public enum WebuSocketCloseEnum {
		CLOSED_FORCIBLY,
		CLOSED_BY_SERVER,
		CLOSED_BY_TIMEOUT
	}

	public enum WebuSocketErrorEnum {
		CONNECTION_FAILED,
		RECEIVE_FAILED,
		SEND_FAILED
	}

	public class WebuSocket {
		public Action OnConnected;
		public Action<Queue<ArraySegment<byte>>> OnMessage;
		public Action OnPinged;
		public Action<WebuSocketCloseEnum> OnClosed;
		public Action<WebuSocketErrorEnum, Exception> OnError;

		readonly ClientWebSocket socket = new ClientWebSocket();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly object sendLock = new object();
		readonly int bufferSize;
		volatile bool closing;

		/// Starts connecting at once. onPinged is kept for the callers: ClientWebSocket answers pings
		/// itself and does not report them.
		public WebuSocket( string url, int bufferSize, Action onConnected, Action<Queue<ArraySegment<byte>>> onMessage,
			Action onPinged, Action<WebuSocketCloseEnum> onClosed, Action<WebuSocketErrorEnum, Exception> onError ) {
			this.bufferSize = Math.Max( 256, bufferSize );
			OnConnected = onConnected;
			OnMessage = onMessage;
			OnPinged = onPinged;
			OnClosed = onClosed;
			OnError = onError;
			PluginSupport.PluginRunner.Ensure();
			Task.Run( () => Run( new Uri( url ) ) );
		}

		public bool IsConnected() {
			return !closing && socket.State == WebSocketState.Open;
		}

		/// Sends one text frame; ignored unless connected. A failed send reports SEND_FAILED.
		public void SendString( string text ) {
			if( !IsConnected() ) {
				return;
			}
			byte[] data = Encoding.UTF8.GetBytes( text );
			try {
				lock( sendLock ) {
					socket.SendAsync( new ArraySegment<byte>( data ), WebSocketMessageType.Text, true, cancel.Token ).GetAwaiter().GetResult();
				}
			} catch( Exception ex ) {
				Fail( WebuSocketErrorEnum.SEND_FAILED, ex );
			}
		}

		/// Closes the socket; calls OnClosed(reason) only if that callback is still set.
		public void Disconnect( WebuSocketCloseEnum reason ) {
			if( closing ) {
				return;
			}
			closing = true;
			Action<WebuSocketCloseEnum> onClosed = OnClosed;
			Task.Run( async () => {
				try {
					using( var timeout = new CancellationTokenSource( 1000 ) ) {
						await socket.CloseOutputAsync( WebSocketCloseStatus.NormalClosure, reason.ToString(), timeout.Token );
					}
				} catch( Exception ) {
				}
				cancel.Cancel();
				socket.Abort();
			} );
			if( onClosed != null ) {
				onClosed( reason );
			}
		}

		async Task Run( Uri uri ) {
			try {
				await socket.ConnectAsync( uri, cancel.Token );
			} catch( Exception ex ) {
				Fail( WebuSocketErrorEnum.CONNECTION_FAILED, ex );
				return;
			}
			if( closing ) {
				return;
			}
			// On the main thread's next frame: by then the caller holds this socket, however fast the connect was.
			PluginSupport.PluginRunner.Post( () => { if( !closing ) OnConnected?.Invoke(); } );

			byte[] buffer = new byte[bufferSize];
			List<byte> message = new List<byte>();
			try {
				while( !closing ) {
					WebSocketReceiveResult result = await socket.ReceiveAsync( new ArraySegment<byte>( buffer ), cancel.Token );
					if( result.MessageType == WebSocketMessageType.Close ) {
						if( !closing ) {
							closing = true;
							try {
								await socket.CloseOutputAsync( WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None );
							} catch( Exception ) {
							}
							OnClosed?.Invoke( WebuSocketCloseEnum.CLOSED_BY_SERVER );
						}
						return;
					}
					for( int i = 0; i < result.Count; i++ ) {
						message.Add( buffer[i] );
					}
					if( result.EndOfMessage ) {
						Queue<ArraySegment<byte>> queue = new Queue<ArraySegment<byte>>();
						queue.Enqueue( new ArraySegment<byte>( message.ToArray() ) );
						message.Clear();
						OnMessage?.Invoke( queue );
					}
				}
			} catch( Exception ex ) {
				Fail( WebuSocketErrorEnum.RECEIVE_FAILED, ex );
			}
		}

		/// Reports an error once, unless the socket is being closed on purpose.
		void Fail( WebuSocketErrorEnum error, Exception ex ) {
			if( closing ) {
				return;
			}
			closing = true;
			socket.Abort();
			OnError?.Invoke( error, ex );
		}
	}
}
