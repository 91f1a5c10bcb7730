/*
 * Defines the event-based contract for a web socket: callbacks for opening, binary messages, error
 * text and close codes, plus a read-only connection state.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace NativeWebSocket
{
    public delegate void WebSocketOpenEventHandler();
    public delegate void WebSocketMessageEventHandler(byte[] data);
    public delegate void WebSocketErrorEventHandler(string errorMsg);
    public delegate void WebSocketCloseEventHandler(WebSocketCloseCode closeCode);

    /// <summary>
    /// The values run in connection order, from Connecting (0) to Closed (3).
    /// </summary>
    public enum WebSocketState { Connecting = 0, Open = 1, Closing = 2, Closed = 3 }

    public interface IWebSocket
    {
        event WebSocketOpenEventHandler OnOpen;
        event WebSocketMessageEventHandler OnMessage;
        event WebSocketErrorEventHandler OnError;
        event WebSocketCloseEventHandler OnClose;

        WebSocketState State { get; }
    }
}
