// A plain stand-in for the Unity engine, not Unity itself: only the members that src/ and the
// example call, each doing its work in the plainest form, and the engine's frame loop (Engine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum PrimitiveType
	{
		Cube
	}

	public enum KeyCode
	{
		Escape, Mouse0, Mouse1, Mouse2
	}

	public enum RuntimePlatform
	{
		LinuxPlayer, IPhonePlayer, Android
	}

	public enum EventType
	{
		MouseDown, MouseUp, MouseDrag, Repaint
	}

	public record struct Vector3(float x, float y, float z)
	{
		public float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public record struct Quaternion(Vector3 eulerAngles)
	{
		public static Quaternion Euler(float x, float y, float z) => new Quaternion(new Vector3(x, y, z));
	}

	public record struct Color(float r, float g, float b, float a)
	{
		public static readonly Color white = new Color(1, 1, 1), black = new Color(0, 0, 0), gray = new Color(0.5f, 0.5f, 0.5f), clear = new Color(0, 0, 0, 0);
		public Color(float r, float g, float b) : this(r, g, b, 1) {}
	}

	public record struct Ray(Vector3 origin, Vector3 direction);

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	public class GameObject
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		private readonly List<Component> components = new List<Component>();
		public string name;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			scene.Add(this);
			AddComponent<Transform>();
		}

		public GameObject gameObject => this;
		public Transform transform => GetComponent<Transform>();
		public bool active { get => activeSelf; set => SetActive(value); }
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		/// <summary>
		/// Unity's GameObject.Find also takes a path such as "a/b". This stub compares the whole
		/// name only, so a name containing a slash is matched as it stands.
		/// </summary>
		public static GameObject Find(string name) => scene.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

		// A cube with a renderer and a box collider.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<Renderer>();
			go.AddComponent<BoxCollider>();
			return go;
		}

		internal static List<T> All<T>() where T : Component => scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToList();
	}

	public class Component
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component
	{
		/// <summary>
		/// Unity's MonoBehaviour has enabled, and a disabled one gets no Update or OnGUI. This stub
		/// has no such switch, so Engine.Frame calls every behaviour on an active object.
		/// </summary>
		internal bool started;
	}

	// Rotation is kept but plays no part in positions.
	public class Transform : Component
	{
		private Transform parentTransform;
		private readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion localRotation;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
			set
			{
				Vector3 d = parent == null ? value : value - parent.position, s = parent == null ? new Vector3(1, 1, 1) : parent.lossyScale;
				localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
			}
		}

		// The direct children, inactive ones included.
		public Transform Find(string name) => children.FirstOrDefault(child => child.name == name);
		public Transform FindChild(string name) => Find(name);
	}

	public class Texture
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		private Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y) => pixels[y * width + x];
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();

		// Unity sends the pixels to the graphics card here; this stand-in draws nothing.
		public void Apply() {}
	}

	public record Material
	{
		public Texture mainTexture;
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		private Material own;
		public bool enabled = true;

		// As in Unity, a renderer works on its own copy of the material it is given.
		public Material material
		{
			get => own ??= new Material();
			set => own = value with {};
		}
	}

	public class SpriteRenderer : Renderer
	{
	}

	public class Collider : Component
	{
		public bool enabled = true;

		// The ray against the object's box, position ± scale / 2; rotation is ignored.
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return false;
			}
			Vector3 centre = transform.position, half = transform.lossyScale * 0.5f, min = centre - half, max = centre + half;
			float near = 0, far = maxDistance;
			for (int i = 0; i < 3; i ++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (d == 0)
				{
					if (o < min[i] || o > max[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			if (near > far)
			{
				return false;
			}
			hit = new RaycastHit { collider = this, point = ray.origin + ray.direction * near, distance = near };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
	}

	public static class Physics
	{
		// The nearest enabled collider of an active object.
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit { distance = float.PositiveInfinity };
			foreach (Collider collider in GameObject.All<Collider>())
			{
				if (collider.Raycast(ray, out RaycastHit h, maxDistance) && h.distance < hit.distance)
				{
					hit = h;
				}
			}
			return hit.collider != null;
		}
	}

	// An orthographic camera looking along +z.
	public class Camera : Component
	{
		public float orthographicSize = 5;

		/// <summary>
		/// Unity's Camera.main is the first enabled camera tagged MainCamera. This stub takes the
		/// first camera on any active object and checks no tag.
		/// </summary>
		public static Camera main => GameObject.All<Camera>().FirstOrDefault();
		private Vector3 halfSize => new Vector3(orthographicSize * Screen.width / Screen.height, orthographicSize, 1);
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);

		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 v = ScreenToViewportPoint(p);
			return new Ray(transform.position + Vector3.Scale(new Vector3(v.x * 2 - 1, v.y * 2 - 1, 0), halfSize), new Vector3(0, 0, 1));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 d = p - transform.position;
			return new Vector3((d.x / halfSize.x + 1) / 2 * Screen.width, (d.y / halfSize.y + 1) / 2 * Screen.height, d.z);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Unity's Screen.width and height are read-only; here they are plain fields that the host
		/// sets.
		/// </summary>
		public static int width = 1024, height = 768;
	}

	// The host holds keys and mouse buttons down in held before each frame.
	public static class Input
	{
		/// <summary>
		/// Unity's Input.mousePosition is read-only and filled by the engine; here the host writes
		/// it before each frame.
		/// </summary>
		public static Vector3 mousePosition;
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();
		internal static Vector3 mousePositionBefore;

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && heldBefore.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

		internal static void EndFrame()
		{
			heldBefore = new HashSet<KeyCode>(held);
			mousePositionBefore = mousePosition;
		}
	}

	public class Event
	{
		public static Event current;
		public EventType type;
	}

	public static class Time
	{
		/// <summary>
		/// Fixed here, whereas Unity's deltaTime is the measured time of the last frame.
		/// </summary>
		public static float deltaTime = 1f / 60;
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
	}

	// Quit and LoadLevel record what the game asked for, for the host to read.
	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool quitRequested;
		public static string levelRequested;
		public static void Quit() => quitRequested = true;
		public static void LoadLevel(string name) => levelRequested = name;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	// The engine's part that the host drives: a fresh scene, then one frame at a time.
	public static class Engine
	{
		public static void NewScene()
		{
			GameObject.scene.Clear();
			Input.held.Clear();
			Input.mousePosition = default;
			Input.EndFrame();
			Event.current = null;
			Application.quitRequested = false;
			Application.levelRequested = null;
		}

		// Start once on each new behaviour, then Update, then OnGUI with this frame's event and a repaint.
		public static void Frame()
		{
			EventType type = Input.GetMouseButtonDown(0) ? EventType.MouseDown : Input.GetKeyUp(KeyCode.Mouse0) ? EventType.MouseUp
				: Input.GetMouseButton(0) && Input.mousePosition != Input.mousePositionBefore ? EventType.MouseDrag : EventType.Repaint;
			foreach (MonoBehaviour behaviour in GameObject.All<MonoBehaviour>().Where(b => !b.started))
			{
				behaviour.started = true;
				Call(behaviour, "Start");
			}
			GameObject.All<MonoBehaviour>().ForEach(behaviour => Call(behaviour, "Update"));
			// Unity also sends Layout events to OnGUI; this stub sends only this frame's one event
			// and then Repaint.
			foreach (EventType each in new[] { type, EventType.Repaint })
			{
				Event.current = new Event { type = each };
				GameObject.All<MonoBehaviour>().ForEach(behaviour => Call(behaviour, "OnGUI"));
			}
			Input.EndFrame();
		}

		// Unity calls these private methods by name.
		private static void Call(MonoBehaviour behaviour, string method)
		{
			behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
		}
	}
}
