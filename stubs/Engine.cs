// Stand-in for the Unity engine, not the engine: the host's frame loop, time, screen, input and
// the small services that the game's scripts call. Nothing is rendered or drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The host's part, which Unity does by itself: running frames and pressing keys.
    /// </summary>
    public static class Engine
    {
        internal static int frameCount;
        private static HashSet<KeyCode> tapped = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysThisFrame = new HashSet<KeyCode>();

        /// <summary>
        /// Runs one frame of the given length over the active objects: Start where due, Update,
        /// the InvokeRepeating calls whose time has come, coroutine steps, then OnGUI.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.clock += deltaTime;
            keysThisFrame = tapped;
            tapped = new HashSet<KeyCode>();

            Each(b => b.StartOnce());
            Each(b => b.Call("Update"));
            Each(b => b.RunDueRepeats());
            Each(b => b.StepRoutines());
            Each(b => b.Call("OnGUI"));

            keysThisFrame = new HashSet<KeyCode>();
        }

        /// <summary>
        /// The key goes down and up during the next frame.
        /// </summary>
        public static void TapKey(KeyCode key)
        {
            tapped.Add(key);
        }

        private static void Each(Action<MonoBehaviour> step)
        {
            MonoBehaviour[] behaviours = GameObject.scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.Alive)
                {
                    step(behaviour);
                }
            }
        }
    }

    public static class Time
    {
        internal static double clock;

        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum KeyCode
    {
        Escape,
        Pause,
        Menu
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysThisFrame.Contains(key);

        public static bool GetKeyUp(KeyCode key) => Engine.keysThisFrame.Contains(key);
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>
        /// The int max is left out; an empty range gives min.
        /// </summary>
        public static int Range(int min, int max) => max > min ? generator.Next(min, max) : min;

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class GUISkin : Object
    {
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; }
    }

    public class TextAsset : Object
    {
        internal TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Resources/&lt;path&gt;.txt beside the running program; null where there is none.
        /// </summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
        }
    }

    /// <summary>
    /// Values live in memory; Save writes them to PlayerPrefs.txt in the working folder, which the
    /// next run reads back.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static readonly Dictionary<string, int> values = Read();

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(FileName, values.Select(pair => pair.Key + "=" + pair.Value));
        }

        private static Dictionary<string, int> Read()
        {
            Dictionary<string, int> read = new Dictionary<string, int>();
            if (File.Exists(FileName))
            {
                foreach (string line in File.ReadAllLines(FileName))
                {
                    int split = line.LastIndexOf('=');
                    read[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
                }
            }
            return read;
        }
    }

    public class Camera : Component
    {
        public float fieldOfView { get; set; } = 60f;
    }

    public class CharacterController : Component
    {
        public float radius { get; set; } = 0.5f;
    }
}
