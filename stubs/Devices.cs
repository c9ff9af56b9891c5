// Stand-in for the Unity engine's devices and assets, written for this game: only what its
// scripts and host use. The host presses the keys and moves the touches; sounds are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	// Marks a camera: the engine loop counts what is in front of it as seen.
	public class Camera : Behaviour { }

	public enum KeyCode { A, D, S, W }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public static class Input
	{
		// This frame's keys that went down and touches, set by the host and cleared after the frame.
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static readonly List<Touch> touches = new List<Touch>();

		public static int touchCount { get { return touches.Count; } }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	// Kept as key=value lines in the file at path, so values survive a restart.
	public static class PlayerPrefs
	{
		public static string path = "PlayerPrefs.txt";

		public static int GetInt(string key, int defaultValue)
		{
			string value;
			return Load().TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Dictionary<string, string> values = Load();
			values[key] = value.ToString();
			File.WriteAllLines(path, values.Select(v => v.Key + "=" + v.Value));
		}

		static Dictionary<string, string> Load()
		{
			if(!File.Exists(path))
				return new Dictionary<string, string>();
			return File.ReadLines(path).Select(l => l.Split('=')).ToDictionary(v => v[0], v => v[1]);
		}
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) { bools[name] = value; }

		public bool GetBool(string name)
		{
			bool value;
			bools.TryGetValue(name, out value);
			return value;
		}
	}

	public class AudioClip : Object { }

	// The speaker: prints the name of each clip it plays.
	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) { Console.WriteLine("Sound: " + clip.name); }
	}

	public static class Debug
	{
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
	}
}

namespace VacuumShaders.CurvedWorld
{
	// Stand-in for the Curved World asset's controller: holds the global bend its shaders read.
	public class CurvedWorld_GlobalController : UnityEngine.MonoBehaviour
	{
		public float _V_CW_Y_Bend_Size_GLOBAL;
	}
}
