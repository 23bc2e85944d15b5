// A stand-in for the Unity engine, not the engine: objects, components and the host's frame loop,
// with only what the game's scripts, the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		// A destroyed object, or a component of one, compares equal to null.
		static bool Gone(Object o) => o is null || o.destroyed || o is Component c && c.gameObject.destroyed;
		public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : (object)a == b;
		public static bool operator !=(Object a, Object b) => !(a == b);

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);

		// The copy starts active, as the original may be a prefab kept inactive.
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var copy = new GameObject(original.name + "(Clone)");
			foreach (var component in original.components.Skip(1))
				copy.Attach((Component)component.MemberwiseClone());
			copy.transform.localScale = original.transform.localScale;
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.SetActive(true);
			return copy;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new();
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Transform transform => (Transform)components[0];

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Engine.objects.Add(this);
		}

		// Itself and its children.
		internal IEnumerable<GameObject> Tree() =>
			Engine.objects.Where(g => (object)g.transform.parent == transform).SelectMany(g => g.Tree()).Prepend(this);

		internal T Attach<T>(T component) where T : Component
		{
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour b)
				(b.awake, b.started, b.routines) = (false, false, new());
			return component;
		}

		// Fills null UnityEvent fields, as Unity's serializer does.
		public T AddComponent<T>() where T : Component, new()
		{
			T component = Attach(new T());
			foreach (var field in typeof(T).GetFields(Engine.members))
				if (field.FieldType == typeof(UnityEvent) && field.GetValue(component) == null)
					field.SetValue(component, new UnityEvent());
			SetActive(activeSelf);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() => Tree().SelectMany(g => g.components.OfType<T>()).FirstOrDefault();

		// Awake runs when a behaviour is first active; an inactive object's coroutines stop.
		public void SetActive(bool value)
		{
			activeSelf = value;
			foreach (GameObject g in Tree().ToArray())
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
					if (!g.activeInHierarchy)
						b.routines.Clear();
					else if (!b.awake)
					{
						b.awake = true;
						Engine.Send(b, "Awake");
					}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awake, started;
		internal List<(string name, IEnumerator body, int frame)> routines = new();

		// Runs at once up to its first yield.
		public void StartCoroutine(IEnumerator routine) => Begin(null, routine);
		public void StartCoroutine(string methodName) => Begin(methodName, (IEnumerator)GetType().GetMethod(methodName).Invoke(this, null));
		public void StopCoroutine(string methodName) => routines.RemoveAll(r => r.name == methodName);

		void Begin(string name, IEnumerator body)
		{
			routines.Add((name, body, Engine.frame));
			Next(routines[^1]);
		}

		void Next((string, IEnumerator body, int) routine)
		{
			if (!routine.body.MoveNext())
				routines.Remove(routine);
		}

		// Once a frame from the next, when its wait is over.
		internal void Resume()
		{
			foreach (var routine in routines.ToArray())
				if (routine.frame != Engine.frame && routines.Contains(routine) && !(routine.body.Current is CustomYieldInstruction wait && wait.keepWaiting))
					Next(routine);
		}
	}

	public class Transform : Component
	{
		public Transform parent;
		public Vector3 localPosition;
		public Quaternion rotation;
		public Vector3 localScale = new Vector3(1, 1, 1);

		// Set on objects at the root only.
		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = value;
		}

		public Vector3 forward => rotation * Vector3.forward;
	}

	// The host's part, stand-in only: the frame loop and a new play.
	public static class Engine
	{
		internal const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		internal static List<GameObject> objects = new(), doomed = new();
		internal static int frame;
		static HashSet<(Collider, Collider)> touching = new();

		internal static void Send(MonoBehaviour b, string message, params object[] args) =>
			b.GetType().GetMethod(message, members)?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);

		static IEnumerable<GameObject> Active() => objects.ToArray().Where(g => !g.destroyed && g.activeInHierarchy);
		static IEnumerable<MonoBehaviour> Behaviours() => Active().SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray());

		static void Each(string message, bool started = true)
		{
			foreach (var b in Behaviours().Where(b => b.enabled && b.started == started))
			{
				b.started = true;
				Send(b, message);
			}
		}

		public static void Step(float dt = 1 / 60f)
		{
			frame++;
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += dt;
			Each("Start", false);
			Each("Update");
			foreach (var b in Behaviours())
				b.Resume();
			Each("LateUpdate");
			Triggers();
			Sweep();
			Input.EndFrame();
		}

		// OnTriggerEnter to both objects of a pair of colliders, one a trigger, that begin to overlap.
		static void Triggers()
		{
			var colliders = Active().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || !a.isTrigger && !b.isTrigger
						|| Vector3.Distance(a.transform.position, b.transform.position) >= a.Size + b.Size)
						continue;
					now.Add((a, b));
					if (!touching.Contains((a, b)))
						foreach (var (self, other) in new[] { (a, b), (b, a) })
							foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
								Send(behaviour, "OnTriggerEnter", other);
				}
			touching = now;
		}

		static void Sweep()
		{
			foreach (var g in doomed.SelectMany(g => g.Tree()).ToArray())
				g.destroyed = true;
			doomed.Clear();
			objects.RemoveAll(g => g.destroyed);
		}

		// A new play: objects destroyed, Time and Input reset, and the static initializers of
		// MonoBehaviour classes run again (through a pointer: reflection runs them only once).
		public static unsafe void Reset()
		{
			doomed.AddRange(objects);
			Sweep();
			touching.Clear();
			(Time.timeScale, Time.time, Time.realtimeSinceStartup) = (1, 0, 0);
			Input.axes.Clear();
			Input.held.Clear();
			Input.EndFrame();
			Input.mousePosition = Vector3.zero;
			foreach (var type in AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine")).SelectMany(a => a.GetTypes())
				.Where(t => t.IsSubclassOf(typeof(MonoBehaviour)) && t.TypeInitializer != null))
				((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
		}
	}
}
