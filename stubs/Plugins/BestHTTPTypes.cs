// Stand-in for the BestHTTP types that the first commit's src/BestHTTP/** files name in their
// delegates and interfaces (SignalR, Socket.IO, Server-Sent Events, WebSocket); nothing calls their
// members, so they are declared empty (see README).

namespace BestHTTP {
	public class ConnectionBase { }
}

namespace BestHTTP.ServerSentEvents {
	public class EventSource { }
	public class Message { }
}

namespace BestHTTP.SocketIO {
	public class Socket { }
	public class Packet { }
}

namespace BestHTTP.SignalR {
	public class Connection { }
}

namespace BestHTTP.SignalR.Authentication {
	public interface IAuthenticationProvider { }
}

namespace BestHTTP.SignalR.Hubs {
	public class Hub { }
}

namespace BestHTTP.SignalR.Messages {
	public struct ClientMessage { }
	public class MethodCallMessage { }
	public class ResultMessage { }
	public class FailureMessage { }
	public class ProgressMessage { }
}

namespace BestHTTP.SignalR.Transports {
	public enum TransportStates {
		Initial,
		Connecting,
		Reconnecting,
		Starting,
		Started,
		Closing,
		Closed
	}

	public abstract class TransportBase { }
}

namespace BestHTTP.WebSocket {
	public class WebSocket { }
	public class WebSocketResponse { }
}

namespace BestHTTP.WebSocket.Frames {
	public class WebSocketFrame { }
	public class WebSocketFrameReader { }
}
