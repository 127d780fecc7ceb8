// Stand-in for the Unity engine: only what src/ and Player call. RunFrame plays a frame, WWW does a
// real HTTP GET, and the GUI is recorded as text.
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        /// <summary>
        /// Takes the object out of the scene list at once, where Unity waits until the end of the
        /// frame; a component passed here is left in place.
        /// </summary>
        public static void Destroy(Object obj) => GameObject.all.Remove(obj as GameObject);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class MonoBehaviour : Component { }
    public class Camera : Component
    {
        public static Camera main => GameObject.Find("Main Camera").GetComponent<Camera>();
    }

    public class Transform
    {
        public Vector3 position, localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation = Quaternion.Euler(0, 0, 0);
    }

    public enum PrimitiveType { Cube }

    public class GameObject : Object
    {
        public static List<GameObject> all = new List<GameObject>(); // the scene, in the order made
        public Transform transform = new Transform();
        List<Component> components = new List<Component>();

        public GameObject(string name) { this.name = name; all.Add(this); }
        /// <summary>
        /// Makes a bare object named Cube; Unity also gives it a mesh, a renderer and a collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
        public static GameObject Find(string name) => all.Find(g => g.name == name);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
        public void SendMessage(string method) { foreach (Component c in components.ToList()) c.Call(method); }

        // One frame: Start on each behaviour new to the scene, then Update, then OnGUI on all.
        public static void RunFrame()
        {
            foreach (Component c in all.SelectMany(g => g.components).Where(c => !c.started).ToList())
            {
                c.started = true;
                c.Call("Start");
            }
            foreach (GameObject g in all.ToList()) g.SendMessage("Update");
            GUILayout.drawn.Clear();
            foreach (GameObject g in all.ToList()) g.SendMessage("OnGUI");
            GUILayout.pressed = null;
        }
    }

    /// <summary>
    /// Ignored here; Unity adds the named component when one is missing.
    /// </summary>
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public class HideInInspector : Attribute { }
    public static class Debug { public static void LogError(object message) => Console.Error.WriteLine(message); }

    public class WWW
    {
        static HttpClient client = new HttpClient();
        Task<string> get;
        public WWW(string url) { get = client.GetStringAsync(url); }
        public bool isDone => get.IsCompleted;
        public string error => get.IsFaulted ? get.Exception.InnerException.Message : null;
        public string text => get.IsCompletedSuccessfully ? get.Result : "";
        public void Dispose() { }
    }

    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        /// <summary>
        /// A zero vector gives NaN here, where Unity returns the zero vector.
        /// </summary>
        public Vector3 normalized => this * (1 / MathF.Sqrt(x * x + y * y + z * z));
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        // Turns about z, then x, then y, in degrees.
        public static Quaternion Euler(float x, float y, float z)
        {
            Func<float, float> s = a => MathF.Sin(a * MathF.PI / 360), c = a => MathF.Cos(a * MathF.PI / 360);
            return new Quaternion(0, s(y), 0, c(y)) * new Quaternion(s(x), 0, 0, c(x)) * new Quaternion(0, 0, s(z), c(z));
        }
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public override string ToString() => $"({x:0.###}, {y:0.###}, {z:0.###}, {w:0.###})";
    }

    /// <summary>
    /// Math.Clamp throws when min exceeds max; Unity's Clamp does not.
    /// </summary>
    public static class Mathf { public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max); }
    public struct Touch { public Vector2 deltaPosition; }

    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static float scroll;
        public static int touchCount => touches.Length;
        /// <summary>
        /// The axis name is ignored: every axis reads the scroll value.
        /// </summary>
        public static float GetAxis(string axisName) => scroll;
    }

    public static class GUIUtility { public static int hotControl; }
    public static class Screen { public static int width = 1920, height = 1080; }
    public class RectOffset { public int right; }

    public class GUIStyle
    {
        public static GUIStyle none = new GUIStyle();
        public int fontSize;
        public float fixedWidth;
        public bool stretchWidth;
        public RectOffset padding = new RectOffset();
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(), verticalScrollbar = new GUIStyle(),
            verticalScrollbarThumb = new GUIStyle(), scrollView = new GUIStyle();
    }

    public static class GUI { public static GUISkin skin = new GUISkin(); }

    public static class GUILayout
    {
        public static List<string> drawn = new List<string>(); // the last frame's labels and [buttons]
        public static string pressed; // the button the user pressed, true in the next frame
        public static void Label(string text) => drawn.Add(text);
        public static bool Button(string text) { drawn.Add("[" + text + "]"); return text == pressed; }
        public static Vector2 BeginScrollView(Vector2 position, GUIStyle horizontal, GUIStyle vertical) => position;
        public static void EndScrollView() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
    }
}
