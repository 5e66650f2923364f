// Stand-in for the Unity engine's runtime services (Time, Input, PlayerPrefs, Debug, Application,
// AudioListener, SceneManager) and its rendering, audio and particle components, which here only
// keep the state the game reads back: nothing is drawn or played. Unity is not on these machines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The frame's time times timeScale; 0 freezes the game and its Invokes.</summary>
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode { Escape, Home, Delete, M, B, N }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();

        public static Vector3 acceleration { get; set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }

        /// <summary>Holds the key down from the next frame on (the start's input).</summary>
        public static void PressKey(KeyCode key) { held.Add(key); }

        /// <summary>Lets the key go: GetKeyUp is true for the next frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            if (held.Remove(key))
                released.Add(key);
        }

        internal static void EndFrame() { released.Clear(); }
    }

    /// <summary>Keeps its keys in a file, so they last between runs.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file = "PlayerPrefs.json";

        /// <summary>The file the keys live in (the start's and the tests' choice).</summary>
        public static string FilePath
        {
            get { return file; }
            set
            {
                file = value;
                values = null;
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                return values;
            }
        }

        static void Write()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(Values));
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
            Write();
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Write();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Application
    {
        /// <summary>Ends the start.</summary>
        public static void Quit() { Engine.QuitRequested = true; }

        /// <summary>Prints the address: there is no browser here.</summary>
        public static void OpenURL(string url) { Console.WriteLine("open URL: " + url); }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public float startLifetime = 1f;
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Texture : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Material() { }
        public Material(Material source)
        {
            color = source.color;
            mainTexture = source.mainTexture;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        int[] tris = new int[0];

        public Mesh() { }

        internal Mesh(Mesh m)
        {
            vertices = m.vertices;
            normals = m.normals;
            uv = m.uv;
            colors = m.colors;
            tris = m.tris;
        }

        /// <summary>Indices are checked against the vertices set before, as in Unity.</summary>
        public int[] triangles
        {
            get { return tris; }
            set
            {
                foreach (var i in value)
                    if (i < 0 || i >= vertices.Length)
                    {
                        Debug.LogError("Mesh.triangles: index " + i + " out of bounds");
                        return;
                    }
                tris = value;
            }
        }
    }

    public class MeshFilter : Component
    {
        Mesh sharedMesh = new Mesh();
        bool instanced;

        /// <summary>The object's own copy of the mesh, made on first use.</summary>
        public Mesh mesh
        {
            get { return Engine.OwnCopy(ref sharedMesh, ref instanced, m => new Mesh(m)); }
        }

        internal override void OnCloned() { instanced = false; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material sharedMaterial = new Material();
        bool instanced;

        /// <summary>The renderer's own copy of the material, made on first use.</summary>
        public Material material
        {
            get { return Engine.OwnCopy(ref sharedMaterial, ref instanced, m => new Material(m)); }
        }

        /// <summary>True while the object is within the main camera's far clip distance ahead of it.</summary>
        public bool isVisible
        {
            get
            {
                var cam = Camera.main;
                if (cam == null || !enabled || !gameObject.activeInHierarchy)
                    return false;
                float ahead = Vector3.Dot(transform.position - cam.transform.position, cam.transform.forward);
                return ahead >= 0f && ahead <= cam.farClipPlane;
            }
        }

        internal override void OnCloned() { instanced = false; }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        /// <summary>Drops the trail drawn so far: nothing is drawn here.</summary>
        public void Clear() { }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Camera : Behaviour
    {
        public float farClipPlane = 1000f;

        /// <summary>The active camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.SceneObjects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        var cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                            return cam;
                    }
                return null;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is swapped at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }
    }
}
