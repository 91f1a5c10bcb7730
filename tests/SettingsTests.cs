/*
 * Tests for starting the host: loading settings from config.json, applying them to the audio
 * mixer, render pipeline and web radio, and saving them when the configuration component is
 * disabled. They also check that one video material reaches the Blit feature of every pipeline's
 * renderer, that MenuFps sets the target frame rate, and that TerrainSettings sets terrain detail
 * and tree distances.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cyan;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

namespace TeldaLin.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsLoadApplyAndSave()
        {
            Host.Start();
            // With no config file written, the high pipeline is expected.
            Assert.Same(Configuration.instance.renderingPipelineHigh, QualitySettings.renderPipeline);

            // The setUp callback writes a partial config into the data directory before startup.
            Host.Start(setUp: dir => File.WriteAllText(Path.Combine(dir, "config.json"), "{\"audio\":{\"MusicVolume\":0.5},\"graphics\":{\"GfxPreset\":7}}"));
            Configuration configuration = Configuration.instance;
            Assert.True(configuration.masterMixer.GetFloat("MusicVol", out float music));
            // A music volume of 0.5 is expected to reach the MusicVol mixer parameter as -8 dB.
            Assert.Equal(-8.0f, music, 3);
            Assert.Same(configuration.renderingPipelineMedium, QualitySettings.renderPipeline);
            Assert.Equal(0.5f, configuration.webRadio.audioSource.volume);
            // MasterVolume is absent from the written JSON, so it keeps its default of 1.0.
            Assert.Equal(1.0f, configuration.config.audio.MasterVolume);

            Screen.SetResolution(1024, 768, false);
            // Disabling the component is expected to store the config, including the 1024 window
            // width set just before.
            configuration.enabled = false;
            string stored = File.ReadAllText(Path.Combine(Application.persistentDataPath, "config.json"));
            Assert.Equal(1024, JsonUtility.FromJson<Configuration.Config>(stored).graphics.WindowWidth);

            Material video = new Material();
            configuration.SetVideoMaterial(video);
            // rendererFeatures is not public, so reflection is needed to read each renderer's
            // feature list.
            PropertyInfo features = typeof(ScriptableRenderer).GetProperty("rendererFeatures", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var pipeline in new[] { configuration.renderingPipelinePotato, configuration.renderingPipelineLow, configuration.renderingPipelineMedium, configuration.renderingPipelineHigh })
            {
                var renderer = ((UniversalRenderPipelineAsset)pipeline).GetRenderer(0);
                // Single also checks that each renderer has exactly one Blit feature.
                Blit blit = ((List<ScriptableRendererFeature>)features.GetValue(renderer)).OfType<Blit>().Single();
                Assert.Same(video, blit.blitPass.blitMaterial);
                Assert.Same(video, blit.settings.blitMaterial);
            }
        }

        [Fact]
        public void MenuFpsAndTerrainFollowTheSettings()
        {
            Host.Start();
            Configuration.Config config = Configuration.instance.config;
            Screen.mainWindowDisplayInfo.refreshRate.value = 75;
            GameObject menu = new GameObject("Menu", typeof(MenuFps));
            Assert.Equal(60, Application.targetFrameRate);
            menu.SetActive(false);
            // Deactivating the menu should give the configured FpsLimit back.
            Assert.Equal(config.graphics.FpsLimit, Application.targetFrameRate);
            config.graphics.VSync = true;
            menu.SetActive(true);
            // With VSync on, the display's 75 Hz refresh rate becomes the target.
            Assert.Equal(75, Application.targetFrameRate);
            config.graphics.VSync = false;
            Application.Quit();
            // Quitting is expected to leave the frame rate unchanged.
            Assert.Equal(75, Application.targetFrameRate);

            Host.Start();
            GameObject ground = new GameObject("Ground", typeof(Terrain), typeof(TerrainSettings));
            // One frame runs before the terrain values are read.
            Engine.Frame();
            Terrain terrain = ground.GetComponent<Terrain>();
            Assert.Equal(0.4f, terrain.detailObjectDensity);
            Assert.Equal(34f, terrain.detailObjectDistance);
            Assert.Equal(5000f, terrain.treeDistance);
        }
    }
}
