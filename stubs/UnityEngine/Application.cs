// Stand-in for the Unity 4 engine: application, time, preferences and the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android }

	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer here, unlike Unity, which reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		// Recorded for the host, which loads no scene.
		public static void LoadLevel(int index) { Host.requestedLevel = index.ToString(); }
		public static void LoadLevel(string name) { Host.requestedLevel = name; }
	}

	public static class Time
	{
		/// <summary>
		/// Fixed unless set, unlike Unity's measured frame time.
		/// </summary>
		public static float deltaTime = 0.02f;
		public static float time;
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt(string key)
		{
			int v;
			return ints.TryGetValue(key, out v) ? v : 0;
		}

		public static void SetInt(string key, int value) { ints[key] = value; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[" + Host.frameCount + "] " + message); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
