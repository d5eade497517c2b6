// Stand-in for the Unity engine: only the members that src/, the example and the tests call.
// PlayerLoop runs the frames on a simulated clock in place of the engine's own loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float _x, float _y, float _z)
		{
			x = _x; y = _y; z = _z;
		}

		public static float Distance (Vector3 a, Vector3 b)
		{
			return MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t)
		{
			return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float _r, float _g, float _b, float _a)
		{
			r = _r; g = _g; b = _b; a = _a;
		}
	}

	public static class Mathf
	{
		public static float Lerp (float a, float b, float t)
		{
			return a + (b - a) * Math.Clamp(t, 0F, 1F);
		}

		public static int CeilToInt (float f)
		{
			return (int) MathF.Ceiling(f);
		}
	}

	public static class Time
	{
		/// <summary>
		/// These are writable fields here, set by PlayerLoop, while in Unity Time.time and
		/// Time.deltaTime are read-only properties.
		/// </summary>
		public static float time;
		public static float deltaTime;
	}

	public static class Screen
	{
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public class WaitForSeconds
	{
		internal float _Seconds;

		public WaitForSeconds (float _seconds)
		{
			_Seconds = _seconds;
		}
	}

	public class Coroutine
	{
		internal IEnumerator _Routine;
		internal object _Wait;
		internal float _Until;
		internal int _Frame;
		internal bool _IsDone;
	}

	public class Transform
	{
		/// <summary>
		/// This is a plain field, so moving a parent here does not move its children, unlike Unity,
		/// where position is in world space and follows the parent.
		/// </summary>
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Transform parent;
		public GameObject gameObject;
	}

	public class GameObject
	{
		public string name;
		public Transform transform = new Transform();
		internal List<Component> _Components = new List<Component>();
		bool _IsActive = true;

		public GameObject (string _name)
		{
			name = _name;
			transform.gameObject = this;
			PlayerLoop._Objects.Add(this);
		}

		public bool activeSelf => _IsActive;

		public bool activeInHierarchy => _IsActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// This only sets the flag, while Unity also runs OnEnable or OnDisable and, on first
		/// activation, Awake, which this stub never calls for a component added while inactive.
		/// </summary>
		public void SetActive (bool _value)
		{
			_IsActive = _value;
		}

		public Component AddComponent (Type _type)
		{
			Component c = (Component) Activator.CreateInstance(_type);
			c.gameObject = this;
			_Components.Add(c);
			// The engine wakes a behaviour at once when it is added to an active object.
			if (activeInHierarchy) {
				(c as MonoBehaviour)?.Call("Awake");
			}
			return c;
		}

		public T AddComponent<T> () where T : Component
		{
			return (T) AddComponent(typeof(T));
		}

		public T GetComponent<T> ()
		{
			return _Components.OfType<T>().FirstOrDefault();
		}

		// Like the engine's, finds only objects that are active in the hierarchy.
		public static GameObject Find (string _name)
		{
			return PlayerLoop._Objects.Find(o => o.name == _name && o.activeInHierarchy);
		}
	}

	// The engine keeps `enabled` on Behaviour; one base is enough here.
	public class Component
	{
		public GameObject gameObject;
		public bool enabled = true;

		public Transform transform => gameObject.transform;

		public T GetComponent<T> ()
		{
			return gameObject.GetComponent<T>();
		}

		public static Component FindObjectOfType (Type _type)
		{
			// This searches inactive objects too, unlike Unity's FindObjectOfType, which skips
			// them by default.
			return PlayerLoop._Objects.SelectMany(o => o._Components).FirstOrDefault(_type.IsInstanceOfType);
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool _IsStarted;

		public Coroutine StartCoroutine (IEnumerator _routine)
		{
			// Coroutines here are not tied to their behaviour and keep running after its object is
			// deactivated, which Unity stops.
			Coroutine c = new Coroutine { _Routine = _routine };
			PlayerLoop.Advance(c);
			if (!c._IsDone) {
				PlayerLoop._Coroutines.Add(c);
			}
			return c;
		}

		public void Invoke (string _method, float _delay)
		{
			PlayerLoop._Invokes.Add((this, _method, Time.time + _delay));
		}

		// The engine calls Awake, Start, Update and Invoke's targets by name, private or not.
		internal void Call (string _method)
		{
			GetType().GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
		}
	}

	public static class PlayerLoop
	{
		// 64 frames a second: a power of two keeps the simulated clock exact.
		public const float Step = 1F / 64;
		internal static List<GameObject> _Objects = new List<GameObject>();
		internal static List<Coroutine> _Coroutines = new List<Coroutine>();
		internal static List<(MonoBehaviour, string, float)> _Invokes = new List<(MonoBehaviour, string, float)>();
		static int _Frame;

		public static void Clear ()
		{
			_Objects.Clear();
			_Coroutines.Clear();
			_Invokes.Clear();
			_Frame = 0;
			Time.time = 0;
			Time.deltaTime = 0;
		}

		public static void Run (float _seconds)
		{
			for (int i = 0; i < MathF.Round(_seconds / Step); i++) {
				Frame();
			}
		}

		static void Frame ()
		{
			_Frame++;
			Time.deltaTime = Step;
			Time.time += Step;

			foreach (MonoBehaviour b in Behaviours()) {
				if (!b._IsStarted) {
					b._IsStarted = true;
					b.Call("Start");
				}
			}
			// This calls Update even on behaviours whose enabled is false, which Unity skips.
			foreach (MonoBehaviour b in Behaviours()) {
				if (b._IsStarted) {
					b.Call("Update");
				}
			}

			foreach (Coroutine c in _Coroutines.ToList()) {
				if (IsReady(c)) {
					Advance(c);
				}
			}
			_Coroutines.RemoveAll(c => c._IsDone);

			foreach (var i in _Invokes.Where(i => i.Item3 <= Time.time).ToList()) {
				_Invokes.Remove(i);
				i.Item1.Call(i.Item2);
			}
		}

		static List<MonoBehaviour> Behaviours ()
		{
			return _Objects.Where(o => o.activeInHierarchy).SelectMany(o => o._Components.OfType<MonoBehaviour>()).ToList();
		}

		static bool IsReady (Coroutine c)
		{
			if (c._Wait is WaitForSeconds) {
				return Time.time >= c._Until;
			}
			if (c._Wait is Coroutine inner) {
				return inner._IsDone;
			}
			return _Frame > c._Frame;
		}

		// Runs the coroutine up to its next yield and notes what it waits for.
		internal static void Advance (Coroutine c)
		{
			if (!c._Routine.MoveNext()) {
				c._IsDone = true;
				return;
			}
			c._Wait = c._Routine.Current;
			c._Frame = _Frame;
			if (c._Wait is WaitForSeconds w) {
				c._Until = Time.time + w._Seconds;
			}
		}
	}
}

namespace UnityEngine.UI {

	public class Image : Component
	{
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Text : Component
	{
		public string text = "";
		public Color color;
	}

	public class Toggle : Component
	{
	}

	public class Button : Component
	{
	}
}

namespace UnityEngine.SceneManagement {

	// src/ only names this namespace; a namespace needs one type to exist.
	public static class SceneManager
	{
	}
}
