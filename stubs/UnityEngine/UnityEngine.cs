// Stand-in for the Unity engine (UnityEngine), with only what the scripts use. Nothing is drawn; colliders are circles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
	internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	internal bool destroyed;
	public static implicit operator bool(Object o) => o != null && !o.destroyed;

	/// <summary>
	/// Destroy takes effect at once in this stub, even in the middle of a frame; Unity delays the
	/// destruction until after the current Update loop.
	/// </summary>
	public static void Destroy(Object o)
	{
		o.destroyed = true;
		if (o is Component c)
			c.gameObject.comps.Remove(c);
		else if (SceneManager.objects.Remove((GameObject)o))
		{
			((GameObject)o).comps.ForEach(k => k.destroyed = true);
			Children((GameObject)o).ForEach(Destroy);
		}
	}

	// A prefab is an inactive GameObject: the copy and its children point at each other as the prefab's parts did.
	public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
	{
		var copies = new Dictionary<object, object>();
		GameObject g = Copy(original, copies);
		foreach (var k in copies.Values.OfType<Component>())
			for (Type t = k.GetType(); t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
					if (f.GetValue(k) is Object v && copies.TryGetValue(v, out object copy))
						f.SetValue(k, copy);
		// The copy is always made active here, whereas Unity's clone keeps the original's active
		// state; and no Awake is sent to the copied components, which Unity does for an active
		// clone.
		g.active = true;
		g.transform.position = position;
		g.transform.rotation = rotation;
		return g;
	}

	static GameObject Copy(GameObject o, Dictionary<object, object> copies)
	{
		var g = new GameObject { tag = o.tag, layer = o.layer, active = o.active };
		copies[o] = g;
		g.comps = o.comps.Select(c => (Component)(copies[c] = c.MemberwiseClone())).ToList();
		Children(o).ForEach(child => Copy(child, copies));
		return g;
	}

	static List<GameObject> Children(GameObject o) => SceneManager.objects.Where(x => x.transform.parent == o.transform).ToList();
}

public class GameObject : Object
{
	internal List<Component> comps = new();
	internal bool active = true;
	public string tag = "Untagged";
	public int layer;
	public GameObject() { AddComponent<Transform>(); SceneManager.objects.Add(this); }
	public Transform transform => GetComponent<Transform>();
	public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
	public void SetActive(bool value) => active = value;
	public bool CompareTag(string t) => tag == t;
	public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
	/// <summary>
	/// An undefined tag gives an empty array in this stub, unlike Unity, which throws a
	/// UnityException.
	/// </summary>
	public static GameObject[] FindGameObjectsWithTag(string t) => SceneManager.objects.Where(g => g.activeInHierarchy && g.tag == t).ToArray();

	// A RectTransform takes the place of the Transform.
	public T AddComponent<T>() where T : Component, new()
	{
		comps.RemoveAll(c => c is Transform && typeof(Transform).IsAssignableFrom(typeof(T)));
		var added = new T { gameObject = this };
		comps.Add(added);
		// Awake checks only the object's own flag here, while Unity waits until the object is
		// active in the hierarchy.
		if (active)
			added.Send("Awake");
		return added;
	}
}

public class Component : Object
{
	public GameObject gameObject;
	public Transform transform => gameObject.transform;
	public T GetComponent<T>() => gameObject.GetComponent<T>();
	internal void Send(string method, params object[] args) => GetType().GetMethod(method, Members)?.Invoke(this, args);
}

public class Behaviour : Component
{
	public bool enabled = true;
	internal bool started;
}

public class MonoBehaviour : Behaviour
{
	public void StartCoroutine(IEnumerator routine) => Resume(this, routine);

	// Runs the routine to its next yield; the loop resumes it when its wait is over.
	internal static void Resume(MonoBehaviour owner, IEnumerator routine)
	{
		if (routine.MoveNext())
			SceneManager.coroutines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
	}
}

public class WaitForSeconds
{
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

// Kept relative to the parent, so that a child moves and turns with it.
public class Transform : Component
{
	Transform p;
	Vector3 local;
	float angle;
	public Vector3 localScale = new(1, 1, 1);
	public Vector3 up => Turn(new Vector3(0, 1), rotation.z);
	public Transform parent { get => p; set { Vector3 w = position; Quaternion r = rotation; p = value; position = w; rotation = r; } }
	public Vector3 position { get => p ? p.position + Turn(local, p.rotation.z) : local; set => local = p ? Turn(value - p.position, -p.rotation.z) : value; }
	public Quaternion rotation { get => new() { z = angle + (p ? p.rotation.z : 0) }; set => angle = value.z - (p ? p.rotation.z : 0); }

	static Vector3 Turn(Vector3 v, float degrees)
	{
		float c = MathF.Cos(degrees / Mathf.Rad2Deg), s = MathF.Sin(degrees / Mathf.Rad2Deg);
		return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
	}
}

public class RectTransform : Transform { }

public struct Vector2
{
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero => default;
	public static Vector2 operator -(Vector2 a) => a * -1;
	public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
	public static implicit operator Vector3(Vector2 v) => new(v.x, v.y);
	public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

public struct Vector3
{
	public float x, y, z;
	public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 zero => default;
	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
	public static Vector3 operator -(Vector3 a) => a * -1;
	public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

	// A critically damped spring that takes about smoothTime to reach target.
	public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
	{
		float omega = 2 / smoothTime, x = omega * Time.deltaTime, exp = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
		Vector3 change = current - target, temp = (velocity + change * omega) * Time.deltaTime;
		velocity = (velocity - temp * omega) * exp;
		return target + (change + temp) * exp;
	}
}

// Only a rotation about z, in degrees.
public struct Quaternion { internal float z; }

public static class Mathf
{
	public const float Rad2Deg = 180 / MathF.PI;
	public static float Atan2(float y, float x) => MathF.Atan2(y, x);
	public static float Abs(float f) => MathF.Abs(f);
	public static float Round(float f) => MathF.Round(f);
}

public struct Color
{
	public float r, g, b, a;
	public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

	public static void RGBToHSV(Color c, out float H, out float S, out float V)
	{
		V = Math.Max(c.r, Math.Max(c.g, c.b));
		float d = V - Math.Min(c.r, Math.Min(c.g, c.b));
		S = V == 0 ? 0 : d / V;
		H = d == 0 ? 0 : V == c.r ? (c.g - c.b) / d : V == c.g ? 2 + (c.b - c.r) / d : 4 + (c.r - c.g) / d;
		H = (H / 6 + 1) % 1;
	}

	internal static Color HSVToRGB(float H, float S, float V)
	{
		Func<float, float> f = n => V - V * S * Math.Clamp(Math.Min((n + H * 6) % 6, 4 - (n + H * 6) % 6), 0, 1);
		return new Color(f(5), f(3), f(1));
	}
}

public static class ColorUtility
{
	// "#RRGGBB" or "#RRGGBBAA".
	public static bool TryParseHtmlString(string s, out Color c)
	{
		c = default;
		// Only #RRGGBB and #RRGGBBAA parse here; Unity also accepts the short #RGB and #RGBA forms
		// and colour names such as red.
		if (s.Length != 7 && s.Length != 9 || s[0] != '#' || !uint.TryParse(s[1..], NumberStyles.AllowHexSpecifier, null, out uint n))
			return false;
		n = s.Length == 7 ? n << 8 | 255 : n;
		c = new Color((n >> 24) / 255f, (n >> 16 & 255) / 255f, (n >> 8 & 255) / 255f, (n & 255) / 255f);
		return true;
	}
}

public static class Random
{
	static System.Random rng = new();
	public static int Range(int min, int max) => rng.Next(min, max);
	public static Color ColorHSV(float h0, float h1, float s0, float s1, float v0, float v1) => Color.HSVToRGB(In(h0, h1), In(s0, s1), In(v0, v1));
	static float In(float min, float max) => min + (float)rng.NextDouble() * (max - min);
}

public static class Time
{
	public static float time { get; internal set; }
	/// <summary>
	/// deltaTime is fixed at 0.02 here, while in Unity it is the measured length of the last frame.
	/// </summary>
	public static float deltaTime => fixedDeltaTime;
	public static float fixedDeltaTime => 0.02f;
}

public enum KeyCode { F3, Mouse0, Mouse1, Mouse2 }

// The host sets the keys pressed in this frame, the mouse on screen and the axes held.
public static class Input
{
	public static Vector3 mousePosition;
	public static HashSet<KeyCode> keysDown = new();
	public static Dictionary<string, float> axes = new();
	internal static Vector3 lastMouse;
	public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	/// <summary>
	/// An axis that was never set reads 0 here, unlike Unity, which throws for an axis missing from
	/// the input settings.
	/// </summary>
	public static float GetAxis(string name) => axes.GetValueOrDefault(name);
}

// Orthographic, over a screen of 800 x 600 pixels.
public class Camera : Behaviour
{
	public float orthographicSize = 5;
	public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault()?.GetComponent<Camera>();
	Vector3 View => new(orthographicSize * 2 * 800 / 600, orthographicSize * 2);
	public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new(v.x * 800, v.y * 600, v.z); }
	public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 d = p - transform.position; return new(d.x / View.x + .5f, d.y / View.y + .5f, d.z); }
	public Vector3 ViewportToWorldPoint(Vector3 v) => transform.position + new Vector3((v.x - .5f) * View.x, (v.y - .5f) * View.y, v.z);
}

// Each renderer has a material of its own.
public struct Material { public Color color; }
public class Renderer : Component { public Material material; }
public class SpriteRenderer : Renderer { public Color color; }

public class Rigidbody2D : Component
{
	public Vector2 velocity;
	public float drag;
	public float rotation { get => transform.rotation.z; set => transform.rotation = new() { z = value }; }

	// A force over one fixed step, on a mass of 1.
	public void AddForce(Vector2 force) => velocity = (Vector3)velocity + force * Time.fixedDeltaTime;
}

public class Collider2D : Component
{
	public bool isTrigger;
	public float radius = 0.5f;
	internal float Radius => radius * Math.Max(Math.Abs(transform.localScale.x), Math.Abs(transform.localScale.y));
}

public class Collision2D { public GameObject gameObject; }
public struct RaycastHit2D { public Collider2D collider; public float distance; }

public static class LayerMask
{
	static List<string> names = new() { "Default" };
	public static int GetMask(params string[] layers) => layers.Sum(n => 1 << NameToLayer(n));

	// The host names the project's layers.
	public static int NameToLayer(string name)
	{
		// An unknown name becomes a new layer in this stub, while Unity returns -1 for an
		// undefined layer name.
		if (!names.Contains(name))
			names.Add(name);
		return names.IndexOf(name);
	}
}

public static class Physics2D
{
	static HashSet<(Collider2D, Collider2D)> contacts = new();

	// The nearest collider on the masked layers that the ray meets within distance.
	public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
	{
		var hit = new RaycastHit2D { distance = distance };
		direction = direction * (1 / MathF.Sqrt(direction.x * direction.x + direction.y * direction.y));
		foreach (var c in SceneManager.Live<Collider2D>().Where(c => (layerMask >> c.gameObject.layer & 1) != 0))
		{
			Vector2 to = c.transform.position - (Vector3)origin;
			float along = to.x * direction.x + to.y * direction.y, h = MathF.Sqrt(c.Radius * c.Radius - to.x * to.x - to.y * to.y + along * along);
			if (along + h >= 0 && Math.Max(along - h, 0) <= hit.distance)
				hit = new RaycastHit2D { collider = c, distance = Math.Max(along - h, 0) };
		}
		return hit;
	}

	// Moves the rigidbodies, then sends the contact messages: enter once, and stay each step for triggers.
	internal static void Step()
	{
		foreach (var r in SceneManager.Live<Rigidbody2D>())
		{
			r.velocity = r.velocity * Math.Max(0, 1 - r.drag * Time.fixedDeltaTime);
			r.transform.position += r.velocity * Time.fixedDeltaTime;
		}
		var all = SceneManager.Live<Collider2D>();
		var now = new HashSet<(Collider2D, Collider2D)>();
		foreach (var a in all)
			foreach (var b in all.Skip(all.IndexOf(a) + 1))
			{
				Vector3 d = a.transform.position - b.transform.position;
				if (MathF.Sqrt(d.x * d.x + d.y * d.y) >= a.Radius + b.Radius)
					continue;
				now.Add((a, b));
				bool trigger = a.isTrigger || b.isTrigger, enter = !contacts.Contains((a, b));
				// This stub never sends OnCollisionStay2D or any exit message, which Unity sends
				// while solid colliders touch and when contacts end.
				if (enter && !trigger)
					Both(a, b, "OnCollisionEnter2D", c => new Collision2D { gameObject = c.gameObject });
				if (enter && trigger)
					Both(a, b, "OnTriggerEnter2D", c => c);
				if (trigger)
					Both(a, b, "OnTriggerStay2D", c => c);
			}
		contacts = now;
	}

	static void Both(Collider2D a, Collider2D b, string message, Func<Collider2D, object> about)
	{
		foreach (var (to, other) in new[] { (a, b), (b, a) })
			foreach (var m in to.gameObject.comps.OfType<MonoBehaviour>().ToList())
				if (m && other)
					m.Send(message, about(other));
	}
}

public static class Debug
{
	public static void Log(object message) => Console.Error.WriteLine(message);
	public static void LogWarning(object message) => Console.Error.WriteLine(message);
}

public class UnityException : Exception { }
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class HideInInspector : Attribute { }
