using System;
using System.IO;
using TeldaLin.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TeldaLin.Tests
{
    /// <summary>
    /// Starts the game as the example program does, on a fresh persistent data folder.
    /// </summary>
    public static class Host
    {
        public static string Track { get { return Path.Combine(Application.dataPath, "Tracks", "Prebuilt", "EmptyLevel", "Loop.track"); } }

        /// <summary>
        /// setUp gets the persistent folder before the game starts.
        /// </summary>
        public static void Start(string apiUrl = "", string apiToken = "", string raceServerUrl = "", Action<string> setUp = null)
        {
            Engine.Reset();
            Application.persistentDataPath = Directory.CreateTempSubdirectory("teldalin").FullName;
            Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
            setUp?.Invoke(Application.persistentDataPath);
            Scenes.Start(apiUrl, apiToken, raceServerUrl);
            Assert.True(Scenes.RunUntil(() => !TrackLoader.instance.loading));
        }

        /// <summary>
        /// Loads EmptyLevel in mode with a track path or an online id (-1: none), as the menu would.
        /// </summary>
        public static void Load(SceneMode mode, string trackPath = "", int trackId = -1)
        {
            TrackLoader loader = TrackLoader.instance;
            loader.SetMode(mode);
            loader.SetSceneName(Scenes.EmptyLevel);
            loader.SetTrackPath(trackPath);
            if (trackId >= 0)
            {
                loader.SetTrackId(trackId);
            }
            loader.Load();
            Assert.True(Scenes.RunUntil(() => !loader.loadingScreen.activeSelf));
        }

        public static T Find<T>(string name) where T : Component
        {
            return GameObject.Find(name).GetComponent<T>();
        }
    }
}
