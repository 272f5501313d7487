/*
 * Stand-in for Unity's components and services that src/ calls: assets from Resources, audio,
 * input, the camera, 2D touch tests, Application, scenes and the UI components. Nothing is drawn
 * or sounded: what a player would see is read by the runner's look, and a sound that would be
 * heard prints "play CLIP".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class Collider2D : Behaviour { }

    public enum RenderMode { ScreenSpaceOverlay }

    /// <summary>Keeps how it would be drawn; the stand-in draws nothing.</summary>
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        private bool muted;
        private float level = 1f;
        private bool playing;

        /// <summary>A blank clip ends as soon as it starts, unless it loops.</summary>
        public bool isPlaying => playing;

        /// <summary>A playing source that comes to be heard prints "play CLIP", as Play does.</summary>
        public bool mute { get => muted; set => Change(() => muted = value); }

        public float volume { get => level; set => Change(() => level = value); }

        private bool Heard => playing && level > 0f && !muted;

        private void Change(Action set)
        {
            bool was_heard = Heard;
            set();
            if (!was_heard && Heard) Console.WriteLine("play " + clip.name);
        }

        public void Play()
        {
            if (clip == null) return;
            playing = loop;
            if (volume > 0f && !mute) Console.WriteLine("play " + clip.name);
        }

        public void Stop() => playing = false;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                Camera found = Engine.AllObjects().Select(go => go.FindComponent<Camera>()).FirstOrDefault(c => c != null);
                return found ?? new GameObject("Main Camera").AddComponent<Camera>();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public enum KeyCode { Escape, X, Z }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>Holds what the runner feeds for the current frame.</summary>
    public static class Input
    {
        internal static Touch[] touch_list = new Touch[0];
        internal static GameObject touched;
        internal static HashSet<KeyCode> keys_held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keys_up = new HashSet<KeyCode>();
        internal static bool mouse_up;

        public static int touchCount => touch_list.Length;
        public static Touch[] touches => touch_list;
        public static Touch GetTouch(int index) => touch_list[index];
        public static bool GetKey(KeyCode key) => keys_held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keys_up.Contains(key);
        public static bool GetMouseButtonUp(int button) => button == 0 && mouse_up;
        public static Vector3 mousePosition { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>There is no layout: the point of the current touch hits the object the finger is on.</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            GameObject target = Input.touched;
            bool hit = target != null && target.activeInHierarchy && Input.touch_list.Any(t => t.position.x == point.x && t.position.y == point.y);
            return hit ? target.GetComponent<Collider2D>() : null;
        }
    }

    /// <summary>Reads the blank placeholder files under the Resources folder: the extension gives the type.</summary>
    public static class Resources
    {
        internal static string root;
        internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out Object found)) return found;
            string full = Path.Combine(root, path);
            string dir = Path.GetDirectoryName(full);
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full))
                : null;
            Object asset = null;
            switch (file == null ? null : Path.GetExtension(file))
            {
                case ".png": asset = new Sprite(); break;
                case ".wav": asset = new AudioClip(); break;
                case ".prefab": asset = new GameObject(Path.GetFileName(full), false); break;
            }
            if (asset != null) asset.name = Path.GetFileName(full);
            cache[path] = asset;
            return asset;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(path + "/" + Path.GetFileNameWithoutExtension(f))).Where(a => a != null).ToArray();
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }
        public static string streamingAssetsPath { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        internal static bool quit;

        public static void OpenURL(string url) => Console.WriteLine("open " + url);

        /// <summary>Writes a blank file of that name in persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename) => File.WriteAllBytes(Path.Combine(persistentDataPath, filename), new byte[0]);

        public static void Quit()
        {
            Console.WriteLine("quit");
            quit = true;
        }

        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static string pending;

        /// <summary>The scene loads at the end of the frame.</summary>
        public static void LoadScene(string name) => pending = name;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Outline : Behaviour
    {
        public Color effectColor = Color.black;
    }

    public class Slider : Behaviour
    {
        private float slider_value;
        public float value { get => slider_value; set => slider_value = Mathf.Clamp01(value); }
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }

    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition;
    }
}
