/*
 * Checks a set of standalone UI and utility components after a normal game start. The network
 * results table ranks and formats its rows, the version label and the vertical scroll fitter
 * update as frames run, the scene serializer writes tagged scene objects to JSON, and
 * NativeEndPoint reads raw socket address buffers. Each test builds its GameObjects by hand and
 * fills in the fields a scene would normally wire up, then runs frames through Engine.Frame before
 * it asserts. All tests share the static Application paths and engine state that Host.Start
 * resets.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using TeldaLin.Util;
using TMPro;
using UnityEngine;
using Xunit;

namespace TeldaLin.Tests
{
    public class MiscTests
    {
        [Fact]
        public void NetworkResultsRankByLapsThenTime()
        {
            Host.Start();
            // The row is built once through Engine.Prefab and then used for both the even and the
            // odd entry prefabs, so the assertions below do not depend on which prefab a position
            // picks.
            NetworkResultEntry row = Engine.Prefab(() =>
            {
                GameObject go = new GameObject("Row");
                NetworkResultEntry entry = go.AddComponent<NetworkResultEntry>();
                entry.posText = go.AddComponent<TextMeshProUGUI>();
                entry.nickText = go.AddComponent<TextMeshProUGUI>();
                entry.timeText = go.AddComponent<TextMeshProUGUI>();
                entry.lap1TimeText = go.AddComponent<TextMeshProUGUI>();
                entry.lap2TimeText = go.AddComponent<TextMeshProUGUI>();
                entry.lap3TimeText = go.AddComponent<TextMeshProUGUI>();
                return entry;
            });
            NetworkResults results = new GameObject("Results", typeof(NetworkResults)).GetComponent<NetworkResults>();
            results.panel = new GameObject("Panel");
            results.contentList = new GameObject("Content");
            results.entryEvenPrefab = row;
            results.entryOddPrefab = row;
            // One frame runs after every field is wired and before Show is called.
            Engine.Frame();
            results.Show();

            // Ranking traced: clients 3 and 1 both have three laps, so they are ordered by race
            // time, 80 before 95.5. Client 2 has only two laps and no race time, so it ends up
            // last even though its laps are the shortest.
            results.UpdateResult(new NetworkQuad { clientId = 1, nickName = "slow", raceTime = 95.5, lapTimes = new List<double> { 30, 30, 35.5 } });
            results.UpdateResult(new NetworkQuad { clientId = 2, nickName = "two laps only", lapTimes = new List<double> { 20, 20 } });
            results.UpdateResult(new NetworkQuad { clientId = 3, nickName = "fast", raceTime = 80, lapTimes = new List<double> { 25, 25, 30 } });
            results.UpdateView();
            Engine.Frame();

            NetworkResultEntry[] rows = results.contentList.GetComponentsInChildren<NetworkResultEntry>();
            Assert.Equal(new[] { "1.", "2.", "3." }, rows.Select(r => r.posText.text));
            // Long nicknames are cut and end in an ellipsis, so "two laps only" becomes "two
            // laps...".
            Assert.Equal(new[] { "fast", "slow", "two laps..." }, rows.Select(r => r.nickText.text));
            // Times read minutes:seconds:milliseconds, so 80 s shows as 01:20:000. A racer who has
            // not finished shows "-". Lap cells start with their lap number, and a missing third
            // lap reads "3. -".
            Assert.Equal("01:20:000", rows[0].timeText.text);
            Assert.Equal("-", rows[2].timeText.text);
            Assert.Equal("3. -", rows[2].lap3TimeText.text);
            Assert.Equal("2.00:20:000", rows[2].lap2TimeText.text);
        }

        [Fact]
        public void VersionTextAndScrollContentFitter()
        {
            Host.Start();
            // The label's text field is pointed at its own TextMeshProUGUI, and the version string
            // only shows up once a frame has run.
            VersionText version = new GameObject("Version", typeof(VersionText), typeof(TextMeshProUGUI)).GetComponent<VersionText>();
            version.text = version.GetComponent<TextMeshProUGUI>();

            // The fitter keeps the content at least as tall as the viewport. Content 200 tall
            // inside a 600 viewport is stretched to 600, while content 800 tall keeps its 800.
            VerticalScrollContentFitter fitter = new GameObject("Fitter", typeof(VerticalScrollContentFitter)).GetComponent<VerticalScrollContentFitter>();
            fitter.viewPort = new GameObject("ViewPort", typeof(RectTransform));
            fitter.scrollContent = new GameObject("Content", typeof(RectTransform));
            fitter.viewPort.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 600);
            fitter.scrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 200);
            Engine.Frame();
            Assert.Equal("0.1.0", version.text.text);
            Assert.Equal(600, fitter.scrollContent.GetComponent<RectTransform>().rect.height);
            fitter.scrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 800);
            Engine.Frame();
            Assert.Equal(800, fitter.scrollContent.GetComponent<RectTransform>().rect.height);
        }

        [Fact]
        public void SceneSerializerWritesEachSceneAsset()
        {
            Host.Start();
            // dataPath is moved to an empty temp folder after startup, so the serializer writes
            // where the test can inspect it. The Scenes subfolder has to be created first.
            Application.dataPath = Directory.CreateTempSubdirectory("teldalin").FullName;
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Scenes"));
            SceneSerializer serializer = new GameObject("Serializer", typeof(SceneSerializer)).GetComponent<SceneSerializer>();
            // With no SceneAsset objects in the scene, no scene.json is written.
            serializer.SerializeScene();
            Assert.False(File.Exists(Path.Combine(Application.dataPath, "Scenes", "scene.json")));

            new GameObject("Tree", typeof(SceneAsset)).transform.position = new Vector3(1, 2, 3);
            new GameObject("Rock", typeof(SceneAsset));
            serializer.SerializeScene();
            // The file and its sceneName are both "scene". Assets are listed in the order they
            // were created, and each keeps its world position.
            SceneData data = JsonUtility.FromJson<SceneData>(File.ReadAllText(Path.Combine(Application.dataPath, "Scenes", "scene.json")));
            Assert.Equal("scene", data.sceneName);
            Assert.Equal(new[] { "Tree", "Rock" }, data.assets.Select(a => a.name));
            Assert.Equal(new Vector3(1, 2, 3), data.assets[0].position);
        }

        [Fact]
        public void NativeEndPointReadsIPv4AndIPv6()
        {
            // Buffers of 16 and 28 bytes are read as an IPv4 and an IPv6 endpoint. The IPv6 result
            // carries a scope id, which appears as %3 in the expected address.
            NativeEndPoint v4 = new NativeEndPoint(new byte[] { 2, 0, 0x1f, 0x90, 127, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0 });
            Assert.Equal(IPAddress.Loopback, v4.Address);
            Assert.Equal(8080, v4.Port);

            byte[] raw = new byte[28];
            raw[0] = 10;
            raw[3] = 80;
            raw[8] = 0xfe;
            raw[9] = 0x80;
            raw[23] = 1;
            raw[24] = 3;
            NativeEndPoint v6 = new NativeEndPoint(raw);
            Assert.Equal(IPAddress.Parse("fe80::1%3"), v6.Address);
            Assert.Equal(80, v6.Port);
        }
    }
}
