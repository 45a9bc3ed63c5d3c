// Stand-in for the Unity engine, not Unity itself: time, keyboard input, PlayerPrefs, the cursor,
// and placeholders for sound, animation and rendering. A sound's Play prints its object's name,
// standing in for the speakers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Simulated time: every frame lasts 0.02 s, one fixed step a frame.</summary>
    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        public static int frameCount { get; internal set; }
        public static float time => frameCount * deltaTime;
    }

    public enum KeyCode { None, Return, Space, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, LeftControl, RightControl }

    /// <summary>Keys are pressed and released by the player; a change shows from the next frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly List<(KeyCode key, bool pressed)> changes = new List<(KeyCode, bool)>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static void SetKey(KeyCode key, bool pressed) => changes.Add((key, pressed));

        internal static void NextFrame()
        {
            down.Clear();
            up.Clear();
            foreach (var (key, pressed) in changes) {
                if (pressed && held.Add(key)) down.Add(key);
                if (!pressed && held.Remove(key)) up.Add(key);
            }
            changes.Clear();
        }

        internal static void Reset()
        {
            changes.Clear();
            held.Clear();
            NextFrame();
        }
    }

    /// <summary>Kept for the run; Save writes them to the file that Open read, if any.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        private static string file;

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();

        public static void Open(string path)
        {
            file = path;
            if (!File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path)) {
                var parts = line.Split('=');
                if (parts.Length == 2 && int.TryParse(parts[1], out var value)) values[parts[0]] = value;
            }
        }

        public static void Save()
        {
            if (file == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    /// <summary>No clip: a sound lasts the frame it starts in, unless it loops until Stop.</summary>
    public class AudioSource : Component
    {
        public float volume = 1f;
        public bool loop;
        private bool playing;
        private int playFrame = -1;

        public bool isPlaying => playing && (loop || playFrame == Time.frameCount);

        public void Play()
        {
            playing = true;
            playFrame = Time.frameCount;
            Console.WriteLine("sound: " + name);
        }

        public void Stop() => playing = false;
    }

    /// <summary>Keeps the parameters that it is given; there is no animation to drive.</summary>
    public class Animator : Component
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    /// <summary>A blank texture: there is nothing to draw.</summary>
    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        public void SetTexture(string name, Texture2D texture) => textures[name] = texture;
    }

    public class MeshRenderer : Component
    {
        private Material instance;

        public Material material => instance ??= new Material();
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }
}
