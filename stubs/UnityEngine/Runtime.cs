// Stand-in for the Unity engine: time, input, screen, application and log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// Driven by StandIn.Frame: a fixed step of 1/30 s scaled by timeScale.
	public static class Time
	{
		internal static float _time, _deltaTime = StandIn.Step;

		public static float time { get { return _time; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static float timeScale { get; set; } = 1;
	}

	public enum KeyCode { Escape = 27, Space = 32, L = 108, S = 115 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
		}

		public int fingerId { get; }
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	// Fed by StandIn.SetKey and StandIn.SetTouches.
	public static class Input
	{
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>(), _pressed = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
		internal static Touch[] _touches = new Touch[0];

		public static bool multiTouchEnabled { get; set; }
		public static int touchCount { get { return _touches.Length; } }

		public static bool GetKey(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _pressed.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
		public static Touch GetTouch(int index) { return _touches[index]; }

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down) { if (_down.Add(key)) _pressed.Add(key); }
			else if (_down.Remove(key)) _up.Add(key);
		}

		internal static void EndFrame() { _pressed.Clear(); _up.Clear(); }

		internal static void Clear()
		{
			_down.Clear();
			_pressed.Clear();
			_up.Clear();
			_touches = new Touch[0];
		}
	}

	public static class Screen
	{
		public static int height
		{
			// Comes from UNITY_SCREEN_HEIGHT when it parses as a positive number, else 480, rather
			// than the real display height as in Unity.
			get { return int.TryParse(Environment.GetEnvironmentVariable("UNITY_SCREEN_HEIGHT"), out int h) && h > 0 ? h : 480; }
		}

		/// <summary>
		/// Width always follows a 16:9 ratio of height, so 480 gives 853; Unity reports the real
		/// screen width.
		/// </summary>
		public static int width { get { return (int)Math.Round(height * 16 / 9.0); } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Application
	{
		internal static string _loadedLevelName = "";

		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get { return _loadedLevelName; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Game");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// No scenes are built: at the end of the frame the objects not kept are destroyed and the name changes.
		public static void LoadLevel(string name) { StandIn.PendingLevel = name; }

		// Stops StandIn.Run, never the process.
		public static void Quit() { StandIn.Quit(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
	}
}
