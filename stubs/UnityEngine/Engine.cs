// Stand-in for what the Unity engine does with a built game: it holds the scene's objects, sends
// the script messages in Unity's order, clones prefabs, loads scenes and runs frames. Not part of
// Unity's API: the start (start/) and the tests drive the game through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly 1/60 s times timeScale. In Unity, deltaTime follows the real
        /// time each frame takes.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(MonoBehaviour mb, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), (MethodInfo method, bool takesArg)> methods = new Dictionary<(Type, string), (MethodInfo, bool)>();
        static bool building;
        static bool cloning;
        internal static string pendingScene;

        /// <summary>The name of the loaded scene.</summary>
        public static string SceneName { get; private set; }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Exceptions thrown by scripts; like Unity, the frame goes on after one.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>The scene's objects in creation order; whoever adds or destroys objects while walking it takes a copy.</summary>
        public static IReadOnlyList<GameObject> SceneObjects { get { return sceneObjects; } }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Loads a scene at once; SceneManager.LoadScene waits for the end of the frame.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
                throw new ArgumentException("Scene '" + name + "' is not registered");
            pendingScene = null;
            foreach (var go in sceneObjects.Where(g => g.transform.parent == null).ToArray())
                DestroyNow(go);
            sceneObjects.Clear();
            behaviours.Clear();
            invokes.Clear();
            destroys.Clear();
            SceneName = name;
            building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                building = false;
            }
            foreach (var go in sceneObjects.ToArray())
                if (!go.isDestroyed && go.activeInHierarchy)
                    AwakeObject(go);
        }

        /// <summary>
        /// Takes an object built for a scene out of it: a prefab gets no messages, is not found and
        /// outlives scene loads. Instantiate copies it into the scene.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (var node in Tree(go))
            {
                node.inScene = false;
                sceneObjects.Remove(node);
                foreach (var c in node.components)
                    if (c is MonoBehaviour mb)
                        behaviours.Remove(mb);
            }
            return go;
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            RunStarts();
            // Physics advances once per frame by that frame's delta. Unity instead steps physics
            // at its fixed timestep, zero or more times per frame.
            if (Time.deltaTime > 0f)
                Physics.Step(Time.deltaTime);
            RunStarts();
            foreach (var mb in behaviours.ToArray())
                if (mb.started && Live(mb))
                    Send(mb, "Update", null);
            RunInvokes();
            foreach (var mb in behaviours.ToArray())
                if (mb.started && Live(mb))
                    Send(mb, "LateUpdate", null);
            Input.EndFrame();
            var due = destroys.Where(d => d.time <= Time.time).ToList();
            destroys.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due)
                DestroyNow(d.obj);
            if (pendingScene != null)
                LoadScene(pendingScene);
        }

        /// <summary>Runs frames for the given seconds of real time.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++)
                Step();
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.isDestroyed && mb.enabledValue && mb.gameObject.activeInHierarchy;
        }

        static void RunStarts()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (var mb in behaviours.ToArray())
                    if (!mb.started && mb.awoken && Live(mb))
                    {
                        mb.started = true;
                        Send(mb, "Start", null);
                        again = true;
                    }
            }
        }

        static void RunInvokes()
        {
            while (true)
            {
                int i = invokes.FindIndex(v => v.time <= Time.time);
                if (i < 0)
                    return;
                var inv = invokes[i];
                invokes.RemoveAt(i);
                if (!inv.mb.isDestroyed)
                    Send(inv.mb, inv.method, null);
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay)
        {
            invokes.Add((mb, method, Time.time + delay));
        }

        internal static void CancelInvokes(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(v => v.mb == mb && (method == null || v.method == method));
        }

        // ---- messages ----

        static (MethodInfo method, bool takesArg) FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methods.TryGetValue(key, out var cached))
                return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            cached = (found, found != null && found.GetParameters().Length == 1);
            methods[key] = cached;
            return cached;
        }

        /// <summary>Calls a message method by name whatever its access; an exception is logged and the game goes on.</summary>
        internal static void Send(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m.method == null)
                return;
            try
            {
                m.method.Invoke(mb, m.takesArg ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void Register(GameObject go)
        {
            if (cloning)
                return;
            go.inScene = true;
            sceneObjects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.inScene && c is MonoBehaviour mb)
                behaviours.Add(mb);
        }

        /// <summary>AddComponent on an active scene object sends Awake and OnEnable at once.</summary>
        internal static void ComponentAwake(Component c)
        {
            if (c is MonoBehaviour mb && !building && c.gameObject.inScene && c.gameObject.activeInHierarchy)
                AwakeBehaviour(mb);
        }

        static void AwakeBehaviour(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake", null);
            }
            if (!mb.enableSent && Live(mb))
            {
                mb.enableSent = true;
                Send(mb, "OnEnable", null);
            }
        }

        static void AwakeObject(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.isDestroyed && go.activeInHierarchy)
                    AwakeBehaviour(mb);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Tree(child.gameObject))
                    yield return g;
        }

        internal static void Activate(GameObject go)
        {
            if (building || !go.inScene || !go.activeInHierarchy)
                return;
            foreach (var node in Tree(go).ToArray())
                if (!node.isDestroyed && node.activeInHierarchy)
                    AwakeObject(node);
        }

        internal static void Deactivate(GameObject go)
        {
            if (building || !go.inScene)
                return;
            foreach (var node in Tree(go).ToArray())
                foreach (var c in node.components.ToArray())
                    if (c is MonoBehaviour mb && !node.activeInHierarchy)
                        SendDisable(mb);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (building || !mb.gameObject.inScene || !mb.awoken || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.enabledValue && !mb.enableSent)
            {
                mb.enableSent = true;
                Send(mb, "OnEnable", null);
            }
            else if (!mb.enabledValue)
                SendDisable(mb);
        }

        /// <summary>OnDisable, once after each OnEnable.</summary>
        static void SendDisable(MonoBehaviour mb)
        {
            if (!mb.enableSent)
                return;
            mb.enableSent = false;
            Send(mb, "OnDisable", null);
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float delay)
        {
            if ((object)obj == null || obj.isDestroyed)
                return;
            destroys.Add((obj, delay <= 0f ? float.MinValue : Time.time + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (var node in Tree(go).ToArray())
                    foreach (var c in node.components.ToArray())
                        DestroyComponent(c);
                go.transform.SetParentQuiet(null);
                foreach (var node in Tree(go).ToArray())
                {
                    node.isDestroyed = true;
                    sceneObjects.Remove(node);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else if (!(obj is Transform))
            {
                obj.isDestroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.isDestroyed)
                return;
            if (c is MonoBehaviour mb)
            {
                SendDisable(mb);
                if (mb.awoken)
                    Send(mb, "OnDestroy", null);
                behaviours.Remove(mb);
                invokes.RemoveAll(v => v.mb == mb);
            }
            c.isDestroyed = true;
        }

        // ---- instantiate ----

        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            cloning = true;
            try
            {
                copy = CloneTree(src, null, map);
                copy.name = src.name + "(Clone)";
            }
            finally
            {
                cloning = false;
            }
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            copy.transform.position = src.transform.position;
            copy.transform.rotation = src.transform.rotation;
            foreach (var node in Tree(copy))
            {
                Register(node);
                foreach (var c in node.components)
                    ComponentAdded(c);
            }
            Activate(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPos = src.transform.localPos;
            go.transform.localRot = src.transform.localRot;
            go.transform.localScl = src.transform.localScl;
            if (parent != null)
                go.transform.SetParentQuiet(parent);
            foreach (var c in src.components)
            {
                if (c is Transform || c.isDestroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
                if (!child.isDestroyed)
                    CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>
        /// The engine's own components copy all their state; a script copies what Unity would
        /// serialize: public and [SerializeField] fields of plain values, structs, strings, engine
        /// objects and arrays or lists of these. References inside the copied tree point at the copy.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            var stubAssembly = typeof(Engine).Assembly;
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == stubAssembly;
                if (t == typeof(MonoBehaviour))
                    continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly)
                        continue;
                    if (engineType)
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                        continue;
                    }
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    // Any value type passes this test, and a class that is not a string or an
                    // engine object never does. Unity, by contrast, serializes a struct or class
                    // only when it is a built-in type or marked [Serializable].
                    if (!Serializable(f.FieldType))
                        continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            to.OnCloned();
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray)
                return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is Array plain)
                return plain.Clone();
            if (value is System.Collections.IList list && value.GetType().IsGenericType)
            {
                var copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        /// <summary>A component's own copy of a shared asset, made once, as Unity's mesh and material.</summary>
        internal static T OwnCopy<T>(ref T shared, ref bool instanced, Func<T, T> copy)
        {
            if (!instanced)
            {
                shared = copy(shared);
                instanced = true;
            }
            return shared;
        }

        // ---- input for the start ----

        /// <summary>Sends pointer down to every handler on the object, as a press on it would.</summary>
        public static void PointerDown(GameObject go)
        {
            foreach (var h in go.GetComponents<EventSystems.IPointerDownHandler>())
                h.OnPointerDown(new EventSystems.PointerEventData());
        }

        public static void PointerUp(GameObject go)
        {
            foreach (var h in go.GetComponents<EventSystems.IPointerUpHandler>())
                h.OnPointerUp(new EventSystems.PointerEventData());
        }
    }
}
