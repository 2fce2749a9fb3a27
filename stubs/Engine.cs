// Stand-in for the Unity engine's player loop: scenes, lifecycle messages by reflection,
// coroutines, Invoke and deferred Destroy. The host program (example/) registers the scenes and
// calls Step once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Func<bool> ready;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(GameObject go, float at)> destroys = new List<(GameObject, float)>();
        internal static readonly List<int> pendingScenes = new List<int>();
        private static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static bool building;

        // What the build settings list: a scene's build index, its name and what its file holds.
        public static void AddScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        // Takes an object out of the scene, as a prefab asset that only Instantiate copies.
        public static GameObject Prefab(GameObject go)
        {
            foreach (GameObject g in go.Tree())
            {
                g.inScene = false;
                objects.Remove(g);
            }
            return go;
        }

        // Forgets every object, scene and timer, so a test starts from a fresh engine.
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) MarkDestroyed(g);
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            pendingScenes.Clear();
            scenes.Clear();
            SceneManager.Clear();
            Physics2D.contacts.Clear();
            PlayerPrefs.values = new Dictionary<string, int>();
            Input.Clear(true);
            Time.time = Time.unscaledTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
        }

        // One frame: Start, then fixed step and physics unless time is stopped, Update,
        // coroutines and Invoke, LateUpdate, and at the end deferred destroys and scene loads.
        public static void Step()
        {
            Time.frameCount++;
            Time.unscaledTime += Time.step;
            Time.time += Time.deltaTime;

            foreach (Component c in Live())
            {
                if (c.started) continue;
                c.started = true;
                Call(c, "Start");
            }

            if (Time.timeScale > 0f)
            {
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.deltaTime);
            }

            Broadcast("Update");
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.ready()) Advance(c);
            foreach (var i in invokes.Where(i => Time.time >= i.at).ToList())
            {
                invokes.Remove(i);
                if (i.target != null) Call(i.target, i.method);
            }
            Broadcast("LateUpdate");

            foreach (var d in destroys.Where(d => Time.time >= d.at).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.go);
            }
            foreach (int index in pendingScenes.ToList())
            {
                pendingScenes.Remove(index);
                Load(index);
            }
            Input.Clear(false);
        }

        internal static void Print(string line) => Console.WriteLine(line);

        private static IEnumerable<Component> Live()
        {
            return objects.Where(g => g.live).SelectMany(g => g.components).ToList().Where(c => c.gameObject.live && c.isEnabled);
        }

        private static void Broadcast(string method)
        {
            foreach (Component c in Live()) Call(c, method);
        }

        // Finds the method on the type or its bases, private ones included, as the engine's
        // messages do. An exception in a script is logged and the frame goes on.
        internal static bool Call(object target, string method, params object[] args)
        {
            var key = (target.GetType(), method, args.Length);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                }
                methods[key] = m;
            }
            if (m == null) return false;
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return true;
        }

        // Awake once, then OnEnable; while a scene is being built both wait for Load.
        internal static void WakeComponent(Component c)
        {
            if (building || !c.gameObject.live) return;
            if (!c.awake)
            {
                c.awake = true;
                Call(c, "Awake");
            }
            if (c.isEnabled && !c.enabledCalled && c.gameObject.live)
            {
                c.enabledCalled = true;
                Call(c, "OnEnable");
            }
        }

        internal static void Wake(GameObject g)
        {
            foreach (Component c in g.components.ToList()) WakeComponent(c);
        }

        internal static void Disable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Call(c, "OnDisable");
        }

        // A deactivated object gets OnDisable and loses its coroutines.
        internal static void Sleep(GameObject g)
        {
            foreach (Component c in g.components.ToList()) Disable(c);
            foreach (Coroutine c in coroutines.Where(c => c.owner.gameObject == g).ToList()) Stop(c);
        }

        internal static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                Stop(c);
                return;
            }

            object y = c.routine.Current;
            float t = Time.time, u = Time.unscaledTime;
            int frame = Time.frameCount;
            if (y is WaitForSeconds w) c.ready = () => Time.time >= t + w.seconds;
            else if (y is WaitForSecondsRealtime r) c.ready = () => Time.unscaledTime >= u + r.seconds;
            else if (y is Coroutine other) c.ready = () => other.done;
            else c.ready = () => Time.frameCount > frame;
        }

        internal static void Stop(Coroutine c)
        {
            if (c == null) return;
            c.done = true;
            coroutines.Remove(c);
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (GameObject g in go.Tree().ToList())
            {
                if (g.live) Sleep(g);
                foreach (Component c in g.components)
                    if (c.awake) Call(c, "OnDestroy");
                MarkDestroyed(g);
            }
            go.transform.SetParent(null, false);
        }

        private static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            objects.Remove(g);
        }

        // Copies the object with its components and children; references inside the copied tree
        // point at the copies, as the engine's Instantiate does.
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, map);
            copy.name = original.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                }
            }
            copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            foreach (GameObject g in copy.Tree().Where(g => g.live).ToList()) Wake(g);
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                Component k = c.Copy();
                copy.Attach(k);
                map[c] = k;
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        // Destroys what the new scene doesn't keep, builds it, makes it active, wakes it, then
        // raises sceneLoaded.
        private static void Load(int index)
        {
            if (!scenes.TryGetValue(index, out var scene))
            {
                Debug.LogError($"Scene {index} is not in the build");
                return;
            }
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.persistent).ToList())
                DestroyNow(g);

            SceneManager.active = new Scene(index, scene.name);
            int first = objects.Count;
            building = true;
            scene.build();
            building = false;
            foreach (GameObject g in objects.Skip(first).ToList()) Wake(g);
            Print($"[scene] loaded {index} {scene.name}");
            SceneManager.Loaded();
        }
    }
}
