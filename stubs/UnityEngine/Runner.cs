/*
 * The part of the engine stand-in that plays the host: it sets the paths, runs frames at a fixed
 * step (Start, Update, coroutines, then the end of the frame: destroys and scene loads), feeds
 * the input, builds each scene by the builder registered for its name, and prints the screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Runner
    {
        public const float Step = 1f / 60f;

        /// <summary>Builders by scene name; each makes the scene's objects and returns its GUI script.</summary>
        public static readonly Dictionary<string, Func<MonoBehaviour>> Scenes = new Dictionary<string, Func<MonoBehaviour>>();

        /// <summary>The GUI script of the scene now loaded.</summary>
        public static MonoBehaviour Gui { get; private set; }

        public static bool Quitting => Application.quit;

        /// <summary>Starts anew: every object goes, and the paths are set.</summary>
        public static void Reset(string persistent_path, string base_path, int? seed = null)
        {
            foreach (GameObject go in Engine.roots.ToList()) Engine.DestroyNow(go);
            Engine.behaviours.Clear();
            Engine.coroutines.Clear();
            Engine.destroy_queue.Clear();
            Resources.cache.Clear();
            Resources.root = Path.Combine(base_path, "Resources");
            Directory.CreateDirectory(persistent_path);
            Application.persistentDataPath = persistent_path;
            Application.streamingAssetsPath = Path.Combine(base_path, "StreamingAssets");
            Application.quit = false;
            SceneManagement.SceneManager.pending = null;
            Random.source = seed.HasValue ? new System.Random(seed.Value) : new System.Random();
            Time.time = 0f;
            Gui = null;
            ClearInput();
        }

        /// <summary>Loads the scene now and runs its first frame.</summary>
        public static void Load(string scene)
        {
            SceneManagement.SceneManager.pending = scene;
            EndOfFrame();
            Frame();
        }

        public static void Frame()
        {
            Engine.frame++;
            Time.deltaTime = Step;
            Time.time += Step;
            Engine.behaviours.RemoveAll(b => b.destroyed);
            List<MonoBehaviour> live = Engine.behaviours.ToList();
            foreach (MonoBehaviour b in live.Where(Runs).Where(b => !b.started))
            {
                b.started = true;
                Engine.Call(b, "Start");
            }
            foreach (MonoBehaviour b in live.Where(b => b.started && Runs(b)))
            {
                Engine.Call(b, "Update");
            }
            foreach (Coroutine c in Engine.coroutines.ToList()) c.Tick();
            Engine.coroutines.RemoveAll(c => c.done);
            EndOfFrame();
            ClearInput();
        }

        public static void Wait(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Step) && !Quitting; i++) Frame();
        }

        private static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        private static void EndOfFrame()
        {
            DestroyQueued();
            string scene = SceneManagement.SceneManager.pending;
            if (scene == null) return;
            SceneManagement.SceneManager.pending = null;
            foreach (GameObject go in Engine.roots.Where(go => !go.kept).ToList()) Engine.DestroyNow(go);
            Application.loadedLevelName = scene;
            Console.WriteLine("scene " + scene);
            Gui = Scenes[scene]();
            // What the new scene's Awake destroyed is gone before its first frame.
            DestroyQueued();
        }

        private static void DestroyQueued()
        {
            foreach (Object obj in Engine.destroy_queue.ToList()) Engine.DestroyNow(obj);
            Engine.destroy_queue.Clear();
        }

        private static void ClearInput()
        {
            Input.touch_list = new Touch[0];
            Input.keys_held.Clear();
            Input.keys_up.Clear();
            Input.mouse_up = false;
        }

        /// <summary>The active object of that name, or null: unlike GameObject.Find, it makes none.</summary>
        public static GameObject Active(string name) => Engine.AllObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        /// <summary>A finger down on the object for a frame, then lifted with the mouse button released
        /// the given distance away (0, 0 for a plain touch).</summary>
        public static void Touch(GameObject target, float dx, float dy)
        {
            Vector2 at = new Vector2(Screen.width / 2, Screen.height / 2);
            Vector2 release = new Vector2(at.x + dx, at.y + dy);
            Input.touched = target;
            Input.touch_list = new[] { new Touch { phase = TouchPhase.Began, position = at } };
            Frame();
            Input.touch_list = new[] { new Touch { phase = TouchPhase.Ended, position = release } };
            Input.mouse_up = true;
            Input.mousePosition = release;
            Frame();
            Input.touched = null;
        }

        /// <summary>A key held for a frame, then released.</summary>
        public static void Key(KeyCode key)
        {
            Input.keys_held.Add(key);
            Frame();
            Input.keys_up.Add(key);
            Frame();
        }

        /// <summary>Each active object's path, with its text, sprite, slider value or input text.</summary>
        public static void Look(TextWriter output)
        {
            foreach (GameObject go in Engine.AllObjects().Where(go => go.activeInHierarchy))
            {
                string line = go.name;
                for (Transform t = go.transform.parent; t != null; t = t.parent) line = t.name + "/" + line;
                Text text = go.FindComponent<Text>();
                if (text != null && text.enabled) line += " text \"" + text.text.Replace("\n", "\\n") + "\"";
                Image image = go.FindComponent<Image>();
                if (image != null && image.enabled)
                {
                    line += " image " + (image.sprite == null ? "none" : image.sprite.name);
                    if (image.color.a < 1f) line += " alpha " + image.color.a.ToString("0.##", CultureInfo.InvariantCulture);
                }
                Slider slider = go.FindComponent<Slider>();
                if (slider != null) line += " slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture);
                InputField input = go.FindComponent<InputField>();
                if (input != null) line += " input \"" + input.text + "\"";
                output.WriteLine(line);
            }
        }
    }
}
