/*
 * Stand-in for Unity's object model: Object, GameObject, Component, Transform and MonoBehaviour with
 * its coroutines. Only the members that src/ calls, each doing what Unity does in the plainest way.
 * Scenes and prefabs are not written, so GetComponent adds a blank component when an object has
 * none, and GameObject.Find makes a blank object for a name that no object has.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        /// <summary>As in Unity, an object destroyed at the end of a frame compares equal to null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool a_gone = a is null || a.destroyed;
            bool b_gone = b is null || b.destroyed;
            return a_gone || b_gone ? a_gone && b_gone : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) => Engine.destroy_queue.Add(obj);

        public static void DontDestroyOnLoad(Object obj)
        {
            // Here a component or child object marks its root as kept; Unity keeps only root
            // objects and just warns when given anything else.
            Transform t = obj is GameObject go ? go.transform : ((Component)obj).transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.kept = true;
        }

        public static Object FindObjectOfType(Type type) =>
            Engine.AllObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components)
                .FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        /// <summary>Copies the object with its name + "(Clone)", tag, transform and children.</summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)((GameObject)(Object)original).Copy(null);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        internal readonly bool off_scene;
        private bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool in_scene)
        {
            this.name = name;
            off_scene = !in_scene;
            transform = new RectTransform();
            Attach(transform);
            if (in_scene) Engine.roots.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null ? !off_scene : transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        private void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Activator.CreateInstance(typeof(T));
            Attach(c);
            if (c is MonoBehaviour b && !off_scene)
            {
                Engine.behaviours.Add(b);
                // Awake runs at once even when the object is inactive, and no OnEnable follows
                // here; Unity waits with Awake until the object is first active.
                Engine.Call(b, "Awake");
            }
            return c;
        }

        public T GetComponent<T>() where T : Component => FindComponent<T>() ?? AddComponent<T>();

        internal T FindComponent<T>() where T : Component => (T)components.FirstOrDefault(c => c is T && !c.destroyed);

        /// <summary>Calls the named method, public or not, on each script of the object.</summary>
        public void SendMessage(string method, object value = null)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                // A method that no script has is skipped without a word; Unity's SendMessage logs
                // an error by default when nothing receives it.
                if (!b.destroyed) Engine.Call(b, method, value);
            }
        }

        /// <summary>The active object of that name; a blank one when no object has the name.</summary>
        public static GameObject Find(string name)
        {
            List<GameObject> named = Engine.AllObjects().Where(go => go.name == name).ToList();
            if (named.Count == 0) return new GameObject(name);
            return named.FirstOrDefault(go => go.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.AllObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();

        /// <summary>
        /// Only name, tag, active flag, local transform and children are copied, so the copy gets
        /// none of the original's other components, while Unity's Instantiate copies them all.
        /// </summary>
        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
            copy.tag = tag;
            copy.active = active;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.localRotation = transform.localRotation;
            foreach (Transform child in transform.children) child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine up to its first yield now, then on later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            // The routine starts even on an inactive object, where Unity refuses with an error;
            // Tick ends it when it next runs.
            c.Advance();
            if (!c.done) Engine.coroutines.Add(c);
            return c;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        private object wait;
        private float until;
        private int frame;

        internal void Advance()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                done = true;
            }
            if (done) return;
            wait = routine.Current;
            frame = Engine.frame;
            if (wait is WaitForSeconds w) until = Time.time + w.seconds;
        }

        /// <summary>One frame: a routine whose object is gone or inactive stops, as in Unity.</summary>
        internal void Tick()
        {
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                done = true;
                return;
            }
            if (frame == Engine.frame) return;
            bool ready = wait switch
            {
                WaitForSeconds _ => Time.time >= until - 1e-4f,
                Coroutine inner => inner.done,
                _ => true,
            };
            if (ready) Advance();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>World position: the parent's plus the local one.</summary>
        public Vector3 position
        {
            // Parent scale and rotation play no part: a parent at (10,0,0) scaled by 2 puts a
            // child at local (1,0,0) at 11 here, but at 12 in Unity.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Quaternion rotation
        {
            // Euler angles are added, which matches Unity's quaternion product only for turns
            // about a single axis.
            get => parent == null ? localRotation : new Quaternion { eulerAngles = parent.rotation.eulerAngles + localRotation.eulerAngles };
            set => localRotation = parent == null ? value : new Quaternion { eulerAngles = value.eulerAngles - parent.rotation.eulerAngles };
        }

        private List<Transform> Siblings => parent == null ? null : parent.children;

        public void SetParent(Transform new_parent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parent != null) parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parent = new_parent;
            if (parent != null) parent.children.Add(this);
            else Engine.roots.Add(gameObject);
            // Only world position is kept; Unity also keeps world rotation and scale.
            if (worldPositionStays) position = world;
        }

        public void SetAsLastSibling()
        {
            if (parent == null)
            {
                Engine.roots.Remove(gameObject);
                Engine.roots.Add(gameObject);
                return;
            }
            Siblings.Remove(this);
            Siblings.Add(this);
        }

        /// <summary>The child of that name, active or not; a blank child when there is none.</summary>
        public Transform FindChild(string name)
        {
            // A name is matched whole, with no a/b path as in Unity, and Unity gives null where
            // this makes a child.
            Transform child = children.FirstOrDefault(t => t.name == name && !t.destroyed);
            if (child != null) return child;
            GameObject made = new GameObject(name);
            made.transform.SetParent(this, false);
            return made.transform;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    /// <summary>The engine's state: the scene's objects, the scripts, the coroutines and the frame.</summary>
    internal static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> destroy_queue = new List<Object>();
        internal static int frame;

        internal static IEnumerable<GameObject> AllObjects()
        {
            Stack<Transform> stack = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i].transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.destroyed) continue;
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a script's method by name, public or not, with no argument or one.</summary>
        internal static void Call(MonoBehaviour b, string name, object value = null)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                }
                methods[(type, name)] = m;
            }
            if (m == null) return;
            ParameterInfo[] p = m.GetParameters();
            object[] args = p.Length == 0 ? null
                : new[] { value is IConvertible && p[0].ParameterType != value.GetType() ? Convert.ChangeType(value, p[0].ParameterType) : value };
            try
            {
                m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in a script is logged and the frame goes on.
                Debug.LogError(e.InnerException);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components) c.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else roots.Remove(go);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
        }
    }
}
