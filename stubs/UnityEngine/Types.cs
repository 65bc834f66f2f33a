// A plain stand-in for the Unity engine, not Unity itself: the values, components, assets and services
// that the game's scripts use, with only the members that they and host/ call. It draws nothing and
// plays no sound: each sound prints a line naming its clip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public Vector2 normalized => ((Vector3)this).normalized;

        public static float Distance(Vector2 a, Vector2 b) => ((Vector3)(a - b)).magnitude;
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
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

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : default;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        /// <summary>
        /// This gives all-zero components here, where Unity's identity has w equal to 1.
        /// </summary>
        public static Quaternion identity => default;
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

        public static Color red => new Color(1f, 0f, 0f);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static float value => (float)generator.NextDouble();

        /// <summary>The maximum is left out.</summary>
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);

        /// <summary>Both ends can come out.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        internal static float time;

        public static float deltaTime => Engine.frameTime * timeScale;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 800 by 600 pixels here, where Unity reports the real window size.
        /// </summary>
        public static int width => 800;
        public static int height => 600;
    }

    public static class Input
    {
        /// <summary>In screen pixels; the host sets it.</summary>
        public static Vector3 mousePosition;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    /// <summary>
    /// An orthographic camera, the one tagged MainCamera being Camera.main.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize = 5f;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 centre = transform.position;
            return new Vector3(
                centre.x + (2f * position.x / Screen.width - 1f) * orthographicSize * Screen.width / Screen.height,
                centre.y + (2f * position.y / Screen.height - 1f) * orthographicSize,
                centre.z + position.z);
        }
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// There is no gravity here: a body moves only by this velocity, where a dynamic Unity body
        /// also falls under gravity.
        /// </summary>
        public Vector2 linearVelocity;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        public Collider2D collider;
    }

    public class SpriteRenderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        /// <summary>
        /// Nothing plays on awake here whatever this says, unlike Unity, which starts the clip when
        /// the source wakes.
        /// </summary>
        public bool playOnAwake = true;

        /// <summary>
        /// A null clip throws here, where Unity plays nothing.
        /// </summary>
        public void Play() => Console.WriteLine("Playing " + clip.name + (loop ? " (looped)" : ""));
        public void PlayOneShot(AudioClip oneShot) => Console.WriteLine("Playing " + oneShot.name + " once");
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }

    /// <summary>
    /// Loads the PNG of that name from Resources/ beside the program.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object, new() =>
            File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new T { name = path } : null;
    }

    /// <summary>
    /// Kept in a plain file of key=value lines, so values outlive the program.
    /// </summary>
    public static class PlayerPrefs
    {
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlayerPrefs.txt");
        static Dictionary<string, int> values;

        /// <summary>The file the values are kept in; a test points it at one of its own.</summary>
        public static string path
        {
            get => file;
            set
            {
                file = value;
                values = null;
            }
        }

        static Dictionary<string, int> Values => values ??= File.Exists(file)
            ? File.ReadLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;

        /// <summary>
        /// Values reach the file only through Save here; Unity also writes them when the
        /// application quits, so here unsaved ones are lost when the program ends.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, Values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>What lays out each scene, by name; the host fills it, where Unity loads a scene file.</summary>
        public static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();

        /// <summary>The scene is laid out at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) => listeners.Add(call);

            public void Invoke()
            {
                foreach (Action call in listeners.ToList())
                    call();
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
