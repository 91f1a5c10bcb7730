/*
 * Reads the command line as option pairs and positional words, sets the data paths, builds the
 * game objects and waits for the first load to end, then follows the path the first word chooses.
 * MainMenu prints the track list's rows, TrackPreview prints where the preview camera sits, and
 * any other mode loads a track into the empty level and prints its elements, gates and quad, plus
 * the room id in multiplayer modes. It then quits and returns 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

namespace TeldaLin.Example
{
    /// <summary>
    /// The start: does what Unity does for the game's scripts. Arguments choose what the menu
    /// would: [mode] [track path or online track id] [quad config] [room name, or id to join], or
    /// MainMenu [the list's mode], and the online settings --api URL, --token TOKEN, --race-server URL.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string> { ["--api"] = "http://127.0.0.1:5080/api", ["--token"] = "", ["--race-server"] = "" };
            List<string> words = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                // A known option with no argument after it is kept as a word: "TrackPreview
                // --token" gives the words TrackPreview and --token.
                if (options.ContainsKey(args[i]) && i + 1 < args.Length)
                {
                    options[args[i]] = args[++i];
                }
                else
                {
                    words.Add(args[i]);
                }
            }
            // Enum.Parse throws on a name that isn't a SceneMode, so a mistyped mode ends the
            // program; with no words the main menu path runs.
            SceneMode mode = words.Count > 0 ? Enum.Parse<SceneMode>(words[0]) : SceneMode.MainMenu;
            string track = words.Count > 1 ? words[1] : "";

            Engine.Reset();
            Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TeldaLin");
            Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
            Directory.CreateDirectory(Application.persistentDataPath);

            Scenes.Start(options["--api"], options["--token"], options["--race-server"]);
            // RunUntil's false after 2000 frames is ignored, so the code goes on even if loading
            // never ended.
            Scenes.RunUntil(() => !TrackLoader.instance.loading);
            TrackLoader loader = TrackLoader.instance;

            if (mode == SceneMode.MainMenu)
            {
                loader.SetMode(track != "" ? Enum.Parse<SceneMode>(track) : SceneMode.LocalTimeRace);
                MainMenuTrackList list = UnityEngine.Object.FindObjectOfType<MainMenuTrackList>();
                list.SetScene(Scenes.EmptyLevel, Scenes.EmptyLevelId);
                Scenes.RunUntil(() => list.scrollContent.activeSelf);
                // The condition is never true, so this just runs two more frames.
                Scenes.RunUntil(() => false, 2);
                foreach (TextMeshProUGUI row in GameObject.Find("TrackListContent").GetComponentsInChildren<TextMeshProUGUI>())
                {
                    Console.WriteLine("Track: " + row.text);
                }
            }
            else if (mode == SceneMode.TrackPreview)
            {
                loader.SetMode(mode);
                loader.SetTrackPath(Path.GetFullPath(track));
                loader.LoadTrackPreview();
                Scenes.RunUntil(() => !loader.loading);
                Console.WriteLine("Preview camera at " + GameObject.Find("PreviewCamera").transform.position);
            }
            else
            {
                loader.SetMode(mode);
                loader.SetSceneName(Scenes.EmptyLevel);
                loader.SetSceneId(Scenes.EmptyLevelId);
                // A numeric word is an online track id and anything else non-empty a file path;
                // the name below is the file name without extension either way, so "tracks/a.json"
                // names the track a and "42" names it 42.
                if (int.TryParse(track, out int trackId))
                {
                    loader.SetTrackId(trackId);
                }
                else if (track != "")
                {
                    loader.SetTrackPath(Path.GetFullPath(track));
                }
                loader.SetTrackName(Path.GetFileNameWithoutExtension(track));
                loader.SetQuadConfig(words.Count > 2 ? words[2] : QuadConfigLoader.defaultQuadConfigName);
                string room = words.Count > 3 ? words[3] : "";
                loader.SetRoomName(room);
                // The room word is always the room name; a numeric one is also the room id, so "7"
                // sets both.
                if (int.TryParse(room, out int roomId))
                {
                    loader.SetRoomId(roomId);
                }
                loader.Load();
                Scenes.RunUntil(() => !loader.loadingScreen.activeSelf);
                Scenes.RunUntil(() => false, 10);
                GameObject quad = GameObject.Find("InstancesHelper").GetComponent<InstancesHelper>().quad;
                Console.WriteLine("Elements: " + EditorScene.instance.children.Count + ", gates: " + EditorScene.instance.gates.Count);
                Console.WriteLine("Quad " + (quad.activeSelf ? "active" : "inactive") + " at " + quad.transform.position);
                if (mode == SceneMode.MultiPlayerRaceHost || mode == SceneMode.MultiPlayerRaceJoin)
                {
                    // Waits up to 200 frames for a room id other than 0; on timeout the 0 is
                    // printed.
                    Scenes.RunUntil(() => NetworkController.instance.mp.roomId != 0, 200);
                    Console.WriteLine("Room: " + NetworkController.instance.mp.roomId);
                }
            }

            Application.Quit();
            return 0;
        }
    }
}
