// Small replacement of the outside NativeWebSocket library (not its code): only the members Multiplayer calls, over ClientWebSocket.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace NativeWebSocket
{
    /// <summary>
    /// A binary websocket client. Its events are posted to the synchronization context that
    /// called Connect (the game loop), in the order they happen.
    /// </summary>
    public class WebSocket : IWebSocket
    {
        public event WebSocketOpenEventHandler OnOpen;
        public event WebSocketMessageEventHandler OnMessage;
        public event WebSocketErrorEventHandler OnError;
        public event WebSocketCloseEventHandler OnClose;

        private readonly Uri uri;
        private readonly ClientWebSocket socket = new ClientWebSocket();
        private SynchronizationContext context;
        private bool closing = false;

        public WebSocket(string url)
        {
            uri = new Uri(url);
        }

        public WebSocketState State
        {
            get
            {
                switch (socket.State)
                {
                    case System.Net.WebSockets.WebSocketState.Connecting:
                        return WebSocketState.Connecting;
                    case System.Net.WebSockets.WebSocketState.Open:
                        return WebSocketState.Open;
                    case System.Net.WebSockets.WebSocketState.CloseSent:
                    case System.Net.WebSockets.WebSocketState.CloseReceived:
                        return WebSocketState.Closing;
                    default:
                        return WebSocketState.Closed;
                }
            }
        }

        /// <summary>
        /// Connects, raises OnOpen, then receives whole messages until the socket closes; the
        /// returned task ends with it. A failure raises OnError; OnClose comes last in every case
        /// (1006, abnormal closure, when no close frame came).
        /// </summary>
        public async Task Connect()
        {
            context = SynchronizationContext.Current;
            try
            {
                await socket.ConnectAsync(uri, CancellationToken.None).ConfigureAwait(false);
                Raise(() => OnOpen?.Invoke());
                MemoryStream message = new MemoryStream();
                byte[] buffer = new byte[4096];
                while (true)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        // Unless this is the answer to Close, the server closed first: answer it.
                        if (!closing)
                        {
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).ConfigureAwait(false);
                        }
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        byte[] data = message.ToArray();
                        message.SetLength(0);
                        Raise(() => OnMessage?.Invoke(data));
                    }
                }
            }
            catch (Exception e)
            {
                Raise(() => OnError?.Invoke(e.Message));
            }
            WebSocketCloseCode code = (WebSocketCloseCode)(int)(socket.CloseStatus ?? (WebSocketCloseStatus)1006);
            Raise(() => OnClose?.Invoke(code));
        }

        public Task Send(byte[] data)
        {
            return socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, CancellationToken.None);
        }

        /// <summary>
        /// Starts the close handshake of an open socket (Connect's loop receives the server's
        /// answer, so no second receive races it); a socket still connecting is aborted.
        /// </summary>
        public async Task Close()
        {
            closing = true;
            if (socket.State == System.Net.WebSockets.WebSocketState.Open)
            {
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
            }
            else
            {
                socket.Abort();
            }
        }

        private void Raise(Action raise)
        {
            if (context != null)
            {
                context.Post(_ => raise(), null);
            }
            else
            {
                raise();
            }
        }
    }
}
