/*
 * Callback signatures for WebSocket events: binary and text messages, open, close with a ushort
 * code and message, errors as an Exception or a reason string, and incomplete frames passed as a
 * WebSocketFrameReader.
 */
using System;
using BestHTTP.WebSocket;
using BestHTTP.WebSocket.Frames;

namespace BestHTTP.WebSocket
{
	public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);

	public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);

	public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

	public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);

	public delegate void OnWebSocketIncompleteFrameDelegate(WebSocket webSocket, WebSocketFrameReader frame);

	public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);

	public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
}
