// Stands in for Unity's built-in components and assets (renderers, camera, 2D colliders, animator, audio, sprites, materials) as plain holders of what is set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Renderer : Component {
        public int sortingOrder;
        [SerializeField] Material materialAsset;

        /// <summary>Never null: a renderer with no material gets a new one when asked.</summary>
        public Material material {
            get { return materialAsset ? materialAsset : (materialAsset = new Material()); }
            set { materialAsset = value; }
        }
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer {
        [SerializeField] Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class TextMesh : Component {
        public string text = string.Empty;
    }

    public class Sprite : Object { }

    public class Material : Object {
        [SerializeField] Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
    }

    public sealed class Shader : Object {
        public static int globalMaximumLOD = 1000;
    }

    public class Animator : Behaviour {
        [SerializeField] string stateName;
        [SerializeField] float normalizedTime;
        [SerializeField] bool inPlayback;

        public void Play(string stateName, int layer, float normalizedTime) {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }
        public void StartPlayback() => inPlayback = true;
        public void StopPlayback() => inPlayback = false;
    }

    public class AudioSource : Behaviour {
        public bool mute;
        public float pitch = 1f;
    }

    /// <summary>An orthographic camera on a screen of Screen.width by Screen.height pixels.</summary>
    public class Camera : Behaviour {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        [SerializeField] float aspectSet;

        /// <summary>The first active, enabled camera tagged "MainCamera".</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public static Camera current => main;

        /// <summary>The value set, if any, else the screen's width over height.</summary>
        public float aspect {
            get { return aspectSet > 0f ? aspectSet : (float)Screen.width / Screen.height; }
            set { aspectSet = value; }
        }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            float unitsPerPixel = 2f * orthographicSize / pixelHeight;
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x - pixelWidth / 2f) * unitsPerPixel, eye.y + (position.y - pixelHeight / 2f) * unitsPerPixel, eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) {
            float unitsPerPixel = 2f * orthographicSize / pixelHeight;
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) / unitsPerPixel + pixelWidth / 2f, (position.y - eye.y) / unitsPerPixel + pixelHeight / 2f, position.z - eye.z);
        }
    }

    /// <summary>A 2D collider takes up the cell its position falls in (see Host's trigger contacts).</summary>
    public class Collider2D : Behaviour {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D { }

    public static class Physics {
        public static bool queriesHitTriggers = true;
    }

    /// <summary>The editor's drawing: does nothing.</summary>
    public static class Gizmos {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public static class Resources {
        /// <summary>What the host added under that path (Host.AddResource), of type T.</summary>
        public static T[] LoadAll<T>(string path) where T : Object =>
            Host.resources.TryGetValue(path, out List<Object> assets) ? assets.OfType<T>().ToArray() : new T[0];
    }
}
