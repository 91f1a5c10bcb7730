/*
 * Checks quad configuration from the file catalogue through to the simulated flight controller.
 * QuadConfigLoader merges user JSON files with the built-in configs. Quad passes motor kV, battery
 * cell count, total mass and the EEPROM path into betaflight.stateInit. GhostRecorder and
 * GhostReplayer interpolate between recorded samples, and QuadPreview shows the model and spins
 * its motors. The helpers build configs, write files with their folders, and read fixed-size
 * native buffers out of stateInit through unsafe code.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using TeldaLin.Example;
using UnityEngine;
using Xunit;

namespace TeldaLin.Tests
{
    public class QuadTests
    {
        [Fact]
        public void CatalogueJoinsUserFilesToTheBuiltIns()
        {
            Engine.Reset();
            // Both paths are set before Scenes.Start, because the catalogue reads these folders
            // during startup. The data folder holds nothing but one EEPROM image.
            string p = Application.persistentDataPath = Directory.CreateTempSubdirectory("teldalin").FullName;
            string d = Application.dataPath = Directory.CreateTempSubdirectory("teldalin").FullName;
            // Fixtures: an EEPROM holding "E", a user motor "fast" at 2500 kV, a user motor
            // reusing a built-in motor's name with kV 1, a quad "mine" that uses "fast", and a
            // quad "bad" whose propeller is "none".
            Write(d + "/Sim/eeproms/vtx-slayer-one.bin", "E");
            Write(p + "/config/motor/fast.json", "{\"name\":\"fast\",\"motorKV\":2500}");
            Write(p + "/config/motor/own.json", "{\"name\":\"generic 1606 3300kV motor\",\"motorKV\":1}");
            Write(p + "/config/quad/mine.json", "{\"name\":\"mine\",\"motor\":\"fast\"}");
            Write(p + "/config/quad/bad.json", "{\"name\":\"bad\",\"propeller\":\"none\"}");
            Scenes.Start("", "", "");
            Assert.True(Scenes.RunUntil(() => !TrackLoader.instance.loading));

            QuadConfigLoader loader = Configuration.instance.quadConfigLoader;
            // Startup writes a quad JSON next to the EEPROM name. The user file does not replace
            // the built-in motor, which keeps 3300 kV. "bad" is rejected. Unknown names fall back
            // to the default quad. A local quad has online id -1. Both quad EEPROM files hold "E".
            Assert.True(File.Exists(p + "/config/quad/vtx-slayer-one.json"));
            Assert.Same(loader.motorConfigs["fast"], loader.quadConfigs["mine"].motorConfig);
            MotorConfig builtIn = loader.motorConfigs["generic 1606 3300kV motor"];
            Assert.True(builtIn.isBuildIn());
            Assert.Equal(3300, builtIn.motorKV);
            Assert.False(loader.quadConfigs.ContainsKey("bad"));
            Assert.Equal(QuadConfigLoader.defaultQuadConfigName, loader.GetQuadConfig("no such quad").name);
            Assert.Equal(-1, loader.GetOnlineQuadConfigId("mine"));
            Assert.Equal("E", File.ReadAllText(p + "/config/quad/vtx-slayer-one.bin"));
            Assert.Equal("E", File.ReadAllText(p + "/config/quad/mine.bin"));

            // dataPath is switched back to the bundled Assets so the track and prefabs can load.
            // After that, changing a catalogue motor and calling UpdateQuad pushes 2000 kV into
            // the quad that is already running.
            Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
            TrackLoader.instance.SetQuadConfig("mine");
            Host.Load(SceneMode.LocalTimeRace, Host.Track);
            Quad quad = Host.Find<InstancesHelper>("InstancesHelper").quad.GetComponent<Quad>();
            Assert.Equal(2500, Kv(quad)[0]);
            loader.motorConfigs["fast"].motorKV = 2000;
            loader.UpdateQuad();
            Assert.Equal(2000, Kv(quad)[0]);
        }

        [Fact]
        public void QuadRunsTheFirmwareWithItsConfig()
        {
            Host.Start();
            Quad quad = UnityEngine.Object.Instantiate(TrackLoader.instance.quadPrefab).GetComponent<Quad>();
            QuadConfig config = Config("sixcell", 2500, 6);
            quad.Init(config);

            Assert.Equal(new float[] { 2500, 2500, 2500, 2500 }, Kv(quad));
            Assert.Equal(6, quad.betaflight.stateInit.quadBatCellCount);
            float mass = config.mass + 4 * config.motorConfig.mass + 4 * config.propellerConfig.mass + config.batteryConfig.mass;
            Assert.Equal(mass, quad.betaflight.stateInit.quadMass);
            Assert.EndsWith("/config/quad/sixcell.bin", Eeprom(quad));
            Assert.True(quad.betaflight.started);

            // ReloadConfig applies the new motor and battery values and the new EEPROM path, and
            // the firmware is still running afterwards.
            quad.ReloadConfig(Config("four", 1800, 4));
            Assert.Equal(1800, Kv(quad)[3]);
            Assert.Equal(4, quad.betaflight.stateInit.quadBatCellCount);
            Assert.EndsWith("/config/quad/four.bin", Eeprom(quad));
            Assert.True(quad.betaflight.started);

            // Destroying the quad and running one frame stops the firmware.
            UnityEngine.Object.Destroy(quad.gameObject);
            Engine.Frame();
            Assert.False(quad.betaflight.started);
        }

        [Fact]
        public void GhostReplaysBetweenRecordedSamples()
        {
            Host.Start();
            Host.Load(SceneMode.LocalTimeRace, Host.Track);
            Quad quad = Host.Find<InstancesHelper>("InstancesHelper").quad.GetComponent<Quad>();
            GhostRecorder recorder = new GhostRecorder(1, 2);
            quad.transform.position = Vector3.zero;
            quad.transform.rotation = Quaternion.identity;
            recorder.addSample(0, quad.transform, ref quad);
            quad.transform.position = new Vector3(2, 4, 6);
            quad.transform.rotation = Quaternion.Euler(0, 90, 0);
            quad.motor1.currentRpm = 1000;
            quad.prop4.damage = 1;
            // Samples at times 0 and 1 differ in position by (2, 4, 6), in yaw by 90°, in motor 1
            // rpm by 1000, and in prop 4 damage by 1.
            recorder.addSample(1, quad.transform, ref quad);

            ref Ghost ghost = ref recorder.GetGhostRef();
            GhostReplayer replayer = new GameObject("Ghost").AddComponent<GhostReplayer>();
            replayer.Setup(ref ghost);
            replayer.Play();
            Engine.Frame(0.5f);
            Engine.Frame(0.5f);
            // After two 0.5 s frames, every replayed value sits halfway between the samples:
            // position (1, 2, 3), yaw 45°, 500 rpm, damage 0.5. One more frame ends the replay.
            Assert.True(replayer.replayPosition == new Vector3(1, 2, 3));
            Assert.True(replayer.replayRotation == Quaternion.Euler(0, 45, 0));
            Assert.Equal(500, replayer.motor1Rpm);
            Assert.Equal(0.5f, replayer.prop4Dmg);
            Assert.True(replayer.IsRunning());
            Engine.Frame(0.5f);
            Assert.False(replayer.IsRunning());

            // clear empties the list, but the next addSample returns that same GhostSample object.
            // Samples are reused instances, so a sample read before clear changes with it.
            GhostSample last = ghost.samples[1];
            recorder.clear();
            Assert.Empty(ghost.samples);
            recorder.addSample(2, quad.transform, ref quad);
            Assert.Same(last, ghost.samples.Single());
        }

        [Fact]
        public void PreviewShowsTheQuadModelAndSpinsItsMotors()
        {
            Host.Start();
            QuadConfig config = Configuration.instance.quadConfigLoader.GetQuadConfig(QuadConfigLoader.defaultQuadConfigName);
            QuadPreview preview = new GameObject("Preview").AddComponent<QuadPreview>();
            // Loading a second time replaces the first instance, and the old one is gone after the
            // following frames. Unity's overloaded == reports a destroyed object as null.
            preview.LoadPreview(config);
            ModelConfig first = preview.instance;
            preview.LoadPreview(config);

            Assert.True(first != null);
            Assert.Same(preview.transform, preview.instance.transform.parent);
            Assert.Equal(config.modelConfig.name + "(Clone)", preview.instance.name);
            Assert.True(preview.instance.transform.localRotation == Quaternion.Euler(20, 180, 0));
            preview.isRunning = true;
            preview.currentRpm = 360;
            Engine.Frame(0.25f);
            Engine.Frame(0.25f);
            Assert.True(first == null);
            // The two motors spin in opposite directions around their local y axis.
            Assert.True(preview.instance.motor1.transform.localRotation == Quaternion.Euler(0, 90, 0));
            Assert.True(preview.instance.motor2.transform.localRotation == Quaternion.Euler(0, -90, 0));
        }

        /// <summary>
        /// Starts from a QuadConfig that has only a name, and relies on its default motor and
        /// battery configs not being null. SetFileName decides the .bin path that Eeprom reads
        /// back.
        /// </summary>
        static QuadConfig Config(string file, float kv, byte cells)
        {
            QuadConfig config = new QuadConfig { name = file };
            config.SetFileName(file);
            config.motorConfig.motorKV = kv;
            config.batteryConfig.batCellCount = cells;
            return config;
        }

        static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// motorKV is a fixed-size buffer inside stateInit, so it has to be read in an unsafe
        /// context. The first four entries are copied out.
        /// </summary>
        static unsafe float[] Kv(Quad quad)
        {
            return Enumerable.Range(0, 4).Select(i => quad.betaflight.stateInit.motorKV[i]).ToArray();
        }

        /// <summary>
        /// Pins eepromName and reads it as a NUL-terminated UTF-8 string.
        /// </summary>
        static unsafe string Eeprom(Quad quad)
        {
            fixed (byte* name = quad.betaflight.stateInit.eepromName)
            {
                return Marshal.PtrToStringUTF8((IntPtr)name);
            }
        }
    }
}
