// Stands in for Unity's player loop: the host that builds the scenes, runs the frames (messages, coroutines, triggers, destroys) and keeps game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Host {
        public const float FrameTime = 1f / 60f;
        /// <summary>While true, new GameObjects are prefabs: outside every scene, they get no message.</summary>
        public static bool makingPrefabs;
        public static bool quitRequested { get; internal set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        internal static int loadFrame;
        internal static string activeScene;
        static string pendingScene;
        static bool building;
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<MonoBehaviour> deferredAwakes = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, List<Object>> resources = new Dictionary<string, List<Object>>();
        static HashSet<(int, int)> contacts = new HashSet<(int, int)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The builder makes the scene's objects; their Awake waits until it returns.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void AddResource(string path, params Object[] assets) {
            if (!resources.TryGetValue(path, out List<Object> list)) resources[path] = list = new List<Object>();
            list.AddRange(assets);
        }

        public static void Frames(int count) {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>One frame, in Unity's order.</summary>
        public static void Frame() {
            frame++;
            Input.NewFrame();
            foreach (MonoBehaviour mb in behaviours.ToArray()) {
                if (mb.started || !mb.awoken || !Runs(mb)) continue;
                mb.started = true;
                if (Call(mb, "Start", null) is IEnumerator routine) mb.StartCoroutine(routine);
            }
            // FixedUpdate runs exactly once per frame here. Unity runs it once for each fixed step
            // that has elapsed, which can be none or several.
            Broadcast("FixedUpdate");
            Triggers();
            Broadcast("Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.frame < frame && !c.owner.destroyed && c.owner.gameObject.activeInHierarchy) Step(c);
            coroutines.RemoveAll(c => c.done);
            Broadcast("LateUpdate");
            FlushDestroys();
            if (pendingScene != null) Load();
        }

        /// <summary>
        /// Destroys every scene object (the DontDestroyOnLoad ones too; prefabs stay), forgets pending work,
        /// time and input, and the active scene. The registered scenes, resources and prefabs stay.
        /// </summary>
        public static void Reset() {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parentTransform is null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            deferredAwakes.Clear();
            contacts.Clear();
            pendingScene = activeScene = null;
            frame = loadFrame = 0;
            building = false;
            quitRequested = false;
            Input.Clear();
        }

        internal static void RequestLoad(string nameOrPath) {
            string name = Path.GetFileNameWithoutExtension(nameOrPath);
            if (scenes.ContainsKey(name)) pendingScene = name;
            else Debug.LogError("Scene '" + nameOrPath + "' couldn't be loaded because it has not been added to the build settings");
        }

        static void Load() {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform is null && !go.keepOnLoad) DestroyNow(go);
            FlushDestroys();
            activeScene = name;
            loadFrame = frame;
            building = true;
            try {
                scenes[name]();
            } finally {
                building = false;
                MonoBehaviour[] waiting = deferredAwakes.OrderBy(mb => mb.GetInstanceID()).ToArray();
                deferredAwakes.Clear();
                foreach (MonoBehaviour mb in waiting) if (!mb.destroyed && mb.gameObject.activeInHierarchy) Awaken(mb);
            }
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        static void Broadcast(string message) {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Method(mb.GetType(), message) != null && Runs(mb)) Call(mb, message, null);
        }

        /// <summary>Enabled trigger colliders tell their object when another collider comes into their cell.</summary>
        static void Triggers() {
            // Two colliders overlap here only when their objects' positions floor to the same
            // integer cell. Collider shapes, sizes and offsets play no part, unlike Unity's
            // physics.
            var cells = new Dictionary<Vector3Int, List<Collider2D>>();
            foreach (GameObject go in objects) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components) {
                    if (!(c is Collider2D collider) || !collider.enabled) continue;
                    Vector3Int cell = Vector3Int.FloorToInt(go.transform.position);
                    if (!cells.TryGetValue(cell, out List<Collider2D> list)) cells[cell] = list = new List<Collider2D>();
                    list.Add(collider);
                }
            }
            var now = new HashSet<(int, int)>();
            var entering = new List<(Collider2D, Collider2D)>();
            foreach (List<Collider2D> list in cells.Values)
                foreach (Collider2D trigger in list.Where(c => c.isTrigger))
                    foreach (Collider2D other in list) {
                        if (ReferenceEquals(other.gameObject, trigger.gameObject)) continue;
                        var key = (trigger.GetInstanceID(), other.GetInstanceID());
                        if (now.Add(key) && !contacts.Contains(key)) entering.Add((trigger, other));
                    }
            contacts = now;
            foreach ((Collider2D trigger, Collider2D other) in entering)
                if (!trigger.destroyed && trigger.gameObject.activeInHierarchy) Send(trigger.gameObject, "OnTriggerEnter2D", other);
        }

        internal static void Step(Coroutine coroutine) {
            try {
                // Each step waits exactly one frame whatever the routine yields. In Unity a
                // yielded WaitForSeconds waits its time.
                if (!coroutine.routine.MoveNext()) coroutine.done = true;
            } catch (Exception e) {
                coroutine.done = true;
                Debug.LogException(e);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner) {
            foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, owner)) c.done = true;
        }

        /// <summary>The message's method on the class or its bases, private ones too.</summary>
        static MethodInfo Method(Type type, string name) {
            if (!methods.TryGetValue((type, name), out MethodInfo method)) {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1);
                methods[(type, name)] = method;
            }
            return method;
        }

        /// <summary>Calls a message; an exception is logged, as Unity does, and the frame goes on.</summary>
        static object Call(MonoBehaviour mb, string name, object argument) {
            MethodInfo method = Method(mb.GetType(), name);
            if (method == null) return null;
            try {
                return method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { argument });
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static bool Send(GameObject go, string name, object argument) {
            if (go.isPrefab) return false;
            bool received = false;
            foreach (Component c in go.components.ToArray()) {
                if (!(c is MonoBehaviour mb) || mb.destroyed || Method(mb.GetType(), name) == null) continue;
                received = true;
                Call(mb, name, argument);
            }
            return received;
        }

        static void Awaken(MonoBehaviour mb) {
            if (mb.awoken) return;
            if (building) {
                deferredAwakes.Add(mb);
                return;
            }
            mb.awoken = true;
            Call(mb, "Awake", null);
        }

        /// <summary>A new component joins the scene; Awake now if its object is active (and awake is asked).</summary>
        internal static void Added(Component component, bool awake) {
            if (!(component is MonoBehaviour mb) || component.gameObject.isPrefab) return;
            behaviours.Add(mb);
            if (awake && component.gameObject.activeInHierarchy) Awaken(mb);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive) {
            bool active = go.activeInHierarchy;
            if (active == wasActive || go.isPrefab) return;
            if (active) Activated(go);
            else foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) StopCoroutines(mb);
        }

        /// <summary>Awake for the components that were waiting for their object to be active.</summary>
        internal static void Activated(GameObject go) {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
                if (!mb.awoken && !mb.destroyed && !mb.gameObject.isPrefab && mb.gameObject.activeInHierarchy) Awaken(mb);
        }

        internal static void DestroyLater(Object obj) {
            if (!(obj is null)) pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj) {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go) {
                foreach (GameObject g in Subtree(go)) {
                    foreach (Component c in g.components.ToArray()) Kill(c);
                    g.destroyed = true;
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            } else if (obj is Component component) {
                // Destroying a Transform does nothing here, silently. Unity also leaves it in
                // place but logs an error.
                if (component is Transform) return;
                Kill(component);
                component.gameObject.components.Remove(component);
            } else {
                obj.destroyed = true;
            }
        }

        static void Kill(Component component) {
            if (component is MonoBehaviour mb) {
                StopCoroutines(mb);
                if (mb.awoken && !mb.gameObject.isPrefab) Call(mb, "OnDestroy", null);
            }
            component.destroyed = true;
        }

        static List<GameObject> Subtree(GameObject root) {
            var all = new List<GameObject> { root };
            for (int i = 0; i < all.Count; i++) all.AddRange(all[i].transform.children.Select(t => t.gameObject));
            return all;
        }

        static void FlushDestroys() {
            while (pendingDestroys.Count > 0) {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object obj in batch) DestroyNow(obj);
            }
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => mb.destroyed);
        }
    }

    public static class Time {
        /// <summary>Frames run times 1/60 s, from an integer count so it is exact.</summary>
        public static float time => (float)(Host.frame / 60.0);
        /// <summary>
        /// Always 1/60 s here. In Unity it is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => Host.FrameTime;
        public static float timeSinceLevelLoad => (float)((Host.frame - Host.loadFrame) / 60.0);
    }
}
