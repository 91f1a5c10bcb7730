using System.Text;
using NativeWebSocket;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TeldaLin
{
    /// <summary>
    /// The connection to the race server. Every message is binary: the first byte is the
    /// MessageType, the rest its payload.
    /// </summary>
    public class Multiplayer
    {
        public enum RoomType
        {
            Master,
            Client
        }

        public enum DisconnectReason
        {
            None
        }

        /// <summary>
        /// Given by the server's InitServer answer.
        /// </summary>
        public uint clientId = 0;
        public uint roomId = 0;

        private WebSocket socket = null;

        /// <summary>
        /// Opens the websocket (to NetworkController.raceServerUrl when set) and, once open, sends
        /// InitClient: a Master opens a new room, a Client joins roomId. An earlier connection is
        /// closed first.
        /// </summary>
        public void Connect(string host, string token, string room, string password, RoomType type, uint sceneId, uint trackId, uint roomId)
        {
            Disconnect(DisconnectReason.None);

            string url = NetworkController.instance.raceServerUrl;
            WebSocket ws = new WebSocket(string.IsNullOrEmpty(url) ? "wss://" + host + "/race" : url);
            string init = JsonConvert.SerializeObject(new { token, room, password, type, sceneId, trackId, roomId });
            ws.OnOpen += () => ws.Send(Message(MessageType.InitClient, init));
            ws.OnMessage += OnMessage;
            ws.OnError += (string error) => Debug.Log("Multiplayer error: " + error);
            socket = ws;
            _ = ws.Connect();
        }

        public void SendChat(string text)
        {
            if (socket != null && socket.State == WebSocketState.Open)
            {
                _ = socket.Send(Message(MessageType.Chat, text));
            }
        }

        /// <summary>
        /// Safe to call when not connected.
        /// </summary>
        public void Disconnect(DisconnectReason reason)
        {
            if (socket != null)
            {
                Debug.Log("Multiplayer disconnect: " + reason);
                _ = socket.Close();
                socket = null;
            }
        }

        private void OnMessage(byte[] data)
        {
            string text = Encoding.UTF8.GetString(data, 1, data.Length - 1);
            switch ((MessageType)data[0])
            {
                case MessageType.InitServer:
                    JObject init = JObject.Parse(text);
                    clientId = (uint)init["clientId"];
                    roomId = (uint)init["roomId"];
                    break;
                case MessageType.Chat:
                    Object.FindObjectOfType<Chat>()?.AddMessage(text);
                    break;
            }
        }

        private static byte[] Message(MessageType type, string text)
        {
            byte[] payload = Encoding.UTF8.GetBytes(text);
            byte[] message = new byte[payload.Length + 1];
            message[0] = (byte)type;
            payload.CopyTo(message, 1);
            return message;
        }
    }
}
