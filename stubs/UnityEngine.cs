// Stand-in for the Unity engine, not Unity: the members that the scripts, the start and the tests call. No physics engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object {
    internal bool destroyed;
    public string name { get; set; }

    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => o != null;

    /// <summary>
    /// Destroys at once, removing the component or object immediately, whereas Unity delays
    /// destruction until after the current Update loop.
    /// </summary>
    public static void Destroy(Object o) {
        o.destroyed = true;
        if (o is Component c) c.gameObject.components.Remove(c);
        if (o is GameObject g) {
            g.components.ForEach(c => c.destroyed = true);
            GameObject.all.Remove(g);
        }
    }
}

public class GameObject : Object {
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    public int layer;
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }

    public GameObject(string name) {
        this.name = name;
        transform = AddComponent<Transform>();
        all.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;
    public static GameObject Find(string name) => all.Find(g => g.name == name && g.activeSelf);
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T AddComponent<T>() where T : Component, new() {
        var c = new T { gameObject = this };
        components.Add(c);
        foreach (var f in Engine.Fields(typeof(T)).Where(f => f.FieldType == typeof(Events.UnityEvent)))
            f.SetValue(c, f.GetValue(c) ?? new Events.UnityEvent());
        Engine.Call(c, "Awake");
        return c;
    }

    /// <summary>
    /// A method that no component has is skipped silently, whereas Unity's SendMessage with its
    /// default options logs an error when there is no receiver.
    /// </summary>
    public void SendMessage(string methodName, object value = null) {
        foreach (var c in components.ToList()) Engine.Call(c, methodName, value is null ? [] : [value]);
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component {
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour {
    internal bool started;

    public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
}

public class Transform : Component {
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Transform parent { get; private set; }

    public Vector3 position {
        get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation {
        get => parent is null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 up => rotation * Vector3.up;

    public Vector3 forward {
        get => rotation * Vector3.forward;
        set => rotation = Quaternion.LookRotation(value);
    }

    public void SetParent(Transform p) {
        var (worldPosition, worldRotation) = (position, rotation);
        parent = p;
        position = worldPosition;
        rotation = worldRotation;
    }

    internal Rigidbody body => GetComponent<Rigidbody>() ?? parent?.body;
}

public static class Engine {
    static readonly List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new();

    internal static IEnumerable<FieldInfo> Fields(Type t) =>
        t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));

    internal static void Call(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);

    /// <summary>
    /// Only WaitForSeconds delays a routine. Any other yield, null included, resumes at the next
    /// check of the routines, which can be later in the same Step; Unity resumes a null yield on
    /// the next frame.
    /// </summary>
    internal static void Run(MonoBehaviour owner, IEnumerator routine) {
        if (routine.MoveNext()) routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
    }

    /// <summary>
    /// No FixedUpdate or LateUpdate is called, and bodies move after Update rather than in a
    /// physics step before it as in Unity.
    /// </summary>
    public static void Step(float deltaTime) {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        var scripts = GameObject.all.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        foreach (var s in scripts.Where(s => s && s.enabled && !s.started)) {
            s.started = true;
            Call(s, "Start");
        }
        foreach (var s in scripts.Where(s => s && s.enabled)) Call(s, "Update");
        foreach (var body in GameObject.all.SelectMany(g => g.components.OfType<Rigidbody>()).ToList()) {
            body.transform.position += body.velocity * deltaTime;
            body.velocity *= MathF.Max(0, 1 - body.drag * deltaTime);
        }
        foreach (var r in routines.Where(r => r.at <= Time.time).ToList()) {
            routines.Remove(r);
            if (r.owner) Run(r.owner, r.routine);
        }
        SceneManager.Step();
    }

    public static void Clear() {
        foreach (var g in GameObject.all.ToList()) Object.Destroy(g);
    }

    public static void Quit() {
        foreach (var g in GameObject.all.ToList()) g.SendMessage("OnApplicationQuit");
    }
}

public static class Time {
    public static float deltaTime, time;
}

public class WaitForSeconds(float seconds) {
    internal readonly float seconds = seconds;
}

public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    public static Vector2 zero => default;
}

public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 zero => default;
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 forward => new(0, 0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";

    public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
        var d = target - current;
        return d.magnitude <= maxDistanceDelta ? target : current + d.normalized * maxDistanceDelta;
    }
}

public struct Quaternion {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);
    public static Quaternion identity => new(0, 0, 0, 1);
    public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

    public static Quaternion AngleAxis(float angle, Vector3 axis) {
        var half = angle * MathF.PI / 360;
        var a = axis.normalized * MathF.Sin(half);
        return new(a.x, a.y, a.z, MathF.Cos(half));
    }

    public static Quaternion LookRotation(Vector3 forward) {
        var f = forward.normalized;
        if (f == Vector3.zero) return identity;
        return AngleAxis(MathF.Atan2(f.x, f.z) * 180 / MathF.PI, Vector3.up) * AngleAxis(-MathF.Asin(Math.Clamp(f.y, -1, 1)) * 180 / MathF.PI, new Vector3(1, 0, 0));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v) {
        var u = new Vector3(q.x, q.y, q.z);
        var t = Vector3.Cross(u, v) * 2;
        return v + t * q.w + Vector3.Cross(u, t);
    }
}

public static class Mathf {
    public static float Sqrt(float f) => MathF.Sqrt(f);
}

public struct LayerMask {
    static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Player" };
    public int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new() { value = value };
    public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(i => i >= 0).Sum(i => 1 << i);
}

public static class Physics {
    /// <summary>
    /// Colliders are points, or axis-aligned boxes for BoxCollider, and OverlapBox ignores
    /// orientation; Unity tests the real shapes.
    /// </summary>
    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
        Colliders(layerMask).Where(c => c.Gap(position, Vector3.zero).magnitude <= radius).ToArray();

    public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) =>
        Colliders(layerMask).Where(c => c.Gap(center, halfExtents) == Vector3.zero).ToArray();

    internal static IEnumerable<Collider> Colliders(int layerMask) =>
        GameObject.all.Where(g => g.activeSelf && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled);
}

public class Collider : Component {
    public bool enabled { get; set; } = true;
    public bool isTrigger;

    public Rigidbody attachedRigidbody => transform.body;

    internal Vector3 Gap(Vector3 center, Vector3 halfExtents) {
        var d = transform.position - center;
        var h = (this is BoxCollider box ? box.size * .5f : Vector3.zero) + halfExtents;
        return new(MathF.Max(0, MathF.Abs(d.x) - h.x), MathF.Max(0, MathF.Abs(d.y) - h.y), MathF.Max(0, MathF.Abs(d.z) - h.z));
    }
}

public class BoxCollider : Collider {
    public Vector3 size;
}

public class CharacterController : Collider {
    public bool isGrounded { get; private set; }

    /// <summary>
    /// The ground is the plane y = 0 and no collider blocks the motion, unlike Unity. A trigger
    /// gets OnTriggerEnter only when the end point is inside it and the start point is not.
    /// </summary>
    public void Move(Vector3 motion) {
        if (!enabled) return;
        var from = transform.position;
        var to = from + motion;
        to.y = MathF.Max(0, to.y);
        isGrounded = to.y <= 0;
        transform.position = to;
        foreach (var c in Physics.Colliders(~0).Where(c => c.isTrigger && c.Gap(to, Vector3.zero) == Vector3.zero && c.Gap(from, Vector3.zero) != Vector3.zero).ToList())
            c.gameObject.SendMessage("OnTriggerEnter", this);
    }
}

public class ControllerColliderHit { }

public enum ForceMode { Impulse }

public class Rigidbody : Component {
    public Vector3 velocity;
    public float drag;

    /// <summary>
    /// Ignores the mode and has no mass, whereas Unity's Impulse divides the force by the mass.
    /// </summary>
    public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
}

public class Animator : Behaviour {
    public readonly Dictionary<string, bool> values = new();

    public void SetBool(string name, bool value) => values[name] = value;
    public void SetTrigger(string name) => values[name] = true;
    public bool GetBool(string name) => values.GetValueOrDefault(name);
}

public class Material : Object {
    public Material(string name) => this.name = name;
}

public class Renderer : Component {
    public Material[] materials = { };

    public void SetMaterials(List<Material> materials) => this.materials = materials.ToArray();
}

public class SkinnedMeshRenderer : Renderer { }

public class LineRenderer : Renderer {
    Vector3[] points = new Vector3[2];

    public int positionCount {
        get => points.Length;
        set => Array.Resize(ref points, value);
    }

    public void SetPositions(Vector3[] positions) => Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
    public Vector3 GetPosition(int index) => points[index];
}

public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}

public static class Input {
    /// <summary>
    /// Always false here; Unity reports whether the named button was pressed this frame.
    /// </summary>
    public static bool GetButtonDown(string buttonName) => false;
}

public static class Application {
    public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "robot")).FullName;
}

public static class JsonUtility {
    static bool Plain(Type t) => t.IsPrimitive || t == typeof(string) || t.IsArray && Plain(t.GetElementType());

    /// <summary>
    /// Writes only primitive, string and array fields; Unity's JsonUtility also writes serializable
    /// nested types.
    /// </summary>
    public static string ToJson(object obj) =>
        JsonSerializer.Serialize(Engine.Fields(obj.GetType()).Where(f => Plain(f.FieldType)).ToDictionary(f => f.Name, f => f.GetValue(obj)));

    public static void FromJsonOverwrite(string json, object objectToOverwrite) {
        var root = JsonDocument.Parse(json).RootElement;
        foreach (var f in Engine.Fields(objectToOverwrite.GetType()).Where(f => root.TryGetProperty(f.Name, out _)))
            f.SetValue(objectToOverwrite, root.GetProperty(f.Name).Deserialize(f.FieldType));
    }
}

public class SerializeField : Attribute { }

public class HeaderAttribute : Attribute {
    public HeaderAttribute(string header) { }
}

public class ContextMenu(string itemName) : Attribute {
    public readonly string menuItem = itemName;
}

public class RequireComponent : Attribute {
    public RequireComponent(Type requiredComponent) { }
}
