// A plain stand-in for the game's web API and race server (not the real servers: no sign-in, tokens not checked).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace TeldaLin.Server
{
    public static class StandInServer
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        /// <summary>Builds the app; it listens on 127.0.0.1 at the url's port (0 = a free one).</summary>
        public static WebApplication Create(string dataDir, string url)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.WebHost.UseKestrel(k => k.Listen(IPAddress.Loopback, new Uri(url).Port));
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();
            app.UseWebSockets();

            app.MapGet("/api/tracks", (int sceneId = -1, int userId = -1, string filter = "", int offset = 0, int limit = int.MaxValue) =>
            {
                IEnumerable<Track> tracks = Read<Track>(Path.Combine(dataDir, "tracks.json"))
                    .Where(t => (sceneId == -1 || t.SceneId == sceneId) && (userId == -1 || t.UserId == userId)
                        && t.Name.Contains(filter ?? "", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(t => t.Id).Skip(offset).Take(limit);
                return Ok(new { tracks = tracks.Select(t => new { t.Id, t.Name, t.Official }) });
            });

            app.MapGet("/api/tracks/{id:int}", (int id) =>
            {
                string file = Path.Combine(dataDir, "tracks", id + ".track");
                return File.Exists(file)
                    ? Ok(new { trackData = new { data = File.ReadAllText(file) } })
                    : Results.Json(new { success = false }, Json, statusCode: 404);
            });

            app.MapGet("/api/tracks/{id:int}/leaderboard", (int id, int offset = 0, int limit = int.MaxValue) =>
            {
                string file = Path.Combine(dataDir, "leaderboards", id + ".json");
                List<Ghost> ghosts = File.Exists(file) ? Read<Ghost>(file) : new List<Ghost>();
                return Ok(new { trackLeaderBoard = ghosts.OrderBy(g => g.Time).Skip(offset).Take(limit) });
            });

            Dictionary<uint, List<Peer>> rooms = new Dictionary<uint, List<Peer>>();
            uint lastRoomId = 0;
            int lastClientId = 0;
            app.Map("/race", async context =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    return;
                }
                Peer peer = new Peer { Socket = await context.WebSockets.AcceptWebSocketAsync() };
                try
                {
                    byte[] message;
                    while ((message = await Receive(peer.Socket)) != null)
                    {
                        if (message is [1, ..])
                        {
                            Init init = JsonSerializer.Deserialize<Init>(message.AsSpan(1), Json);
                            object answer;
                            lock (rooms)
                            {
                                Leave(rooms, peer);
                                peer.RoomId = init.Type == 0 ? ++lastRoomId : init.RoomId;
                                if (!rooms.TryGetValue(peer.RoomId, out List<Peer> room))
                                {
                                    rooms[peer.RoomId] = room = new List<Peer>();
                                }
                                room.Add(peer);
                                answer = new { clientId = ++lastClientId, roomId = peer.RoomId };
                            }
                            await peer.Send([2, .. JsonSerializer.SerializeToUtf8Bytes(answer, Json)]);
                        }
                        else if (message is [3, ..])
                        {
                            Peer[] room;
                            lock (rooms)
                            {
                                room = rooms.TryGetValue(peer.RoomId, out List<Peer> list) ? list.ToArray() : [];
                            }
                            foreach (Peer other in room)
                            {
                                await other.Send(message);
                            }
                        }
                    }
                }
                catch (WebSocketException)
                {
                    // The client left without closing.
                }
                lock (rooms)
                {
                    Leave(rooms, peer);
                }
                await peer.Send(null);
            });
            return app;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Server <dataDir> [url]");
                return 1;
            }
            Create(args[0], args.Length > 1 ? args[1] : "http://127.0.0.1:5080").Run();
            return 0;
        }

        private static IResult Ok(object data)
        {
            return Results.Json(new { success = true, data }, Json);
        }

        private static List<T> Read<T>(string file)
        {
            return JsonSerializer.Deserialize<List<T>>(File.ReadAllText(file), Json);
        }

        private static void Leave(Dictionary<uint, List<Peer>> rooms, Peer peer)
        {
            if (rooms.TryGetValue(peer.RoomId, out List<Peer> room) && room.Remove(peer) && room.Count == 0)
            {
                rooms.Remove(peer.RoomId);
            }
        }

        /// <summary>Reads one whole message; null once the client closes.</summary>
        private static async Task<byte[]> Receive(WebSocket socket)
        {
            MemoryStream stream = new MemoryStream();
            byte[] buffer = new byte[4096];
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), default);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    return null;
                }
                stream.Write(buffer, 0, result.Count);
            }
            while (!result.EndOfMessage);
            return stream.ToArray();
        }

        private sealed record Track(int Id, string Name, bool Official, int SceneId, int UserId);

        private sealed record Ghost(int GhostId, string NickName, double Time, double TimeLap1, double TimeLap2, double TimeLap3);

        private sealed record Init(int Type, uint RoomId);

        /// <summary>A connected socket; the gate keeps its sends from overlapping.</summary>
        private sealed class Peer
        {
            public WebSocket Socket;
            public uint RoomId;
            private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);

            /// <summary>Sends one binary message; null answers the client's close.</summary>
            public async Task Send(byte[] message)
            {
                await gate.WaitAsync();
                try
                {
                    if (message == null)
                    {
                        await Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, default);
                    }
                    else
                    {
                        await Socket.SendAsync(message, WebSocketMessageType.Binary, true, default);
                    }
                }
                catch (Exception e) when (e is WebSocketException or ObjectDisposedException)
                {
                    // Gone; its own loop removes it.
                }
                finally
                {
                    gate.Release();
                }
            }
        }
    }
}
