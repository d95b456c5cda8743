// Stand-in for the Unity engine (UnityEngine), which cannot run here and is not rebuilt: only the
// members that these scripts call, in one scene held in memory. Nothing is drawn, heard or
// simulated; the Host class at the end plays Unity's part and is not Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		// A missing object tests false, as Unity's objects do.
		public static implicit operator bool (Object o) => (object)o != null;

		// There is one scene and no level loads, so every object stays.
		public static void DontDestroyOnLoad (Object target) { }
	}

	public enum SendMessageOptions { DontRequireReceiver }

	public class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject> ();
		readonly List<Component> components = new List<Component> ();
		public string tag = "Untagged";
		public readonly Transform transform;
		public bool activeSelf { get; private set; } = true;

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			all.Add (this);
		}

		public void SetActive (bool value) { activeSelf = value; }

		public T AddComponent<T> () where T : Component, new ()
		{
			T component = new T { gameObject = this };
			components.Add (component);
			(component as MonoBehaviour)?.Call ("Awake");
			return component;
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		internal Component GetComponent (string type) => components.FirstOrDefault (c => c.GetType ().Name == type);

		internal IEnumerable<MonoBehaviour> behaviours => components.OfType<MonoBehaviour> ();

		// Calls the method of that name, private ones too, on every script of this object.
		public void SendMessage (string methodName, object value = null)
		{
			foreach (MonoBehaviour behaviour in behaviours.ToList ())
				behaviour.Call (methodName, value);
		}

		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage (methodName); }

		public static GameObject Find (string name) => all.FirstOrDefault (g => g.activeSelf && g.name == name);

		public static GameObject FindGameObjectWithTag (string tag) => FindGameObjectsWithTag (tag).FirstOrDefault ();

		public static GameObject[] FindGameObjectsWithTag (string tag) => all.Where (g => g.activeSelf && g.tag == tag).ToArray ();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T> () => gameObject.GetComponent<T> ();

		public Component GetComponent (string type) => gameObject.GetComponent (type);
	}

	public class Transform : Component
	{
		readonly List<Transform> children = new List<Transform> ();
		Transform parentTransform;
		Vector3 localPosition;

		public Transform parent {
			get => parentTransform;
			set {
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
			}
		}

		public Transform root => parent ? parent.root : this;

		public Vector3 position {
			get => parent ? parent.position + localPosition : localPosition;
			set => localPosition = parent ? value - parent.position : value;
		}

		public Transform GetChild (int index) => children[index];

		public Transform FindChild (string name) => children.FirstOrDefault (c => c.name == name);

		// Nothing here is rotated, so local directions are world directions.
		public Vector3 TransformDirection (Vector3 direction) => direction;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void StartCoroutine (IEnumerator routine) { Host.Resume (routine); }

		public static void print (object message) { Console.WriteLine (message); }

		// Unity's messages: a method that takes no value is called without the one given.
		internal void Call (string method, object value = null)
		{
			MethodInfo m = GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			int count = m == null ? -1 : m.GetParameters ().Length;
			if (count == 0 || (count == 1 && value != null))
				m.Invoke (this, BindingFlags.DoNotWrapExceptions, null, count == 0 ? null : new[] { value }, null);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class Texture : Object { }

	public class Material
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public Material material = new Material ();
	}

	// A box around the object's position; the host sets its size.
	public class Collider : Component
	{
		public Vector3 size = new Vector3 (1, 1, 1);
		public Bounds bounds => new Bounds (transform.position, size);
	}

	public class Collision
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 centerOfMass;
	}

	public class ParticleSystem : Component
	{
		public float emissionRate;
	}

	public class AudioClip : Object { }

	// Plays nothing: isPlaying stays as the host sets it, and the last one-shot is kept.
	public class AudioSource : Behaviour
	{
		public bool isPlaying;
		public AudioClip playedClip;
		public float playedVolume;

		public void PlayOneShot (AudioClip clip, float volumeScale)
		{
			playedClip = clip;
			playedVolume = volumeScale;
		}
	}

	public enum TextAnchor { LowerCenter }

	// Debug rays are not drawn here, so a colour carries nothing.
	public struct Color
	{
		public static Color red => default;
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 forward => new Vector3 (0, 0, 1);
		public static Vector3 back => new Vector3 (0, 0, -1);
		public static Vector3 right => new Vector3 (1, 0, 0);
		public static Vector3 left => new Vector3 (-1, 0, 0);

		public float magnitude => (float)Math.Sqrt (x * x + y * y + z * z);

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
	}

	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds (Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public bool Contains (Vector3 p) =>
			Math.Abs (p.x - center.x) <= size.x / 2 && Math.Abs (p.y - center.y) <= size.y / 2 && Math.Abs (p.z - center.z) <= size.z / 2;
	}

	public struct RaycastHit
	{
		public float distance;
		public Transform transform;
	}

	public static class Physics
	{
		// The nearest collider of an active object whose box the ray enters within maxDistance;
		// a box that holds the origin is not hit, as in Unity.
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			Vector3 d = direction * (1 / direction.magnitude);
			bool found = false;
			foreach (GameObject g in GameObject.all.Where (g => g.activeSelf)) {
				Collider c = g.GetComponent<Collider> ();
				if (!c || c.bounds.Contains (origin))
					continue;
				float t = Entry (c.bounds, origin, d);
				if (t <= maxDistance && (!found || t < hitInfo.distance)) {
					hitInfo = new RaycastHit { distance = t, transform = c.transform };
					found = true;
				}
			}
			return found;
		}

		// Distance along the ray to where it enters the box, or infinity where it misses it.
		static float Entry (Bounds b, Vector3 o, Vector3 d)
		{
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z };
			float[] lo = { b.center.x - b.size.x / 2, b.center.y - b.size.y / 2, b.center.z - b.size.z / 2 };
			float[] hi = { b.center.x + b.size.x / 2, b.center.y + b.size.y / 2, b.center.z + b.size.z / 2 };
			float near = 0, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				if (ds[i] == 0) {
					if (os[i] < lo[i] || os[i] > hi[i])
						return float.PositiveInfinity;
					continue;
				}
				float t1 = (lo[i] - os[i]) / ds[i], t2 = (hi[i] - os[i]) / ds[i];
				near = Math.Max (near, Math.Min (t1, t2));
				far = Math.Min (far, Math.Max (t1, t2));
			}
			return near <= far ? near : float.PositiveInfinity;
		}
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }

		public static void DrawRay (Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Mathf
	{
		public static float Clamp (float value, float min, float max) => Math.Min (Math.Max (value, min), max);

		public static int CeilToInt (float f) => (int)Math.Ceiling (f);
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Application
	{
		public static string loadedLevelName = "";
	}

	// Kept in memory for the run.
	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, float> values = new Dictionary<string, float> ();

		public static float GetFloat (string key) => values.TryGetValue (key, out float value) ? value : 0;

		public static void SetFloat (string key, float value) { values[key] = value; }

		public static void Save () { }
	}

	// The host's part, not Unity's API: Unity's player loop, which the example and the tests drive.
	// Contacts are not simulated: the host hands them in with SendMessage, as Unity's physics would.
	public static class Host
	{
		static float now;
		static readonly List<(IEnumerator routine, float wake)> waiting = new List<(IEnumerator, float)> ();

		// One frame: Start before an enabled script's first update, then FixedUpdate and Update of
		// enabled scripts on active objects, then the coroutines whose wait has passed.
		public static void Frame (float deltaTime)
		{
			Time.deltaTime = deltaTime;
			now += deltaTime;
			List<MonoBehaviour> live = GameObject.all.Where (g => g.activeSelf).SelectMany (g => g.behaviours).Where (b => b.enabled).ToList ();
			foreach (MonoBehaviour b in live.Where (b => !b.started)) {
				b.started = true;
				b.Call ("Start");
			}
			foreach (string step in new[] { "FixedUpdate", "Update" })
				foreach (MonoBehaviour b in live.Where (b => b.enabled))
					b.Call (step);
			List<(IEnumerator routine, float wake)> due = waiting.Where (w => w.wake <= now).ToList ();
			waiting.RemoveAll (due.Contains);
			foreach ((IEnumerator routine, float wake) in due)
				Resume (routine);
		}

		// Runs a coroutine to its next yield and keeps it until its WaitForSeconds has passed.
		internal static void Resume (IEnumerator routine)
		{
			if (routine.MoveNext ())
				waiting.Add ((routine, now + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}

		// Empties the scene between runs: objects, coroutines, time and PlayerPrefs.
		public static void Clear ()
		{
			GameObject.all.Clear ();
			waiting.Clear ();
			PlayerPrefs.values.Clear ();
			now = 0;
		}
	}
}
