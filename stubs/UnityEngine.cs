// Stand-in for the Unity engine: a plain replacement with only the members that the project's scripts and the host's part call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only null counts as false here. Unity also treats destroyed objects as false.
        /// </summary>
        public static implicit operator bool(Object obj) => obj != null;
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public int layer;

        public Transform transform { get; }

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            // Creating a GameObject installs PlayerLoop.Main as the thread's synchronization
            // context, so awaited work resumes in Frame.
            SynchronizationContext.SetSynchronizationContext(PlayerLoop.Main);
            transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var type in components.Where(type => type != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.Type) == null)
                {
                    AddComponent(required.Type);
                }
            }

            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            foreach (var field in type.GetFields().Where(field => field.FieldType == typeof(Events.UnityEvent)))
            {
                field.SetValue(component, new Events.UnityEvent());
            }

            _components.Add(component);
            Call(component, "Awake");
            return component;
        }

        public Component GetComponent(Type type) => _components.Find(type.IsInstanceOfType);

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Searches only this GameObject. Unity also searches its children.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponent<T>();

        public void SendMessage(string methodName)
        {
            foreach (var component in _components.ToArray())
            {
                Call(component, methodName);
            }
        }

        private static void Call(Component component, string methodName) =>
            component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
    }

    // The host's part of the engine's player loop: a frame runs FixedUpdate and Update, then what was awaited on the main thread.
    public sealed class PlayerLoop : SynchronizationContext
    {
        internal static readonly PlayerLoop Main = new PlayerLoop();
        private readonly Queue<(SendOrPostCallback, object)> _posted = new Queue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback callback, object state) => _posted.Enqueue((callback, state));

        /// <summary>
        /// Each frame runs FixedUpdate exactly once, then Update, for the listed objects only.
        /// Unity may run FixedUpdate zero or several times per frame.
        /// </summary>
        public static void Frame(params GameObject[] objects)
        {
            SetSynchronizationContext(Main);
            foreach (var methodName in new[] { "FixedUpdate", "Update" })
            {
                foreach (var obj in objects)
                {
                    obj.SendMessage(methodName);
                }
            }

            // The count is taken first, so callbacks posted while these run wait for the next
            // frame.
            for (var count = Main._posted.Count; count > 0 && Main._posted.TryDequeue(out var posted); count--)
            {
                posted.Item1(posted.Item2);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// There is no parent hierarchy, so position is localPosition. In Unity, world position
        /// includes parents.
        /// </summary>
        public Vector3 position { get => localPosition; set => localPosition = value; }

        public Vector3 forward => localRotation * Vector3.forward;

        public Matrix4x4 worldToLocalMatrix => new Matrix4x4(this);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>
        /// Always sizeDelta. In Unity, rect also depends on anchors.
        /// </summary>
        public Rect rect => new Rect(sizeDelta.x, sizeDelta.y);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float this[int index] => index == 0 ? x : index == 1 ? y : z;

        /// <summary>
        /// A zero vector gives NaN here. Unity returns zero.
        /// </summary>
        public Vector3 normalized => this * (1 / Mathf.Sqrt(x * x + y * y + z * z));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            var sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
            var q = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
            var length = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var axis = new Vector3(q.x, q.y, q.z);
            var twice = Vector3.Cross(axis, v) * 2;
            return v + twice * q.w + Vector3.Cross(axis, twice);
        }
    }

    public struct Matrix4x4
    {
        private readonly Transform _transform;

        internal Matrix4x4(Transform transform) => _transform = transform;

        public Vector3 MultiplyPoint(Vector3 point)
        {
            var r = _transform.localRotation;
            var p = new Quaternion(-r.x, -r.y, -r.z, r.w) * (point - _transform.position);
            return new Vector3(p.x / _transform.localScale.x, p.y / _transform.localScale.y, p.z / _transform.localScale.z);
        }
    }

    public struct Rect
    {
        public float width, height;

        public Rect(float width, float height) => (this.width, this.height) = (width, height);

        public Vector2 size => new Vector2(width, height);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;

        public static float Abs(float f) => MathF.Abs(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 s. Unity measures the real frame time.
        /// </summary>
        public static float deltaTime = 0.02f;
    }

    public static class Application
    {
        public static bool isPlaying = true;
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => Array.IndexOf(new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }, layerName);
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) =>
            (this.origin, this.direction) = (origin, direction.normalized);
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask) =>
            RaycastNonAlloc(new Ray(origin, direction), results, maxDistance, layerMask);

        /// <summary>
        /// Only BoxColliders centred on their transform are tested. A ray starting inside a box
        /// hits it at distance 0, while Unity skips such colliders.
        /// </summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
        {
            var count = 0;
            foreach (var box in BoxCollider.All.Where(box => (layerMask & 1 << box.gameObject.layer) != 0))
            {
                var toLocal = box.transform.worldToLocalMatrix;
                var origin = toLocal.MultiplyPoint(ray.origin);
                var direction = toLocal.MultiplyPoint(ray.origin + ray.direction) - origin;
                float near = 0, far = maxDistance;
                for (var axis = 0; axis < 3; axis++)
                {
                    var half = box.size[axis] / 2;
                    var a = (-half - origin[axis]) / direction[axis];
                    var b = (half - origin[axis]) / direction[axis];
                    near = Math.Max(near, Math.Min(a, b));
                    far = Math.Min(far, Math.Max(a, b));
                }

                if (near <= far && count < results.Length)
                {
                    results[count++] = new RaycastHit { point = ray.origin + ray.direction * near, distance = near, collider = box };
                }
            }

            return count;
        }
    }

    public class Camera : Component
    {
        /// <summary>
        /// Screen coordinates are used as world offsets from the camera and the ray runs parallel
        /// to forward. Unity projects through the camera.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(transform.position + transform.localRotation * new Vector3(position.x, position.y), transform.forward);
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        internal static readonly List<BoxCollider> All = new List<BoxCollider>();

        public Vector3 size = Vector3.one;

        public BoxCollider() => All.Add(this);
    }

    public class Sprite : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type Type;

        public RequireComponent(Type type) => Type = type;
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color;

        public RectTransform rectTransform => (RectTransform)transform;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void Invoke() => _listeners.ForEach(listener => listener());
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
    }

    public class VideoPlayer : Component
    {
        private float _volume = 1;
        private bool _mute;

        public VideoClip clip;
        public double time;
        public float playbackSpeed = 1;
        public bool isLooping;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double length => clip ? clip.length : 0;

        /// <summary>
        /// Completes at once, true only when a clip is set. Unity prepares asynchronously.
        /// </summary>
        public void Prepare() => isPrepared = clip;

        public void Play()
        {
            Prepare();
            isPlaying = isPrepared;
        }

        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = isPrepared = false;
            time = 0;
        }

        /// <summary>
        /// trackIndex is ignored, so one volume and one mute flag serve every track.
        /// </summary>
        public float GetDirectAudioVolume(ushort trackIndex) => _volume;
        public void SetDirectAudioVolume(ushort trackIndex, float volume) => _volume = volume;
        public bool GetDirectAudioMute(ushort trackIndex) => _mute;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) => _mute = mute;

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }

            time += Time.deltaTime * playbackSpeed;
            if (time < length)
            {
                return;
            }

            if (isLooping)
            {
                time -= length;
            }
            else
            {
                Stop();
            }
        }
    }
}
