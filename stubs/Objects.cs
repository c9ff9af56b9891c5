// Stand-in for the Unity engine's objects and frame loop, written for this game: only what its
// scripts and host use. The host builds the scene and calls Engine.Frame once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// True while the object lives.
		public static implicit operator bool(Object o)
		{
			Component component = o as Component;
			return (object)o != null && !o.destroyed && (component == null || !component.gameObject.destroyed);
		}

		// Copies a GameObject with its components and their public fields into the scene.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)", true) { tag = source.tag, layer = source.layer };
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach(Component component in source.components.Where(c => !(c is Transform)))
			{
				Component clone = (Component)Activator.CreateInstance(component.GetType());
				foreach(FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
					field.SetValue(clone, field.GetValue(component));
				copy.Attach(clone);
			}
			copy.Live();
			return copy;
		}

		// Takes a GameObject out at the end of the frame, or after seconds of game time.
		public static void Destroy(Object obj, float seconds = 0)
		{
			Engine.doomed[(GameObject)obj] = Engine.time + seconds;
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return Engine.objects.SelectMany(o => o.components).OfType<T>().ToArray();
		}

		public static T FindObjectOfType<T>() where T : Component { return FindObjectsOfType<T>().FirstOrDefault(); }
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		internal bool prefab, seen;

		// A prefab stays out of the scene and its scripts never run; Instantiate copies it in.
		public GameObject(string name = "GameObject", bool prefab = false)
		{
			this.name = name;
			this.prefab = true;
			transform = AddComponent<Transform>();
			if(!prefab)
				Live();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Attach(component);
			return component;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public bool CompareTag(string tag) { return this.tag == tag; }

		public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(o => o.name == name); }
		public static GameObject FindWithTag(string tag) { return Engine.objects.FirstOrDefault(o => o.tag == tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

		internal void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			if(!prefab)
				Wake(component);
		}

		internal void Live()
		{
			prefab = false;
			Engine.objects.Add(this);
			foreach(Component component in components.ToArray())
				Wake(component);
		}

		static void Wake(Component component)
		{
			Engine.Call(component, "Awake");
			Engine.Call(component, "OnEnable");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		// Turns to face the target, without roll.
		public void LookAt(Transform target)
		{
			Vector3 d = target.position - position;
			rotation = Quaternion.Euler((float)(-Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180 / Math.PI), (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		// Runs the named method to its first yield, then on with the frames.
		public void StartCoroutine(string methodName)
		{
			IEnumerator steps = (IEnumerator)Engine.Call(this, methodName);
			if(steps.MoveNext())
				Engine.routines[steps] = this;
		}
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float timeScale = 1;

		// Every frame is a fixed 0.02 s step, scaled.
		public static float deltaTime { get { return 0.02f * timeScale; } }
	}

	// The engine's loop: the host calls Frame once a frame, and Clear to start a new scene.
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<GameObject, float> doomed = new Dictionary<GameObject, float>();
		internal static readonly Dictionary<IEnumerator, MonoBehaviour> routines = new Dictionary<IEnumerator, MonoBehaviour>();
		internal static float time;

		public static void Frame()
		{
			foreach(MonoBehaviour script in Scripts(false))
			{
				script.started = true;
				Call(script, "Start");
			}
			foreach(MonoBehaviour script in Scripts(true))
				Call(script, "FixedUpdate");
			foreach(MonoBehaviour script in Scripts(true))
				Call(script, "Update");

			float deltaTime = Time.deltaTime;
			foreach(Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
			{
				body.velocity.y -= 9.81f * deltaTime;
				body.transform.position += body.velocity * deltaTime;
			}
			foreach(KeyValuePair<IEnumerator, MonoBehaviour> routine in routines.ToArray())
			{
				WaitForSeconds delay = routine.Key.Current as WaitForSeconds;
				if(!routine.Value || (delay == null || (delay.seconds -= deltaTime) <= 0) && !routine.Key.MoveNext())
					routines.Remove(routine.Key);
			}

			// The renderer's part: what was in front of a camera and is now behind them all is invisible.
			Camera[] cameras = Object.FindObjectsOfType<Camera>();
			foreach(GameObject obj in objects.ToArray())
			{
				bool seen = cameras.Any(c => Vector3.Dot(obj.transform.position - c.transform.position, c.transform.forward) > 0);
				if(obj.seen && !seen)
					Send(obj, "OnBecameInvisible");
				obj.seen = seen;
			}

			time += deltaTime;
			foreach(GameObject obj in doomed.Where(d => d.Value <= time).Select(d => d.Key).ToArray())
				Kill(obj);
			Input.keysDown.Clear();
			Input.touches.Clear();
		}

		public static void Clear()
		{
			foreach(GameObject obj in objects.ToArray())
				Kill(obj);
			doomed.Clear();
			routines.Clear();
			time = 0;
			Time.timeScale = 1;
			Input.keysDown.Clear();
			Input.touches.Clear();
		}

		static MonoBehaviour[] Scripts(bool started)
		{
			return Object.FindObjectsOfType<MonoBehaviour>().Where(s => s.enabled && s.started == started).ToArray();
		}

		static void Kill(GameObject obj)
		{
			objects.Remove(obj);
			doomed.Remove(obj);
			obj.destroyed = true;
			Send(obj, "OnDisable");
		}

		// Sends a message to every script on the object, private methods too.
		internal static void Send(GameObject obj, string message, object argument = null)
		{
			foreach(Component script in obj.components.ToArray())
				Call(script, message, argument);
		}

		internal static object Call(Component script, string message, object argument = null)
		{
			MethodInfo method = script is MonoBehaviour ? script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
			if(method == null)
				return null;
			return method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { argument }, null);
		}
	}
}
