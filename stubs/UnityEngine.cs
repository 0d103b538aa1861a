// Stand-in for the Unity engine, which cannot run here: a plain object model of scenes, game objects and
// components that calls the game's scripts frame by frame. Only the members that the game, the host and
// the tests call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// A destroyed object here still compares unequal to null, unlike Unity, whose overloaded
    /// equality makes a destroyed object equal to null.
    /// </summary>
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, original.transform.position, original.transform.rotation);
        }

        /// <summary>
        /// Copies the whole child tree; every field that points into the original tree is pointed at the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (Component c in copy.GetComponentsInChildren<Component>(true).Where(c => !(c is Transform)))
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(c, Remap(f.GetValue(c), map));
                    }
                }
            }
            Engine.roots.Add(copy);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(original.name, false);
            go.SetActive(original.activeSelf);
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localScale = original.transform.localScale;
            go.transform.rotation = original.transform.rotation;
            foreach (Component c in original.components.Skip(1))
            {
                // The copy here is shallow, so a List field is shared by the original and the
                // copy, unlike Unity, which copies serialized lists by value.
                Component copy = (Component)c.MemberwiseClone();
                if (copy is MonoBehaviour mb)
                {
                    // Awake of a copy waits for the next Engine.Step here, while Unity calls it
                    // inside Instantiate.
                    mb.state = 0;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object[] array)
            {
                Object[] copy = (Object[])array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy[i] = (Object)Remap(copy[i], map);
                }
                return copy;
            }
            return value != null && map.TryGetValue(value, out object mapped) ? mapped : value;
        }

        /// <summary>
        /// Destroys the object with its children now, or after t seconds of game time.
        /// </summary>
        public static void Destroy(GameObject obj, float t = 0f)
        {
            // With no delay the object leaves the scene at once here, while Unity postpones
            // destruction until after the current frame's update loop.
            if (t > 0f)
            {
                Engine.delayed.Add((Time.time + t, obj));
                return;
            }
            if (obj.transform.parent == null)
            {
                Engine.roots.Remove(obj);
            }
            else
            {
                obj.transform.parent.children.Remove(obj.transform);
            }
            obj.transform.parentT = null;
            foreach (Transform t2 in obj.GetComponentsInChildren<Transform>(true))
            {
                t2.gameObject.destroyed = true;
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            AddComponent<Transform>();
            if (inScene)
            {
                Engine.roots.Add(this);
            }
        }

        public bool activeSelf { get; private set; } = true;

        public Transform transform => (Transform)components[0];

        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable and stops the
        /// object's coroutines when it is deactivated.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// Awake runs only at the next Engine.Step here, unlike Unity, which calls it inside
        /// AddComponent on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// Depth first, this object first; inactive objects and their children are skipped unless asked for.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        internal void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeSelf)
            {
                return;
            }
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // 0: not awake yet, 1: awake, 2: started.
        internal int state;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            if (c.Advance())
            {
                Engine.coroutines.Add(c);
            }
            return c;
        }

        /// <summary>
        /// As in Unity, an exception in a script is logged and the frame goes on.
        /// </summary>
        internal void Call(string method)
        {
            try
            {
                GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                    ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogError(GetType().Name + "." + method + ": " + e.Message);
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;

        internal bool Advance()
        {
            if (!routine.MoveNext())
            {
                return false;
            }
            // Only WaitForSeconds delays here; any other yielded value, a nested Coroutine
            // included, resumes after one frame, whereas Unity waits for a nested coroutine to
            // finish.
            resumeAt = Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation;

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value); }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Only a direct child's name matches here; Unity also accepts a slash-separated path.
        /// </summary>
        public Transform Find(string childName)
        {
            return children.Find(c => c.gameObject.name == childName);
        }

        internal Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            // Parent rotation plays no part in the world position here, unlike Unity.
            get { return parentT == null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition); }
            set
            {
                if (parentT == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 d = value - parentT.position, s = parentT.lossyScale;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parentT == null)
            {
                Engine.roots.Remove(gameObject);
            }
            else
            {
                parentT.children.Remove(this);
            }
            parentT = newParent;
            if (newParent == null)
            {
                Engine.roots.Add(gameObject);
            }
            else
            {
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);

        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        public static int Min(int a, int b) => Math.Min(a, b);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public class SpriteRenderer : Component
    {
        /// <summary>
        /// A new renderer's color is all zero here, unlike Unity's default of white.
        /// </summary>
        public Color color;
        public bool enabled = true;
    }

    public class Animator : Behaviour
    {
    }

    /// <summary>
    /// An orthographic camera of half-height 5 on a 720 x 1280 screen.
    /// </summary>
    public class Camera : Behaviour
    {
        private const float Size = 5f, Width = 720f, Height = 1280f;

        /// <summary>
        /// The first enabled camera is taken here, where Unity looks for the camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Engine.SceneComponents(false).OfType<Camera>().FirstOrDefault(c => c.enabled);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            return new Vector3(Width / 2 + d.x * Height / 2 / Size, Height / 2 + d.y * Height / 2 / Size, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return transform.position + new Vector3((p.x - Width / 2) * Size / (Height / 2), (p.y - Height / 2) * Size / (Height / 2), p.z);
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// No sound device here: a clip that plays prints its name.
    /// </summary>
    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Position and volume are ignored here.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            Console.WriteLine("sound: " + clip.name);
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.json in the working folder, written on each set, so it lasts between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private static Dictionary<string, string> Load()
        {
            return File.Exists(FileName) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName)) : new Dictionary<string, string>();
        }

        private static void Set(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            File.WriteAllText(FileName, JsonSerializer.Serialize(prefs));
        }

        public static int GetInt(string key, int defaultValue = 0) => Load().TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value.ToString());

        public static string GetString(string key, string defaultValue = "") => Load().TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll() => File.Delete(FileName);
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json also writes public properties and skips private fields, while Unity's
        /// JsonUtility writes public fields and fields marked SerializeField, never properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    /// <summary>
    /// The host sets the pointer for the next frame; the buttons are cleared after it.
    /// </summary>
    public static class Input
    {
        private static bool down, held, up;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button) => down;

        public static bool GetMouseButton(int button) => held;

        public static bool GetMouseButtonUp(int button) => up;

        public static void SetPointer(Vector3 position, bool isDown, bool isHeld, bool isUp)
        {
            mousePosition = position;
            down = isDown;
            held = isHeld;
            up = isUp;
        }
    }

    /// <summary>
    /// The host's side of the stand-in: scene builders, prefabs and the frame loop.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(float time, GameObject obj)> delayed = new List<(float, GameObject)>();
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int pendingScene = -1;

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        /// <summary>
        /// Takes the object out of the scene, so nothing runs on it until it is copied.
        /// </summary>
        public static GameObject Prefab(GameObject obj)
        {
            roots.Remove(obj);
            return obj;
        }

        public static List<Component> SceneComponents(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            foreach (GameObject root in roots.ToArray())
            {
                root.Collect(found, includeInactive);
            }
            return found;
        }

        public static void Step(float dt)
        {
            if (pendingScene >= 0)
            {
                foreach (GameObject root in roots.ToArray())
                {
                    Object.Destroy(root);
                }
                delayed.Clear();
                int index = pendingScene;
                pendingScene = -1;
                scenes[index]();
            }
            Time.deltaTime = dt;
            Time.time += dt;
            List<Component> active = SceneComponents(false);
            Physics2D.Step(active.OfType<Rigidbody2D>(), active.OfType<BoxCollider2D>().ToList(), dt);
            // Disabled scripts get no Awake here; Unity calls Awake on them as long as their
            // object is active.
            List<MonoBehaviour> behaviours = active.OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => b.state == 0))
            {
                b.state = 1;
                b.Call("Awake");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.state == 1))
            {
                b.state = 2;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => !b.gameObject.destroyed))
            {
                b.Call("Update");
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.gameObject.destroyed || (Time.time >= c.resumeAt && !c.Advance()))
                {
                    coroutines.Remove(c);
                }
            }
            DG.Tweening.DOTween.Step(dt);
            foreach ((float time, GameObject obj) d in delayed.ToArray().Where(d => Time.time >= d.time))
            {
                delayed.Remove(d);
                if (!d.obj.destroyed)
                {
                    Object.Destroy(d.obj);
                }
            }
            Input.SetPointer(Input.mousePosition, false, false, false);
        }
    }
}
