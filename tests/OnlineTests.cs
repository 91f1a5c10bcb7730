using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using TeldaLin.Example;
using TeldaLin.Server;
using UnityEngine;
using Xunit;

namespace TeldaLin.Tests
{
    public class OnlineTests : IDisposable
    {
        WebApplication server;
        string url;

        /// <summary>
        /// Serves 40 tracks of scene 0 (every 4th official) and one of scene 1; track 7 is Loop
        /// with 150 leaderboard times.
        /// </summary>
        void Serve()
        {
            string dir = Directory.CreateTempSubdirectory("online").FullName;
            Directory.CreateDirectory(dir + "/tracks");
            Directory.CreateDirectory(dir + "/leaderboards");
            // With integer division, i / 41 is 0 for ids 1 to 40 and 1 only for id 41. i % 4 == 0
            // marks ids 4, 8, … 40 as official.
            File.WriteAllText(dir + "/tracks.json", JsonSerializer.Serialize(Enumerable.Range(1, 41).Select(i => new { id = i, name = "T" + i, official = i % 4 == 0, sceneId = i / 41, userId = 1 })));
            // Entry i has ghost id 1000 + i and time 83.456 + i, so the row in place n holds ghost
            // 999 + n. Entry 0 has a 26-letter nickname so that truncation gets exercised.
            File.WriteAllText(dir + "/leaderboards/7.json", JsonSerializer.Serialize(Enumerable.Range(0, 150).Select(i => new { ghostId = 1000 + i, nickName = i == 0 ? "abcdefghijklmnopqrstuvwxyz" : "p" + i, time = 83.456 + i, timeLap1 = 1.0, timeLap2 = 1.0, timeLap3 = 1.0 })));
            // Port 0 lets the OS pick a free port. The real address is read back from server.Urls
            // after startup, and Task.Run(...).Wait() blocks the test until the server is
            // listening.
            server = StandInServer.Create(dir, "http://127.0.0.1:0");
            Task.Run(() => server.StartAsync()).Wait();
            url = server.Urls.First();
            Host.Start(url + "/api", "token", "ws" + url.Substring(4) + "/race");
            // The bundled Loop track is copied in as track 7, and that file is what the server
            // hands out for that id.
            File.Copy(Host.Track, dir + "/tracks/7.track");
        }

        public void Dispose()
        {
            Task.Run(() => server.DisposeAsync().AsTask()).Wait();
        }

        /// <summary>
        /// Sets the online mode before choosing the scene, waits until the scroll content is
        /// active, and drops buttons that carry no data.
        /// </summary>
        static MainMenuTrackButton[] OnlineRows()
        {
            TrackLoader.instance.SetMode(SceneMode.OnlineTimeRace);
            MainMenuTrackList list = Host.Find<MainMenuTrackList>("CanvasMainMenu");
            list.SetScene(Scenes.EmptyLevel, Scenes.EmptyLevelId);
            Assert.True(Scenes.RunUntil(() => list.scrollContent.activeSelf));
            return list.scrollContent.GetComponentsInChildren<MainMenuTrackButton>().Where(r => r.data != null).ToArray();
        }

        [Fact]
        public void OnlineTrackListLoadsPagesAndMore()
        {
            Serve();
            MainMenuTrackList list = Host.Find<MainMenuTrackList>("CanvasMainMenu");
            // The first page lists tracks 1 to 33. Load more brings the list to 40 and removes the
            // loadMore button. Track 41 belongs to the other scene and never shows up.
            Assert.Equal(Enumerable.Range(1, 33), OnlineRows().Select(r => r.data.id));
            list.loadMore.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            MainMenuTrackButton[] rows = null;
            Assert.True(Scenes.RunUntil(() => (rows = list.scrollContent.GetComponentsInChildren<MainMenuTrackButton>()).Length == 40));
            Assert.Equal(Enumerable.Range(1, 40), rows.Select(r => r.data.id));
            Assert.Null(list.loadMore);
            // The official cloud icon is shown exactly for ids divisible by 4, and the plain cloud
            // icon for all the others.
            Assert.All(rows, r => Assert.Equal(r.data.id % 4 == 0, r.iconCloudOfficial.activeSelf));
            Assert.All(rows, r => Assert.NotEqual(r.data.id % 4 == 0, r.iconCloud.activeSelf));

            // After a restart that has the API URL but no token and no race URL, the online list
            // comes back empty.
            Host.Start(url + "/api");
            Assert.Empty(OnlineRows());
        }

        [Fact]
        public void LeaderBoardPagesFormatsAndSelectsGhosts()
        {
            Serve();
            LeaderBoard board = Host.Find<LeaderBoard>("CanvasMainMenu");
            int replay = -1, opponent = -1;
            board.OnReplayGhostSelected = id => replay = id;
            board.OnRaceOpponentSelected = id => opponent = id;
            board.Open(7);
            LeaderBoardEntry[] rows = null;
            // loaded(n) keeps a snapshot of the result rows (ghostId >= 0) in rows and checks how
            // many there are. Because it runs inside RunUntil, rows holds the snapshot from the
            // last check.
            Func<int, bool> loaded = n => (rows = board.contentList.GetComponentsInChildren<LeaderBoardEntry>().Where(e => e.ghostId >= 0).ToArray()).Length == n;
            // The first page holds 100 of the 150 entries and shows a load-more entry.
            Assert.True(Scenes.RunUntil(() => loaded(100) && board.loadMore != null));
            Assert.Equal(Enumerable.Range(1, 100).Select(i => i + "."), rows.Select(e => e.posText.text));
            // The 26-letter name is cut to its first 18 letters plus "...". A time of 83.456 s
            // formats as 01:23:456.
            Assert.Equal("abcdefghijklmnopqr...", rows[0].nickText.text);
            Assert.Equal("01:23:456", rows[0].timeText.text);
            // Rows 1 and 2 hold ghosts 1001 and 1002, and each callback receives the ghost id of
            // the row that raised it.
            rows[1].OnReplayGhost();
            rows[2].OnRaceOpponent();
            Assert.Equal((1001, 1002), (replay, opponent));

            // Load more is triggered through the LeaderBoardEntry on the loadMore object. Once the
            // remaining 50 entries arrive, loadMore becomes null.
            board.loadMore.GetComponent<LeaderBoardEntry>().OnLoadMore();
            Assert.True(Scenes.RunUntil(() => loaded(150)));
            Assert.Equal(Enumerable.Range(1, 150).Select(i => i + "."), rows.Select(e => e.posText.text));
            Assert.Null(board.loadMore);
        }

        /// <summary>
        /// Hosts a multiplayer race on online track 7 in room "friday" with the default quad, and
        /// returns once mp.roomId is no longer 0.
        /// </summary>
        Multiplayer Race()
        {
            Serve();
            TrackLoader.instance.SetRoomName("friday");
            TrackLoader.instance.SetQuadConfig(QuadConfigLoader.defaultQuadConfigName);
            Host.Load(SceneMode.MultiPlayerRaceHost, trackId: 7);
            Multiplayer mp = NetworkController.instance.mp;
            Assert.True(Scenes.RunUntil(() => mp.roomId != 0));
            return mp;
        }

        [Fact]
        public void OnlineRaceLoadsConnectsAndMenuDisconnects()
        {
            Multiplayer mp = Race();
            // The gates built from the served copy of Loop come out in order 0, 1, 2, and the
            // client has been given a nonzero id.
            Assert.Equal(new[] { 0, 1, 2 }, EditorScene.instance.gates.Select(g => g.GetComponent<TrackGate>().data.gateId));
            Assert.NotEqual(0u, mp.clientId);

            // Goes back to the menu and then into a local race. A chat sent after that must not
            // reach the new scene's Chat, so the bounded wait returns false.
            TrackLoader.instance.LoadMainMenu();
            Assert.True(Scenes.RunUntil(() => !TrackLoader.instance.loading));
            Host.Load(SceneMode.LocalTimeRace, Host.Track);
            mp.SendChat("hello");
            Assert.False(Scenes.RunUntil(() => UnityEngine.Object.FindObjectOfType<Chat>().chatString != "", 200));
        }

        [Fact]
        public void ChatSendsReceivesBadgesKeepsTailAndScrolls()
        {
            Race();
            Chat chat = UnityEngine.Object.FindObjectOfType<Chat>();
            GameObject badge = chat.chatButtonNotification.element;
            // Input text that ends in a newline is sent as a message: the field clears at once,
            // and the echo reaches chatText after the server round trip. The badge lights up while
            // the chat is closed. Opening it with Toggle clears the badge, and messages added
            // while it is open do not light it again.
            chat.chatInput.text = "hello\n";
            Assert.Equal("", chat.chatInput.text);
            Assert.True(Scenes.RunUntil(() => chat.chatText.text == "hello\n"));
            Assert.True(badge.activeSelf);
            chat.Toggle();
            Assert.False(badge.activeSelf);
            chat.AddMessage("hi");
            Assert.False(badge.activeSelf);

            // For each start position, the scroll stays put for the first 0.25 s after a message.
            // By 0.5 s, a position below 0.1 snaps to 0 (the bottom), while 0.5 is left where it
            // is.
            foreach (float at in new[] { 0.05f, 0.5f })
            {
                chat.chatScrollRect.verticalNormalizedPosition = at;
                chat.AddMessage("x");
                Engine.Frame(0.25f);
                Assert.Equal(at, chat.chatScrollRect.verticalNormalizedPosition);
                Engine.Frame(0.25f);
                Assert.Equal(at < 0.1f ? 0 : at, chat.chatScrollRect.verticalNormalizedPosition);
            }

            // chatText keeps only its tail. The 5000-character message plus its newline is cut to
            // 4095 'a' and the newline, 4096 characters in all, and the earlier messages are
            // dropped.
            chat.AddMessage(new string('a', 5000));
            Assert.Equal(new string('a', 4095) + "\n", chat.chatText.text);
        }
    }
}
