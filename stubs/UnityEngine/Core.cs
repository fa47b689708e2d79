// Stands in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Coroutine and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object {
        static int lastInstanceId;
        int instanceId = ++lastInstanceId;
        string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object x, Object y) {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !(exists is null) && !exists.destroyed;

        /// <summary>The copy keeps the original's world position, or its local one under the parent given.</summary>
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object => Cloner.Clone(original, parent);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Host.DestroyLater(obj);
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
        /// <summary>
        /// Any object gets the flag, a child too; Unity applies DontDestroyOnLoad only to root
        /// GameObjects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go is null)) go.keepOnLoad = true;
        }

        /// <summary>Components (or objects) of active scene objects, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() {
            var found = new List<T>();
            foreach (GameObject go in Host.objects) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (go is T self) found.Add(self);
                foreach (Component c in go.components) if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }
        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object {
        string tagName = "Untagged";
        internal bool activeSelfFlag = true;
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool isPrefab = Host.makingPrefabs;
        internal bool keepOnLoad;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        /// <summary>typeof(RectTransform) among the types makes the transform a RectTransform.</summary>
        public GameObject(string name, params Type[] components) : this(name, false) {
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Attach((Component)Activator.CreateInstance(rect ? typeof(RectTransform) : typeof(Transform), true));
            foreach (Type type in components) if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }
        GameObject(string name, bool bare) {
            this.name = name;
            if (!isPrefab) Host.objects.Add(this);
        }

        /// <summary>A GameObject with no component yet, not even its transform (for Instantiate).</summary>
        internal static GameObject Bare(string name) => new GameObject(name, true);

        public GameObject gameObject => this;
        public Transform transform => transformComponent;
        public string tag { get => tagName; set => tagName = value; }
        public bool CompareTag(string tag) => tagName == tag;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy {
            get {
                Transform parent = transformComponent?.parentTransform;
                return activeSelfFlag && (parent is null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value) {
            if (activeSelfFlag == value) return;
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            Host.ActiveChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// A second Transform is added here and replaces the transform; Unity refuses it.
        /// </summary>
        public Component AddComponent(Type componentType) {
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            Host.Added(component, true);
            return component;
        }
        internal void Attach(Component component) {
            component.owner = this;
            components.Add(component);
            if (component is Transform t) transformComponent = t;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>Depth first, self first; objects inactive in the hierarchy are skipped unless asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found) {
            foreach (Component c in go.components) if (c is T t) found.Add(t);
            foreach (Transform child in go.transformComponent.children)
                if (includeInactive || child.gameObject.activeSelfFlag) Collect(child.gameObject, includeInactive, found);
        }
        public T GetComponentInParent<T>() {
            for (Transform t = transformComponent; !(t is null); t = t.parentTransform) {
                T found = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent<T>() : default(T);
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>Calls the method on every MonoBehaviour of this active object, private ones too.</summary>
        public void SendMessage(string methodName, SendMessageOptions options) {
            if (!activeInHierarchy) return;
            if (!Host.Send(this, methodName, null) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// The name is matched whole, never as a path; Unity's Find also takes a hierarchy path
        /// with "/".
        /// </summary>
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
        public static GameObject FindWithTag(string tag) => Host.objects.FirstOrDefault(g => !g.destroyed && g.tagName == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.Where(g => !g.destroyed && g.tagName == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transformComponent;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; }
        public bool CompareTag(string tag) => owner.CompareTag(tag);

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) => owner.SendMessage(methodName, options);
    }

    public class Behaviour : Component {
        /// <summary>A disabled MonoBehaviour still gets Awake, but no Start, Update and the like.</summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs to the first yield now; then every yield waits one frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) {
            if (gameObject.isPrefab || !gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = this, routine = routine, frame = Host.frame };
            Host.coroutines.Add(coroutine);
            Host.Step(coroutine);
            return coroutine;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public sealed class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>Only an attribute: the required component is not added.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public RequireComponent(Type requiredComponent) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute {
        public AddComponentMenu(string menuName) { }
    }
}
