// A stand-in for the Unity engine, not the engine: its value types, services and components, with
// only what the game's scripts, the example and the tests call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
		public static Vector3 zero => default;
		public static Vector3 forward => new Vector3(0, 0, 1);
		internal float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized => Normalize(this);
		public static Vector3 Normalize(Vector3 v) => v.magnitude > 1e-5f ? v * (1 / v.magnitude) : zero;
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
	}

	// Keeps the Euler angles, in degrees.
	public struct Quaternion
	{
		float x, y, z;
		public static Quaternion identity => default;
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { x = x, y = y, z = z };
		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

		// At x = 90 the z turn reads back folded into y, as Unity's decomposition does.
		public Vector3 eulerAngles => x == 90 ? new Vector3(90, y - z, 0) : new Vector3(x, y, z);

		// Unity's order: z, then x, then y.
		public static Vector3 operator *(Quaternion q, Vector3 v) => Turn(Turn(Turn(v, q.z, 2), q.x, 0), q.y, 1);

		static Vector3 Turn(Vector3 v, float degrees, int axis)
		{
			float c = MathF.Cos(degrees / Mathf.Rad2Deg), s = MathF.Sin(degrees / Mathf.Rad2Deg);
			return axis == 0 ? new Vector3(v.x, v.y * c - v.z * s, v.y * s + v.z * c)
				: axis == 1 ? new Vector3(v.x * c + v.z * s, v.y, v.z * c - v.x * s)
				: new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
		public static Color clear => default;
	}

	public static class Mathf
	{
		public const float Rad2Deg = 180 / MathF.PI;
		/// <summary>
		/// Math.Clamp throws when min is greater than max. Unity's Mathf.Clamp does not throw and
		/// simply clamps against both bounds.
		/// </summary>
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
	}

	public static class Time
	{
		public static float timeScale = 1, deltaTime, unscaledDeltaTime, time, realtimeSinceStartup;
	}

	// The host sets the axes and the held buttons; a mouse button n is the button "Mouse" + n.
	public static class Input
	{
		public static Dictionary<string, float> axes = new();
		public static HashSet<string> held = new();
		static HashSet<string> last = new();
		public static Vector3 mousePosition;

		public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
		public static bool GetButton(string buttonName) => held.Contains(buttonName) || GetAxis(buttonName) != 0;
		public static bool GetButtonDown(string buttonName) => GetButton(buttonName) && !last.Contains(buttonName);
		public static bool GetButtonUp(string buttonName) => !GetButton(buttonName) && last.Contains(buttonName);
		public static bool GetMouseButtonDown(int button) => GetButtonDown("Mouse" + button);
		public static bool GetMouseButtonUp(int button) => GetButtonUp("Mouse" + button);

		internal static void EndFrame() => last = held.Concat(axes.Keys).Where(GetButton).ToHashSet();
	}

	// Kept in PlayerPrefs.txt in the current folder, so a later run sees what an earlier one set.
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";

		static Dictionary<string, int> prefs;

		// Read once; written on each change.
		static Dictionary<string, int> Prefs => prefs ??= File.Exists(file)
			? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new();

		public static int GetInt(string key) => Prefs.GetValueOrDefault(key);

		public static void SetInt(string key, int value)
		{
			Prefs[key] = value;
			File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
		}

		public static void DeleteAll()
		{
			prefs = new();
			File.Delete(file);
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
	}

	// A top-down orthographic view: screen x, y are world x, z offsets from the camera's position.
	public class Camera : Behaviour
	{
		/// <summary>
		/// Takes the first object with any Camera. Unity returns the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => Engine.objects.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
		public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + new Vector3(position.x, 0, position.y);
	}

	// A sphere of radius times |localScale.x|.
	public class Collider : Behaviour
	{
		public float radius = 0.5f;
		public bool isTrigger;
		internal float Size => radius * Math.Abs(transform.localScale.x);
	}

	public class CharacterController : Collider
	{
		/// <summary>
		/// Moves by the full motion with no collisions, and returns nothing. Unity's version stops
		/// at colliders and returns CollisionFlags.
		/// </summary>
		public void Move(Vector3 motion) => transform.position += motion;
	}

	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	public class RuntimeAnimatorController : Object { }

	public class AudioClip : Object { }

	// Plays nothing; the host's animation part reads the triggers.
	public class Animator : Behaviour
	{
		public AnimatorUpdateMode updateMode;
		public RuntimeAnimatorController runtimeAnimatorController;
		public HashSet<string> triggers = new();
		Dictionary<string, bool> bools = new();
		/// <summary>
		/// Stores nothing, unlike Unity, which sets the parameter for GetFloat and the state
		/// machine.
		/// </summary>
		public void SetFloat(string name, float value) { }
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.GetValueOrDefault(name);
		public void SetTrigger(string name) => triggers.Add(name);
	}

	// Plays nothing.
	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public AudioClip clip;
		public void Play() { }
		public void Pause() { }
		public void UnPause() { }
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public class WaitForSeconds : CustomYieldInstruction
	{
		float end;
		public WaitForSeconds(float seconds) => end = Time.time + seconds;
		public override bool keepWaiting => Time.time < end;
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float end;
		public WaitForSecondsRealtime(float time) => end = Time.realtimeSinceStartup + time;
		public override bool keepWaiting => Time.realtimeSinceStartup < end;
	}

	public class WaitUntil : CustomYieldInstruction
	{
		Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
		public override bool keepWaiting => !predicate();
	}

	public class HideInInspector : Attribute { }
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		UnityAction calls;
		public void AddListener(UnityAction call) => calls += call;
		public void Invoke() => calls?.Invoke();
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Color color = new Color(1, 1, 1, 1);
		public float fillAmount = 1;
	}
}

namespace TMPro
{
	public class TMP_Text : UnityEngine.Behaviour
	{
		public UnityEngine.Color color = new UnityEngine.Color(1, 1, 1, 1);
	}
}

namespace Cinemachine
{
	public struct LensSettings
	{
		public float OrthographicSize;
	}

	public class CinemachineVirtualCamera : UnityEngine.Behaviour
	{
		public LensSettings m_Lens;
		public UnityEngine.Transform Follow;
	}
}
