/*
 * Checks the race-mode pieces. A local race loads the Loop track into race logic, the preview
 * camera frames the track, gates detect passes and show the current-gate icon, and the lap table
 * shows deltas. The tests also cover the countdown, the finish panels, start protection, the quad
 * status and gate-icon HUDs, and collision sounds chosen by surface tag. Scene-level tests go
 * through Host.Start and Host.Load. Component tests build objects by hand, and use reflection to
 * fill every public field of QuadStatus and CollisionSoundEffect.
 */
using System.Linq;
using System.Reflection;
using TeldaLin.Example;
using TMPro;
using UnityEngine;
using Xunit;

namespace TeldaLin.Tests
{
    public class RaceTests
    {
        [Fact]
        public void LocalRaceLoadsTheTrackIntoARace()
        {
            Host.Start();
            Host.Load(SceneMode.LocalTimeRace, Host.Track);

            InstancesHelper helper = Host.Find<InstancesHelper>("InstancesHelper");
            RaceLogic race = helper.race.GetComponent<RaceLogic>();
            Quad quad = helper.quad.GetComponent<Quad>();
            // After loading, the race object is active and the editor is not. The gates come out
            // in order, and each one points back at the same RaceLogic. There is a single repair
            // gate, and the quad sits at the track start.
            Assert.True(helper.race.activeSelf);
            Assert.False(helper.editor.activeSelf);
            Assert.Equal(new[] { 0, 1, 2 }, race.gates.Select(g => g.GetComponent<TrackGate>().data.gateId));
            Assert.All(race.gates, g => Assert.Same(race, g.GetComponent<TrackGate>().raceLogic));
            Assert.Equal(0, race.currentGateId);
            Assert.Single(race.repairGates);
            TrackStart start = EditorScene.instance.children.Select(c => c.GetComponent<TrackStart>()).First(s => s != null);
            Assert.Equal(start.startPosition.position, quad.transform.position);
            Assert.Equal(QuadConfigLoader.defaultQuadConfigName, quad.config.name);
            Assert.True(quad.betaflight.started);
            // The first gate's cloth uses the quad's sphere collider as its only sphere-collider
            // pair, so the quad can push the rag.
            Cloth rag = race.gates[0].GetComponentInChildren<Cloth>();
            Assert.Equal(quad.GetComponentInChildren<SphereCollider>(), rag.sphereColliders.Single().first);
        }

        [Fact]
        public void TrackPreviewFramesTheTrack()
        {
            Host.Start();
            TrackLoader loader = TrackLoader.instance;
            loader.SetMode(SceneMode.TrackPreview);
            loader.SetTrackPath(Host.Track);
            loader.LoadTrackPreview();
            Assert.True(Scenes.RunUntil(() => !loader.loading));

            Transform cam = GameObject.Find("PreviewCamera").transform;
            Assert.Equal(new Vector3(-15, 37, 60), cam.position);
            // forward is the unit direction from the camera toward (30, 0, 30).
            Assert.Equal((new Vector3(30, 0, 30) - cam.position).normalized, cam.forward);
        }

        [Fact]
        public void GatesCountPassesAndShowTheCurrentGate()
        {
            Host.Start();
            Host.Load(SceneMode.LocalTimeRace, Host.Track);
            RaceLogic race = Object.FindObjectOfType<RaceLogic>();
            TrackGate first = race.gates[0].GetComponent<TrackGate>();
            TrackGate second = race.gates[1].GetComponent<TrackGate>();

            // Moving in -z never counts. Moving in +z, a position at z = 25 misses while z = 29
            // counts and plays the pass sound.
            Assert.False(first.CheckPass(new Vector3(0, 2, 31), Vector3.forward * -1, 2));
            Assert.False(first.passAudioSource.isPlaying);
            Assert.False(first.CheckPass(new Vector3(0, 2, 25), Vector3.forward, 2));
            Assert.True(first.CheckPass(new Vector3(0, 2, 29), Vector3.forward, 2));
            Assert.True(first.passAudioSource.isPlaying);

            Engine.Frame();
            Assert.True(first.icon.activeSelf);
            Assert.False(second.icon.activeSelf);
            // The icon follows race.currentGateId once a frame has run.
            race.currentGateId = 1;
            Engine.Frame();
            Assert.False(first.icon.activeSelf);
            Assert.True(second.icon.activeSelf);

            RepairGate repair = race.repairGates[0].GetComponent<RepairGate>();
            // Unlike the race gate, the repair gate counts a pass in both directions.
            Assert.True(repair.CheckPass(new Vector3(31, 2, 0), Vector3.right * -1, 2));
            Assert.True(repair.CheckPass(new Vector3(29, 2, 0), Vector3.right, 2));
            Assert.True(repair.passAudioSource.isPlaying);
        }

        [Fact]
        public void LapTableShowsDeltasToTheBestOfEachLap()
        {
            Host.Start();
            GameObject row = Engine.Prefab(() => LapRow("Row"));
            GameObject go = new GameObject("Laps");
            // The object stays inactive while its fields are wired, so the component's activation
            // only runs once everything is set.
            go.SetActive(false);
            LapTimeManager laps = go.AddComponent<LapTimeManager>();
            laps.currentLapTimeText = LapRow("Current").GetComponent<LapTime>();
            laps.lapTimePrefab = row;
            laps.lapTimeContent = new GameObject("Content");
            go.SetActive(true);
            Engine.Frame();

            // The arguments are lap index, lap time and total. Deltas compare each lap with the
            // best earlier time for the same index: the first laps give +0, 29.5 against 30.0
            // gives -0.5, and 32.25 against 31.0 gives +1.25.
            laps.OnLapFinish(0, 30.0, 30.0);
            laps.OnLapFinish(1, 31.0, 61.0);
            laps.OnLapFinish(0, 29.5, 29.5);
            laps.OnLapFinish(1, 32.25, 61.75);
            LapTime[] rows = laps.lapTimeContent.GetComponentsInChildren<LapTime>();
            Assert.Equal(new[] { "+00:00:000", "+00:00:000", "-00:00:500", "+00:01:250" }, rows.Select(r => r.deltaText.text));
            Assert.Equal("00:32:250", rows[3].timeText.text);

            laps.UpdateTime(0.2);
            Assert.Equal("00:00:000", laps.currentLapTimeText.timeText.text);
            // At the finish, the current-time row shows the race total, so 75.25 s reads
            // 01:15:250.
            laps.OnRaceFinish(75.25);
            Assert.Equal("01:15:250", laps.currentLapTimeText.timeText.text);
        }

        static GameObject LapRow(string name)
        {
            GameObject go = new GameObject(name);
            LapTime lapTime = go.AddComponent<LapTime>();
            lapTime.timeText = go.AddComponent<TextMeshProUGUI>();
            lapTime.deltaText = go.AddComponent<TextMeshProUGUI>();
            return go;
        }

        [Fact]
        public void CountdownFinishPanelsAndStartProtection()
        {
            Host.Start();
            StartCountDown countDown = new GameObject("CountDown", typeof(StartCountDown)).GetComponent<StartCountDown>();
            countDown.startCountDown = new GameObject("Panel");
            countDown.startCountDownText = countDown.gameObject.AddComponent<TextMeshProUGUI>();
            // The countdown rounds up and pads to two digits: 2.3 shows "03" and 0.4 shows "01".
            countDown.UpdateTime(2.3);
            Assert.Equal("03", countDown.startCountDownText.text);
            countDown.UpdateTime(0.4);
            Assert.Equal("01", countDown.startCountDownText.text);
            countDown.CountDownFinished();
            Assert.False(countDown.startCountDown.activeSelf);

            RaceFinish finish = new GameObject("Finish", typeof(RaceFinish)).GetComponent<RaceFinish>();
            finish.finishHud = new GameObject("FinishHud");
            finish.dnfHud = new GameObject("DnfHud");
            finish.ghostHud = new GameObject("GhostHud");
            // RaceStarted resets the panels before each case. A DNF shows only the DNF panel, and
            // a finish shows the finish and ghost panels.
            finish.RaceStarted();
            finish.RaceDNF();
            Assert.Equal(new[] { false, true, false }, new[] { finish.finishHud.activeSelf, finish.dnfHud.activeSelf, finish.ghostHud.activeSelf });
            finish.RaceStarted();
            finish.RaceFinished();
            Assert.Equal(new[] { true, false, true }, new[] { finish.finishHud.activeSelf, finish.dnfHud.activeSelf, finish.ghostHud.activeSelf });

            StartProtection protection = new StartProtection { quad = new GameObject("Quad"), startPos = Vector3.zero };
            // Being 50 units straight up does not fail start protection.
            protection.quad.transform.position = new Vector3(0, 50, 0);
            protection.Update();
            Assert.False(protection.failed);
            protection.quad.transform.position = new Vector3(0.6f, 0, 0);
            // After five updates at (0.6, 0, 0), protection has still not failed. The next update
            // fails it, and Restart clears the failure.
            for (int i = 0; i < 5; i++)
            {
                protection.Update();
            }
            Assert.False(protection.failed);
            protection.Update();
            Assert.True(protection.failed);
            protection.Restart();
            Assert.False(protection.failed);
        }

        [Fact]
        public void QuadStatusAndGateIconHud()
        {
            Host.Start();
            GameObject go = new GameObject("Status");
            go.SetActive(false);
            QuadStatus status = go.AddComponent<QuadStatus>();
            // Every public Material field gets a new Material, and every other public field gets a
            // TextMeshProUGUI, so all of QuadStatus's non-Material public fields have to be text
            // components.
            foreach (FieldInfo field in typeof(QuadStatus).GetFields())
            {
                field.SetValue(status, field.FieldType == typeof(Material) ? new Material() : go.AddComponent<TextMeshProUGUI>());
            }
            go.SetActive(true);
            status.UpdatePropStatus(0.25f, 0, 0, 0);
            status.UpdateRpm(12500, 25000, 0, 0);
            status.UpdateTemp(60, 0, 0, 0);
            Engine.Frame();
            // Prop damage 0.25 shows as 75% health. Motor 1 at 12500 rpm reads 12.5k, with its rpm
            // material at 0.5.
            Assert.Equal("75%", status.p1HealthText.text);
            Assert.Equal("12.5k", status.m1RpmText.text);
            Assert.Equal("60°C", status.m1TempText.text);
            Assert.Equal(0.5f, status.m1RpmMat.GetFloat("_Percent"));
            status.UpdatePropStatus(0.5f, 0, 0, 0);
            Engine.Frame();
            // After damage 0.5, the health material updates in the next frame, but the text still
            // says 75% and only changes to 50% after a further 0.2 s frame.
            Assert.Equal("75%", status.p1HealthText.text);
            Assert.Equal(0.5f, status.p1HealthMat.GetFloat("_Percent"));
            Engine.Frame(0.2f);
            Assert.Equal("50%", status.p1HealthText.text);

            Camera fpv = new GameObject("FpvCamera", typeof(Camera)).GetComponent<Camera>();
            GateIconHud hud = new GameObject("Hud", typeof(GateIconHud)).GetComponent<GateIconHud>();
            hud.gateIconHud = new GameObject("Icon");
            // With the gate 4 units ahead, the icon is placed at z = 5 and half scale. With the
            // gate 8 units behind, it goes to full scale and is held at viewport height 0.1 of the
            // FpvCamera.
            hud.SetCurrentGatePos(new Vector3(0, 0, 4));
            Engine.Frame();
            Assert.Equal(Vector3.one * 0.5f, hud.gateIconHud.transform.localScale);
            Assert.Equal(new Vector3(0, 0, 5), hud.gateIconHud.transform.position);
            hud.SetCurrentGatePos(new Vector3(0, 0, -8));
            Engine.Frame();
            Assert.Equal(Vector3.one, hud.gateIconHud.transform.localScale);
            Assert.Equal(0.1f, fpv.WorldToViewportPoint(hud.gateIconHud.transform.position).y, 3);
        }

        [Fact]
        public void CollisionsPlayTheirSurfaceSounds()
        {
            Host.Start();
            // Damage 0.004 plays nothing. For ground, 0.01 plays one hit and 0.06 adds a second.
            // Untagged colliders use the ground sound. A rag hit at 0.06 plays one fabric hit, and
            // 0.2 adds a rip. PVC at 0.06 plays both PVC hits.
            Assert.Empty(Hit("GrasGround", 0.004f));
            Assert.Equal(new[] { "groundHit1Samples" }, Hit("GrasGround", 0.01f));
            Assert.Equal(new[] { "groundHit1Samples", "groundHit2Samples" }, Hit("GrasGround", 0.06f));
            Assert.Equal(new[] { "groundHit1Samples" }, Hit("Untagged", 0.01f));
            Assert.Equal(new[] { "fabricHit1Samples" }, Hit("GateRag", 0.06f));
            Assert.Equal(new[] { "fabricHit1Samples", "fabricRip1Samples" }, Hit("GateRag", 0.2f));
            Assert.Equal(new[] { "pvcHit1Samples", "pvcHit2Samples" }, Hit("GatePvc", 0.06f));
        }

        /// <summary>
        /// Builds a new effect on each call, gives every public field its own RandomSampler with
        /// one clip, and collides it with a collider carrying the given tag. It returns the names
        /// of the samplers whose AudioSource is playing. Because the objects are new each time, one
        /// call's sounds never show up in the next.
        /// </summary>
        static string[] Hit(string tag, float damage)
        {
            GameObject go = new GameObject("Sounds");
            CollisionSoundEffect effect = go.AddComponent<CollisionSoundEffect>();
            FieldInfo[] fields = typeof(CollisionSoundEffect).GetFields();
            foreach (FieldInfo field in fields)
            {
                RandomSampler sampler = new GameObject(field.Name, typeof(RandomSampler), typeof(AudioSource)).GetComponent<RandomSampler>();
                sampler.audioSource = sampler.GetComponent<AudioSource>();
                sampler.clips.Add(new AudioClip());
                field.SetValue(effect, sampler);
            }
            GameObject wall = new GameObject("Wall", typeof(SphereCollider)) { tag = tag };
            effect.OnCollision(new Collision { collider = wall.GetComponent<SphereCollider>() }, damage);
            return fields.Where(f => ((RandomSampler)f.GetValue(effect)).audioSource.isPlaying).Select(f => f.Name).ToArray();
        }
    }
}
