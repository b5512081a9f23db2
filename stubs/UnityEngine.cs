// Stand-in for the Unity engine (UnityEngine), which can't be had here: only the members that src/ and the
// console host call, working in plain C#. Engine is the host's side of it: it runs the frames and sends the
// application's pause and quit messages, as the Unity player does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public static readonly Vector2 zero = new Vector2(0, 0);
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static float Distance(Vector2 a, Vector2 b) { return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y)); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3(0, 0, 0);
		public static readonly Vector3 one = new Vector3(1, 1, 1);
		public static readonly Vector3 forward = new Vector3(0, 0, 1);
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
	}

	public struct Quaternion
	{
		public static readonly Quaternion identity = new Quaternion();
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Random
	{
		private static System.Random s_random = new System.Random();
		public static void InitState(int seed) { s_random = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Application
	{
		/// <summary>
		/// A settable field that defaults to the working directory, unlike Unity, where it is
		/// read-only and set per platform.
		/// </summary>
		public static string persistentDataPath = ".";
		public static int targetFrameRate;
	}

	public static class SystemInfo
	{
		public static string deviceModel = Environment.MachineName;
		/// <summary>
		/// The machine name, unlike Unity, which gives a per-device identifier.
		/// </summary>
		public static string deviceUniqueIdentifier = Environment.MachineName;
		public static string operatingSystem = Environment.OSVersion.ToString();
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at a sixtieth of a second for every Step, unlike Unity, which measures each
		/// frame's real time.
		/// </summary>
		public static float deltaTime = 1f / 60f;
		public static float time;
	}

	// The host sets the pointer per frame; Engine.Step clears the press and release after the frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseDown, mouseUp;
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
	}

	public static class GUI
	{
		// The label that the host clicks in this frame's OnGUI.
		public static string clicked;
		public static bool Button(Rect position, string text) { return text == clicked; }
	}

	public class Object
	{
		private bool m_destroyed;
		public string name;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.m_destroyed, bNull = ReferenceEquals(b, null) || b.m_destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Unlike Unity, which copies the whole hierarchy, this takes only the top object's scale
		/// and its non-Transform components, as shallow member copies that share referenced
		/// objects. It ignores rotation, copies no children and works only on a GameObject.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.transform.localScale = source.transform.localScale;
			copy.transform.position = position;
			foreach (Component component in source.m_components.Where(c => !(c is Transform)))
			{
				copy.Attach(component.Clone());
			}
			return copy as T;
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			obj.m_destroyed = true;
			if (obj is Component component)
			{
				component.gameObject.m_components.Remove(component);
				return;
			}
			GameObject go = (GameObject)obj;
			foreach (Transform child in go.transform.Cast<Transform>().ToList())
			{
				DestroyImmediate(child.gameObject);
			}
			go.transform.SetParent(null);
			go.m_components.ForEach(c => c.m_destroyed = true);
			GameObject.s_live.Remove(go);
		}

		/// <summary>
		/// Includes components on inactive GameObjects, unlike Unity, which leaves them out by
		/// default.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return GameObject.s_live.SelectMany(go => go.m_components.OfType<T>()).ToArray();
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> s_live = new List<GameObject>();
		internal List<Component> m_components = new List<Component>();
		public bool activeSelf = true;

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			s_live.Add(this);
			Attach(new Transform());
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)m_components[0]; } }
		/// <summary>
		/// Only sets the flag: no OnEnable or OnDisable is sent and children stay active, unlike
		/// Unity.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }
		public T GetComponent<T>() { return m_components.OfType<T>().FirstOrDefault(); }
		public T AddComponent<T>() where T : Component, new() { return (T)Attach(new T()); }

		internal Component Attach(Component component)
		{
			component.gameObject = this;
			m_components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				Engine.Send(behaviour, "Awake");
			}
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		internal Component Clone() { return (Component)MemberwiseClone(); }
	}

	// Positions, scales and the tree; rotation is kept but, as nothing rotated has children, not applied.
	public class Transform : Component, IEnumerable
	{
		private Transform m_parent;
		private List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;

		public Transform parent { get { return m_parent; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return m_children.ToList().GetEnumerator(); }

		public Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 point) { return position + Vector3.Scale(lossyScale, point); }

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 offset = point - position, scale = lossyScale;
			return new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
		}

		private static float Divide(float value, float scale) { return scale == 0 ? 0 : value / scale; }

		public void SetParent(Transform newParent)
		{
			Vector3 world = position;
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = newParent;
			if (newParent != null)
			{
				newParent.m_children.Add(this);
			}
			position = world;
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool m_started;

		/// <summary>
		/// Every yielded value, WaitForSeconds included, waits just one Step, unlike Unity, which
		/// honours it. The routine keeps running after its GameObject is deactivated and stops only
		/// when the owner is destroyed, whereas Unity stops it on deactivation.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { m_owner = this, m_routine = routine };
			if (routine.MoveNext())
			{
				Engine.s_coroutines.Add(coroutine);
			}
			return coroutine;
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
	}

	public class SpriteRenderer : Component
	{
		public string sortingLayerName = "Default";
	}

	public class BoxCollider2D : Component
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public struct RaycastHit2D
	{
		public BoxCollider2D collider;
	}

	public static class Physics2D
	{
		// The collider whose box, its size times its scale centred on its transform, holds the point.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			// The direction and any rotation are ignored and only the origin point is tested,
			// unlike Unity, which also hits colliders further along the ray.
			return new RaycastHit2D
			{
				collider = Object.FindObjectsOfType<BoxCollider2D>().FirstOrDefault(c =>
				{
					Vector3 centre = c.transform.position, scale = c.transform.lossyScale;
					return Math.Abs(origin.x - centre.x) <= c.size.x * Math.Abs(scale.x) / 2 &&
						Math.Abs(origin.y - centre.y) <= c.size.y * Math.Abs(scale.y) / 2;
				})
			};
		}
	}

	// An orthographic camera: orthographicSize is half the screen's height in world units.
	public class Camera : Component
	{
		public float orthographicSize = 5;

		/// <summary>
		/// The first Camera found, whatever its tag, unlike Unity, which takes the one tagged
		/// MainCamera.
		/// </summary>
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(); } }

		private float UnitsPerPixel { get { return orthographicSize * 2 / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 point)
		{
			Vector3 eye = transform.position;
			return new Vector3(eye.x + (point.x - Screen.width / 2f) * UnitsPerPixel, eye.y + (point.y - Screen.height / 2f) * UnitsPerPixel, eye.z + point.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 point)
		{
			Vector3 eye = transform.position;
			return new Vector3((point.x - eye.x) / UnitsPerPixel + Screen.width / 2f, (point.y - eye.y) / UnitsPerPixel + Screen.height / 2f, point.z - eye.z);
		}
	}

	// Posts the bytes over HTTP without blocking the frame.
	public class WWW
	{
		private static readonly HttpClient s_client = new HttpClient();
		private readonly Task<string> m_request;

		public WWW(string url, byte[] postData)
		{
			m_request = Post(url, postData);
		}

		private static async Task<string> Post(string url, byte[] postData)
		{
			using (HttpResponseMessage response = await s_client.PostAsync(url, new ByteArrayContent(postData)))
			{
				string body = await response.Content.ReadAsStringAsync();
				response.EnsureSuccessStatusCode();
				return body;
			}
		}

		public bool isDone { get { return m_request.IsCompleted; } }
		public string error { get { return m_request.IsFaulted ? m_request.Exception.InnerException.Message : null; } }
		public string text { get { return m_request.IsCompletedSuccessfully ? m_request.Result : ""; } }
	}

	// The host's side: frames, and the application's pause and quit.
	public static class Engine
	{
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();

		public static bool HasCoroutines { get { return s_coroutines.Count > 0; } }

		private static List<MonoBehaviour> Behaviours()
		{
			return Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.gameObject.activeSelf).ToList();
		}

		internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
		{
			MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null);
			if (method != null)
			{
				method.Invoke(behaviour, args);
			}
		}

		public static void Step()
		{
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.m_started))
			{
				behaviour.m_started = true;
				Send(behaviour, "Start");
			}
			foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.m_started))
			{
				if (behaviour != null)
				{
					Send(behaviour, "Update");
				}
			}
			foreach (Coroutine coroutine in s_coroutines.ToList())
			{
				if (coroutine.m_owner == null || !coroutine.m_routine.MoveNext())
				{
					s_coroutines.Remove(coroutine);
				}
			}
			Behaviours().ForEach(b => Send(b, "OnGUI"));
			Input.mouseDown = Input.mouseUp = false;
			GUI.clicked = null;
		}

		public static void Pause(bool paused)
		{
			Behaviours().ForEach(b => Send(b, "OnApplicationPause", paused));
		}

		public static void Quit()
		{
			Behaviours().ForEach(b => Send(b, "OnApplicationQuit"));
		}
	}
}

namespace UnityEngine.UI
{
	// Stand-in for Unity's UI text: the text the screen shows.
	public class Text : Component
	{
		public string text = "";
	}
}
