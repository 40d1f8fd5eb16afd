// Stand-in for the Unity engine: only what the figure scripts and the example host call.
// Left-handed axes (+X right, +Y up, +Z forward), angles in degrees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// Only the flag changes here, whereas in Unity an inactive object's scripts also stop
        /// receiving Update.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            // The types named by [RequireComponent] come first.
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Exists(required.requiredComponent.IsInstanceOfType)) AddComponent(required.requiredComponent);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        // Routines waiting at a yield, for the host to resume each frame.
        public readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        // Runs the routine to its first yield.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) coroutines.Add(routine);
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component
    {
        public Vector3 position;
        N.Quaternion rotation = N.Quaternion.Identity;

        // Applied Z, then X, then Y; read back in [0, 360).
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = TransformDirection(new Vector3(0, 0, 1)), u = up, r = right;
                return new Vector3(Degrees(MathF.Asin(Math.Clamp(-f.y, -1f, 1f))), Degrees(MathF.Atan2(f.x, f.z)), Degrees(MathF.Atan2(r.y, u.y)));
            }
            set => rotation = N.Quaternion.CreateFromYawPitchRoll(value.y * Mathf.Deg2Rad, value.x * Mathf.Deg2Rad, value.z * Mathf.Deg2Rad);
        }

        public Vector3 up => TransformDirection(new Vector3(0, 1, 0));
        public Vector3 right => TransformDirection(new Vector3(1, 0, 0));

        static float Degrees(float radians) => (radians * Mathf.Rad2Deg % 360 + 360) % 360;

        Vector3 TransformDirection(Vector3 direction) => N.Vector3.Transform(direction, rotation);

        public Vector3 TransformPoint(Vector3 point) => (N.Vector3)position + TransformDirection(point);

        public Vector3 InverseTransformPoint(Vector3 point) => N.Vector3.Transform((N.Vector3)point - position, N.Quaternion.Conjugate(rotation));

        public void Translate(Vector3 translation, Space relativeTo) =>
            position = (N.Vector3)position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            N.Quaternion turn = N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), angle * Mathf.Deg2Rad);
            rotation = relativeTo == Space.World ? turn * rotation : rotation * turn;
        }
    }

    public enum Space { World, Self }

    public record struct Vector3(float x, float y, float z)
    {
        public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        // 2^24 + 1 even steps, so both 0 and 1 can come.
        public static float value => generator.Next(16777217) / 16777216f;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }

    // Looks along its own +Z with a vertical field of view of 60° on a 1280×720 screen. Screen points
    // are pixels from the bottom-left corner, their z the depth along the camera's forward.
    public class Camera : Component
    {
        public static Camera main { get; private set; }
        static readonly float pixelsPerUnit = 360 / MathF.Tan(30 * Mathf.Deg2Rad);

        /// <summary>
        /// Each new camera becomes Camera.main here; Unity instead returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public Camera() => main = this;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            return new Vector3(640 + pixelsPerUnit * p.x / p.z, 360 + pixelsPerUnit * p.y / p.z, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.TransformPoint(new Vector3(
            (position.x - 640) * position.z / pixelsPerUnit, (position.y - 360) * position.z / pixelsPerUnit, position.z));
    }

    public class Material
    {
        public Color color;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    public class Mesh
    {
        public readonly List<string> blendShapeNames = new List<string>();
        public int GetBlendShapeIndex(string blendShapeName) => blendShapeNames.IndexOf(blendShapeName);
    }

    public class SkinnedMeshRenderer : Component
    {
        public Mesh sharedMesh;
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        public void SetBlendShapeWeight(int index, float value) => weights[index] = value;
        public float GetBlendShapeWeight(int index) => weights.GetValueOrDefault(index);
    }

    public enum KeyCode { A, C, D, E, Q, R, S, W, Mouse0, Mouse1 }

    // The host sets this state each frame.
    public static class Input
    {
        public static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        /// <summary>
        /// Returns exactly what the host set; Unity's GetAxis smooths keyboard axes over time and
        /// scales mouse axes by their sensitivity.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Writes to standard output just like Log; Unity's console marks it as a warning.
        /// </summary>
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class RequireComponent : Attribute
    {
        public readonly Type requiredComponent;
        public RequireComponent(Type requiredComponent) => this.requiredComponent = requiredComponent;
    }
}
